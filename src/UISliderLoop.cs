/*
 * Plays a movement sound while a Slider on the same object is dragged. A listener records each
 * value change. Update turns that change into a speed and feeds it to a MovementLoop whose pitch
 * follows the slider value across pitchRange. When the slider is not interactable the loop is
 * stopped. Disabling stops it with true and removes the listener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISliderLoop : MonoBehaviour
{
    [SerializeField] string cueSheet;
    [SerializeField] string cueName;
    [SerializeField] string startCueName;
    [SerializeField] string endCueName;
    [SerializeField] Vector2 pitchRange = new Vector2(0f, 0f);

    CueSheetRequester loadAudio;
    MovementLoop movementLoop;
    Slider slider;
    float move;
    float prev;

    /// <summary>
    /// The loop is rebuilt only if Start has already built it; names set earlier are picked up when
    /// Start builds it.
    /// </summary>
    public string StartCueName { get { return startCueName; } set { startCueName = value; ReallocateMovementLoop(); } }
    public string EndCueName { get { return endCueName; } set { endCueName = value; ReallocateMovementLoop(); } }
    public Vector2 PitchRange { get { return pitchRange; } set { pitchRange = value; } }
    /// <summary>
    /// Mathf.Lerp clamps its factor, so slider values outside 0..1 pin the pitch to the range ends.
    /// </summary>
    public float Pitch { get { return Mathf.Lerp(pitchRange.x, pitchRange.y, slider.value); } }

    void Awake()
    {
        loadAudio = new AudioCueSheetRequester(cueSheet, false);
        slider = GetComponent<Slider>();
    }

    void OnEnable()
    {
		slider.onValueChanged.AddListener(OnSliderMove);
        // prev is reset on enable so the first change after re-enabling measures from the current
        // value.
        prev = slider.value;
    }

    void Start()
    {
        loadAudio.Request();
        AllocateMovementLoop();
    }

    void ReallocateMovementLoop()
    {
        if(movementLoop != null) { AllocateMovementLoop(); }
    }

    void AllocateMovementLoop()
    {
        movementLoop = new MovementLoop(0.01f, 0f, 0.3f, cueSheet, cueName, startCueName, endCueName, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue, 0.75f, 0.2f, 1f);
    }

    public void OnSliderMove(float val)
    {
        // Only the last change in a frame counts, because each call overwrites move and prev.
        move = val - prev;
        prev = val;
    }

    void Update()
    {
        movementLoop.SetPitch(Pitch);
        if(slider.interactable == true)
        {
            // Example: a change of 0.02 over 0.016 s gives a speed of 1.25; the sign is dropped
            // below, since either direction counts as movement.
            float speed = move / Time.deltaTime;
            // A zero deltaTime turns movement into infinity or NaN; that case is treated as standing
            // still.
            if (float.IsInfinity(speed) || float.IsNaN(speed)) speed = 0f;
            movementLoop.Update (Mathf.Abs (speed), Time.deltaTime);
        }
        else
        {
            movementLoop.Stop(false);
        }
        // Clearing move means a slider that did not change this frame reports speed 0 next frame.
        move = 0f;
    }

    void OnDisable()
    {
        if (movementLoop != null) { movementLoop.Stop(true); }
        if (slider != null) { slider.onValueChanged.RemoveListener(OnSliderMove); }
    }

    void OnDestroy()
    {
        // Releases the cue sheet requested in Start.
        loadAudio.Release();
    }
}
