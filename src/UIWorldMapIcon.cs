using UnityEngine;

/// <summary>
/// The HUD marker of a place of the level, such as the current objective. An objective marker is
/// the one the help desk points to: asked through it, the marker shows for a while. No objective
/// marker shows while any request hides them all.
/// </summary>
public class UIWorldMapIcon : MonoBehaviour
{
    private static readonly RequestCounter hideAllObjectiveMarkers = new RequestCounter();

    [SerializeField]
    private bool isObjectiveMarker = false;
    [SerializeField]
    private UIWidget markerWidget = null;
    [SerializeField]
    private float helpDeskDisplayTime = 5f;

    private float helpDeskTimeLeft;

    public static IRequestable HideAllObjectiveMarkers
    {
        get { return hideAllObjectiveMarkers; }
    }

    void OnEnable()
    {
        if (isObjectiveMarker)
        {
            HelpDeskMgr.SetCurrentObjectiveMarker(this);
        }
    }

    void OnDisable()
    {
        if (isObjectiveMarker)
        {
            HelpDeskMgr.RemoveCurrentObjectiveMarker(this);
        }
    }

    public void ActivateViaHelpDesk()
    {
        helpDeskTimeLeft = helpDeskDisplayTime;
    }

    void Update()
    {
        if (helpDeskTimeLeft > 0f)
        {
            helpDeskTimeLeft -= Time.unscaledDeltaTime;
        }

        if (markerWidget != null)
        {
            markerWidget.enabled = !(isObjectiveMarker && hideAllObjectiveMarkers.HasRequests()) && (!isObjectiveMarker || helpDeskTimeLeft > 0f);
        }
    }
}
