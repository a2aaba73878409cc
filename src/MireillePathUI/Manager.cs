/*
 * Runs a computer-style search puzzle screen made of a login screen, a grid of scannable input
 * fields, a search result modal, a profile view and quit, delete and save modals, with gamepad
 * navigation handled in Update. Start shows the login screen, and OnLogin builds the field grid
 * from the serialized InputField entries. OnFillCountUp counts scans, and OnClickSearch compares
 * that count with the number of required fields to choose between a warning result and a success
 * that unlocks the profile view. Idle voice lines are picked from the scan progress whenever a
 * looping timer fires while the search screen is shown. Other code learns of progress through four
 * events, and OnExit reports whether the puzzle was completed or abandoned.
 */
using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace MireillePathUI
{
	public class Manager : Singleton<Manager>
	{
		[SerializeField]
		private int filledAtFirst = 3;

		[SerializeField]
		private RectTransform safeArea;

		[SerializeField]
		private InputFieldObject inputFieldObject;

		[SerializeField]
		private Manager.InputField[] inputFields;

		[SerializeField]
		private ResultField resultField;

		[SerializeField]
		private RectTransform inputFieldParent;

		[SerializeField]
		private RectTransform login;

		[SerializeField]
		private RectTransform main;

		[SerializeField]
		private RectTransform resultModal;

		[SerializeField]
		private RectTransform profile;

		[SerializeField]
		private RectTransform deleteModal;

		[SerializeField]
		private RectTransform saveModal;

		[SerializeField]
		private RectTransform quitModal;

		[SerializeField]
		private RectTransform scannerPanel;

		[SerializeField]
		private RectTransform profileList;

		[SerializeField]
		private Scanner scannerReticle;

		[SerializeField]
		private Image modalIcon;

		[SerializeField]
		private CanvasGroup searchButtonGroup;

		[SerializeField]
		private CanvasGroup searchScreenExitButtonGroup;

		[SerializeField]
		private CanvasGroup searchScreenExitButtonGroup_Gamepad;

		[SerializeField]
		private CanvasGroup recordScreenDelete;

		[SerializeField]
		private CanvasGroup recordScreenDeleteGamepad;

		[SerializeField]
		private CanvasGroup deleteModalButtons;

		[SerializeField]
		private CanvasGroup deleteModalButtonsGamepad;

		[SerializeField]
		private CanvasGroup loginButtonGroup;

		[SerializeField]
		private CanvasGroup loginButtonGroup_Gamepad;

		[SerializeField]
		private Image loginButtonBackground_Gamepad;

		[SerializeField]
		private CanvasGroup searchScreenGroup;

		[SerializeField]
		private CanvasGroup quitModalButtons;

		[SerializeField]
		private CanvasGroup quitModalButtonsGamepad;

		[SerializeField]
		private CanvasGroup saveModalButtons;

		[SerializeField]
		private CanvasGroup saveModalButtonsGamepad;

		[SerializeField]
		private CanvasGroup resultsModalButtons;

		[SerializeField]
		private CanvasGroup resultsModalButtonsGamepad;

		[SerializeField]
		private Text modalResultLabel;

		[SerializeField]
		private Sprite iconSearched;

		[SerializeField]
		private Sprite iconWarning;

		[SerializeField]
		private Button viewButton;

		[SerializeField]
		private Button viewButtonGamepad;

		[SerializeField]
		private Button viewCloseButtonGamepad;

		[SerializeField]
		private Material appMaterial;

		/// <summary>
		/// Highlight tint for the gamepad-selected search button and login button;
		/// DESELECTED_BUTTON_COLOR restores the search button in PreviousSelection.
		/// </summary>
		private Color SELECTED_BUTTON_COLOR = Color.green;

		private Color DESELECTED_BUTTON_COLOR = Color.white;

		[SerializeField]
		private Color textColor = Color.white;

		/// <summary>
		/// Count of entries with requiredToScan, computed once in Start; a search succeeds only
		/// when fieldsScannedCount reaches it.
		/// </summary>
		private int totalFieldsToScan;

		/// <summary>
		/// Incremented by one on every OnFillCountUp call, whatever the index, and never
		/// decremented here.
		/// </summary>
		private int fieldsScannedCount;

		[SerializeField]
		private int totalPopulation = 100;

		[SerializeField]
		private bool isFirstLogin = true;

		/// <summary>
		/// Set once a search fails after every field the player currently has data for is scanned;
		/// it switches idle lines to the no-data cue and search-fail lines to the
		/// remaining-field-count cues.
		/// </summary>
		private bool hasFailedSearchWithAllCurrentData;

		private bool hasSearchSucceeded;

		/// <summary>
		/// True only if the first-search cue exists; cleared after that cue plays once so later
		/// failures use the generic lines.
		/// </summary>
		private bool playUniqueFirstSearchFail;

		[Tooltip("Affects _NoData, _SomeData, and _ReadyToSearch."), Range(1f, 20f)]
		[SerializeField]
		private float idleVOTimeSearch = 7f;

		[Header("Audio")]
		[SerializeField]
		private MireillePathUIAudioPlayer audioPlayer;

		/// <summary>
		/// Drives idle voice lines; its loop length comes from idleVOTimeSearch, and it is reset on
		/// login, on each scan and when a modal closes, so idle lines only follow inactivity.
		/// </summary>
		private Util.LoopTimer idleVOTimer = default(Util.LoopTimer);

		/// <summary>
		/// Created in OnLogin, so it stays null until the player logs in; the gamepad navigation
		/// methods and SetInputFieldScanState check it for null.
		/// </summary>
		private InputFieldObject[] inputFieldObjects;

		private Profile pro;

		/// <summary>
		/// Reads and writes whichever exit button group matches the gamepad mode at the time of the
		/// call, so a value set in one mode is not reflected in the other group.
		/// </summary>
		public bool AllowExitSearchScreen 
        { 
            get { return InGameOptions.Instance.GamepadMode ? searchScreenExitButtonGroup_Gamepad.interactable : searchScreenExitButtonGroup.interactable; } 
            set 
            { 
                if (!InGameOptions.Instance.GamepadMode) 
                    SetGroupInteractableState(searchScreenExitButtonGroup, value);
                else 
                    SetGroupInteractableState (searchScreenExitButtonGroup_Gamepad, value);
            }
        }

		public bool AllowSearch 
        { 
            get { return searchButtonGroup.interactable; } 
            set { SetGroupInteractableState(searchButtonGroup, value); } 
        }

		public bool IsFirstLogin { get { return isFirstLogin; } set { isFirstLogin = value; } }

        public Color TextColor { get { return textColor; } }

        public Material AppMaterial { get { return appMaterial; } }

        /// <summary>
        /// Returns 0 when the array is unassigned, which makes SetInputFieldScanState ignore every
        /// index.
        /// </summary>
        public int InputFieldCount { get { return inputFields != null ? inputFields.Length : 0; } }

        public event System.Action OnEnterSearchScreen;

        public event System.Action OnPlayerScannedField;

        public event System.Action<bool> OnClickedSearch;

        /// <summary>
        /// The argument is true when raised from OnAllComplete and false when raised from OnQuit.
        /// </summary>
        public event System.Action<bool> OnExit;

        /// <summary>
        /// Only acts on a change of state, so repeated calls don't restart the fade. The group must
        /// carry a UguiFadeAnimation: enabling fades it in from its From value, disabling stops any
        /// fade and snaps alpha back to From at once.
        /// </summary>
        private void SetGroupInteractableState(CanvasGroup group, bool interactable)
        {
            if (group.interactable != interactable)
            {
                group.interactable = interactable;

                var fadeAnim = group.GetComponent<UguiFadeAnimation>();
                if (interactable)
                {
                    fadeAnim.StartFade(fadeAnim.From, fadeAnim.To, fadeAnim.Time);
                }
                else
                {
                    fadeAnim.StopFade();
                    group.alpha = fadeAnim.From;
                }
            }
        }

        private void Start()
        {
            // Scales the whole UI root by the camera's safe-area ratio on X and Y, leaving Z at 1.
            this.safeArea.localScale = new Vector3(CameraUtils.Viewport.SafeAreaRatio, CameraUtils.Viewport.SafeAreaRatio, 1f);
            // Shows subtitles over a half-transparent black background; OnDestroy hides it again.
            UISubtitlesSettings.Instance.EnableBackground((Color)new Vector4(0f, 0f, 0f, 0.5f));

            if (GlobalSingletonWrapper<ShaderRealTimeUpdater>.Instance == null)
            {
                GlobalSingletonWrapper<ShaderRealTimeUpdater>.CreateInstance();
            }

			if (InGameOptions.Instance.GamepadMode)
            {
                // The Rewired player is only fetched in gamepad mode, and Update only reads it in
                // that mode.
                hopeInput = RewiredWrapper.Hope;
            }
            // Of the two exit button groups, only the one for the current input mode can be
            // visible, and it starts visible only when that group is already interactable.
            searchScreenExitButtonGroup.alpha = !InGameOptions.Instance.GamepadMode ? (AllowExitSearchScreen ? 1 : 0) : 0;
            searchScreenExitButtonGroup_Gamepad.alpha = InGameOptions.Instance.GamepadMode ? (AllowExitSearchScreen ? 1 : 0) : 0;

            loginButtonBackground_Gamepad.color = InGameOptions.Instance.GamepadMode ? SELECTED_BUTTON_COLOR : loginButtonBackground_Gamepad.color;

            // Each button pair below has a mouse and a gamepad variant; alpha 1 shows the variant
            // for the current mode and 0 hides the other.
            recordScreenDelete.alpha = !InGameOptions.Instance.GamepadMode ? 1 : 0;
            recordScreenDeleteGamepad.alpha = InGameOptions.Instance.GamepadMode ? 1 : 0;
            deleteModalButtons.alpha = !InGameOptions.Instance.GamepadMode ? 1 : 0;
            deleteModalButtonsGamepad.alpha = InGameOptions.Instance.GamepadMode ? 1 : 0;
            quitModalButtons.alpha = !InGameOptions.Instance.GamepadMode ? 1 : 0;
            quitModalButtonsGamepad.alpha = InGameOptions.Instance.GamepadMode ? 1 : 0;
            // The save modal and its buttons are optional in the scene, so they are null-checked
            // here and wherever else they are used.
            if (saveModalButtons != null)
            {
                saveModalButtons.alpha = !InGameOptions.Instance.GamepadMode ? 1 : 0;
                saveModalButtonsGamepad.alpha = InGameOptions.Instance.GamepadMode ? 1 : 0;
            }
            resultsModalButtons.alpha = !InGameOptions.Instance.GamepadMode ? 1 : 0;
            resultsModalButtonsGamepad.alpha = InGameOptions.Instance.GamepadMode ? 1 : 0;

            // start on login screen
            this.login.gameObject.SetActive(true);
			this.main.gameObject.SetActive(false);
			this.resultModal.gameObject.SetActive(false);
			this.profile.gameObject.SetActive(false);
			this.deleteModal.gameObject.SetActive(false);
            this.quitModal.gameObject.SetActive(false);
            this.scannerPanel.gameObject.SetActive(false);
            if (this.saveModal != null)
            {
                this.saveModal.gameObject.SetActive(false);
            }
			// Cached for the gamepad branches of Update; the delete and save confirm handlers
			// fetch the component again instead of using it.
			this.pro = this.profile.GetComponent<Profile>();
            // Must run after the serialized fields are set and before any search, since
            // OnClickSearch compares against its result.
            this.CalculateTotalFieldsToScan();

            audioPlayer.PlayStartupSfx();

            var loginFadeAnim = InGameOptions.Instance.GamepadMode ?
                loginButtonGroup_Gamepad.GetComponent<UguiFadeAnimation>() :
                loginButtonGroup.GetComponent<UguiFadeAnimation>();
            // On a first login the login button stays disabled and fades in after the login line
            // finishes; a returning player gets the button faded in at once.
            if (IsFirstLogin)
            {
                audioPlayer.EnqueueDialog("_Login");
                audioPlayer.DisableGroup_FadeInAfterTalking(InGameOptions.Instance.GamepadMode ? loginButtonGroup_Gamepad : loginButtonGroup, loginFadeAnim);
            }
            else
            {
                audioPlayer.EnqueueDialog("_Login_Returning");
                loginFadeAnim.StartFade();
            }

            // The ambience handle is kept on the audio player and held only if the sound effect
            // actually started.
            audioPlayer.loopAmbience = audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_ComputerAmbience");
            if (audioPlayer.loopAmbience != null)
            {
                audioPlayer.loopAmbience.Hold();
            }

            // Starts running right away, so idle lines can fire in any screen, but
            // AttemptPlayIdleVO only lets them play on the search screen with no result or quit
            // modal open.
            idleVOTimer = new Util.LoopTimer()
            {
                LoopDuration = idleVOTimeSearch,
                Variation = 0f, // start from 0
                Running = true, // start running
            };

            playUniqueFirstSearchFail = audioPlayer.DoesCueExist("_FirstSearch");
        }

        private void OnDestroy()
        {
            UISubtitlesSettings.Instance.HideBackground();
        }

        /// <summary>
        /// Out-of-range indices are ignored. The data flag is stored even before login; the visual
        /// object is updated only once OnLogin has created it.
        /// </summary>
        public void SetInputFieldScanState(int index, bool scannable, bool fade)
        {
            if (index < 0 || index >= InputFieldCount)
                return;

            inputFields[index].PlayerHasData = scannable;

            if (inputFieldObjects != null)
                inputFieldObjects[index].SetCanFillState(scannable, fade);
        }

        private void Update()
        {
            // Timer time only advances while no dialog is playing, and it uses unscaled time so it
            // keeps going when the time scale changes.
            if (!audioPlayer.IsTalking && idleVOTimer.Update(Time.unscaledDeltaTime) > 0)
            {
                AttemptPlayIdleVO();
            }

			// Gamepad input is handled as a priority chain: result modal, login, quit, delete and
			// save modals come before the profile and search screens, so a modal open over the
			// profile takes every press first.
			if (InGameOptions.Instance.GamepadMode)
            {
                if (this.resultModal.gameObject.activeSelf)
                {
                    if (viewButtonGamepad.gameObject.activeInHierarchy && hopeInput.GetButtonDown("Confirm"))
                        OnClickView();
                    else if (hopeInput.GetButtonDown("Cancel"))
                        OnClickResultModalClose();
                }
                else if (this.login.gameObject.activeSelf && loginButtonGroup_Gamepad.alpha == 1f)
                {
                    if (hopeInput.GetButtonDown("Confirm"))
                        OnLogin();
                }
                else if (this.quitModal.gameObject.activeSelf)
                {
                    if (hopeInput.GetButtonDown("Confirm"))
                    {
                        OnQuit();
                    }
                    else if (hopeInput.GetButtonDown("Cancel"))
                    {
                        // The profile tab buttons were hidden when the quit modal opened from the
                        // profile, so they are shown again only when the profile is the screen
                        // underneath.
                        if (this.profile.gameObject.activeSelf && pro != null)
                            pro.GamepadTabsButtonGroup.alpha = 1f;
                        OnClickQuitModalClose();
                    }
                }
                else if (this.deleteModal.gameObject.activeSelf)
                {
                    if (hopeInput.GetButtonDown("Confirm"))
                    {
                        this.profile.GetComponent<Profile>().OnDeleteCriminalRecord();
                    }
                    else if (hopeInput.GetButtonDown("Cancel"))
                    {
                        if (pro != null)
                            pro.GamepadTabsButtonGroup.alpha = 1f;
                        OnClickDeleteModalClose();
                    }
                }
                else if (saveModal != null && this.saveModal.gameObject.activeSelf)
                {
                    if (hopeInput.GetButtonDown("Confirm"))
                    {
                        this.profile.GetComponent<Profile>().OnSaveCriminalRecord();
                    }
                    else if (hopeInput.GetButtonDown("Cancel"))
                    {
                        if (pro != null)
                            pro.GamepadTabsButtonGroup.alpha = 1f;
                        OnClickSaveModalClose();
                    }
                }
                else if (this.profile.gameObject.activeSelf)
                {
                    // Profile shortcuts work only while the criminal records view is active.
                    // Confirm opens the delete modal, ConfirmAlt opens the save modal and Cancel
                    // opens the quit modal, each hiding the tab buttons first.
                    if (pro == null || (pro != null && pro.CriminalRecords.gameObject.activeInHierarchy))
                    {
                        if (hopeInput.GetButtonDown("Confirm") && recordScreenDeleteGamepad.gameObject.activeSelf && recordScreenDeleteGamepad.alpha != 0)
                        {
                            if (pro != null)
                                pro.GamepadTabsButtonGroup.alpha = 0f;
                            OnClickDeleteModal();
                        }

                        if (hopeInput.GetButtonDown("ConfirmAlt") && recordScreenDeleteGamepad.gameObject.activeSelf && recordScreenDeleteGamepad.alpha != 0)
                        {
                            if (pro != null)
                                pro.GamepadTabsButtonGroup.alpha = 0f;
                            OnClickSaveModal();
                        }

                        if (hopeInput.GetButtonDown("Cancel") && pro != null && pro.AllowExitOnProfile)
                        {
                            pro.GamepadTabsButtonGroup.alpha = 0f;
                            OnClickQuitModal();
                        }
                    }
                }
				else
                {
                    // Each navigation press returns at once, so the same frame can't also move the
                    // selection twice or trigger Cancel or Confirm. SelectY positive moves up a
                    // row (PreviousSelection) and negative moves down.
                    if (RewiredExtensions.RepeatingNegativeButtonPressEx(hopeInput, "SelectX"))
                    {
                        PreviousSelection();
                        return;
                    }
                    if (RewiredExtensions.RepeatingButtonPressEx(hopeInput, "SelectX"))
                    {
                        NextSelection();
                        return;
                    }
                    if (RewiredExtensions.RepeatingButtonPressEx(hopeInput, "SelectY"))
                    {
                        PreviousSelection(false);
                        return;
                    }
                    if (RewiredExtensions.RepeatingNegativeButtonPressEx(hopeInput, "SelectY"))
                    {
                        NextSelection(false);
                        return;
                    }

                    if (searchScreenExitButtonGroup_Gamepad.alpha != 0f && hopeInput.GetButtonDown("Cancel"))
                        OnClickQuitModal();

                    // A selection index below the field count activates that field; any higher
                    // value means the search button is highlighted and runs the search.
                    if (this.searchButtonGroup.gameObject.activeSelf && hopeInput.GetButtonDown("Confirm"))
                        if (inputFieldObjects != null)
                        {
                            if (selection < inputFieldObjects.Length)
                            {
                                inputFieldObjects[selection].OnClickField();

                            }
                            else
                            {
                                OnClickSearch();
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Moves the gamepad highlight forward one field horizontally, or one row (three indices)
        /// vertically, then unhighlights the old target and highlights the new one. Indices at or
        /// past the field count stand for the search button. Example with 7 fields and search
        /// allowed: moving down from 5 gives 8, which is below 7 + 3, so the search button is
        /// highlighted; moving down again gives 11 and wraps to 0. With search disallowed, any
        /// index past the last field wraps to 0.
        /// </summary>
        private void NextSelection(bool horiz = true)
        {
            if (inputFieldObjects == null)
            {
                return;
            }
            int selectionTemp = selection;

            if (horiz)
            {
                selection++;
                if (selection >= inputFieldObjects.Length && !AllowSearch)
                {
                    selection = 0;
                }
                else if (selection >= inputFieldObjects.Length + 1)
                {
                    selection = 0;
                }
            }
            else
            {
                selection += 3;

                if (selection >= inputFieldObjects.Length && !AllowSearch)
                {
                    selection = 0;
                }
                else if (selection >= inputFieldObjects.Length + 3)
                {
                    selection = 0;
                }
            }

            // select previous
            if (selectionTemp < inputFieldObjects.Length)
            {
                inputFieldObjects[selectionTemp].OnHoverField(false);
            }
            else
            {
                searchButtonGroup.GetComponent<Image>().color = Color.white;
            }
            // select new
            if (selection < inputFieldObjects.Length)
            {
                inputFieldObjects[selection].OnHoverField(true);
            }
            else
            {
                searchButtonGroup.GetComponent<Image>().color = SELECTED_BUTTON_COLOR;
            }
        }

        /// <summary>
        /// Moves the highlight back one field or one row. Any result below 0 or at or past the
        /// field count is clamped to the last field, so moving back from the search button lands on
        /// the last field. The new target is highlighted before the old one is cleared.
        /// </summary>
        private void PreviousSelection(bool horiz = true)
        {
            if (inputFieldObjects == null)
            {
                return;
            }
            int selectionTemp = selection;

            if (horiz)
            {
                selection--;
            }
            else
            {
                selection -= 3;
            }
            if (selection < 0 || selection >= inputFieldObjects.Length)
            {
                selection = inputFieldObjects.Length - 1;
            }

            if (selection < inputFieldObjects.Length)
            {
                inputFieldObjects[selection].OnHoverField(true);
            }
            else
            {
                searchButtonGroup.GetComponent<Image>().color = SELECTED_BUTTON_COLOR;
            }

            // select previous
            if (selectionTemp < inputFieldObjects.Length)
            {
                inputFieldObjects[selectionTemp].OnHoverField(false);
            }
            else
            {
                searchButtonGroup.GetComponent<Image>().color = DESELECTED_BUTTON_COLOR;
            }
        }

        /// <summary>
        /// Run once from Start; changing requiredToScan later does not update the total.
        /// </summary>
        private void CalculateTotalFieldsToScan()
        {
            totalFieldsToScan = 0;
            for (int i = 0; i < inputFields.Length; ++i)
            {
                if (inputFields[i].requiredToScan)
                {
                    totalFieldsToScan++;
                }
            }
        }

        /// <summary>
        /// Counts fields the player can scan right now, meaning fields that are both required and
        /// marked as having player data; it is recomputed on every call.
        /// </summary>
        private int GetDataCount()
        {
            int dataCount = 0;
            for (int i = 0; i < inputFields.Length; ++i)
            {
                if (inputFields[i].CanPlayerScanField())
                {
                    dataCount++;
                }
            }
            return dataCount;
        }

		[Serializable]
		public class InputField
		{
			public string title;

			public string answer;

			[Tooltip("If set, player must scan this field in order to complete the puzzle.")]
			public bool requiredToScan;

			[SerializeField]
			private bool playerHasData;

			[SerializeField]
			private int populationWithTrait;

			private bool playerInputCorrectData;

			public int inputFieldWidth = 240;

			public bool PlayerHasData { get { return this.playerHasData; } set { this.playerHasData = value; } }

			public int PeopleWithTrait { get { return this.populationWithTrait; } }

			public bool PlayerInputCorrectData { get { return this.playerInputCorrectData; } set { this.playerInputCorrectData = value; } }

			/// <summary>
			/// A field that isn't required never counts as scannable, even when the player has its
			/// data.
			/// </summary>
			public bool CanPlayerScanField()
			{
				return this.requiredToScan && this.playerHasData;
			}

			public string GetLocalizedTitle()
			{
				return HardcodedLocalizedTextManager.getLocalizedString(this.title);
			}

			public string GetLocalizedAnswer()
			{
				return HardcodedLocalizedTextManager.getLocalizedString(this.answer);
			}
		}

		public void OnLogin()
		{
			// Builds a new set of field objects on every call; the grid is three columns wide.
			inputFieldObjects = new InputFieldObject[inputFields.Length];

			for (int i = 0; i < inputFields.Length; ++i)
			{
				InputFieldObject field = GameObject.Instantiate(this.inputFieldObject);
				field.transform.SetParent(inputFieldParent);
				field.transform.localScale = Vector3.one;

				int iMod3 = i % 3;
				int iDivBy3 = i / 3;	// int division rounds down
				// Columns sit at x = -400, -110 and 180, and rows step down by 80. For example, i
				// = 4 gives column 1 and row 1, so the position is (-110, -80).
				field.transform.localPosition = new Vector3(-400 + 290 * iMod3, iDivBy3 * -80, 0);

                if (i >= filledAtFirst)
                {
				    field.OnStart(inputFields[i].GetLocalizedTitle(), inputFields[i].GetLocalizedAnswer(), inputFields[i].inputFieldWidth, false, inputFields[i].CanPlayerScanField(), scannerReticle, audioPlayer, i);
                }
                else
                {
                    field.OnStart(inputFields[i].GetLocalizedTitle(), inputFields[i].GetLocalizedAnswer(), inputFields[i].inputFieldWidth, true, inputFields[i].CanPlayerScanField(), scannerReticle, audioPlayer, i);
                }
				inputFieldObjects[i] = field;
			}

			if (InGameOptions.Instance.GamepadMode)
            {
                // The gamepad selection starts at index 0, so the first field is highlighted to
                // match; this needs at least one input field.
                inputFieldObjects[0].OnHoverField(true);
            }

            this.login.gameObject.SetActive(false);
            this.main.gameObject.SetActive(true);
            this.scannerPanel.gameObject.SetActive(true);
            if (AllowSearch)
            {
                searchButtonGroup.GetComponent<UguiFadeAnimation>().StartFade();
            }

            // The intro line takes priority on a first login when its cue exists; otherwise the
            // no-data line plays only if nothing is scannable yet.
            if (IsFirstLogin && audioPlayer.DoesCueExist("_Intro"))
            {
                audioPlayer.PlayDialog("_Intro", true);
            }
            else if (GetDataCount() == 0)
            {
                audioPlayer.PlayDialog("_Enter_Idle_NoData", true);
            }

            idleVOTimer.Reset();

            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_LogIn");

            // Raised after the screens are switched and the audio is queued, so listeners see the
            // search screen already active.
            if (OnEnterSearchScreen != null)
            {
                OnEnterSearchScreen();
            }
        }

		/// <summary>
		/// Called once a field holds correct data. It marks the field for the failed-search
		/// estimate, adds one to the scan count that OnClickSearch compares, and resets the idle
		/// timer.
		/// </summary>
		public void OnFillCountUp(int index)
		{
			inputFields[index].PlayerInputCorrectData = true;
			fieldsScannedCount++;

            idleVOTimer.Reset();

            if (OnPlayerScannedField != null)
            {
                OnPlayerScannedField();
            }
        }

        /// <summary>
        /// Starts from totalPopulation and multiplies by PeopleWithTrait / totalPopulation for each
        /// required field the player has filled correctly. Example: population 100 with correct
        /// fields of 50 and 20 gives 100 → 50 → 10. With no correct fields the result is the full
        /// population, and results are rounded and never below 2.
        /// </summary>
        private int GetResultCountForFailedSearch()
        {
            float percentage = totalPopulation;
            // percentages of input fields that match current suspects
            for (int i = 0; i < inputFields.Length; ++i)
            {
                Manager.InputField cur = inputFields[i];
                if (cur.requiredToScan)
                {
                    if (cur.PlayerInputCorrectData)
                    {
                        percentage = percentage * (float)cur.PeopleWithTrait / totalPopulation;
                    }
                }
            }
            int result = Mathf.RoundToInt(percentage);
            // should always have at least 2 people match
            result = Mathf.Max(result, 2);
            return result;
        }

        public void OnClickSearch()
		{
			audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");

			resultModal.gameObject.SetActive(true);
			// The search screen is made non-interactable while the modal is open;
			// OnClickResultModalClose restores it.
			SetSearchScreenInteractable(false);

			// Success is decided only by the scan count against the required total, not by which
			// fields were scanned.
			bool failedSearch = fieldsScannedCount < totalFieldsToScan;

			string resultsText = string.Empty;
			if (failedSearch)
			{
				resultsText = HardcodedLocalizedTextManager.getLocalizedString("MireillePathUILocalizedStrings28094486");
				// The localized template's %% placeholder is replaced with the estimated count; a
				// success always shows 1.
				modalResultLabel.text = resultsText.Replace("%%", GetResultCountForFailedSearch().ToString());
				modalIcon.sprite = iconWarning;

				viewButton.gameObject.SetActive(false);
                viewButtonGamepad.gameObject.SetActive(false);
                // With the view button hidden, the gamepad close button is centered at x = 0; on
                // success it moves to x = 84 beside the view button.
                viewCloseButtonGamepad.transform.localPosition = new Vector3(0, viewCloseButtonGamepad.transform.localPosition.y, viewCloseButtonGamepad.transform.localPosition.z);

                // Every field currently scannable has been scanned, yet the total is still short,
                // so only data not yet held could complete the search.
                if (fieldsScannedCount == GetDataCount())
				{
					hasFailedSearchWithAllCurrentData = true;
				}

				PlayAudioForSearchFail();
			}
			else
			{
				resultsText = HardcodedLocalizedTextManager.getLocalizedString("MireillePathUILocalizedStrings32167808");
				modalResultLabel.text = resultsText.Replace("%%", "1");
				modalIcon.sprite = iconSearched;
				viewButton.gameObject.SetActive(true);
                viewButtonGamepad.gameObject.SetActive(true);
                viewCloseButtonGamepad.transform.localPosition = new Vector3(84, viewCloseButtonGamepad.transform.localPosition.y, viewCloseButtonGamepad.transform.localPosition.z);

                audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_SearchSuccessful");

				// The found line plays only on the first successful search in this manager's
				// lifetime.
				if (!hasSearchSucceeded)
				{
					audioPlayer.PlayDialog("_Found", true);
					hasSearchSucceeded = true;
				}
			}

			if (OnClickedSearch != null)
			{
				OnClickedSearch(!failedSearch);
			}
		}

		public void OnClickResultModalClose()
		{
			audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");
			audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_SubWindowClose");

			resultModal.gameObject.SetActive(false);
			this.SetSearchScreenInteractable(true);
            idleVOTimer.Reset();
        }

		/// <summary>
		/// Hides the search screens and builds the profile list from all input fields; like
		/// OnLogin, it creates new result objects on every call.
		/// </summary>
		public void OnClickView()
		{
			audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");

			this.scannerPanel.gameObject.SetActive(false);
			this.main.gameObject.SetActive(false);
			this.resultModal.gameObject.SetActive(false);
			profile.gameObject.SetActive(true);

			int maxLength = 0;
			ResultField resultField = null;
			ResultField longestField = null;

            audioPlayer.PlayEpicTextScrub();

			// create fields and find which is the longest
			for (int i = 0; i < inputFields.Length; ++i)
			{
				resultField = GameObject.Instantiate(this.resultField);
				resultField.transform.SetParent(profileList);
				resultField.transform.localScale = Vector3.one;

				// Uses a strict comparison, so when answers tie for length the earliest field is
				// marked as the longest.
				if (inputFields[i].GetLocalizedAnswer().Length > maxLength)
				{
					maxLength = inputFields[i].GetLocalizedAnswer().Length;
					longestField = resultField;
				}

				int iMod3 = i % 3;
				int iDivBy3 = i / 3;	// int division rounds down
				// Three columns at x = -200, 50 and 300, starting at y = -100 and stepping down by
				// 75 per row.
				resultField.transform.localPosition = new Vector3(-200 + 250 * iMod3, -100 - iDivBy3 * 75, 0);

				resultField.OnStart(inputFields[i].GetLocalizedTitle(), inputFields[i].GetLocalizedAnswer(), audioPlayer);
			}

			longestField.longestField = true;

		}

		/// <summary>
		/// Shows the quit confirmation and disables the search screen; the gamepad Confirm and
		/// Cancel handlers for this modal are in Update.
		/// </summary>
		public void OnClickQuitModal()
		{
			audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");
			audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_ExitWarning");

			quitModal.gameObject.SetActive(true);
			this.SetSearchScreenInteractable(false);
		}

		public void OnClickQuitModalClose()
		{
			audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");
			audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_SubWindowClose");

			quitModal.gameObject.SetActive(false);
			this.SetSearchScreenInteractable(true);
            idleVOTimer.Reset();
        }

		public void OnQuit()
		{
			FireOnExit(false);
		}

        /// <summary>
        /// Shows the delete confirmation without changing the search screen's interactable state;
        /// the confirm action itself is on the Profile component.
        /// </summary>
        public void OnClickDeleteModal()
        {
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_DeleteButton");

            deleteModal.gameObject.SetActive(true);
        }

        public void OnClickDeleteModalClose()
        {
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_DeleteButtonNo");

            deleteModal.gameObject.SetActive(false);
        }

        /// <summary>
        /// Plays the same cues as the delete modal and opens the save modal only if one is
        /// assigned.
        /// </summary>
        public void OnClickSaveModal()
        {
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_DeleteButton");

            if (saveModal != null)
                saveModal.gameObject.SetActive(true);
        }

        public void OnClickSaveModalClose()
        {
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_Click");
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_DeleteButtonNo");

            if (saveModal != null)
                saveModal.gameObject.SetActive(false);
        }

		public void OnAllComplete()
		{
			FireOnExit(true);
		}

		private void FireOnExit(bool completed)
		{
			if (OnExit != null)
			{
				OnExit(completed);
			}
		}

		/// <summary>
		/// Only toggles interactability of the whole search screen group; its alpha is left
		/// unchanged.
		/// </summary>
		public void SetSearchScreenInteractable(bool interactable)
		{
			searchScreenGroup.interactable = interactable;
		}

        /// <summary>
        /// Idle lines play only on the main search screen with no result or quit modal in front of
        /// it.
        /// </summary>
        private void AttemptPlayIdleVO()
        {
            if (this.main.gameObject.activeInHierarchy &&
                !resultModal.gameObject.activeInHierarchy &&
                !quitModal.gameObject.activeInHierarchy)
            {
                PlaySearchIdleDialog();
            }
        }

        /// <summary>
        /// Chooses the line from progress. No scannable data, or a failed search with all current
        /// data, gives the no-data line; fewer scans than available data gives the some-data line;
        /// otherwise ready-to-search. Example: 3 fields available and 1 scanned picks the some-data
        /// line.
        /// </summary>
        private void PlaySearchIdleDialog()
        {
            int dataCount = GetDataCount();
            if (dataCount == 0 || hasFailedSearchWithAllCurrentData)
            {
                audioPlayer.PlayDialog("_Enter_Idle_NoData", false);
            }
            else if (fieldsScannedCount < dataCount)
            {
                audioPlayer.PlayDialog("_Enter_Idle_SomeData", false);
            }
            else
            {
                audioPlayer.PlayDialog("_Enter_Idle_ReadyToSearch", false);
            }
        }

        /// <summary>
        /// The failure sound always plays first. The first-search line plays once on a first login.
        /// After that, the line depends on whether the player could still scan held data and on how
        /// many required fields remain unscanned.
        /// </summary>
        private void PlayAudioForSearchFail()
        {
            audioPlayer.PlaySoundEffect("UI_CH5_MireillePath_SearchFail");

            // Required fields still unscanned. Example: 5 required and 4 scanned leaves 1, which
            // picks the low-results line once all current data has been used.
            int uniqueFields = totalFieldsToScan - fieldsScannedCount;
            if (IsFirstLogin && playUniqueFirstSearchFail)
            {
                // First Time - has 'First Search' dialog
                audioPlayer.PlayDialog("_FirstSearch", true);
                playUniqueFirstSearchFail = false;
            }
            else
            {
                if (!hasFailedSearchWithAllCurrentData)
                {
                    // one or more fields aren't scanned in - tell user to scan them
                    audioPlayer.PlayDialog("_Search_RemainingData", false);
                }
                else if (uniqueFields > 1)
                {
                    // cannot complete (with >1 remaining field)
                    audioPlayer.PlayDialog("_Search_LargerResults", false);
                }
                else
                {
                    // cannot complete (with 1 remaining field)
                    audioPlayer.PlayDialog("_Search_LowResults", false);
                }
            }
        }

        #region Gamepad

        /// <summary>
        /// Rewired player used for all gamepad input; it is assigned only in Start when gamepad
        /// mode is on.
        /// </summary>
        Player hopeInput;

        /// <summary>
        /// Index of the gamepad-highlighted target: 0 up to field count - 1 is a field, and any
        /// higher value is the search button.
        /// </summary>
        int selection = 0;

        #endregion
	}
}
