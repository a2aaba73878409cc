/*
 * A plain location pop-up. The static Instantiate clones a prefab, and Initialize fills the title,
 * city, coordinate and photo fields. It then parents the pop-up under the UIManager, pins it to
 * the location's screen position, reveals every part and starts each zapping text. Awake builds a
 * text-scroll audio helper and a cue sheet request, the Unity callbacks drive them, and OnDestroy
 * disposes them; Hide destroys the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorbeRen
{
    public class LocationUI : MonoBehaviour
    {
        [SerializeField] private RectTransform uiMain;
        [SerializeField] private RectTransform uiTarget;

        [SerializeField] private Text titleText;
        [SerializeField] private Text cityText;
        [SerializeField] private Text coordinatesText;
        [SerializeField] private Image photoImage;
        [SerializeField] private Button playButton;
        [SerializeField] private Button closeButton;

        LocationOnGlobe location;
        ZappingTextAudioHelper textAudio;
        CueSheetRequester sheetRequester;
        ZappingTextBase[] text;

        private Vector3 screenPoint;



        #region Mono Functions

        void Awake()
        {
            // Every ZappingTextBase under this object; ShowDetail starts each one, and the audio
            // helper watches the same array.
            text = GetComponentsInChildren<ZappingTextBase>();
            sheetRequester = new AudioCueSheetRequester("UI_Haystack", false);
            textAudio = new ZappingTextAudioHelper("UI_Haystack", "UI_GlobeUI_TextScroll", text);
        }

        void Start()
        {
            // The cue sheet is requested only once Start runs, which is after Initialize has
            // already shown the texts.
            sheetRequester.Request();
        }

        void Update()
        {
            textAudio.Update();
        }

        void OnDisable()
        {
            // Tells the helper the panel was disabled; OnDestroy later disposes it together with
            // the cue sheet request.
            textAudio.Disable();
        }

        void OnDestroy()
        {
            textAudio.Dispose();
            sheetRequester.Dispose();
        }

        #endregion Mono Functions

        public static LocationUI Instantiate(LocationUI _ui, LocationOnGlobe location, string name, string city, string coordinates, Sprite photo)
        {
            // Cloning the transform copies the whole prefab hierarchy; the component is fetched
            // from the copy and initialized before it is returned.
            var ui = Instantiate(_ui.transform).GetComponent<LocationUI>();
            ui.Initialize(location, name, city, coordinates, photo);
            return ui;
        }


        #region Unique Player Functions
        public void Initialize(LocationOnGlobe location, string name, string city, string coordinates, Sprite photo)
        {
            this.location = location;

            titleText.gameObject.SetActive(true);
            photoImage.gameObject.SetActive(true);
            titleText.text = name;
            cityText.text = city;
            coordinatesText.text = coordinates;
            photoImage.sprite = photo;
            // Every part is hidden here, and ShowDetail switches them all back on at the end of
            // this method.
            uiMain.gameObject.SetActive(false);
            uiTarget.gameObject.SetActive(false);
            titleText.gameObject.SetActive(false);
            cityText.gameObject.SetActive(false);
            coordinatesText.gameObject.SetActive(false);
            photoImage.gameObject.SetActive(false);
            // Re-parented under the UIManager's transform before SetPosition, so the screen
            // position set next applies within that hierarchy.
            transform.SetParent(Singleton<UIManager>.Instance.transform);
            SetPosition();
            ShowDetail();
        }

        private void SetPosition()
        {
            // Projects the location's world position to pixels and drops z. For example, a
            // projection of (640, 360, 85) places the pop-up at (640, 360, 0).
            screenPoint = Camera.main.WorldToScreenPoint(location.transform.position);

            transform.position = new Vector3(screenPoint.x, screenPoint.y, 0);
        }
        void ShowDetail()
        {
            uiMain.gameObject.SetActive(true);
            uiTarget.gameObject.SetActive(true);
            titleText.gameObject.SetActive(true);
            cityText.gameObject.SetActive(true);
            coordinatesText.gameObject.SetActive(true);
            photoImage.gameObject.SetActive(true);
            for (int i = 0; i < text.Length; ++i)
            {
                text[i].Show();
            }
        }

        /// <summary>
        /// Hide.
        /// </summary>
        public void Hide()
        {


            uiMain.gameObject.SetActive(false);
            uiTarget.gameObject.SetActive(false);
            // Deactivating first hides the main and target parts at once; Destroy then removes the
            // object at the end of the frame.
            Destroy(gameObject);
        }

        public void OnClickPlayButton()
        {

        }

        public void OnClickCloseButton()
        {

        }
        #endregion Unique Player Functions

    }
}
