/*
 * Runs the globe screen as a state machine of browsing, area selected and going to an area.
 * Selecting a mark turns the globe and blocks interaction until the detail window closes. Going to
 * the correct mark sends every travel trail to it; the trails call CountUpCompleteTrails when they
 * arrive, and the last arrival hands the target scene to the transition controller. The colors are
 * exposed for the marks to read.
 */
using UnityEngine;

/// <summary>
/// The globe where the player picks where to go. A mark selected turns the globe to it and
/// opens its details; only the right place can be gone to: the data trails then fly to it and,
/// once all have arrived, the transition to its scene plays.
/// </summary>
public class UIEarthManager : MonoBehaviour
{
    public enum ServerGroups
    {
        Group1,
        Group2,
        Group3
    }

    private enum State
    {
        Browsing,
        AreaSelected,
        GotoArea
    }

    [SerializeField]
    private ServerGroups serverGroup = ServerGroups.Group1;
    [SerializeField]
    private string correctPoint = null;
    [SerializeField]
    private string targetScene = null;
    [SerializeField]
    private Color activeMarkColor = Color.white;
    [SerializeField]
    private Color inactiveMarkColor = Color.gray;
    [SerializeField]
    private Color markHoverColor = Color.yellow;
    [SerializeField]
    private Color viewedActiveMarkColor = Color.white;
    [SerializeField]
    private Color viewedInactiveMarkColor = Color.gray;
    [SerializeField]
    private UIEarthRotationAuto globeRotation = null;
    [SerializeField]
    private UIEarthDetailWindowController detailWindowController = null;
    [SerializeField]
    private UIEarthTravelTrail[] travelTrails = new UIEarthTravelTrail[0];
    [SerializeField]
    private UIEarthTransitionController transitionController = null;

    /// <summary>
    /// Only Browsing allows interaction; the other states block it until the window closes or the
    /// scene changes.
    /// </summary>
    private State state = State.Browsing;
    private int completeTrails;

    public ServerGroups ServerGroup
    {
        get { return serverGroup; }
    }

    public string CorrectPoint
    {
        get { return correctPoint; }
    }

    public Color ActiveMarkColor
    {
        get { return activeMarkColor; }
    }

    public Color InactiveMarkColor
    {
        get { return inactiveMarkColor; }
    }

    public Color MarkHoverColor
    {
        get { return markHoverColor; }
    }

    public Color ViewedActiveMarkColor
    {
        get { return viewedActiveMarkColor; }
    }

    public Color ViewedInactiveMarkColor
    {
        get { return viewedInactiveMarkColor; }
    }

    public bool AllowInteraction
    {
        get { return state == State.Browsing; }
    }

    public UIEarthDetailWindowController DetailWindowController
    {
        get { return detailWindowController; }
    }

    void Start()
    {
        for (int i = 0; i < travelTrails.Length; ++i)
        {
            // Each trail gets its own random value from 0 to 1 for its idle motion.
            travelTrails[i].RandomMotion(Random.Range(0f, 1f));
        }
    }

    public AudioCuePlayer PlayAudio(string cueSheet, string cue)
    {
        return AudioCuePlayer.PlayAudioCue(cueSheet, cue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }

    /// <summary>
    /// The mark at this angle on the globe was selected: the globe turns to it.
    /// </summary>
    public void StateAreaSelected(float angle, bool isCorrect)
    {
        state = State.AreaSelected;
        if (globeRotation != null)
        {
            globeRotation.OnGotoTargetPosition(angle, false);
        }
    }

    public void OpenDetailWindow()
    {
        if (detailWindowController != null)
        {
            detailWindowController.Open();
        }
    }

    public void OnDetailWindowClose()
    {
        if (detailWindowController != null)
        {
            detailWindowController.Close();
        }
        state = State.Browsing;
        if (globeRotation != null)
        {
            // Browsing resumes with the globe's automatic rotation component enabled again.
            globeRotation.enabled = true;
        }
    }

    /// <summary>
    /// Goes to the place selected, when it is the right one.
    /// </summary>
    public void StateGotoArea()
    {
        // Ignored while already going, or when no mark is current or the current one is not
        // correct.
        if (state == State.GotoArea || UIEarthTargetMark.currentTargetMark == null || !UIEarthTargetMark.currentTargetMark.IsCorrect)
        {
            return;
        }

        state = State.GotoArea;
        // Reset before the trails are sent, so arrivals counted earlier do not count now.
        completeTrails = 0;
        // The target is taken in this object's local space for the trails.
        Vector3 target = transform.InverseTransformPoint(UIEarthTargetMark.currentTargetMark.transform.position);
        for (int i = 0; i < travelTrails.Length; ++i)
        {
            travelTrails[i].TargetMotion(target);
        }
        // With no trails, no arrival would ever be counted, so the transition starts at once.
        if (travelTrails.Length == 0)
        {
            StartTransition();
        }
    }

    public void CountUpCompleteTrails()
    {
        ++completeTrails;
        // The == test fires the transition once: with 3 trails, only the third arrival starts it.
        if (state == State.GotoArea && completeTrails == travelTrails.Length)
        {
            StartTransition();
        }
    }

    private void StartTransition()
    {
        if (transitionController != null)
        {
            transitionController.TargetScene = targetScene;
            // SendMessage calls OnTransitionComplete on the controller's object after the scene is
            // set.
            transitionController.SendMessage("OnTransitionComplete");
        }
    }
}
