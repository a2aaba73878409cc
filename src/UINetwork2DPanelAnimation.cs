/*
 * Slides a fixed list of child objects into their authored positions each time the component is
 * enabled. Each child starts from a constant X/Y offset and begins one delay step after the
 * previous child. The component only runs outside gamepad mode.
 */
using UnityEngine;

public class UINetwork2DPanelAnimation : MonoBehaviour
{
	[SerializeField]
	private float _tweenDuration;
	[SerializeField] 
	private float _delayBetweenChildTweens;
	[SerializeField]
	private float _startingYOffset;
	[SerializeField]
	private float _startingXOffset;
    [SerializeField]
    private GameObject[] _childOrder;
    [SerializeField, HideInInspector]
    private UITweener.Method _easeOutType;

    /// <summary>
    /// Captured once in Awake and used as tween targets, so repeated enables always land on the
    /// same layout.
    /// </summary>
    private Vector3[] _startingPositions;

    public UITweener.Method EaseOutType
    {
        get
        {
            return _easeOutType;
        }
        set
        {
            _easeOutType = value;
        }
    }

    void Awake()
    {
        _startingPositions = new Vector3[_childOrder.Length];
        for(int i = 0; i < _childOrder.Length; ++i)
        {
            _startingPositions[i] = _childOrder[i].transform.localPosition;
        }
    }

	void OnEnable()
	{
        // In gamepad mode the component turns itself off; the gamepad variant does the reverse and
        // destroys itself when not in gamepad mode.
        if (InGameOptions.Instance.GamepadMode)
        {
            this.enabled = false;
            return;
        }

		// With a step of 0.1, child 0 starts at 0 s, child 1 at 0.1 s and child 2 at 0.2 s.
		float cumulativeDelay = 0.0f;
		for ( int i = 0; i < _childOrder.Length; ++i )
		{
			TweenPosition tween = UITweener.Begin<TweenPosition>(_childOrder[i], _tweenDuration);
			if (tween != null)
			{
				tween.delay = cumulativeDelay;
                tween.method = _easeOutType;
				tween.to = _startingPositions[i];
				Vector3 position = _startingPositions[i];
				position.x += _startingXOffset;
				position.y += _startingYOffset;
				tween.from = position;
				tween.ResetToBeginning();
			}

			cumulativeDelay += _delayBetweenChildTweens;
		}
	}
}
