/*
 * Runs a newspaper layout puzzle: it loads one XML file of text items, image items and correct
 * index pairs, lets the player fill a text slot and an image slot from a shelf of icons with the
 * mouse or a gamepad, checks the pair, and then leads through publish and author-credit prompts
 * before the object destroys itself. Update drives a State machine in which most steps advance
 * only once mattieVoice has stopped talking, so the dialog queued in a state sets how long that
 * state lasts. Initialize must run before Start, because Start calls LoadXML, which reads
 * xmlFileName, and the cue sheet name and intro cues come from that XML. Mouse clicks and gamepad
 * input both end in the same handlers: DownloadButtonClicked fills a display and
 * PreviewButtonPressed or PreviewButtonClicked plays a quote. The cue sheets and the gamepad-mode
 * subscription taken in Start are released in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Rewired;


/// <summary>
/// Overrides PuzzleManager.Initialize to receive the XML file name and the callback that Complete
/// invokes after the puzzle closes.
/// </summary>
public class JournalismPuzzle : PuzzleManager
{
    #region XML Constants
    /// <summary>
    /// Prefix of the Resources path; XMLFileDirectory appends xmlFileName and passes the result
    /// through the localization manager, and Resources.Load takes paths without a file extension.
    /// </summary>
    public const string XML_FILE_DIRECTORY = "xml/JournalismPuzzle/";
    public const string DOCUMENT_ELEMENT = "JournalismPuzzle";

    /// <summary>
    /// Child element names read from each entry under correctCombinations in LoadXML; every entry
    /// must contain all seven, because a missing element makes the lookup return null and the
    /// InnerText read throws.
    /// </summary>
    public const string XMLNODEENTRY_COMPLETED_TITLE = "completedTitle";
    public const string XMLNODEENTRY_COMPLETED_SUBTITLE = "completedSubtitle";
    public const string XMLNODEENTRY_CORRECT_IMAGE_INDEX = "correctImageIndex";
    public const string XMLNODEENTRY_CORRECT_TEXT_INDEX = "correctTextIndex";
    public const string XMLNODEENTRY_COMPLETION_DIALOG_CUE = "completionDialogCue";
    public const string XMLNODEENTRY_COMPLETION_EVENT_ID = "completionEventID";
    public const string XMLNODEENTRY_COMPLETED_BODY_TEXT = "completedBodyText";
    public const string XMLNODEENTRY_COMBINATIONS = "combinations";

    public const string XMLNODEENTRY_GIVE_PLAYER_CREDIT_CUE = "givePlayerCreditCue";
    public const string XMLNODEENTRY_DIALOG_CUE_SHEET_NAME = "dialogCueSheetName";
    public const string XMLNODEENTRY_CORRECT_COMBINATIONS = "correctCombinations";
    public const string XMLNODEENTRY_INSTANCE_SPECIFIC_CUES = "instanceSpecificCues";

    //items
    public const string XMLNODEENTRY_ITEM = "item";

    public const string XMLNODEENTRY_PRE_INTRO_CUE = "preIntroCue";
    /// <summary>
    /// Lookups match element names exactly, so this string has to stay identical to the element
    /// name used in the XML files.
    /// </summary>
    public const string XMLNODEENTRY_FINAL_COMPLETION_CUE_FIRST_PUZZLE = "finalCompletionCueFirstPuzle";
    public const string XMLNODEENTRY_FINAL_COMPLETION_CUE_SECOND_PUZZLE = "finalCompletionCueSecondPuzzle";

    public const string XMLNODEENTRY_TYPE = "type";
    /// <summary>
    /// Children of printItems or imageItems with this name are skipped by the item parser rather
    /// than read as items.
    /// </summary>
    public const string XMLNODEENTRY_CORRECT_INDEX = "correctIndex";
    public const string XMLNODEENTRY_DISPLAYED_FILE_NAME = "displayedFileName";
    public const string XMLNODEENTRY_SHELF_THUMB = "shelfThumb";
    public const string XMLNODEENTRY_AUDIO_CUE = "audioCue";
    public const string XMLNODEENTRY_NEWSPAPER_TEXT = "newspaperText";
    public const string XMLNODEENTRY_NEWSPAPER_IMAGE = "newspaperImage";

    /// <summary>
    /// printItems fill textBox.items and imageItems fill imageBox.items, and the element order sets
    /// the indices that correct combinations refer to.
    /// </summary>
    public const string XMLNODEENTRY_PRINT_ITEMS = "printItems";
    public const string XMLNODEENTRY_IMAGE_ITEMS = "imageItems";
    #endregion

    private const string MUSIC_CUESHEET = "MUS_CH3";
    private const string MUSIC_AUDIOCUE = "MUS_CH3_MorningBellPUZ";
    private const string MORNING_BELL_CUESHEET = "UI_MORNINGBELL_PUZ";
    private readonly static Color COLOR_SELECTED = Color.white;
    /// <summary>
    /// Grey at 100/255, about 0.39 per channel, used for icons and widgets that are not hovered.
    /// </summary>
    private readonly static Color COLOR_UNSELECTED = new Color(100f / 255f, 100f / 255f, 100f / 255f);
    /// <summary>
    /// Length in seconds of the colour tweens for hover changes on icons and widgets.
    /// </summary>
    private const float TWEEN_DURATION = 0.3f;

    #region Editor Fields
    /// <summary>
    /// Replaced by Initialize before Start runs, so the inspector value matters only if Initialize
    /// is never called.
    /// </summary>
    [SerializeField]
    private string xmlFileName;
    [SerializeField]
    private string dialogCueSheetName;
    /// <summary>
    /// Cleared and rebuilt by LoadXML, so values set in the editor are overwritten at Start.
    /// </summary>
    [SerializeField]
    private List<JournalismPuzzleCorrectCombination> correctCombinations;


    /// <summary>
    /// Gamepad cursor over the publish prompt: 0 confirms publishing and 1 cancels. It toggles with
    /// modulo 2, so only the first two publishButtons take part.
    /// </summary>
    private int publishIndex = 0;
    public List<UISprite> publishButtons;
    /// <summary>
    /// Original button colours recorded in InitializeGamepad. Dimming divides a colour by the
    /// factor, and Unity's Color division also halves alpha, so a white (1,1,1,1) button dims to
    /// (0.5,0.5,0.5,0.5).
    /// </summary>
    private List<Color> publishColors;
    private float publishColorFactor = 2.0f;
    /// <summary>
    /// Gamepad cursor over the credit prompt: 0 credits the player through AuthorToUser and 1
    /// credits through AuthorToMattie.
    /// </summary>
    private int creditIndex = 0;
    public List<UISprite> creditButtons;
    private List<Color> creditColors;
    private float creditColorFactor = 2.0f;


    // General Info
    [SerializeField] 
    private UILabel titleLabel;
    [SerializeField] 
    private UILabel subtitleLabel;
    [SerializeField] 
    private UILabel authorLabel;
    [SerializeField] 
    private UILabel volumeNumberLabel;
    [SerializeField] 
    private UILabel dateLabel;

    // Shelf UI
    [SerializeField] 
    private Transform shelfRoot;
    [SerializeField]
    private UISprite shelfLeftArrow;
    [SerializeField]
    private UISprite shelfRightArrow;
    [SerializeField] 
    private GenericUIClickButtonCallback closeShelfButton;
    [SerializeField] 
    private GenericUIClickButtonCallback publishButton;
    [SerializeField] 
    private UILabel publishButtonLabel;
    [SerializeField] 
    private GenericUIClickButtonCallback cancelButton;
    [SerializeField] 
    private UILabel cancelButtonLabel;
    [SerializeField]
    private JournalismPuzzleCreditPrompt creditPromptUI;

    // Character Dialog
    [SerializeField]
    private Voice mattieVoice;
    [SerializeField]
    private Voice quoteVoice;
    [SerializeField]
    private InstanceSpecificDialogCues instanceSpecificCues;

    // Inventory
    [SerializeField] 
    private JournalismPuzzleShelfIcon[] currentShelfItems;
    [SerializeField] 
    private JournalismPuzzleNewspaperDisplay imageBox;
    [SerializeField] 
    private JournalismPuzzleNewspaperDisplay textBox;

	[SerializeField]
	private GameObject GamepadButtonGroup;
	[SerializeField]
	private UISprite gamepadMoveSprite;
	[SerializeField]
	private UILabel gamepadMoveLabel;
	[SerializeField]
	private UISprite gamepadSelectSprite;
	[SerializeField]
	private UILabel gamepadSelectLabel;
	[SerializeField]
	private UISprite gamepadCancelSprite;
	[SerializeField]
	private UILabel gamepadCancelLabel;
    #endregion

    // Content Tracking
    private JournalismPuzzleNewspaperDisplay currentlySelectedDisplay;
    /// <summary>
    /// Set by HandleSelectionsMade when a pair matches and read by BeginOutro; it stays null after
    /// a wrong pair.
    /// </summary>
    private JournalismPuzzleCorrectCombination currentlyCorrectCombination;

    // Completion callback
    private Action completionCallback;

    // Game State
    private State currentState = State.Intro;
    /// <summary>
    /// Player for the typing sound loop, reused across TypeEffect calls so that overlapping typing
    /// restarts one loop instead of stacking several.
    /// </summary>
    private AudioCuePlayer loopCuePlayer;
	/// <summary>
	/// Picks the rule in UpdateGamepadSelection for when the gamepad prompts show.
	/// </summary>
	private bool userWantsSubtitles = true;
    /// <summary>
    /// Chooses between the two confirm-publish lines in BeginPuzzleSuccess. It is set by a failure
    /// or by the first success.
    /// </summary>
    private bool hasAttemptedCurrentPuzzleAlready = false;
    /// <summary>
    /// True after the first single download. While it is true, the first-open explanations are
    /// suppressed; BeginPuzzleFailure clears it.
    /// </summary>
    private bool madeFirstSelection = false;
    /// <summary>
    /// Rewired player used for gamepad input. It stays null until InitializeGamepad, and
    /// OnGamepadModeChange uses that null to decide whether gamepad setup still has to run.
    /// </summary>
    private Player hope;

	//Gamepad
	private GamepadPuzzleState gpsState = GamepadPuzzleState.Inactive;
    /// <summary>
    /// Display under the gamepad hover in PreviewMode; its open-shelf icon is tinted by SetHover.
    /// </summary>
    private JournalismPuzzleNewspaperDisplay currentDisplay;
	/// <summary>
	/// Gamepad cursor inside the shelf. TopRow targets the preview sprite and BottomRow the
	/// download icon of slot currentShelfIndex.
	/// </summary>
	private int currentShelfIndex = 0;
	private Row currentRow = Row.TopRow;

    #region Clue-Based Data
    /// <summary>
    /// One shelf slot: an item image, a preview button that is live only for audio items, and a
    /// download button. It holds the item it shows so the owner can look it up by slot index.
    /// </summary>
    [Serializable]
    public class JournalismPuzzleShelfIcon
    {
        #region Editor Fields
        private const string DEFAULT_THUMBNAIL = "waveform1";

        [SerializeField]
        private GenericUIClickButtonCallback _downloadButton;
        [SerializeField]
        private UISprite _downloadIcon;
        [SerializeField]
        private UIButton _itemImage;
        [SerializeField]
        private GenericUIClickButtonCallback _previewButton;
        [SerializeField]
        private UISprite _previewImage;
        #endregion

        /// <summary>
        /// Null until SetData is first called. Hide leaves it unchanged, so a hidden slot still
        /// reports the item it last held.
        /// </summary>
        public JournalismPuzzleItemData data { get; private set; }
        private TweenAlpha _transitionTweenAlpha;

        /// <summary>
        /// Falls back to none when no data is set; SetIconHovered uses it to decide which row
        /// colour tints the item image.
        /// </summary>
        public JournalismPuzzlePrintAreaType DataType
        {
            get
            {
                if (data != null)
                {
                    return data.type;
                }
                else
                {
                    return JournalismPuzzlePrintAreaType.none;
                }
            }
        }

        /// <summary>
        /// Binds both buttons to the owner's handlers with the slot's ID string, which the handlers
        /// turn back into an index with int.Parse.
        /// </summary>
        public void Initialize(string ID, Action<string> previewButtonCallback, Action<string> downloadButtonCallback)
        {
            _downloadButton.RegisterCallback<string>(downloadButtonCallback, ID);
            _previewButton.RegisterCallback<string>(previewButtonCallback, ID);
        }

        /// <summary>
        /// Updates the state of the UI item
        /// </summary>
        public void SetData(JournalismPuzzleItemData paramData)
        {
            this.data = paramData;

            //item's image
            _itemImage.enabled = true;
            _itemImage.normalSprite = data.shelfThumb;
            _itemImage.GetComponent<UISprite>().type = UIBasicSprite.Type.Simple;
            _itemImage.isEnabled = true;

            //item's download button
            UIButton downloadButton = _downloadButton.GetComponent<UIButton>();
            downloadButton.isEnabled = true;

            //preview button (only available for audio stills)
            bool previewEnabled = (data.type == JournalismPuzzlePrintAreaType.audio);
            SetPreviewEnableState(previewEnabled);
        }

        /// <summary>
        /// Shows a disabled placeholder in place of the item. It does not touch the preview button
        /// or clear data.
        /// </summary>
        public void Hide()
        {
            //item's image
            _itemImage.enabled = true;
            _itemImage.normalSprite = "white_squre";
            _itemImage.GetComponent<UISprite>().type = UIBasicSprite.Type.Sliced;
            _itemImage.isEnabled = false;

            //item's download button
            UIButton downloadButton = _downloadButton.GetComponent<UIButton>();
            downloadButton.isEnabled = false;
        }

        /// <summary>
        /// Toggles both button components together.
        /// </summary>
        public bool IsInteractable
        {
            set
            {
                _previewButton.enabled = value;
                _downloadButton.enabled = value;
            }
        }

        /// <summary>
        /// Resets alpha to 1 as well, so a slot reused after a dimmed preview starts fully visible.
        /// </summary>
        private void SetPreviewEnableState(bool enabled)
        {
            _previewButton.enabled = enabled;
            _previewImage.gameObject.SetActive(enabled);
            _previewImage.alpha = 1.0f;
        }

        /// <summary>
        /// Fades the preview icon to 0.2 alpha over 1.5 seconds while its quote plays. The tween is
        /// kept so that UnhidePreviewButtonIcon can remove it.
        /// </summary>
        public void HandlePreviewButtonClicked()
        {
            _transitionTweenAlpha = TweenAlpha.Begin(_previewImage.gameObject, 1.5f, 0.2f);
        }

        /// <summary>
        /// Destroys the pending tween component first, so it cannot keep lowering alpha, and then
        /// restores full alpha. A destroyed or missing tween tests false through Unity's object
        /// bool conversion.
        /// </summary>
        public void UnhidePreviewButtonIcon()
        {
            if (_transitionTweenAlpha)
            {
                UnityEngine.GameObject.Destroy(_transitionTweenAlpha);
            }
            _previewImage.alpha = 1.0f;
        }

        /// <summary>
        /// Accessors used by the gamepad hover code to tint the slot's widgets.
        /// </summary>
        public UISprite GetSprite() { return _previewImage; }
        public UIButton GetDownloadButton() { return _downloadButton.GetComponent<UIButton>(); }
        public UISprite GetItemImage() { return _itemImage.GetComponent<UISprite>(); }
        public UISprite GetDownloadIcon() { return _downloadIcon; }
    }

    /// <summary>
    /// One print area on the page, either the quote or the image. It holds the XML items that can
    /// go there, an open-shelf button, and a neutral state, which means empty and open for a
    /// choice, versus a filled state.
    /// </summary>
    [Serializable]
    public class JournalismPuzzleNewspaperDisplay
    {
        #region Editor Fields
        [SerializeField]
        private UILabel label;
        [SerializeField]
        private UISprite sprite;
        [SerializeField]
        private GenericUIClickButtonCallback _openShelfButton;
        [SerializeField]
        private UISprite openShelfIcon;
        [SerializeField]
        private UILabel labelBody;
        /// <summary>
        /// Filled by LoadXML. The position of an item in this list is the content index compared
        /// against the correct combinations.
        /// </summary>
        public List<JournalismPuzzleItemData> items;
        #endregion //Editor Fields

        /// <summary>
        /// Found with List.IndexOf, which uses reference equality for this class, so the item
        /// passed to SetData must be an element of items or the index becomes -1.
        /// </summary>
        public int currentContentIndex { get; private set; }
        /// <summary>
        /// Placeholder body text read once in Initialize and restored each time the display returns
        /// to neutral.
        /// </summary>
        private string cachedPlaceHolderBodyText;

        /// <summary>
        /// Last item placed. It is kept through EnterNeutralState, and SetLabelBodyText reads its
        /// type, so SetData must have run before that call.
        /// </summary>
        private JournalismPuzzleItemData data;

        private Action<JournalismPuzzleNewspaperDisplay> _openShelfButtonCallback;
        private Action<string> _downloadButtonCallback;

        /// <summary>
        /// False after SetData and true after EnterNeutralState. When both displays are false, both
        /// slots are filled and the owner checks the pair.
        /// </summary>
        public bool isInNeutralState { get; private set; }

        #region Initialization
        /// <summary>
        /// Registers the open-shelf click, stores the owner's callbacks, caches the placeholder
        /// text when a body label exists, and then starts in the neutral state.
        /// </summary>
        public void Initialize(Action<JournalismPuzzleNewspaperDisplay> openShelfButtonCallback, Action<string> downloadButtonCallback)
        {            
            _openShelfButton.RegisterCallback(HandleOpenShelfButtonClicked);
            _openShelfButtonCallback = openShelfButtonCallback;
            _downloadButtonCallback = downloadButtonCallback;
            if (labelBody != null)
            {
                cachedPlaceHolderBodyText = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzle25932232");
            }
            EnterNeutralState();
        }

	    /// <summary>
	    /// Gamepad path to the same owner callback that a mouse click on the open-shelf button
	    /// reaches.
	    /// </summary>
	    public void HandleOpenShelfButtonPressed()
	    {
            if(_openShelfButtonCallback != null)
                _openShelfButtonCallback(this);
	    }

		/// <summary>
		/// Tints the open-shelf icon to show gamepad hover.
		/// </summary>
		public void SetHover(bool val)
		{
			Color color = val ? COLOR_SELECTED : COLOR_UNSELECTED;
            TweenColor.Begin(openShelfIcon.gameObject, TWEEN_DURATION, color);
		}
        #endregion

        private void HandleOpenShelfButtonClicked()
        {
            if (_openShelfButtonCallback != null)
                _openShelfButtonCallback(this);
        }

        /// <summary>
        /// Sprite items show their image; audio items type their newspaperText into the label
        /// through the owner's effect; none shows nothing. Only the matching widget is activated,
        /// and the other is hidden by the preceding EnterNeutralState.
        /// </summary>
        public void SetData(JournalismPuzzleItemData paramData, Action<UILabel, string, ETypeEffect> typeEffect)
        {
            this.data = paramData;
            switch (data.type)
            {
                case JournalismPuzzlePrintAreaType.sprite:
                    sprite.gameObject.SetActive(true);                  
                    sprite.spriteName = data.newspaperImage;                   
                    break;
                case JournalismPuzzlePrintAreaType.audio:
                    label.gameObject.SetActive(true);
                    typeEffect(label, data.newspaperText, ETypeEffect.Fast);
                    break;
            }
            currentContentIndex = items.IndexOf(this.data);
            isInNeutralState = false;
        }

        /// <summary>
        /// The null checks allow a display that has only a label or only a sprite.
        /// </summary>
        public void EnterNeutralState()
        {
            if(sprite != null)
                sprite.gameObject.SetActive(false);
            if(label != null)
                label.gameObject.SetActive(false);
            
            ResetBodyTextToOriginalText();
            UnhideOpenShelfButton();
            isInNeutralState = true;
        }

        private void ResetBodyTextToOriginalText()
        {
            if (labelBody != null)
            {
                labelBody.text = cachedPlaceHolderBodyText;
                labelBody.alpha = 1.0f;
            }
        }

        /// <summary>
        /// Acts only when the button was disabled, so repeated neutral calls do not restart the
        /// fade. The icon then fades from 0 to 1 over 0.5 seconds.
        /// </summary>
        private void UnhideOpenShelfButton()
        {
            if (_openShelfButton.enabled == false)
            {
                _openShelfButton.enabled = true;
                openShelfIcon.alpha = 0.0f;
                openShelfIcon.gameObject.SetActive(true);
                TweenAlpha.Begin(openShelfIcon.gameObject, 0.5f, 1.0f);
            }
        }

        private void HandleDownloadButtonClicked(string ID)
        {
            _downloadButtonCallback(ID);
        }

        /// <summary>
        /// Disabling the button component is what lets UnhideOpenShelfButton detect later that it
        /// has to fade the icon back in.
        /// </summary>
        public void DisableInteractivity()
        {
            _openShelfButton.enabled = false;
            openShelfIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Has an effect only when the placed item is audio and a body label exists; in the shown
        /// flow it is called on textBox when a pair succeeds.
        /// </summary>
        public void SetLabelBodyText(string text, Action<UILabel, string, ETypeEffect> typeEffect)
        {
            if (data.type == JournalismPuzzlePrintAreaType.audio && labelBody != null)
            {
                typeEffect(labelBody, text, ETypeEffect.FadeIn);
            }
        }
    }

    /// <summary>
    /// One item from the XML. type decides which fields are used: audio items use audioCue for the
    /// spoken quote and newspaperText for the label, and sprite items use newspaperImage.
    /// shelfThumb names the shelf sprite.
    /// </summary>
    [Serializable]
    public class JournalismPuzzleItemData
    {
        public JournalismPuzzlePrintAreaType type;
        public string displayedFileName;
        public string shelfThumb;
        public string audioCue;
        public string newspaperText;
        public string newspaperImage;
    }

    /// <summary>
    /// A winning pair of indices into imageBox.items and textBox.items, together with the headline,
    /// subtitle, body text, dialog cue and progression event used when that pair is published.
    /// </summary>
    [Serializable]
    public class JournalismPuzzleCorrectCombination
    {
        public string completedTitle;
        public string completedSubtitle;
        public int correctTextIndex;
        public int correctImageIndex;
        public string completionDialogCue;
        public string completionEventID;
        public string completedBodyText;
    }

    /// <summary>
    /// Dialog cue names that differ between puzzle instances, loaded from the XML.
    /// </summary>
    [Serializable]
    public class InstanceSpecificDialogCues
    {
        public string preIntroCue;
        public string givePlayerCreditCue;
        public string finalCompletionCueFirstPuzzle;
        public string finalCompletionCueSecondPuzzle;
    }
    #endregion

    #region Query Properties
    /// <summary>
    /// Built on each read, so it reflects the current xmlFileName and localization.
    /// </summary>
    private string XMLFileDirectory
    {
        get{ return LocalizationManager.GetLocalizedVersionOfFileDirectory(XML_FILE_DIRECTORY + xmlFileName); }
    }
    #endregion

    #region XML Parse
    /// <summary>
    /// Any missing resource, missing element, non-numeric index or unknown type name ends in an
    /// exception, because the code reads values without null checks and uses int.Parse and
    /// Enum.Parse.
    /// </summary>
    public void LoadXML()
    {
        TextAsset xmlTextAsset = (TextAsset)Resources.Load(XMLFileDirectory);

        XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
        xmlDoc.LoadXml(xmlTextAsset.text); // load the file.

        dialogCueSheetName = xmlDoc[DOCUMENT_ELEMENT][XMLNODEENTRY_DIALOG_CUE_SHEET_NAME].InnerText;

        // Cleared first so that a second load does not append duplicates.
        correctCombinations.Clear();
        // Every child node counts as a combination, so each child of correctCombinations,
        // including an XML comment, needs all the combination fields.
        foreach (XmlNode combo in xmlDoc[DOCUMENT_ELEMENT][XMLNODEENTRY_CORRECT_COMBINATIONS].ChildNodes)
        {
            JournalismPuzzleCorrectCombination correctCombination = new JournalismPuzzleCorrectCombination();
            correctCombination.completedTitle           = combo[XMLNODEENTRY_COMPLETED_TITLE].InnerText;
            correctCombination.completedSubtitle        = combo[XMLNODEENTRY_COMPLETED_SUBTITLE].InnerText;
            correctCombination.correctImageIndex        = int.Parse(combo[XMLNODEENTRY_CORRECT_IMAGE_INDEX].InnerText);
            correctCombination.correctTextIndex         = int.Parse(combo[XMLNODEENTRY_CORRECT_TEXT_INDEX].InnerText);
            correctCombination.completionDialogCue      = combo[XMLNODEENTRY_COMPLETION_DIALOG_CUE].InnerText;
            correctCombination.completionEventID        = combo[XMLNODEENTRY_COMPLETION_EVENT_ID].InnerText;
            correctCombination.completedBodyText        = combo[XMLNODEENTRY_COMPLETED_BODY_TEXT].InnerText;
            correctCombinations.Add(correctCombination);
        }

        XmlNode instanceSpecificCuesNode = xmlDoc[DOCUMENT_ELEMENT][XMLNODEENTRY_INSTANCE_SPECIFIC_CUES];
        instanceSpecificCues = new InstanceSpecificDialogCues();
        instanceSpecificCues.givePlayerCreditCue = instanceSpecificCuesNode[XMLNODEENTRY_GIVE_PLAYER_CREDIT_CUE].InnerText;
        instanceSpecificCues.preIntroCue = instanceSpecificCuesNode[XMLNODEENTRY_PRE_INTRO_CUE].InnerText;
        instanceSpecificCues.finalCompletionCueFirstPuzzle = instanceSpecificCuesNode[XMLNODEENTRY_FINAL_COMPLETION_CUE_FIRST_PUZZLE].InnerText;
        instanceSpecificCues.finalCompletionCueSecondPuzzle = instanceSpecificCuesNode[XMLNODEENTRY_FINAL_COMPLETION_CUE_SECOND_PUZZLE].InnerText;

        // Shared parser for the two item lists. It captures xmlDoc, empties the target display's
        // list, and appends one item per child in document order, except children named
        // correctIndex.
        Action<JournalismPuzzleNewspaperDisplay, string> parseItemNodesFromDocumentNode = (display, nodeName) =>
        {
            display.items.Clear();
            foreach (XmlNode item in xmlDoc[DOCUMENT_ELEMENT][nodeName].ChildNodes)
            {
                if (item.Name != XMLNODEENTRY_CORRECT_INDEX)
                {
                    JournalismPuzzleItemData itemData = new JournalismPuzzleItemData();
                    // Enum.Parse is case-sensitive here, so the type text must be exactly audio,
                    // sprite or none.
                    itemData.type = (JournalismPuzzlePrintAreaType)Enum.Parse(typeof(JournalismPuzzlePrintAreaType), item[XMLNODEENTRY_TYPE].InnerText);
                    itemData.displayedFileName = item[XMLNODEENTRY_DISPLAYED_FILE_NAME].InnerText;
                    itemData.shelfThumb = item[XMLNODEENTRY_SHELF_THUMB].InnerText;
                    itemData.audioCue = item[XMLNODEENTRY_AUDIO_CUE].InnerText;
                    itemData.newspaperText = item[XMLNODEENTRY_NEWSPAPER_TEXT].InnerText;
                    itemData.newspaperImage = item[XMLNODEENTRY_NEWSPAPER_IMAGE].InnerText;

                    display.items.Add(itemData);
                }
            }
        };

        parseItemNodesFromDocumentNode(textBox, XMLNODEENTRY_PRINT_ITEMS);
        parseItemNodesFromDocumentNode(imageBox, XMLNODEENTRY_IMAGE_ITEMS);
    }
    #endregion

    #region Initialization

    /// <summary>
    /// Only stores its arguments; Start does the loading, so this must run before Start.
    /// </summary>
    public override void Initialize(string paramXMLFileName, System.Action paramCompletionCallback)
    {
        this.xmlFileName = paramXMLFileName;
        this.completionCallback = paramCompletionCallback;
    }

    /// <summary>
    /// Start has ordering needs: LoadXML must come before RequestCueSheet and StartIntroSounds,
    /// which use the cue sheet name and the cues it loads. The shelves also start disabled until
    /// the intro dialog ends.
    /// </summary>
    void Start()
    {
        hasAttemptedCurrentPuzzleAlready = false;
        // Switches the network UI into menu mode and hides its bar; Close undoes this when the
        // puzzle ends.
        this.TransitionNetworkState(); //organic rooted SD-3654
        LoadXML();

        //populate the shelf icons on the right side of each newspaper icon after an XML file is loaded
        for (int index = 0; index < currentShelfItems.Length; ++index)
        {
            // Each slot's ID is its array index as text, which the click handlers parse back.
            currentShelfItems[index].Initialize(index.ToString(), PreviewButtonClicked, DownloadButtonClicked);
        }

		//SD-3212: setup publish and cancel buttons here so we can utilize the hardcoded localization methods
        publishButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzle53720216");
		publishButton.RegisterCallback(HandlePublishButtonClicked);
        cancelButtonLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzle51776760");
		cancelButton.RegisterCallback(HandleCancelButtonClicked);
        volumeNumberLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzle92770304");
        dateLabel.text = HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzle67700288");

        //initialize and start the shelf items
        this.InitializeShelves();

        //this should already be set in editor, but just incase we have an object that doesn't have this assigned in context menu
        closeShelfButton.RegisterCallback(this.CloseShelfButtonClicked);

        //clear author line - this only gets set if the player chooses to submit the puzzle solution as themselves
        authorLabel.text = string.Empty;

        //this starts out inactive - appears when you click an icon
        shelfRoot.gameObject.SetActive(false);

        // This is because the top right corner selection puzzle.png button keeps this open after the shelf is collapsed, disabling controls
        shelfRoot.gameObject.AddComponent<JournalismPuzzleShelf>();

        //hide titles initially
        ClearTitles();

        //Request audio cues for this puzzle
        DialogManager.RequestCueSheet(this.dialogCueSheetName);
        CueSheetManager.RequestCueSheet(MUSIC_CUESHEET);
        CueSheetManager.RequestCueSheet(MORNING_BELL_CUESHEET);

        this.currentState = State.Intro;
        this.StartIntroSounds();

		creditPromptUI.gameObject.SetActive(false);

        // The direct call applies the current mode at once; if gamepad mode is already on, it runs
        // InitializeGamepad.
        InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChange;
        OnGamepadModeChange(InGameOptions.Instance.GamepadMode);

        if (GamepadButtonGroup != null)
            GamepadButtonGroup.SetActive(false);

        // Cached options take priority; otherwise the default subtitle setting is used.
        if (GlobalSingletonWrapper<GlobalAppController>.Instance.HasCachedGameOptionsSaveData)
		{
			this.userWantsSubtitles = GlobalSingletonWrapper<GlobalAppController>.Instance.CachedGameOptionsSaveData.IsSubtitlesOn;
		}
		else
			this.userWantsSubtitles = GameOptionsSaveData.IsSubtitlesOn_DefaultValue;
    }

    /// <summary>
    /// Each singleton is checked for null, so the puzzle also runs when no network UI exists.
    /// </summary>
    private void TransitionNetworkState()
    {
        //organic rooted SD-3654
        if (NetworkMode.Instance != null)
        {
            NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Menu);
            NetworkMode.Instance.Transition(NetworkMode.State.MENU);
        }
        if (UINetworkBar.Instance != null)
        {
            UINetworkBar.Instance.SetNetworkBarPanelActive(false);
        }
    }

    /// <summary>
    /// Music and the start sound begin, then two cues are queued on mattieVoice; Update ends the
    /// Intro state only after mattieVoice stops talking.
    /// </summary>
    private void StartIntroSounds()
    {
        AudioCuePlayer.PlayAudioCue(MUSIC_CUESHEET, MUSIC_AUDIOCUE, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_Start");
        this.PlayMattieDialog(instanceSpecificCues.preIntroCue);
        this.PlayMattieDialog(GetAppropriatePostIntroCue());
    }

    /// <summary>
    /// Stops any quote first so a quote and the character's line do not overlap, and then queues
    /// the cue rather than replacing current speech.
    /// </summary>
    private void PlayMattieDialog(string audioCue)
    {
        quoteVoice.StopDialog(true);
        mattieVoice.EnqueueDialog(this.dialogCueSheetName, audioCue);
    }

    /// <summary>
    /// Starts the quote with a sound effect on quoteVoice, leaving mattieVoice untouched; callers
    /// stop that voice themselves.
    /// </summary>
    private void PlayQuote(string audioCue)
    {
        this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_PlayQuote");
        quoteVoice.PlayDialog(this.dialogCueSheetName, audioCue, true);
    }

    private void StopAllDialog()
    {
        mattieVoice.StopDialog(true);
        quoteVoice.StopDialog(true);
    }

    /// <summary>
    /// The progression call checks this ID and marks it triggered. A false result selects the first
    /// intro line and a true result selects the second.
    /// </summary>
    private string GetAppropriatePostIntroCue()
    {
        string audioCue;
		 if (!GlobalSingletonWrapper<ProgressionMgr>.Instance.CheckAndSetIDToTriggered("CH3_OBJ_JournalismPuzzle_FirstIntroCompleted"))
            audioCue = "VO_PUZ_GuardCase_Mattie_TemplateIntro01";
        else
            audioCue = "VO_PUZ_GuardCase_Mattie_TemplateIntro02";
        return audioCue;
    }
    #endregion

    /// <summary>
    /// Selects the instance's cue for a later puzzle when any journalism puzzle has been completed
    /// before, and the first-puzzle cue otherwise.
    /// </summary>
    private string GetAppropriateFinalCompletionCue()
    {
        string audioCue;
        if (ProgressionDatabase.HasEverCompletedJournalismPuzzle())
            audioCue =instanceSpecificCues.finalCompletionCueSecondPuzzle;
        else
            audioCue = instanceSpecificCues.finalCompletionCueFirstPuzzle;
        return audioCue;
    }

    #region Game Loop
    /// <summary>
    /// State steps that wait on dialog advance here on the first frame mattieVoice is silent:
    /// Intro, PuzzleFailed, PuzzleSuccess, ExplainSigning and Outro. PuzzleIdle, PuzzleSelection,
    /// PublishPrompt and SigningPrompt change only through input handlers.
    /// </summary>
    void Update()
    {
        if (!mattieVoice.IsTalking)
        {
            switch (currentState)
            {
                case State.Intro:
                    this.EndIntro();
                    break;
                case State.PuzzleFailed:
                    this.EndPuzzleFail();
                    break;
                case State.PuzzleSuccess:
                    this.BeginPublishPrompt();
                    break;
                case State.ExplainSigning:
                    this.BeginSigningPrompt();
                    break;
                case State.Outro:
                    this.Complete();
                    break;
                default:
                    break;
            }
        }
        if (InGameOptions.Instance.GamepadMode)
        {
            //gamepad handling
            this.UpdateGamepadSelection();
        }

        // Each frame with the shelf open restores the preview icons once the quote has finished.
        if (currentState == State.PuzzleSelection)
        {
            UpdateShelfPreviewButtonIcons();
        }
    }
    #endregion

	/// <summary>
	/// Acts only on a real change. It shows the select, cancel and move prompts for the new mode;
	/// in PreviewMode the move prompt shows only while both displays are neutral. Inactive only
	/// stores the value.
	/// </summary>
	private GamepadPuzzleState GpsState
	{
		set
		{
			if (value != gpsState)
			{
				switch (value)
				{
				case GamepadPuzzleState.PreviewMode:
					gamepadCancelLabel.enabled = false;
					gamepadCancelSprite.gameObject.SetActive(false);
					gamepadSelectLabel.enabled = true;
					gamepadSelectSprite.gameObject.SetActive(true);
					gamepadMoveLabel.enabled = this.textBox.isInNeutralState && this.imageBox.isInNeutralState;
					gamepadMoveSprite.gameObject.SetActive(this.textBox.isInNeutralState && this.imageBox.isInNeutralState);
				break;
				case GamepadPuzzleState.InputMode:
					gamepadCancelLabel.enabled = true;
					gamepadCancelSprite.gameObject.SetActive(true);
					gamepadSelectLabel.enabled = true;
					gamepadSelectSprite.gameObject.SetActive(true);
					gamepadMoveLabel.enabled = true;
					gamepadMoveSprite.gameObject.SetActive(true);
				break;
				case GamepadPuzzleState.PublishMode:
					gamepadCancelLabel.enabled = false;
					gamepadCancelSprite.gameObject.SetActive(false);
					gamepadSelectLabel.enabled = true;
					gamepadSelectSprite.gameObject.SetActive(true);
					gamepadMoveLabel.enabled = true;
					gamepadMoveSprite.gameObject.SetActive(true);
				break;
                case GamepadPuzzleState.SigningMode:
					gamepadCancelLabel.enabled = false;
					gamepadCancelSprite.gameObject.SetActive(false);
					gamepadSelectLabel.enabled = true;
					gamepadSelectSprite.gameObject.SetActive(true);
					gamepadMoveLabel.enabled = true;
					gamepadMoveSprite.gameObject.SetActive(true);
				break;
				default:
				break;
				}
				gpsState = value;
			}
		}
	}

	/// <summary>
	/// One-time gamepad setup: it starts in PreviewMode hovering textBox, applies hover colours to
	/// all slots at once, records the original publish and credit colours, and dims every button
	/// but the first.
	/// </summary>
	private void InitializeGamepad()
	{
		this.GpsState = GamepadPuzzleState.PreviewMode;
        hope = RewiredWrapper.Hope;
        if(this.textBox != null)
		{
			this.currentDisplay = this.textBox;
            this.currentDisplay.SetHover(true);
		}
        if (this.imageBox != null)
            this.imageBox.SetHover(false);
        for(int iter = 0; iter < currentShelfItems.Length; ++iter)
		{
            this.SetIconHovered(currentShelfItems[iter], iter == currentShelfIndex, currentRow, true);
		}
        publishColors = new List<Color>();

        for (int index = 0; index < this.publishButtons.Count; index++)
        {
            // Each button's original colour is stored before dimming, so PublishMode can restore
            // the selected button exactly.
            publishColors.Add(this.publishButtons[index].color);
            if (index != 0)
                this.publishButtons[index].color /= publishColorFactor;
        }
        creditColors = new List<Color>();

        for (int index = 0; index < this.creditButtons.Count; index++)
        {
            creditColors.Add(this.creditButtons[index].color);
            if (index != 0)
                this.creditButtons[index].color /= creditColorFactor;
        }
    }

	/// <summary>
	/// The mouse-only close button is hidden in gamepad mode. Setup runs only while hope is still
	/// null, so switching modes back and forth does not redo it.
	/// </summary>
	private void OnGamepadModeChange(bool gamepadMode)
	{
        if(closeShelfButton != null)
		    closeShelfButton.gameObject.SetActive(!gamepadMode);
		if (gamepadMode && hope == null)
		{
			this.InitializeGamepad();
		}
	}

    /// <summary>
    /// immediate sets the colour directly for initial layout; otherwise the colour tweens over
    /// TWEEN_DURATION.
    /// </summary>
    private void TweenWidgetColor(UIWidget widget, Color color, bool immediate = false)
    {
        if (widget != null)
        {
            if (immediate)
                widget.color = color;
            else
                TweenColor.Begin(widget.gameObject, JournalismPuzzle.TWEEN_DURATION, color);
        }
    }

	/// <summary>
	/// The row decides which widget lights: TopRow brightens the preview sprite and BottomRow the
	/// download icon, while Row.Neither leaves both grey. The item image follows the sprite for
	/// audio items and the download icon for other items, so a hovered audio slot on TopRow shows a
	/// white sprite, a grey download icon and a white image.
	/// </summary>
	private void SetIconHovered(JournalismPuzzleShelfIcon icon, bool hovered, Row row, bool immediate = false)
	{
        if (icon != null)
        {
            Color spriteColor = (row == Row.TopRow && hovered ? JournalismPuzzle.COLOR_SELECTED : JournalismPuzzle.COLOR_UNSELECTED);
            Color downloadColor = (row == Row.BottomRow && hovered ? JournalismPuzzle.COLOR_SELECTED : JournalismPuzzle.COLOR_UNSELECTED);
            TweenWidgetColor(icon.GetSprite(), spriteColor, immediate);
            TweenWidgetColor(icon.GetDownloadIcon(), downloadColor, immediate);
            Color itemColor = (icon.DataType == JournalismPuzzlePrintAreaType.audio ? spriteColor : downloadColor);
            TweenWidgetColor(icon.GetItemImage(), itemColor, immediate);
        }
	}

	private void UpdateGamepadSelection()
	{
		// show button prompts
		if (GamepadButtonGroup != null)
		{
			// With subtitles on, the prompts hide while either voice talks; with them off, they
			// hide only during Intro and Outro. The activeSelf comparison avoids calling SetActive
			// every frame.
			if (userWantsSubtitles)
			{
				if (GamepadButtonGroup.activeSelf != (!mattieVoice.IsTalking && !quoteVoice.IsTalking && InGameOptions.Instance.GamepadMode))
				{
					GamepadButtonGroup.SetActive((!mattieVoice.IsTalking && !quoteVoice.IsTalking && InGameOptions.Instance.GamepadMode));
				}
			}
			else
			{
				if (GamepadButtonGroup.activeSelf != (currentState != State.Intro && currentState != State.Outro && InGameOptions.Instance.GamepadMode))
				{
					GamepadButtonGroup.SetActive(currentState != State.Intro && currentState != State.Outro && InGameOptions.Instance.GamepadMode);
				}
			}
		}
        // Input is ignored during these states and while mattieVoice talks, so presses made during
        // dialog are dropped, not queued.
        if (currentState == State.Intro || currentState == State.Outro || currentState == State.ExplainSigning || mattieVoice.IsTalking)
        {
            return;
        }

		// Axis mapping: positive SelectX counts as up, negative as down, positive SelectY as right
		// and negative as left.
		bool up = hope.RepeatingButtonPressEx("SelectX");
		bool down = hope.RepeatingNegativeButtonPressEx("SelectX");
		bool right = hope.RepeatingButtonPressEx("SelectY");
		bool left = hope.RepeatingNegativeButtonPressEx("SelectY");

		bool confirm = hope.GetButtonDown("Confirm");
		bool cancel = hope.GetButtonDown("Cancel");
		switch (gpsState)
		{
		    // Confirm opens the shelf through the same callback a click uses and resets the cursor
		    // to slot 0. The image display starts on the download row, because image items have no
		    // preview, and the text display starts on the preview row.
		    case GamepadPuzzleState.PreviewMode:
		        if (confirm)
		        {
		            this.GpsState = GamepadPuzzleState.InputMode;
		            this.currentDisplay.HandleOpenShelfButtonPressed();
					currentShelfIndex = 0;
					UIWidget spriteObject = null;
					if (this.currentDisplay == imageBox)
					{
						currentRow = Row.BottomRow;
						spriteObject = this.currentShelfItems[currentShelfIndex].GetDownloadIcon();
					}
					else
					{
						currentRow = Row.TopRow;
						spriteObject = this.currentShelfItems[currentShelfIndex].GetSprite();
					}
					for(int iter = 0; iter < currentShelfItems.Length; ++iter)
					{
						if(currentShelfIndex != iter)
							this.SetIconHovered(this.currentShelfItems[iter], false, Row.TopRow, true);
					}
					this.SetIconHovered(this.currentShelfItems[currentShelfIndex], true, currentRow, false);
                    this.TweenWidgetColor(spriteObject, JournalismPuzzle.COLOR_SELECTED);
		        }
		        else if (down || up)
		        {
					this.SwapPreviewSelection();
		        }
		        break;

		    // Only the text display allows moving between rows: right goes from download to
		    // preview and left from preview to download. The break ends handling for that frame.
		    case GamepadPuzzleState.InputMode:
				if (currentRow == Row.BottomRow)
				{
					//Download
					if (right && currentDisplay == this.textBox)
					{
						currentRow = Row.TopRow;
						this.SetIconHovered(currentShelfItems[currentShelfIndex], true, currentRow, false);
						break;
					}
				}
				else
				{
					if (left && currentDisplay == this.textBox)
					{
						currentRow = Row.BottomRow;
                        this.SetIconHovered(currentShelfItems[currentShelfIndex], true, currentRow, false);
						break;
					}
				}
				// Up moves to the next slot and down to the previous one, both wrapping within the
				// current display's item count.
				if (up)
				{
					//Move right in shelf
                    this.SelectNextShelfIcon(currentRow);
				}
				else if (down)
				{
					//Move left in shelf
                    this.SelectPreviousShelfIcon(currentRow);
				}
				else if (confirm)
				{
					// Downloading fills the display. If both slots are now filled,
					// HandleSelectionsMade has set PuzzleFailed or PuzzleSuccess, so the cursor
					// stays in preview after a failure or moves to the publish buttons after a
					// success; input stays blocked until that dialog ends. With one slot filled,
					// the hover moves to the empty display.
					if (currentRow == Row.BottomRow)
					{
						//Download
                        this.SetIconHovered(currentShelfItems[currentShelfIndex], false, currentRow, false);
						DownloadButtonClicked(currentShelfIndex.ToString());
						GpsState = GamepadPuzzleState.PreviewMode;
						currentShelfIndex = 0;
						currentDisplay.DisableInteractivity();
						if (!textBox.isInNeutralState && !imageBox.isInNeutralState)
						{
							if (currentState == State.PuzzleFailed)
								GpsState = GamepadPuzzleState.PreviewMode;
							else
								this.GpsState = GamepadPuzzleState.PublishMode;
						}
						else
						{
							SwapPreviewSelection();
						}
					}
					else if (currentRow == Row.TopRow)
					{
						//Preview
						this.PreviewButtonPressed(currentShelfIndex.ToString());
					}
				}
				else if (cancel)
				{
					GpsState = GamepadPuzzleState.PreviewMode;
					for(int iter = 0; iter < currentShelfItems.Length; ++iter)
					{
						this.SetIconHovered(this.currentShelfItems[iter], false, Row.Neither, false);
					}
					this.CloseShelf();
				}
		        break;

		    // Up or down restores the stored colour of the newly selected button and dims the
		    // other. From index 0, for example, button 0 is divided by 2, the index becomes 1, and
		    // button 1 gets its original colour back.
		    case GamepadPuzzleState.PublishMode:
		        if (down || up)
		        {
		            this.publishButtons[publishIndex].color = this.publishColors[publishIndex] / publishColorFactor;
		            publishIndex = (publishIndex + 1) % 2;
		            this.publishButtons[publishIndex].color = this.publishColors[this.publishIndex];
		        }
		        if (confirm)
		        {
		            // Publishing is handled only in PublishPrompt, and it moves the cursor to the
		            // credit buttons; cancelling resets the cursor to the text display and reopens
		            // both slots.
		            if (publishIndex == 0)
		            {
                        this.GpsState = GamepadPuzzleState.SigningMode;
		                this.HandlePublishButtonClicked();
		            }
		            else
		            {
                        currentShelfIndex = 0;
						currentDisplay = this.textBox;
		                this.CancelPublish();
						GpsState = GamepadPuzzleState.PreviewMode;
		            }
		        }
		        break;

            // Reached during SigningPrompt, because ExplainSigning is blocked above. The toggle
            // and dimming work like PublishMode, and confirm credits the player or the other
            // author and closes the prompt.
            case GamepadPuzzleState.SigningMode:
                if (down || up)
                {
                    this.creditButtons[creditIndex].color = creditColors[creditIndex] / creditColorFactor;
                    creditIndex = (creditIndex + 1) % 2;
                    this.creditButtons[creditIndex].color = creditColors[creditIndex];
                }
                if (confirm)
                {
                    if (creditIndex == 0)
                    {
                        AuthorToUser();
                        creditPromptUI.CloseCreditPrompt();
                    }
                    else
                    {

                        AuthorToMattie();
                        creditPromptUI.CloseCreditPrompt();
                    }
                }
                break;

            default:
		        break;
		}
	}

	/// <summary>
	/// Moves the hover to the other display only if that display is neutral, so swapping never
	/// lands on a filled slot.
	/// </summary>
	private void SwapPreviewSelection()
	{
		if (currentDisplay == textBox)
		{
            if (imageBox.isInNeutralState)
			{
				currentDisplay = imageBox;
				imageBox.SetHover(true);
				textBox.SetHover(false);
			}
		}
		else
		{
            if (textBox.isInNeutralState)
			{
				currentDisplay = textBox;
				textBox.SetHover(true);
				imageBox.SetHover(false);
			}
		}
	}

	/// <summary>
	/// Wraps to 0 at the current display's item count. With 3 items, index 2 steps to 3 and then
	/// back to 0. The item count must not exceed the number of shelf slots, or the slot lookup goes
	/// out of range.
	/// </summary>
	private void SelectNextShelfIcon(Row row)
	{
		int previousShelfIndex = currentShelfIndex++;
		if (currentDisplay == this.imageBox)
		{
			if(currentShelfIndex == imageBox.items.Count)
				currentShelfIndex = 0;
		}
		else if(currentDisplay == this.textBox)
		{
			if(currentShelfIndex == textBox.items.Count)
				currentShelfIndex = 0;
		}
		this.SetIconHovered(currentShelfItems[previousShelfIndex], false, row, false);
        this.SetIconHovered(currentShelfItems[currentShelfIndex], true, row, false);
	}

	/// <summary>
	/// Wraps -1 to the last item. With 3 items, index 0 becomes -1 and then 2.
	/// </summary>
	private void SelectPreviousShelfIcon(Row row)
	{
		int previousShelfIndex = currentShelfIndex--;
		if (currentDisplay == this.imageBox)
		{
			if (currentShelfIndex == -1)
				currentShelfIndex = imageBox.items.Count - 1;
		}
		else if(currentDisplay == this.textBox)
		{
			if (currentShelfIndex == -1)
				currentShelfIndex = textBox.items.Count - 1;
		}
		this.SetIconHovered(currentShelfItems[previousShelfIndex], false, row, false);
        this.SetIconHovered(currentShelfItems[currentShelfIndex], true, row, false);
	}

    /// <summary>
    /// Undoes the dimming from HandlePreviewButtonClicked on every slot as soon as quoteVoice
    /// stops.
    /// </summary>
    private void UpdateShelfPreviewButtonIcons()
    {
        if (!quoteVoice.IsTalking)
        {
            for (int iter = 0; iter < currentShelfItems.Length; ++iter)
            {
                currentShelfItems[iter].UnhidePreviewButtonIcon();
            }
        }
    }

    #region State Machine
    /// <summary>
    /// Runs once the intro dialog has finished: both displays open in the neutral state and the
    /// puzzle waits for a click.
    /// </summary>
    private void EndIntro()
    {
        this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_Select");

        SetShelvesActive(true);
        currentState = State.PuzzleIdle;
    }

    /// <summary>
    /// Gamepad path for previews. A slot without data is ignored, and only audio items stop the
    /// character's dialog, play the quote and dim this slot's preview icon while restoring the
    /// others.
    /// </summary>
    public void PreviewButtonPressed(string id)
    {
        int indexClicked = int.Parse(id);
        JournalismPuzzleShelfIcon pressedThumbnail = this.currentShelfItems[indexClicked];
        JournalismPuzzleItemData itemData = pressedThumbnail.data;

        if (itemData == null)
        {
            return;
        }

        switch (itemData.type)
        {
            case JournalismPuzzlePrintAreaType.audio:
                mattieVoice.StopDialog(true);
                this.PlayQuote(itemData.audioCue);
                this.SetPreviewButtonStates(indexClicked);
                break;
        }
    }
    /// <summary>
    /// Mouse path registered on each slot's preview button; it works like PreviewButtonPressed but
    /// reads data without a null check.
    /// </summary>
    private void PreviewButtonClicked(string id)
    {
        UnityEngine.Debug.Log("PreviewButtonClicked");
        int indexClicked = int.Parse(id);
        JournalismPuzzleShelfIcon pressedThumbnail = this.currentShelfItems[indexClicked];
        JournalismPuzzleItemData itemData = pressedThumbnail.data;
        switch (itemData.type)
        {
            case JournalismPuzzlePrintAreaType.audio:
                mattieVoice.StopDialog(true);
                this.PlayQuote(itemData.audioCue);
                this.SetPreviewButtonStates(indexClicked);
                break;
        }
    }

    /// <summary>
    /// Dims only the clicked slot's preview icon and restores every other slot, so one icon at most
    /// shows as playing.
    /// </summary>
    private void SetPreviewButtonStates(int clickedThumbIndex)
    {
        for(int index = 0; index < currentShelfItems.Length; ++index)
        {
            if (index == clickedThumbIndex)
            {
                currentShelfItems[index].HandlePreviewButtonClicked();
            }
            else
            {
                currentShelfItems[index].UnhidePreviewButtonIcon();
            }
        }
    }

    /// <summary>
    /// Clicks open the shelf only from PuzzleIdle, so clicks during dialog, prompts or an open
    /// shelf do nothing.
    /// </summary>
    private void PrintAreaClicked(JournalismPuzzleNewspaperDisplay display)
    {
        if(currentState == State.PuzzleIdle)
        {
            this.OpenSelectionWindow(display);
        }
    }

    /// <summary>
    /// The first explanation for each display plays only before any selection and only while its
    /// progression ID has not yet triggered. The arrow points to the display being filled, and slot
    /// i shows items[i] while surplus slots are hidden; with 4 slots and 3 items, for example, slot
    /// 3 is hidden.
    /// </summary>
    private void OpenSelectionWindow(JournalismPuzzleNewspaperDisplay display)
    {
        //open window
        currentState = State.PuzzleSelection;
        this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_PopUp");
        shelfRoot.gameObject.SetActive(true);

        // fill shelf with icons
        currentlySelectedDisplay = display;

        if (currentlySelectedDisplay == imageBox)
        {
            if (!madeFirstSelection && !GlobalSingletonWrapper<ProgressionMgr>.Instance.CheckAndSetIDToTriggered("CH3_OBJ_JournalismPuzzle_ImageExplained"))
            {
                quoteVoice.StopDialog(true);
                this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_TemplateImage01");
            }
            // Turn on the Right Arrow
            shelfRightArrow.gameObject.SetActive(true);
            shelfLeftArrow.gameObject.SetActive(false);
        }               
        else if (currentlySelectedDisplay == textBox)
        {
            if (!madeFirstSelection && !GlobalSingletonWrapper<ProgressionMgr>.Instance.CheckAndSetIDToTriggered("CH3_OBJ_JournalismPuzzle_QuoteExplained"))
            {
                quoteVoice.StopDialog(true);
                this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_TemplateQuote01");
            }
            // Turn on the Left Arrow
            shelfLeftArrow.gameObject.SetActive(true);
            shelfRightArrow.gameObject.SetActive(false);
        }
            
        for (int iter = 0; iter < this.currentShelfItems.Length; ++iter)
        {
            if (iter < display.items.Count)
            {
                currentShelfItems[iter].SetData(display.items[iter]);
            }
            else
            {
                currentShelfItems[iter].Hide();
            }
        }
    }

    #region Titles
    /// <summary>
    /// Also hides the publish and cancel buttons, so no stale prompt remains after titles are
    /// cleared.
    /// </summary>
    private void ClearTitles()
    {
        this.titleLabel.text = string.Empty;
        this.titleLabel.gameObject.SetActive(false);
        this.subtitleLabel.text = string.Empty;
        this.subtitleLabel.gameObject.SetActive(false);

		this.ShowPublishPrompt(false);
    }
    #endregion

    /// <summary>
    /// Runs after the wrong-answer line: both displays return to neutral, which clears their
    /// content, and the puzzle goes back to idle.
    /// </summary>
    private void EndPuzzleFail()
    {

        SetShelvesActive(true);
        currentState = State.PuzzleIdle;
        this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_Select");
    }

	/// <summary>
	/// Runs after the confirm-publish line ends and shows the publish and cancel buttons.
	/// </summary>
	private void BeginPublishPrompt()
	{
        this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_PublishPopUp");
		currentState = State.PublishPrompt;
		this.ShowPublishPrompt(true);
	}

    /// <summary>
    /// Unity destroys the object at the end of the frame, so the callback still runs on a live
    /// object after Close.
    /// </summary>
    private void Complete()
    {
        this.Close();

        if (this.completionCallback != null)
        {
            this.completionCallback();
        }
    }

    /// <summary>
    /// With a player name, the credit prompt opens and waits for a choice; without one, authorship
    /// goes to the other author along with that dialog.
    /// </summary>
    private void BeginSigningPrompt()
    {
        currentState = State.SigningPrompt;
        string localPlayerName;
        if (this.TryGetPlayerName(out localPlayerName))
		{
			creditPromptUI.gameObject.SetActive(true);
			creditPromptUI.LaunchCreditPrompt(localPlayerName, AuthorToUser, AuthorToMattie);
		}
		else
		{
			AuthorToMattie();
		}
    }

    private bool CanGetplayerName()
    {
        string localPlayerName;
        return this.TryGetPlayerName(out localPlayerName);
    }

    /// <summary>
    /// A null or empty display name from the bridge counts as no name.
    /// </summary>
    private bool TryGetPlayerName(out string playerName)
    {
        playerName = GooglePlayGamesBridge.playerDisplayName;
        return !string.IsNullOrEmpty(playerName);
    }

    /// <summary>
    /// Marks the authorship event, types the player's name, and queues two lines before BeginOutro
    /// queues two more; Update completes the puzzle only after all of them finish.
    /// </summary>
    private void AuthorToUser()
    {
        GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered("EID_POI_EP3_SCAN_Morning_Bell_Online_PlayerAuthorship");
        string localPlayerName;
        this.TryGetPlayerName(out localPlayerName);
		TypeEffect(this.authorLabel, localPlayerName, ETypeEffect.Slow);
		this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_PublishPlayerCredit");
		this.PlayMattieDialog(this.instanceSpecificCues.givePlayerCreditCue);
		BeginOutro();
	}

	private void AuthorToMattie()
	{
        AuthorToMattie(true);
    }

    /// <summary>
    /// When playDialog is false, as in publishing without a player name, the stop and the credit
    /// line are skipped, but the author text and the outro still happen.
    /// </summary>
    private void AuthorToMattie(bool playDialog)
    {
        TypeEffect(this.authorLabel, HardcodedLocalizedTextManager.getLocalizedString("JournalismPuzzle57011264"), ETypeEffect.Slow);
        if (playDialog)
        {
            this.StopAllDialog();
            this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_MattieCredit");
        }
        this.BeginOutro();
    }

    /// <summary>
    /// Acts only while the shelf is open. CloseShelf sets the state to PuzzleIdle before the
    /// display is filled, and HandleSelectionsMade may then replace that state with success or
    /// failure.
    /// </summary>
    private void DownloadButtonClicked(string id)
    {
        if (currentState == State.PuzzleSelection)
        {
            this.mattieVoice.StopDialog(true);
            this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_Select");

            CloseShelf();
            ClearTitles();

            int indexClicked = int.Parse(id);
            // The slot is hidden but keeps its data, which CommentOnSelection reads for the image
            // case.
            currentShelfItems[indexClicked].Hide();
            this.currentlySelectedDisplay.SetData(currentlySelectedDisplay.items[indexClicked], TypeEffect);

            if (!imageBox.isInNeutralState && !textBox.isInNeutralState)
            {
                HandleSelectionsMade();
            }
            else
            {
                this.HandleOneSelectionMade(indexClicked);
            }
        }
    }

    /// <summary>
    /// After a single filled slot, a comment plays, further first-open explanations are suppressed,
    /// and the puzzle returns to idle.
    /// </summary>
    private void HandleOneSelectionMade(int downloadedShelfItemNumber)
    {
        this.CommentOnSelection(downloadedShelfItemNumber);
        this.madeFirstSelection = true;
        currentState = State.PuzzleIdle;
    }

    /// <summary>
    /// After a quote is placed, an image explanation plays if the image hint has not triggered.
    /// After an image is placed, the quote explanation plays if that hint has not triggered;
    /// otherwise the slot's audioCue plays, taken from the shelf slot still holding the just-placed
    /// item.
    /// </summary>
    private void CommentOnSelection(int downloadedShelfItemNumber)
    {
        if (this.currentlySelectedDisplay == this.textBox)
        {
            if (!madeFirstSelection && !GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("CH3_OBJ_JournalismPuzzle_ImageExplained"))
            {
                this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_TemplateImage02");
            }
        }
        else if (this.currentlySelectedDisplay == this.imageBox)
        {
            if (!madeFirstSelection && !GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("CH3_OBJ_JournalismPuzzle_QuoteExplained"))
			{
                this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_TemplateQuote02");
			}
			else
			{
               this.PlayMattieDialog(currentShelfItems[downloadedShelfItemNumber].data.audioCue);
			}
        }
    }


    /// <summary>
    /// Finds the first combination whose pair matches the current contents. With image index 2 and
    /// text index 0, for example, an entry with correctImageIndex 2 and correctTextIndex 0 wins.
    /// With no match, the display filled last chooses the wrong-quote or wrong-image line.
    /// </summary>
    private void HandleSelectionsMade()
    {
        this.currentlyCorrectCombination = null;

        bool correctCombination = false;
        // Iterate through each correct combination and see if it matches
        for (var i = 0; i < correctCombinations.Count; i++)
        {
            
            if (correctCombinations[i].correctImageIndex == imageBox.currentContentIndex && correctCombinations[i].correctTextIndex == textBox.currentContentIndex)
            {
                this.currentlyCorrectCombination = correctCombinations[i];
                correctCombination = true;
                break;
            }
        }

        if (correctCombination)
        {
            BeginPuzzleSuccess(currentlyCorrectCombination);
        }
        else
        {
            BeginPuzzleFailure(currentlySelectedDisplay == textBox ? true : false);
        }
    }
    #endregion

    private void CloseShelfButtonClicked()
    {
        CloseShelf();
    }

    /// <summary>
    /// State is reset only from PuzzleSelection, so a call in another state just hides the shelf.
    /// </summary>
    private void CloseShelf()
    {
        if (currentState == State.PuzzleSelection)
        {
            currentState = State.PuzzleIdle;
        }
        shelfRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// The mouse cancel button works only while the publish prompt is showing.
    /// </summary>
    private void HandleCancelButtonClicked()
    {
        if (currentState == State.PublishPrompt)
        {
            this.CancelPublish();
        }
    }

    /// <summary>
    /// Hides the prompt and titles, returns both displays to neutral, which clears the chosen pair,
    /// plays the cancel line, and goes back to idle.
    /// </summary>
    private void CancelPublish()
    {
		this.ShowPublishPrompt(false);
        ClearTitles();

        SetShelvesActive(true);
        this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_Select");
		this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_CancelPublish");
		
		currentState = State.PuzzleIdle;
	}

    /// <summary>
    /// A retrievable name leads to ExplainSigning, where Update opens the signing prompt after the
    /// explanation line; without a name, authorship is set at once without extra dialog.
    /// </summary>
    private void HandlePublishButtonClicked()
    {
        if (currentState == State.PublishPrompt)
        {
            this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_Select");
			this.ShowPublishPrompt(false);
			
			if (this.CanGetplayerName())
			{
				this.BeginSigningExplanation();
			}
			else
			{
				this.AuthorToMattie(false);
			}
        }
    }

    private void BeginSigningExplanation()
    {
		this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_ConfirmPlayerCredit");
		currentState = State.ExplainSigning;
    }

    private void ShowPublishPrompt(bool show)
	{
		this.publishButton.gameObject.SetActive(show);
		this.cancelButton.gameObject.SetActive(show);
	}

    /// <summary>
    /// Both displays share PrintAreaClicked and DownloadButtonClicked, and they stay disabled until
    /// EndIntro enables them.
    /// </summary>
    private void InitializeShelves()
    {
        Action<JournalismPuzzleNewspaperDisplay> typewriteOpenShelf = PrintAreaClicked;
        textBox.Initialize(typewriteOpenShelf, DownloadButtonClicked);
        imageBox.Initialize(typewriteOpenShelf, DownloadButtonClicked);

        SetShelvesActive(false);
    }

    /// <summary>
    /// true returns both displays to neutral, which clears content and shows the open-shelf
    /// buttons; false only disables the buttons and leaves the current content visible.
    /// </summary>
    private void SetShelvesActive(bool isEnabled)
    {
        if (isEnabled)
        {
            textBox.EnterNeutralState();
            imageBox.EnterNeutralState();
        }
        else
        {
            textBox.DisableInteractivity();
            imageBox.DisableInteractivity();
        }
    }

    /// <summary>
    /// Locks both displays while the wrong-answer line plays; Update then calls EndPuzzleFail.
    /// Clearing madeFirstSelection lets the first-open explanations play again, still gated by
    /// their progression IDs.
    /// </summary>
    private void BeginPuzzleFailure(bool isTextBox)
    {
        this.StopAllDialog();
        if (isTextBox)
        {
            this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_WrongQuote");
        }
        else
        {
            this.PlayMattieDialog("VO_PUZ_GuardCase_Mattie_WrongImage");
        }

        SetShelvesActive(false);
        currentState = State.PuzzleFailed;
        hasAttemptedCurrentPuzzleAlready = true;
        this.madeFirstSelection = false;
    }

    /// <summary>
    /// Displays stay locked while the headline and subtitle are typed and the body text fades in;
    /// Update then shows the publish prompt once the line ends. A first success with no earlier
    /// attempt uses the 01 line and sets the flag, so a success after a failure or a cancelled
    /// publish uses 02.
    /// </summary>
    private void BeginPuzzleSuccess(JournalismPuzzleCorrectCombination correctCombination)
    {
        SetShelvesActive(false);

        titleLabel.gameObject.SetActive(true);
        subtitleLabel.gameObject.SetActive(true);
        TypeEffect(titleLabel, correctCombination.completedTitle, ETypeEffect.Fast);
        TypeEffect(subtitleLabel, correctCombination.completedSubtitle, ETypeEffect.Fast);

        textBox.SetLabelBodyText(correctCombination.completedBodyText, this.SetTextFadeInEffect);

        currentState = State.PuzzleSuccess;

        string dialog;
        if (hasAttemptedCurrentPuzzleAlready)
        {
            dialog = "VO_PUZ_GuardCase_Mattie_ConfirmPublish02";
        }
        else
        {
            dialog = "VO_PUZ_GuardCase_Mattie_ConfirmPublish01";
            hasAttemptedCurrentPuzzleAlready = true;
        }
		
        quoteVoice.StopDialog(true);

        this.PlayMattieDialog(dialog);
    }

    private void BeginOutro()
    {
        this.BeginOutro(currentlyCorrectCombination);
    }

    /// <summary>
    /// Queues the final completion cue and the combination's own cue, then marks the combination's
    /// event and the general completion ID. Update calls Complete after both lines end.
    /// </summary>
    private void BeginOutro(JournalismPuzzleCorrectCombination correctCombo)
    {
        currentState = State.Outro;

        this.PlayMattieDialog(this.GetAppropriateFinalCompletionCue());
        this.PlayMattieDialog(currentlyCorrectCombination.completionDialogCue);

        GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(correctCombo.completionEventID);
        GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered("CH3_OBJ_JournalismPuzzle_HasCompleted");
    }

    /// <summary>
    /// The network bar and gameplay mode are restored only if control is still in menu mode, which
    /// TransitionNetworkState set at Start.
    /// </summary>
    private void Close()
    {
        
        if (NetworkMode.Instance != null && NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Menu)
        {
            if (UINetworkBar.Instance != null)
            {
                UINetworkBar.Instance.SetNetworkBarPanelActive(true);
            }
            NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
        }

        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Releases the same three cue sheets requested in Start, stops the typing loop and
    /// unsubscribes from gamepad mode changes.
    /// </summary>
    private void OnDestroy()
    {
        DialogManager.ReleaseCueSheet(this.dialogCueSheetName);
        CueSheetManager.ReleaseCueSheet(MUSIC_CUESHEET);
        CueSheetManager.ReleaseCueSheet(MORNING_BELL_CUESHEET);
        this.ReleaseTypingLoop();
        InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChange;
    }

    #region Typing FX

    /// <summary>
    /// Fast selects the fast typing loop sound; Slow and FadeIn select the normal loop.
    /// SetTextFadeInEffect ignores the value.
    /// </summary>
    public enum ETypeEffect
    {
        Fast,
        Slow,
        FadeIn
    }

    /// <summary>
    /// Stopping the label's coroutines first ensures that two typing effects never write to one
    /// label at once.
    /// </summary>
    private void TypeEffect(UILabel uiLabel, string text, ETypeEffect typeEffect)
    {
        uiLabel.StopAllCoroutines();
        uiLabel.StartCoroutine(this.TypeEffectCoroutine(uiLabel, text, typeEffect));
    }

    private IEnumerator TypeEffectCoroutine(UILabel uiLabel, string text, ETypeEffect typeEffect)
    {
        if (uiLabel == null || string.IsNullOrEmpty(text))
            yield break;

        // Null or empty text returns before this point, leaving the label unchanged and playing no
        // sound.
        this.PlayTypingLoop(typeEffect);

        //the whole text takes about one second, spread evenly over its characters
        float characterTime = 1f / text.Length;

        // The loop runs from 0 to Length inclusive, so the last step shows the whole text. For 20
        // characters each step waits 0.05 seconds of real time, unaffected by timeScale, giving 21
        // steps of about 1.05 seconds.
        for (int charCount = 0; charCount <= text.Length; charCount++)
        {
            float nextTypeTime = Time.realtimeSinceStartup + characterTime;
            uiLabel.text = text.Substring(0, charCount);

            while (Time.realtimeSinceStartup < nextTypeTime)
                yield return null;
        }

        this.StopTypingLoop();
    }

    /// <summary>
    /// Matches the typing effect signature so SetLabelBodyText can take it. It turns literal
    /// backslash-n pairs from the XML into line breaks and fades alpha from 0 to 1 over one second.
    /// </summary>
    private void SetTextFadeInEffect(UILabel uiLabel, string text, ETypeEffect typeEffect)
    {
        uiLabel.text = text.Replace("\\n", "\n");
        uiLabel.alpha = 0.0f;
        TweenAlpha.Begin(uiLabel.gameObject, 1, 1f);
    }

    private AudioCuePlayer PlayMorningBellSfx(string cueName)
    {
        return AudioCuePlayer.PlayAudioCue(MORNING_BELL_CUESHEET, cueName, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }

    /// <summary>
    /// An existing loop player is reused and switched to the new cue; otherwise a new player is
    /// started and held so the loop persists until it is released.
    /// </summary>
    private void PlayTypingLoop(ETypeEffect typeEffect)
    {
        string cueName = (typeEffect == ETypeEffect.Fast ? "UI_EP3_MorningBellPuz_TypingFastLoop" : "UI_EP3_MorningBellPuz_TypingLoop");
        if (this.loopCuePlayer != null)
        {
            this.loopCuePlayer.RestartNewCue(cueName);
        }
        else
        {
            this.loopCuePlayer = this.PlayMorningBellSfx(cueName);
            if (this.loopCuePlayer != null)
            {
                this.loopCuePlayer.Hold();
            }
        }
    }

    /// <summary>
    /// Releases the loop first and then plays the one-shot end sound.
    /// </summary>
    private void StopTypingLoop()
    {
        this.ReleaseTypingLoop();
        this.PlayMorningBellSfx("UI_EP3_MorningBellPuz_TypingEnd");
    }

    private void ReleaseTypingLoop()
    {
        AudioCuePlayer.StopAndRelease(ref this.loopCuePlayer);
    }
    #endregion

    /// <summary>
    /// none marks a shelf slot without data and is also a valid XML type value.
    /// </summary>
    public enum JournalismPuzzlePrintAreaType
    {
        audio,
        sprite,
        none
    }

    /// <summary>
    /// Gamepad input mode: PreviewMode picks a display, InputMode moves in the shelf, PublishMode
    /// and SigningMode move between two buttons, and Inactive applies before gamepad setup.
    /// </summary>
    private enum GamepadPuzzleState
	{
	    PreviewMode,
	    InputMode,
		PublishMode,
        SigningMode,
		Inactive
	}

    /// <summary>
    /// Shelf row under the gamepad cursor; Neither clears all highlights.
    /// </summary>
    private enum Row
    {
        Neither,
        TopRow,
        BottomRow
    }

    #region State Enum
    /// <summary>
    /// Main flow: Intro, PuzzleIdle, PuzzleSelection, then PuzzleFailed back to idle or
    /// PuzzleSuccess, PublishPrompt, optionally ExplainSigning and SigningPrompt, then Outro.
    /// </summary>
    private enum State
    {
        None,
        Intro,
        PuzzleIdle,
        PuzzleSelection,
        PuzzleFailed,
        PuzzleSuccess,
        PublishPrompt,
        ExplainSigning,
        SigningPrompt,
        Outro,
        Completed
    }
    #endregion
}
