/*
 * Drives the animated detail panel opened by LocationOnGlobe. It appears at the location's screen
 * x, fills three zapping texts and a thumbnail from the orb data, and can expand into a larger
 * photo-and-audio view and shrink back. Both transitions are coroutines that chain 0.2 s iTween
 * steps on the backgrounds, line, photo mask, text block and close button. Each tween raises
 * iTweenCount on start and lowers it on completion, and each zapping text raises zappingCount
 * until its Show callback fires; gamepad input waits until both are zero. When the attached
 * UIAudioPlayer finishes, the panel shrinks, and closing the compact panel asks the location to
 * destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace TorbeRen
{
    [RequireComponent(typeof(UIAudioPlayer))]
    public class LocationUIAnimation : Singleton<LocationUIAnimation>
    {
        #region properties
        /// <summary>
        /// Index passed to every data lookup in this class, so all texts, photos and audio come
        /// from the same entry.
        /// </summary>
        const int step = 3;

        [SerializeField] private Image backgroundLeft;
        [SerializeField] private RectTransform backgroundRight;
        [SerializeField] private Image mainPhoto;
        [SerializeField] private Image mainPhotoMask;
        [SerializeField] private Image line;

        [SerializeField] private Button playButton;
        [SerializeField] private Button closeButton;

        [SerializeField] private RectTransform textBlock;
        [SerializeField] private Text areaText;
        [SerializeField] private Text cityText;
        [SerializeField] private Text locationText;

        [SerializeField] private RectTransform targetUI;


        /// <summary>
        /// Compact and expanded pairs used by the expand and shrink coroutines; sizes become
        /// RectTransform sizeDelta values and positions are local coordinates.
        /// </summary>
        Vector2 initPhotoSize = new Vector2(260f, 150f);
        Vector2 expandedPhotoSize = new Vector2(560f, 315f);

        Vector2 initLineSize = new Vector2(260f, 10f);
        Vector2 expandedLineSize = new Vector2(560f, 10f);

        Vector2 initBackgroundLeftSize = new Vector2(280f, 400f);
        Vector2 expandedBackgroundLeftSize = new Vector2(580f, 360f);

        Vector2 initBackgroundRightSize = new Vector2(0f, 360f);
        Vector2 expandedBackgroundRightSize = new Vector2(295f, 360f);

        Vector2 initTextBlockPosition = new Vector2(-120f, 20f);
        Vector2 expandedTextBlockPosition = new Vector2(160f, 40f);

        Vector2 initCloseButtonPosition = new Vector2(140f, 200f);
        Vector2 expandedCloseButtonPosition = new Vector2(380f, 200f);

        /// <summary>
        /// Compact panel position in screen pixels, set once in SetPosition and returned to by
        /// OnShrinkCoroutine.
        /// </summary>
        Vector3 initPoint = Vector3.zero;
        float initBackgroundLeftX = -140f;
        float expandBackgroundLeftX = -440f;

        ZappingTextAudioHelper textAudio;
        CueSheetRequester sheetRequester;
        ZappingTextBase[] text;

        private LocationOnGlobe location;      
        UIAudioPlayer audioSpectrum;

        HaystackSettingsOrbData data;

        Rewired.Player input;

        /// <summary>
        /// isOpen is true from the start of an expansion until a shrink starts; expandCoroutine
        /// lets a shrink stop an expansion that is still stepping.
        /// </summary>
        bool isOpen;
        Coroutine expandCoroutine;
        bool isShowing;
        /// <summary>
        /// Counts of running zapping text effects and tweens; Update accepts gamepad input only
        /// when both are zero.
        /// </summary>
        int zappingCount, iTweenCount;

        public bool IsShowing { get { return isShowing; } }
        #endregion properties

        public static LocationUIAnimation Instantiate(LocationUIAnimation _ui, LocationOnGlobe location, HaystackSettingsOrbData data)
        {
            // Clones the prefab hierarchy and initializes it at once, so location and data are set
            // before Unity calls Start, which reads data.
            var ui = Instantiate(_ui.transform).GetComponent<LocationUIAnimation>();
            ui.Initialize(location, data);
            return ui;
        }


        #region Unique Player Functions
        public void Initialize(LocationOnGlobe location, HaystackSettingsOrbData data)
        {
            this.location = location;
            this.data = data;

            if (InGameOptions.Instance.GamepadMode)
            {
                // Gamepad players close with Cancel instead, so the button is hidden here and its
                // tweens are skipped later.
                closeButton.gameObject.SetActive(false);
            }

            mainPhoto.sprite = this.data.GetThumbnailPhoto(step);
            transform.SetParent(Singleton<UIManager>.Instance.transform);

            input = RewiredWrapper.Hope;

            isShowing = true;

            SetPosition();
        }

        private void SetPosition()
        {
            Vector3 locationScreenPoint = Camera.main.WorldToScreenPoint(location.transform.position);
            Vector3 centerScreenPoint = Camera.main.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0));

            // Keeps the location's horizontal screen position but centres the panel vertically;
            // only the target marker sits exactly over the location. For example, a location at
            // (900, 200) on a 1920x1080 screen gives initPoint (900, 540).
            initPoint = new Vector3(locationScreenPoint.x, centerScreenPoint.y, 0);

            transform.position = initPoint;
            targetUI.position = locationScreenPoint;
        }
        #endregion Unique Player Functions


        #region Mono Functions

        void Hide()
        {
            if (location != null)
            {
                // Cleared before CloseUI so no gamepad input is handled while CloseUI destroys
                // this object and returns the camera.
                isShowing = false;
                AudioCuePlayer.PlayAudioCue("UI_Haystack", "UI_GlobeUI_Cancel", transform.position);
                location.CloseUI();
            }
        }

        void Awake()
        {
            // These three texts, in this order, form the zapping set shared with the audio helper;
            // each must carry a ZappingUguiText.
            text = new ZappingTextBase[3] {
                areaText.GetComponent<ZappingUguiText>(),
                cityText.GetComponent<ZappingUguiText>(),
                locationText.GetComponent<ZappingUguiText>()
            };
            textAudio = new ZappingTextAudioHelper("UI_Haystack", "UI_GlobeUI_TextScroll", text);
            sheetRequester = new AudioCueSheetRequester("UI_Haystack", false);
        }

        void Start()
        {
            areaText.text = data.GetName(step);
            cityText.text = data.GetLocation(step);
            locationText.text = data.GetCoordinates(step);

            for (int i = 0; i < text.Length; i++)
            {
                // Raised before Show, so the counter is already nonzero even if the callback fires
                // at once; it returns to zero after all three finish.
                zappingCount++;
                text[i].Show(() => zappingCount--);
            }

            sheetRequester.Request();

            AudioCuePlayer.PlayAudioCue("UI_Haystack", "UI_GlobeUI_PopUp", transform.position);

            audioSpectrum = GetComponent<UIAudioPlayer>();
            // The player is set up here but stays disabled until OnExpandCoroutine enables it and
            // starts playback.
            audioSpectrum.SetUIReference(this, data.GetAudioSpectrum(step), data.GetAudioSpectrumDelay(step), data.GetAudioCueSheet(step), data.GetAudioCue(step));
            audioSpectrum.enabled = false;
            // If playback ends while the panel is expanded, the panel shrinks on its own.
            audioSpectrum.OnSoundEnd += OnSoundEnd;
        }

        void Update()
        {
            if (InGameOptions.Instance.GamepadMode && input != null &&
                IsShowing &&
                zappingCount == 0 && iTweenCount == 0)
            {
                if (input.GetButtonDown("Confirm"))
                {
                    // Confirm only expands; a second Confirm while open does nothing, and Cancel
                    // shrinks or closes.
                    if (!isOpen) OnExpand();
                }
                else if (input.GetButtonDown("Cancel"))
                {
                    OnClickCloseButton();
                }
            }
            // Runs every frame regardless of input, so the scroll audio keeps following the text
            // effects.
            textAudio.Update();
        }

        /// <summary>
        /// Releases the audio helper and cue sheet request before the base singleton cleanup runs.
        /// </summary>
        protected override void OnDestroyCustom()
        {
            textAudio.Dispose();
            sheetRequester.Dispose();
            base.OnDestroyCustom();
        }

        void OnSoundEnd()
        {
            if (isOpen)
            {
                OnShrink();
            }
        }

        #endregion Mono Functions


        #region UI Events

        public void OnClickPlayButton()
        {
            // This path checks neither isOpen nor the two counters.
            OnExpand();
        }

        public void OnClickCloseButton()
        {
            // Closing takes two stages: an open panel shrinks first, and a compact one closes.
            if (isOpen)
            {
                OnShrink();
            }
            else
            {
                Hide();
            }
        }

        void OnExpand()
        {
            AudioCuePlayer.PlayAudioCue("UI_Haystack", "UI_Phase03_MenuOpen", transform.position);
            isOpen = true;
            expandCoroutine = StartCoroutine(OnExpandCoroutine());
        }

        void OnShrink()
        {
            AudioCuePlayer.PlayAudioCue("UI_Haystack", "UI_Phase03_MenuClose", transform.position);
            isOpen = false;
            // Stops an unfinished expansion so its remaining steps cannot resize parts after the
            // shrink begins; tweens it already started keep running.
            if (expandCoroutine != null) StopCoroutine(expandCoroutine);
            StartCoroutine(OnShrinkCoroutine());
        }

        IEnumerator OnExpandCoroutine()
        {
            // Each step lasts 0.2 s, and five waits put playback about 1 s after the start.
            // Meanwhile the whole panel moves over 0.4 s to 200 px left of the screen centre.
            targetUI.gameObject.SetActive(false);
            float duration = 0.2f;
            Vector3 screenCenterPoint = Camera.main.ViewportToScreenPoint(new Vector3(0.5f, 0.5f, 0));
            screenCenterPoint.x -= 200;

            iTween.MoveTo(gameObject, iTween.Hash(
                "position", screenCenterPoint,
                "time", duration * 2,
                "onstart", "IncreaseITweenCount",
                "onstarttarget", gameObject,
                "oncomplete", "DecreaseITweenCount",
                "oncompletetarget", gameObject));
            // Collapses the photo mask to zero height and hides the text block and play button,
            // clearing the compact view.
            TweenMainPhotoMaskSize(new Vector2(initPhotoSize.x, 0), duration);
            TweenMoveY(line.gameObject, -10, duration);
            textBlock.gameObject.SetActive(false);
            playButton.gameObject.SetActive(false);
            yield return new WaitForSeconds(duration);
            // The line shrinks to a 10x10 point. It then grows to 325 tall (315 photo height plus
            // 10) while the left background slides and widens, and finally widens to 560 to frame
            // the photo.
            TweenLineSize(new Vector2(10, 10), duration);
            yield return new WaitForSeconds(duration);
            TweenLineSize(new Vector2(10, expandedPhotoSize.y + 10), duration);
            TweenMoveX(backgroundLeft.gameObject, expandBackgroundLeftX, duration);
            TweenBackgroundLeftSize(new Vector2(expandedBackgroundLeftSize.x, initBackgroundLeftSize.y), duration);
            yield return new WaitForSeconds(duration);
            TweenLineSize(new Vector2(expandedLineSize.x, expandedPhotoSize.y + 10), duration);
            TweenBackgroundLeftSize(expandedBackgroundLeftSize, duration);
            yield return new WaitForSeconds(duration);
            // Photo and mask jump to 560x315 at once, while the line slides down to y -325 beneath
            // them.
            SetPhotoSize(expandedPhotoSize);
            TweenLineSize(expandedLineSize, duration);
            TweenMoveY(line.gameObject, -325, duration);
            TweenBackgroundRightSize(expandedBackgroundRightSize, duration);
            if (!InGameOptions.Instance.GamepadMode)
            {
                TweenMoveX(closeButton.gameObject, expandedCloseButtonPosition.x, duration);
            }
            textBlock.gameObject.SetActive(true);
            textBlock.localPosition = expandedTextBlockPosition;
            areaText.text = data.GetName(step);
            cityText.text = data.GetLocation(step);
            locationText.text = data.GetCoordinates(step);
            // The same values are written again and replayed so the texts zap in at their expanded
            // position.
            for (int i = 0; i < text.Length; i++)
            {
                zappingCount++;
                text[i].Show(() => zappingCount--);
            }
            yield return new WaitForSeconds(duration);
            // The audio player is enabled and started only after the last layout step.
            audioSpectrum.enabled = true;
            audioSpectrum.PlayAudio();
        }

        IEnumerator OnShrinkCoroutine()
        {
            float duration = 0.2f;
            // Reverses the expansion in four 0.2 s steps. The panel returns to initPoint in one
            // step while the mask narrows to zero width and the right background and line retract.
            iTween.MoveTo(gameObject, iTween.Hash(
                "position", initPoint,
                "time", duration,
                "onstart", "IncreaseITweenCount",
                "onstarttarget", gameObject,
                "oncomplete", "DecreaseITweenCount",
                "oncompletetarget", gameObject));

            areaText.text = data.GetName(step);
            cityText.text = data.GetLocation(step);
            locationText.text = data.GetCoordinates(step);
            for (int i = 0; i < text.Length; i++)
            {
                zappingCount++;
                text[i].Show(() => zappingCount--);
            }
            TweenMainPhotoMaskSize(new Vector2(0, expandedPhotoSize.y), duration);
            TweenLineSize(new Vector2(10, 10), duration);
            textBlock.gameObject.SetActive(false);
            TweenBackgroundRightSize(initBackgroundRightSize, duration);
            if (!InGameOptions.Instance.GamepadMode)
            {
                TweenMoveX(closeButton.gameObject, initCloseButtonPosition.x, duration);
            }
            // Audio is disabled at once, before any layout change.
            audioSpectrum.enabled = false;
            yield return new WaitForSeconds(duration);
            TweenMoveY(line.gameObject, -10, duration);
            TweenBackgroundLeftSize(new Vector2(expandedBackgroundLeftSize.x, initBackgroundLeftSize.y), duration);
            yield return new WaitForSeconds(duration);
            TweenLineSize(initLineSize, duration);
            TweenMoveX(backgroundLeft.gameObject, initBackgroundLeftX, duration);
            TweenBackgroundLeftSize(initBackgroundLeftSize, duration);
            yield return new WaitForSeconds(duration);
            // The line moves to -160 (photo height 150 plus 10) beneath the compact photo.
            TweenMoveY(line.gameObject, -initPhotoSize.y - 10, duration);
            SetPhotoSize(initPhotoSize);
            // The mask is reset to zero height after SetPhotoSize, so it tweens back to 260x150
            // and reveals the thumbnail.
            mainPhotoMask.rectTransform.sizeDelta = new Vector2(initPhotoSize.x, 0);
            TweenMainPhotoMaskSize(initPhotoSize, duration);
            textBlock.gameObject.SetActive(true);
            textBlock.localPosition = initTextBlockPosition;
            areaText.text = data.GetName(step);
            cityText.text = data.GetLocation(step);
            locationText.text = data.GetCoordinates(step);
            for (int i = 0; i < text.Length; i++)
            {
                zappingCount++;
                text[i].Show(() => zappingCount--);
            }
            yield return new WaitForSeconds(duration);
            // Restores the thumbnail, because ChangePhoto may have replaced the sprite while the
            // panel was expanded.
            mainPhoto.sprite = data.GetThumbnailPhoto(step);
            playButton.gameObject.SetActive(true);
            targetUI.gameObject.SetActive(true);
        }


        /// <summary>
        /// Every tween helper reports to this object's counter methods, even when moving a child.
        /// Moves are local, so x and y are relative to the target's parent.
        /// </summary>
        void TweenMoveX(GameObject target, float positionX, float duration)
        {
            iTween.MoveTo(target, iTween.Hash(
                    "x", positionX,
                    "islocal", true,
                    "time", duration,
                    "easetype", iTween.EaseType.spring,
                    "onstart", "IncreaseITweenCount",
                    "onstarttarget", gameObject,
                    "oncomplete", "DecreaseITweenCount",
                    "oncompletetarget", gameObject));
        }

        void TweenMoveY(GameObject target, float positionY, float duration)
        {
            iTween.MoveTo(target, iTween.Hash(
                    "y", positionY,
                    "islocal", true,
                    "time", duration,
                    "easetype", iTween.EaseType.spring,
                    "onstart", "IncreaseITweenCount",
                    "onstarttarget", gameObject,
                    "oncomplete", "DecreaseITweenCount",
                    "oncompletetarget", gameObject));
        }

        void TweenLineSize(Vector2 newSize, float duration)
        {
            // ValueTo animates a plain Vector2 starting from the current size; the value reaches
            // the RectTransform only through the named onupdate method.
            iTween.ValueTo(gameObject, iTween.Hash(
                    "from", line.rectTransform.sizeDelta,
                    "to", newSize,
                    "time", duration,
                    "onupdate", "OnUpdateLineSize",
                    "easetype", iTween.EaseType.spring,
                    "onstart", "IncreaseITweenCount",
                    "onstarttarget", gameObject,
                    "oncomplete", "DecreaseITweenCount",
                    "oncompletetarget", gameObject));
        }

        void OnUpdateLineSize(Vector2 size)
        {
            line.rectTransform.sizeDelta = size;
        }

        void TweenMainPhotoMaskSize(Vector2 newSize, float duration)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", mainPhotoMask.rectTransform.sizeDelta,
                "to", newSize,
                "time", duration,
                "onupdate", "OnUpdateMainPhotoMaskSize",
                "easetype", iTween.EaseType.spring,
                "onstart", "IncreaseITweenCount",
                "onstarttarget", gameObject,
                "oncomplete", "DecreaseITweenCount",
                "oncompletetarget", gameObject));
        }

        void OnUpdateMainPhotoMaskSize(Vector2 size)
        {
            mainPhotoMask.rectTransform.sizeDelta = size;
        }

        void TweenBackgroundLeftSize(Vector2 newSize, float duration)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", backgroundLeft.rectTransform.sizeDelta,
                "to", newSize,
                "time", duration,
                "onupdate", "OnUpdateBackgroundLeftSize",
                "easetype", iTween.EaseType.spring,
                "onstart", "IncreaseITweenCount",
                "onstarttarget", gameObject,
                "oncomplete", "DecreaseITweenCount",
                "oncompletetarget", gameObject));
        }

        void OnUpdateBackgroundLeftSize(Vector2 size)
        {
            backgroundLeft.rectTransform.sizeDelta = size;
        }

        void TweenBackgroundRightSize(Vector2 newSize, float duration)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", backgroundRight.sizeDelta,
                "to", newSize,
                "time", duration,
                "onupdate", "OnUpdateBackgroundRightSize",
                "easetype", iTween.EaseType.spring,
                "onstart", "IncreaseITweenCount",
                "onstarttarget", gameObject,
                "oncomplete", "DecreaseITweenCount",
                "oncompletetarget", gameObject));
        }

        void OnUpdateBackgroundRightSize(Vector2 size)
        {
            backgroundRight.sizeDelta = size;
        }

        /// <summary>
        /// Sets photo and mask to the same size at once, without a tween.
        /// </summary>
        void SetPhotoSize(Vector2 size)
        {
            mainPhoto.rectTransform.sizeDelta = size;
            mainPhotoMask.rectTransform.sizeDelta = size;
        }

        public void ChangePhoto(long num)
        {
            // photoTimes[i] is the threshold for switching to photos[i + 1], so the photo list is
            // expected to be one longer than the time list.
            Sprite[] photos = data.GetSlideshowPhotos(step);
            int[] photoTimes = data.GetSlideshowPhotoTimes(step);

            if (photos != null && photos.Length > 0)
            {

                // Picks the last photo whose threshold is not above num, using photos[0] before
                // the first threshold. With photos [A, B, C] and times [1000, 2000], num 500 gives
                // A, 1500 gives B and 2500 gives C.
                Sprite mainSprite = photos[0];
                if (photos.Length > 1)
                {
                    for (int i = 0; i < photoTimes.Length; ++i)
                    {
                        if (photoTimes[i] > num)
                            break;
                        else
                            mainSprite = photos[i + 1];
                    }
                }

                mainPhoto.sprite = mainSprite;
            }
        }

        /// <summary>
        /// Called by name through iTween's onstart and oncomplete messages, so renaming either
        /// method breaks the counters.
        /// </summary>
        private void IncreaseITweenCount()
        {
            ++iTweenCount;
        }

        private void DecreaseITweenCount()
        {
            --iTweenCount;
        }

        #endregion UI Events
    }
}
