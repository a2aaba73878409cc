/*
 * Each frame after all Update calls, tests whether the target transform's world position lies
 * inside the bounds and tells a state controller to start the dynamic event when inside or stop it
 * when outside. Nothing happens while any of the three references is null. On destroy a stop is
 * requested.
 */
using UnityEngine;

public class VolumeBasedActionTrigger : MonoBehaviour
{
    [SerializeField]
    private AbstractPositionableBounds _bounds = null;
    [SerializeField]
    private Transform _targetTransform = null;
    [SerializeField]
    [Tooltip("Start is fired when the watched object enters the bounds.  Stop is fired when it leaves the bounds.")]
    private DynamicEvent _dynamicEvent = null;
    private DynamicEventStateController _dynamicEventCaller;

    public AbstractPositionableBounds Bounds
    {
        get { return _bounds; }
        set { _bounds = value; }
    }
    public Transform TargetTransform
    {
        get { return _targetTransform; }
        set { _targetTransform = value; }
    }
    public DynamicEvent DynamicEvent
    {
        get { return _dynamicEvent; }
        set { _dynamicEvent = value; }
    }

    // Passes the Dynamic Event calls to the DynamicEventStateController
    private DynamicEventStateController DynamicEventCaller
    {
        get
        {
            if (_dynamicEventCaller == null)
            {
                // Built once, from whatever _dynamicEvent holds at first use; assigning
                // DynamicEvent later does not replace the cached controller.
                _dynamicEventCaller = new DynamicEventStateController(_dynamicEvent);
            }
            return _dynamicEventCaller;
        }
    }

    void OnDestroy()
    {
        // Skipped when no event is set, so a controller is not created only to send a stop.
        if (_dynamicEvent != null)
        {
            DynamicEventCaller.AttemptCallStop();
        }
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so target movement from this frame is already
        // applied.
        ForceUpdate();
    }

    // Checks if the attached volume contains the TargetTransform and acts accordingly
    public void ForceUpdate()
    {
        // all object references must be initialized
        if (_bounds != null && _dynamicEvent != null && _targetTransform != null)
        {
            if (_bounds.ContainsPoint(_targetTransform.position))
            {
                DynamicEventCaller.AttemptCallStart();
            }
            else
            {
                DynamicEventCaller.AttemptCallStop();
            }
        }
    }
}
