/*
 * Runs a multiple-choice quiz menu that grants or denies access. Initialize sets the XML name, an
 * in-memory save key and a completion callback; Start then loads questions from a localized XML
 * resource, restores or resets progress, and either plays a loading and introduction sequence or
 * goes straight to the questions if the intro ran less than five minutes ago. Answers come from
 * button callbacks or from gamepad input polled in Update. Each answer updates the counts and then
 * shows another random unused question, a wrong-answer warning, or an ending. GrantAccess invokes
 * the completion callback and SoundAlarm raises the threat level; both close through
 * CloseInternal, which restores network mode and destroys the object, and OnDestroy releases audio
 * and unregisters the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class TriviaPuzzleManager : PuzzleManager, IAbstractMenu
{
    /// <summary>
    /// Five minutes in seconds, measured against Time.realtimeSinceStartup when deciding whether to
    /// replay the intro.
    /// </summary>
    private const int SECONDS_INTRO_REACTIVATED = 5 * 60;
    /// <summary>
    /// Static, so it is shared by every instance; Start skips the intro while the current real time
    /// is still below this value.
    /// </summary>
    private static float nextPlayIntroTime = 0f;

    [SerializeField]
    private string xmlFileName;

    /// <summary>
    /// One quiz entry; correctIndex is compared with the zero-based position of the chosen answer
    /// button.
    /// </summary>
    [System.Serializable]
    public class TriviaPuzzleQuestion
    {
        public string question;
        public int correctIndex;
        public string[] answers;
    }
    private const string DOCUMENT_ELEMENT = "TriviaPuzzleManager";
    /// <summary>
    /// Supplies the letter prefix for each answer label, so answer 0 shows as "A) ...", answer 1 as
    /// "B) ...".
    /// </summary>
    private const string ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private const float POPUP_TIME = 0.3f;
    public const string XML_FILE_DIRECTORY = "xml/TriviaPuzzle/";
    /// <summary>
    /// Resources path built from the directory plus xmlFileName, then passed through localization;
    /// it is read only in LoadXML.
    /// </summary>
    private string XMLFileDirectory { get { return LocalizationManager.GetLocalizedVersionOfFileDirectory(XML_FILE_DIRECTORY + xmlFileName); } }

    //UI Properties
    [SerializeField]
    private int rightAnswersToGrantAccess, wrongAnswersToSetOffAlarm;
    /// <summary>
    /// Replaced by the array built in LoadXML when Start runs.
    /// </summary>
    [SerializeField]
    private TriviaPuzzleQuestion[] triviaPuzzleQuestions;
    [SerializeField]
    private GameObject questionUIRoot, wrongUIRoot, winUIRoot, loseUIRoot, loadingUIRoot, introductionUIRoot;
    [SerializeField]
    private UILabel questionDisplay;
    [SerializeField]
    private UILabel[] answersDisplay;
    [SerializeField]
    private GenericUIClickButtonCallback[] answersButtons;
    [SerializeField]
    private UISprite[] correctBoxes;

    [SerializeField]
    private UILabel loadingRecoveringPINCodeLabel;
    [SerializeField]
    private UILabel questionsPINCodeRecoveryLabel;
    [SerializeField]
    private UILabel winPopupPINCodeRecoveredLabel;
    [SerializeField]
    private UILabel losePopupAlarmSoundedLabel;
    [SerializeField]
    private UILabel wrongAnswerPopupIncorrectLabel;
    [SerializeField]
    private UILabel wrongAnswerPopupWarningTextLabel;
    [SerializeField]
    private UILabel questionCountLabel;
    /// <summary>
    /// Question-number texts indexed by how many answers have been given so far; Start fills it
    /// with five localized entries.
    /// </summary>
    private string[] questionLabels;
    [SerializeField]
    private UILabel introductionWelcomeText, introductionHeader, introductionContinueButtonLabel, loginContinueButtonLabel, loginUsernameLabel, loginPasswordLabel, loginHeaderLabel;
    [SerializeField]
    private Transform[] butterflyLogos;

    [SerializeField]
    private UISprite continueButtonBackground;
    [SerializeField]
    private GenericUIClickButtonCallback closeButton;
    [SerializeField]
    private GameObject closeButtonGameObject;
    [SerializeField]
    private GenericUIClickButtonCallback introductionContinueButton;

    [SerializeField]
    private GameObject cooperHackerTerminalGO;
    [SerializeField]
    private UIConsoleTextScroller cooperHackerTerminalText;

    /// <summary>
    /// Created in Initialize, so Initialize must run before Start, which reads it immediately.
    /// </summary>
    private TriviaPuzzleSaveData saveData;
    /// <summary>
    /// Set while a warning, win or lose sequence is running so that further answers are ignored.
    /// </summary>
    private bool lockQuestionsUI;
    private System.Action completionCallback;

    private const string CooperDialogCueSheet = "CH2/CH2_COOPER_POI";
    private const string CooperDialogCue = "VO_COOPER_CH2TUT_QuizPuzzle";
    private const string AudioCueSheet = "UI_CH2_QUIZ";
    private const string AudioCue_Intro_PowerUp = "UI_EP2_QuizIntro";
    private const string AudioCue_Intro_StartText = "UI_EP2_QuizIntro_StartText";
    private const string AudioCue_Intro_TextLoop = "UI_EP2_QuizIntro_TextLoop";
    private const string AudioCue_Intro_LineBreak = "UI_EP2_QuizIntro_LineBreak";
    private const string AudioCue_Intro_Finish = "UI_EP2_QuizIntro_Finish";
    private const string AudioCue_Transition = "UI_EP2_QuizTransition";
    private const string AudioCue_WrongAnswer = "UI_EP2_QuizWrong";
    private const string AudioCue_RightAnswer = "UI_EP2_QuizCorrect";
    private const string AudioCue_Alarm = "UI_EP2_QuizAlarm";
    private Voice cooperVoice;
    /// <summary>
    /// Set when the intro is skipped or once the gamepad reaches the Question state; Update uses it
    /// to leave the Waiting and Introduction states.
    /// </summary>
    private bool introPlayed = false;

    //Controller properties
    [SerializeField]
    private Vector3 hoverScale;
    /// <summary>
    /// Starts locked and unlocks only when both stick axes return inside the 0.4 dead zone, so a
    /// held stick moves the highlight one step.
    /// </summary>
    private bool selectionLocked = true;
    private TriviaState state;
    /// <summary>
    /// Highlighted answer in a 2x2 grid: 0 and 1 on the top row, 2 and 3 below.
    /// </summary>
    private int selection;
    private Rewired.Player hopeInput;

    private static readonly Color COLOR_SELECTED = Color.white;
    /// <summary>
    /// Grey at 100/255 on each color channel, used for answers that are not highlighted.
    /// </summary>
    private static readonly Color COLOR_UNSELECTED = new Color(100.0f / 255, 100.0f / 255, 100.0f / 255);

    //Puzzle Logic
    private TriviaPuzzleQuestion CurrentQuestion { get { return triviaPuzzleQuestions[saveData.currentQuestionIndex]; } }


    /// <summary>
    /// Builds the save key from the XML name plus the current user slot label, so each quiz and
    /// each save slot keep their own progress.
    /// </summary>
    public override void Initialize(string myXMLFileName, System.Action paramCompletionCallback )
    {
        xmlFileName = myXMLFileName;
        saveData = new TriviaPuzzleSaveData(xmlFileName + SaveLoadMgr.Instance.GetCurrentUserSlotLabel());
        completionCallback = paramCompletionCallback;
    }


    /// <summary>
    /// Expects a root element with rightAnswersToGrantAccess, wrongAnswersToSetOffAlarm and
    /// triviaPuzzleQuestions, where each child has question, correctIndex and an answers list. A
    /// missing element gives a null node and its InnerText access throws; a non-numeric count makes
    /// int.Parse throw.
    /// </summary>
    public void LoadXML()
    {
        TextAsset textAsset = (TextAsset)Resources.Load(XMLFileDirectory);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);

        rightAnswersToGrantAccess = int.Parse(document[DOCUMENT_ELEMENT]["rightAnswersToGrantAccess"].InnerText);
        wrongAnswersToSetOffAlarm = int.Parse(document[DOCUMENT_ELEMENT]["wrongAnswersToSetOffAlarm"].InnerText);

        List<TriviaPuzzleQuestion> questions = new List<TriviaPuzzleQuestion>();
        foreach (XmlNode node in document[DOCUMENT_ELEMENT]["triviaPuzzleQuestions"].ChildNodes)
        {
            TriviaPuzzleQuestion question = new TriviaPuzzleQuestion();
            question.question = node["question"].InnerText;
            question.correctIndex = int.Parse(node["correctIndex"].InnerText);
            // The answer count is taken from the XML, so questions may have different numbers of
            // answers; DisplayQuestion blanks any unused labels.
            string[] answers = new string[node["answers"].ChildNodes.Count];
            for (int i = 0; i < node["answers"].ChildNodes.Count; ++i)
            {
				answers[i] = node["answers"].ChildNodes[i].InnerText;
            }
            question.answers = answers;
            questions.Add(question);
        }
        triviaPuzzleQuestions = questions.ToArray();
    }

    /// <summary>
    /// Progress kept in a static dictionary for the life of the process. A new instance with an
    /// existing key copies the previous instance's fields and then replaces it in the dictionary.
    /// This lets a reopened menu continue where the last one stopped.
    /// </summary>
    class TriviaPuzzleSaveData
    {
        static Dictionary<string, TriviaPuzzleSaveData> instances = new Dictionary<string, TriviaPuzzleSaveData>();

        public List<int> availibleQuestionsIndexes;
        public int currentQuestionIndex;
        public int answersCorrect, answersIncorrect;
        /// <summary>
        /// True until Start fills in the defaults. A win or loss sets it again, so the next opening
        /// starts a fresh quiz.
        /// </summary>
        public bool needsDefaultData = true;
        /// <summary>
        /// When false, PresentNewQuestion shows the saved currentQuestionIndex once instead of
        /// drawing a new one.
        /// </summary>
        public bool needsRandomQuestion = false;

        private string key;

        public TriviaPuzzleSaveData(string paramKey)
        {
            key = paramKey + "_TriviaPuzzleSaveData";
            if (instances.ContainsKey(key))
            {
                // The list reference itself is taken over, so the new and old instances share the
                // same list object.
                availibleQuestionsIndexes = instances[key].availibleQuestionsIndexes;
                currentQuestionIndex = instances[key].currentQuestionIndex;
                answersCorrect = instances[key].answersCorrect;
                answersIncorrect = instances[key].answersIncorrect;
                needsDefaultData = instances[key].needsDefaultData;
                needsRandomQuestion = instances[key].needsRandomQuestion;
                instances[key] = this;
            }
            else
            {
                needsDefaultData = true;
                instances.Add(key, this);
            }
        }
    }

    /// <summary>
    /// If gamepad mode is already on, hopeInput is set here. The following OnGamepadModeChange call
    /// then sees a non-null hopeInput and does not initialize again.
    /// </summary>
    private void Awake()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            InitializeGamePad();
        }

        InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChange;
        OnGamepadModeChange(InGameOptions.Instance.GamepadMode);
    }

    private void OnGamepadModeChange(bool gamepadMode)
    {
        // Mouse players get a close button; in gamepad mode it is hidden and Cancel in Update ends
        // the quiz instead.
        if(closeButtonGameObject)
        {
            closeButtonGameObject.SetActive(!gamepadMode);
        }

        if(gamepadMode && hopeInput == null)
        {
            InitializeGamePad();
        }
    }

    // Use this for initialization
    void Start () {
        //Transition to menu mode
        if(NetworkMode.Instance != null)
        {
            // Puts the player into menu control while the quiz is open; CloseInternal switches
            // back only if this Menu state is still current.
            NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Menu);
            NetworkMode.Instance.Transition(NetworkMode.State.MENU);
        }

        if(UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.SetNetworkBarPanelActive(false);
        }

        // Must run before the defaults below, because the list of available indexes is built from
        // triviaPuzzleQuestions.Length.
        LoadXML();

        if (saveData.needsDefaultData)
        {
            // Example: with 5 loaded questions the list becomes 0, 1, 2, 3, 4, and
            // PresentNewQuestion removes each index as it is used.
            saveData.availibleQuestionsIndexes = new List<int>();
            for (int i = 0; i < triviaPuzzleQuestions.Length; ++i)
            {
                saveData.availibleQuestionsIndexes.Add(i);
            }
            saveData.answersCorrect = 0;
            saveData.answersIncorrect = 0;
            saveData.needsRandomQuestion = true;
            saveData.needsDefaultData = false;
        }
        else
        {
            // Resuming: the saved current question is shown again rather than a new random one.
            saveData.needsRandomQuestion = false;
        }

        // The lambda ignores the id string and simply calls Close.
        System.Action<string> closeCallback = (string id)=>{Close();};
        closeButton.RegisterCallback(closeCallback, string.Empty);

        if(BioCamManager.Instance != null)
        {
            cooperVoice = BioCamManager.Instance.CameraVoice;
        }

        loadingRecoveringPINCodeLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager46055896");

        questionsPINCodeRecoveryLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager81967400");

        winPopupPINCodeRecoveredLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager80363656");

        losePopupAlarmSoundedLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager7915938");

        wrongAnswerPopupIncorrectLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager13771428");

        wrongAnswerPopupWarningTextLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager84669664");

        introductionHeader.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager547814");

        introductionWelcomeText.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager97383928");

        introductionContinueButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager72108824");

        loginContinueButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager72108824");

        loginHeaderLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager58277912");

        loginUsernameLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager57578308");

        loginPasswordLabel.text = HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager13096119");

        // Five entries, so DisplayQuestion can label at most five questions before it falls back
        // to an error text.
        questionLabels = new string[] {HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager24027708"),HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager22557690"),HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager26361350"),HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager22935954"),HardcodedLocalizedTextManager.getLocalizedString("TriviaPuzzleManager94303560")};

        CueSheetManager.RequestCueSheet(AudioCueSheet);

        PlaySoundEffect(AudioCue_Intro_PowerUp);
        // Example: an intro at time 100 sets the threshold to 400; reopening at 250 skips the
        // intro, while reopening at 450 plays it again and moves the threshold to 750.
        if(Time.realtimeSinceStartup < nextPlayIntroTime)
        {
            introPlayed = true;
            InitializeQuestions();
        }
        else
        {
            nextPlayIntroTime = Time.realtimeSinceStartup + SECONDS_INTRO_REACTIVATED;
            StartCoroutine(LoadingCoroutine());
        }

        MenuManager.Instance.RegisterAsActive(this);
    }

    /// <summary>
    /// Shows the loading panel, waits 1 second of real time, starts the dialog, waits 0.2 seconds,
    /// and then runs the terminal text. The scroller calls InitializeIntroductionWindow once its
    /// text is done.
    /// </summary>
    private IEnumerator LoadingCoroutine()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            // Keeps Update in Waiting so gamepad input cannot act while the loading sequence runs.
            state = TriviaState.Waiting;
        }

        // Hidden during loading so Close, which checks that this object is active, cannot end the
        // quiz mid-sequence.
        closeButtonGameObject.SetActive(false);

        RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();
        loadingUIRoot.SetActive(true);

        timer.StartTimer(1f);
        while (timer.Iterate())
        {
            yield return null;
        }

        PlayDialog(CooperDialogCue);

        timer.StartTimer(.2f);
        while(timer.Iterate())
        {
            yield return null;
        }

        if (cooperHackerTerminalGO != null)
        {
            cooperHackerTerminalGO.SetActive(true);
        }

        if (cooperHackerTerminalText != null)
        {
            UIConsoleTextScroller.AudioCueData audioCueData = new UIConsoleTextScroller.AudioCueData();
            audioCueData.audioCueSheet = AudioCueSheet;
            audioCueData.startTextAudioCue = AudioCue_Intro_StartText;
            audioCueData.loopingTextAudioCue = AudioCue_Intro_TextLoop;
            audioCueData.lineBreakTextAudioCue = AudioCue_Intro_LineBreak;
            audioCueData.finishTextAudioCue = AudioCue_Intro_Finish;

            cooperHackerTerminalText.StartTextDisplay(InitializeIntroductionWindow, audioCueData);
            PlaySoundEffect(AudioCue_Intro_StartText);
        }
    }

    /// <summary>
    /// Replaces the loading panel with the introduction panel and moves the gamepad state to
    /// Introduction. On mouse, the close button comes back.
    /// </summary>
    private void InitializeIntroductionWindow()
    {
        if(InGameOptions.Instance.GamepadMode)
        {
            state = TriviaState.Introduction;
        }

        PlaySoundEffect(AudioCue_Intro_Finish);

        if(!InGameOptions.Instance.GamepadMode)
        {
            closeButtonGameObject.SetActive(true);
        }
        loadingUIRoot.SetActive(false);
        introductionUIRoot.SetActive(true);

        if (introductionContinueButton != null)
        {
            // The mouse path to the questions; on gamepad, Update calls InitializeQuestions
            // directly when Confirm is pressed.
            introductionContinueButton.RegisterCallback(InitializeQuestions);
        }
    }

    private void InitializeQuestions()
    {
        PlaySoundEffect(AudioCue_Transition);
        StartCoroutine(InitializeQuestionsCoroutine());
    }

    /// <summary>
    /// Hides the introduction, waits one frame, then shows the question panel, wires each answer
    /// button and shows the first question.
    /// </summary>
    private IEnumerator InitializeQuestionsCoroutine()
    {
        introductionUIRoot.SetActive(false);
        yield return null;

        questionUIRoot.SetActive(true);
        // Each button passes its own index as a string, which the string overload of
        // HandleAnswerButtonClicked parses back into an int.
        for (int i = 0; i < answersButtons.Length; ++i)
        {
            //Workaround Because using deltgates for the callback registration causes a nasty memory leak in mono
            answersButtons[i].RegisterCallback<string>(HandleAnswerButtonClicked, i.ToString());
        }

        PresentNewQuestion();
    }

    /// <summary>
    /// Highlights answer 0 and greys the others without tweening, so the starting colors are
    /// correct from the first frame.
    /// </summary>
    private void InitializeGamePad()
    {
        hopeInput = RewiredWrapper.Hope;

        selection = 0;
        for (int i = 0; i < answersDisplay.Length; ++i)
        {
            SetHover(i == selection, i, true);
        }

        continueButtonBackground.color = COLOR_SELECTED;
    }

    /// <summary>
    /// Runs only in gamepad mode. Stick input passes through a 0.4 dead zone, and the state decides
    /// whether input moves the highlight, confirms an answer or leaves the quiz.
    /// </summary>
    public void Update()
    {
        if (InGameOptions.Instance.GamepadMode)
        {
            float x = hopeInput.GetAxis("SelectX");
            float y = hopeInput.GetAxis("SelectY");

            if (Mathf.Abs(x) < 0.4f && Mathf.Abs(y) < 0.4f)
            {
                selectionLocked = false;
            }

            switch (state)
            {
                // introPlayed is already true here only when Start skipped the intro; otherwise
                // the state stays Waiting until InitializeIntroductionWindow changes it.
                case TriviaState.Waiting:
                    if (introPlayed)
                    {
                        state = TriviaState.Question;
                        Select(0);
                    }
                    break;
                case TriviaState.Introduction:
                    if (introPlayed)
                    {
                        state = TriviaState.Question;
                        Select(0);
                    }
                    else if (hopeInput.GetButtonDown("Confirm"))
                    {
                        InitializeQuestions();
                        state = TriviaState.Question;
                        Select(0);
                    }
                    break;
                case TriviaState.Question:
                    if(!introPlayed)
                    {
                        introPlayed = true;
                    }

                    if (hopeInput.GetButtonDown("Confirm"))
                    {
                        // Answers with the highlighted index, then resets the highlight to the
                        // first answer for the next question.
                        HandleAnswerButtonClicked(selection);
                        Select(0);
                    }

                    // Cancel checks the win and alarm thresholds before plain closing. Unlike
                    // Close, it does not depend on the close button being visible.
                    if (hopeInput.GetButtonDown("Cancel"))
                    {
                        if (saveData.answersCorrect >= rightAnswersToGrantAccess)
                        {
                            GrantAccess();
                        }
                        else if (saveData.answersIncorrect >= wrongAnswersToSetOffAlarm)
                        {
                            SoundAlarm();
                        }
                        else
                        {
                            CloseInternal();
                        }
                    }
                    else
                    {
                        if (!selectionLocked && Mathf.Abs(x) > 0.4f)
                        {
                            SelectionX();
                        }

                        if (!selectionLocked && Mathf.Abs(y) > 0.4f)
                        {
                            SelectionY();
                        }
                    }
                    break;
            }
        }
    }

    private void Select(int index)
    {
        selectionLocked = true;
        SetHover(false);

        selection = index;
        SetHover(true);
    }

    /// <summary>
    /// Moves along a row of the 2x2 grid: 0 and 1 swap, and 2 and 3 swap; any other index is left
    /// unchanged.
    /// </summary>
    private void SelectionX()
    {
        selectionLocked = true;

        SetHover(false);
        switch (selection)
        {
            case 0: selection = 1; break;
            case 1: selection = 0; break;
            case 2: selection = 3; break;
            case 3: selection = 2; break;
            default: break;
        }
        SetHover(true);
    }

    /// <summary>
    /// Moves along a column: 0 and 2 swap, and 1 and 3 swap.
    /// </summary>
    private void SelectionY()
    {
        selectionLocked = true;

        SetHover(false);
        switch (selection)
        {
            case 0: selection = 2; break;
            case 1: selection = 3; break;
            case 2: selection = 0; break;
            case 3: selection = 1; break;
            default: break;
        }
        SetHover(true);
    }

    private void SetHover(bool value)
    {
        SetHover(value, selection);
    }

    /// <summary>
    /// Colors the sprite on the parent of the answer label. Indexes outside answersDisplay are
    /// ignored. Without immediate, the color tweens over POPUP_TIME.
    /// </summary>
    private void SetHover(bool value, int index, bool immediate = false)
    {
        if (index >= 0 && index < answersDisplay.Length)
        {
            Color colorToTransition = value ? COLOR_SELECTED : COLOR_UNSELECTED;
            UISprite sprite = answersDisplay[index].transform.parent.GetComponent<UISprite>();

            if (immediate)
            {
                if(sprite != null)
                {
                    sprite.color = colorToTransition;
                }
            }
            else
            {
                TweenColor.Begin(sprite.gameObject, POPUP_TIME, colorToTransition);
            }
        }
    }

    /// <summary>
    /// Draws a random index from the unused pool; Random.Range with ints excludes its upper bound.
    /// Example: with a pool of 0, 2, 4, Range(0, 3) gives 0 to 2, so 1 selects question 2.
    /// </summary>
    private void PresentNewQuestion()
    {
        if(saveData.needsRandomQuestion)
        {
            saveData.currentQuestionIndex = saveData.availibleQuestionsIndexes[UnityEngine.Random.Range(0, saveData.availibleQuestionsIndexes.Count)];
        }
        else
        {
            //Suppress the first question this time
            saveData.needsRandomQuestion = true;
        }
        // Removes the shown question from the pool. For a resumed question this was already done,
        // and List.Remove simply returns false.
        saveData.availibleQuestionsIndexes.Remove(saveData.currentQuestionIndex);
        DisplayQuestion(CurrentQuestion);
    }

    private void DisplayQuestion(TriviaPuzzleQuestion question)
    {
        UpdateCorrectBlocks();

        // Counts answers given so far. Example: 1 correct and 1 wrong gives 2, so the third label
        // is shown.
        int currentIndex = saveData.answersCorrect + saveData.answersIncorrect;
        if(currentIndex < questionLabels.Length)
        {
            questionCountLabel.text = questionLabels[currentIndex];
        }
        else
        {
            questionCountLabel.text = "NEEDS LOC!";
            Debug.LogError("[TriviaPuzzleManager]: Trying to set question number label to a number outside of the range of questionlabels array.", this);
        }

        
        questionDisplay.text = question.question;
        // Labels beyond the question's answer count are cleared. Example: a 3-answer question on 4
        // labels fills A to C and blanks the fourth.
        for (int i = 0; i < answersDisplay.Length; ++i)
        {
            if (i < question.answers.Length)
            {
                answersDisplay[i].text = ALPHABET[i] + ") " + question.answers[i];
            }
            else
            {
                answersDisplay[i].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Box i is lit when i is below answersCorrect. Example: with 2 correct, boxes 0 and 1 are on,
    /// and only a box that was off and now turns on plays the pop effect.
    /// </summary>
    private void UpdateCorrectBlocks()
    {
        for (int i = 0; i < correctBoxes.Length; ++i)
        {
            bool newCorrectValue = i < saveData.answersCorrect;
            if (!correctBoxes[i].enabled && newCorrectValue)
            {
                StartCoroutine(ShowPopupEffect(correctBoxes[i]));
            }
            correctBoxes[i].enabled = newCorrectValue;
        }
    }

    /// <summary>
    /// Scales the sprite up and back along half a sine wave over POPUP_TIME, then restores the
    /// exact starting scale.
    /// </summary>
    private IEnumerator ShowPopupEffect(UISprite sprite)
    {
        Vector3 baseScale = sprite.transform.localScale;

        RealTimeCoroutineWaiter waiter = new RealTimeCoroutineWaiter();
        waiter.StartTimer(POPUP_TIME);
        while (waiter.Iterate())
        {
            // Example: at 0.15 of the 0.3 second run, sin of half pi is 1, so each axis is 0.5
            // larger than its base scale.
            sprite.transform.localScale = baseScale + Vector3.one * Mathf.Sin(waiter.TimeSinceStart * Mathf.PI / POPUP_TIME) * 0.5f;
            yield return null;
        }
        sprite.transform.localScale = baseScale;

        
    }

    private void HandleAnswerButtonClicked(string index)
    {
        HandleAnswerButtonClicked(int.Parse(index));
    }

    /// <summary>
    /// Ignored while lockQuestionsUI is set. A correct answer either wins or moves on at once; a
    /// wrong answer either loses or first shows a 2.5 second warning.
    /// </summary>
    private void HandleAnswerButtonClicked(int index)
    {
        if (!lockQuestionsUI)
        {



            if (index == CurrentQuestion.correctIndex)
            {
                ++saveData.answersCorrect;
                PlaySoundEffect(AudioCue_RightAnswer);

                // On a win, the save is flagged for reset and answers are locked. After 0.3
                // seconds the win panel appears, and 1 second later GrantAccess runs.
                if (saveData.answersCorrect >= rightAnswersToGrantAccess)
                {
                    saveData.needsDefaultData = true;
                    lockQuestionsUI = true;
                    UpdateCorrectBlocks();

                    System.Action showWinCallback = ()=>
                    {
                        winUIRoot.SetActive(true);
                        StartCoroutine(CallbackAfterTime(GrantAccess, 1f));
                    };

                    PlaySoundEffect(AudioCue_Transition);

                    StartCoroutine(CallbackAfterTime(showWinCallback, POPUP_TIME));
                }
                else
                {
                    PresentNewQuestion();
                }
            }
            else
            {
                ++saveData.answersIncorrect;
                PlaySoundEffect(AudioCue_WrongAnswer);

                // On a loss, the save is flagged for reset, the alarm plays and the lose panel
                // shows; SoundAlarm follows after 1 second.
                if (saveData.answersIncorrect >= wrongAnswersToSetOffAlarm)
                {
                    saveData.needsDefaultData = true;

                    PlaySoundEffect(AudioCue_Alarm);
                    lockQuestionsUI = true;
                    loseUIRoot.SetActive(true);

                    StartCoroutine(CallbackAfterTime(SoundAlarm, 1f));
                }
                else
                {
                    StartCoroutine(ShowFailWarning(PresentNewQuestion));
                }
            }


        }
    }

    /// <summary>
    /// Holds the wrong-answer panel for 2.5 seconds of real time with answers locked, then unlocks
    /// and runs the callback.
    /// </summary>
    private IEnumerator ShowFailWarning(System.Action callback)
    {
        lockQuestionsUI = true;
        wrongUIRoot.SetActive(true);

        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 2.5f)
        {
            yield return null;
        }

        wrongUIRoot.SetActive(false);
        lockQuestionsUI = false;

        if(callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Uses Time.realtimeSinceStartup, so the delay is not affected by Time.timeScale.
    /// </summary>
    private IEnumerator CallbackAfterTime(System.Action callback, float time = 1.0f)
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < time)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    private void SoundAlarm()
    {
        CloseInternal();

        if (GlobalThreatLevelManager.Instance != null)
        {
            GlobalThreatLevelManager.Instance.IncreaseThreatLevel();
        }
    }

    /// <summary>
    /// The completion callback runs after CloseInternal has requested destruction; Unity destroys
    /// the object at the end of the frame.
    /// </summary>
    private void GrantAccess()
    {
        PlaySoundEffect(AudioCue_Transition);
        CloseInternal();

        if (completionCallback != null)
        {
            completionCallback();
        }
    }

    /// <summary>
    /// Does nothing unless the close button is active in the hierarchy, so it has no effect in
    /// gamepad mode or during loading. It sounds the alarm if the wrong-answer limit is already
    /// reached.
    /// </summary>
    public void Close()
    {
        if(closeButtonGameObject.activeInHierarchy)
        {
            if (saveData.answersIncorrect >= wrongAnswersToSetOffAlarm)
            {
                SoundAlarm();
            }
            else
            {
                CloseInternal();
            }
        }
    }

    /// <summary>
    /// Restores the network bar and network control only while control is still in Menu, then
    /// destroys this object, which triggers OnDestroy.
    /// </summary>
    private void CloseInternal()
    {
        //Transition to network mode
        if (NetworkMode.Instance != null &&
            NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Menu)
        {
            if(UINetworkBar.Instance != null)
            {
                UINetworkBar.Instance.SetNetworkBarPanelActive(true);
            }
            NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Stops the dialog, clears references, releases the quiz cue sheet, unregisters from
    /// MenuManager and from the gamepad-mode event.
    /// </summary>
    private void OnDestroy()
    {
        if (cooperVoice != null)
        {
            cooperVoice.StopDialog(true);
        }

        completionCallback = null;

        questionUIRoot = null;

        wrongUIRoot = null;

        winUIRoot = null;

        loseUIRoot = null;

        questionDisplay = null;

        answersButtons = null;

        answersDisplay = null;

        CueSheetManager.ReleaseCueSheet(AudioCueSheet);
        MenuManager.Instance.UnregisterAsActive(this);
        Resources.UnloadUnusedAssets();
        InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChange;
    }

    /// <summary>
    /// All sound effects come from the quiz cue sheet and play at the origin.
    /// </summary>
    private void PlaySoundEffect(string audioCueName)
    {
        AudioCuePlayer.PlayAudioCue(AudioCueSheet, audioCueName, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }

    private void PlayDialog(string audioCueName)
    {
        if (cooperVoice != null)
        {
            cooperVoice.PlayDialog(CooperDialogCueSheet, audioCueName, true);
        }

    }

    /// <summary>
    /// Gamepad flow only: Waiting during loading, Introduction while the intro panel is up, and
    /// Question once answers are accepted.
    /// </summary>
    private enum TriviaState
    {
        Waiting,
        Introduction,
        Question,
    }
}
