/*
 * Drives an on-screen debug panel. Each frame it writes the moving-average frame time and frame
 * rate from the performance analyzer, the elapsed time, and a progress line for the current phase,
 * taken from the phase-one or phase-two orb spawner or from the phase-3 manager. Its Next button
 * can also be triggered by the ConfirmAlt input in gamepad mode; it asks the TerminusManager to
 * skip the current phase. The public toggles invert a given component, a given object or the
 * analog TV DPI flag. The panel hides itself in Start, so it runs only once something reactivates
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorbeRen
{
    public class DebugUI : MonoBehaviour
    {

        [SerializeField]
        private OrbSpawner orbSpawner1;
        [SerializeField]
        private OrbSpawnerPhaseTwo orbSpawner2;

        [SerializeField]
        private Text textTimer;                 //Timer
        [SerializeField]
        private Text textFrameTime;             //FrameTime
        [SerializeField]
        private Text textFPS;                   //FrameRate
        [SerializeField]
        private Text textOrb;

        [SerializeField]
        private Button nextButton;
        [SerializeField]
        private Button soundButton;
        [SerializeField]
        private Image soundImage;
        [SerializeField]
        private PerformanceAnalyzer _performanceAnalyzer;
        [SerializeField]
        private AnalogTVEffectController _analogTVEffectController;

        private bool isSoundOn = true;

        // Use this for initialization
        void Start()
        {
            // Start runs when the panel is first enabled; deactivating here hides it at once and
            // stops Update until another object sets it active again.
            this.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            // The analyzer's average is in seconds, so it is scaled by 1000 to get milliseconds;
            // for example 0.0166 s shows as "Frame Time: 16.6000 ms".
            textFrameTime.text = string.Format("Frame Time: {0:F4} ms", _performanceAnalyzer.GetFrameTimeMovingAverage() * 1000);
            textFPS.text = string.Format("FPS: {0:F4}", _performanceAnalyzer.GetFrameRateMovingAverage());

            textTimer.text = "Elapsed Time: " + Time.time;



            // Phases other than 1, 2 and 3 leave the orb line with whatever text it last had.
            switch (Singleton<TerminusManager>.Instance.CurrentPhase)
            {
                case 1:
                    // Shows tapped orbs, orbs needed to proceed and total orbs, in that order, for
                    // example "Orb: 3/5/12".
                    textOrb.text = "Orb: " + orbSpawner1.TappedOrbNumer + "/" + orbSpawner1.OrbsPickedToProceed + "/" + orbSpawner1.TotalOrbNumber; ;
                    break;
                case 2:
                    textOrb.text = "Orb: " + orbSpawner2.TappedOrbNumer + "/" + orbSpawner2.OrbsPickedToProceed + "/" + orbSpawner2.TotalOrbNumber;
                    break;
                case 3:

                    if (GlobeManager.Instance != null)
                    {
                        float elapsed = Phase3Manager.Instance.ElapsedTime;
                        float allotted = Phase3Manager.Instance.AllottedTime;
                        // Fraction of the allotted time used so far; P1 formats it as a
                        // percentage, so 30 of 120 seconds shows as 25.0 percent.
                        float percent = elapsed / allotted;
                        textOrb.text = string.Format("Phase 3 Time: {0,8:F1} / {1,8:F1} ({2:P1})", elapsed, allotted, percent);
                    }
                    else
                    {
                        textOrb.text = "No GlobeManager found";
                    }
                    break;
            }

            // The gamepad shortcut works only while the Next button is active in the hierarchy and
            // a Rewired player exists; it calls the same handler as a click.
            if (InGameOptions.Instance.GamepadMode && nextButton.gameObject.activeInHierarchy && RewiredWrapper.Hope != null)
            {
                if (RewiredWrapper.Hope.GetButtonDown("ConfirmAlt"))
                {
                    OnClickNextButton();
                }
            }
        }

        public void OnClickNextButton()
        {
            //HOPE ADDITION: UI must be working
            if (!UIManager.isWorkingUI)
            {
                return;
            }


            // The result of OnSkipPhase is kept as finishing. When the phase read afterwards is 3,
            // the button is hidden, and the cinematic room is loaded with the standard fade unless
            // finishing is true.
            bool finishing = Singleton<TerminusManager>.Instance.OnSkipPhase(true);

            if (Singleton<TerminusManager>.Instance.CurrentPhase == 3)
            {
                nextButton.gameObject.SetActive(false);
                if(!finishing)
                    WorldStateSaveData.LoadRoomWithStandardFade("m50_terminus_cin_derringer_master");
            }
        }


        //Method for Debug UI Behaviour
        public void ToggleBehaviour(Behaviour behaviour)
        {
            behaviour.enabled = !behaviour.enabled;
        }


        //Method for Debug UI GameObject
        public void ToggleGameObject(GameObject go)
        {
            go.SetActive(!go.activeSelf);
        }

        public void ToggleDpiFix()
        {
            // Each call flips the controller's DPI fix flag, so two calls restore the original
            // setting.
            _analogTVEffectController.DpiFix = !_analogTVEffectController.DpiFix;
        }
    }
}
