using UnityEngine;

/// <summary>
/// Custom FingerGestures combining the output of 
/// multi-mouse support and the default touch support.
/// </summary>
public class CombinedGestures : FingerGestures
{
	// map from finger index to touch index
	int[] finger2touchMap;

	// how many mouse buttons do you want to support?
	public int maxMouseButtons = 3;
	
	// how many regular hardware touches do you want to support?
	public int maxFingers = 5;
	
	// dummy touch used to handle the case where a you try to query an invalid touch (this should actually never happen)
	Touch nullTouch = new Touch();
			
	/// <summary>
	/// Mouse simulation from touches must be off, otherwise a touch would also show up as a mouse
	/// button finger.
	/// </summary>
	protected override void Start()
	{		
		// IMPORTANT: this must be set to false for multi-mouse support to work properly
		Input.simulateMouseWithTouches = false;

		// init data
		finger2touchMap = new int[MaxFingers];

		// call base last
		base.Start();
	}

	/// <summary>
	/// Override the MaxFingers property: mouse buttons plus hardware touches
	/// </summary>
	public override int MaxFingers
	{
		// Fingers 0 to maxMouseButtons-1 are mouse buttons and the rest are touches, e.g. 3 + 5
		// gives 8 fingers with touches at indexes 3 to 7.
		get { return maxMouseButtons + maxFingers; }
	}

	/// <summary>
	/// Override the GetPhase() method. Here is where you put your own code to determine the current phase of a finger ( Began, Moved, Stationary or Ended )
	/// </summary>
	protected override FingerPhase GetPhase(Finger finger)
	{
		// all fingers below maxMouseButtons are remapped to the various mouse buttons (finger1=left button, finger2=right button, finger3=middle button)
		if (finger.Index < maxMouseButtons)
		{
			// Finger index doubles as the mouse button index.
			int buttonIndex = finger.Index;
			
			if (Input.GetMouseButtonDown(buttonIndex))
				return FingerPhase.Began;
			
			// Down is checked first, so the frame a button is pressed reports Began rather than
			// Moved.
			if (Input.GetMouseButton(buttonIndex))
			{
				// check if mouse has been moved since last call
				if ((GetPosition(finger) - finger.Position).sqrMagnitude < 1)
					return FingerPhase.Stationary;

				// Less than one pixel of movement since the last sample counts as Stationary.
				return FingerPhase.Moved;
			}
			
			if (Input.GetMouseButtonUp(buttonIndex))
				return FingerPhase.Ended;

			return FingerPhase.None;
		}
			
		// finally, fetch regular hardware touches
		if (HasValidTouch(finger))
		{
			// Canceled and Ended touch phases both fall through to FingerPhase.Ended.
			Touch t = GetTouch(finger);

			switch (t.phase)
			{
			    case TouchPhase.Began:
			        return FingerPhase.Began;
			
			    case TouchPhase.Moved:
			        return FingerPhase.Moved;
			
			    case TouchPhase.Stationary:
			        return FingerPhase.Stationary;

			}

			return FingerPhase.Ended;
		}

		// default
		return FingerPhase.None;
	}
	
	/// <summary>
	/// Override the GetPosition() method. Here is where you put your own code to determine position
	/// </summary>
	protected override Vector2 GetPosition(Finger finger)
	{
		// mouse button?
		if (finger.Index < maxMouseButtons)
			return Input.mousePosition;

		// ok, fetch regular touch position then
		Touch t = GetTouch(finger);
		// Without a mapped touch this returns the default position of nullTouch.
		return t.position;
	}
	
	/// <summary>
	/// Update map between finger index and touch index
	/// </summary>
	void UpdateFingerTouchMap()
	{
		// reset the finger to touch mapping
		for (int i = 0; i < finger2touchMap.Length; ++i)
			finger2touchMap[i] = -1;

		// walk through active regular hardware touches and set up the finger->touch map
		for (int i = 0; i < Input.touchCount; ++i)
		{
			// Touches are indexed by fingerId; ids at or past the map length are dropped, so only
			// that many ids are tracked.
			int fingerId = Input.touches[i].fingerId;
			if (fingerId < finger2touchMap.Length)
				finger2touchMap[fingerId] = i;
		}
	}

	/// <summary>
	/// Return true if a given finger has an hardware touch associated with it
	/// </summary>
	bool HasValidTouch(Finger finger)
	{
		// Callers must pass a finger at or above maxMouseButtons, or the index goes negative.
		return finger2touchMap[finger.Index - maxMouseButtons] == -1 ? false : true;
	}

	/// <summary>
	/// Retrun the hardware touch associated with a finger
	/// </summary>
	Touch GetTouch(Finger finger)
	{
		// The map is rebuilt at the start of each Update, so indexes are valid only for the
		// current frame.
		int index = finger2touchMap[finger.Index - maxMouseButtons];
		if (index == -1)
			return nullTouch;		// should never happen

		return Input.GetTouch(index);
	}

	/// <summary>
	/// Overridden update method: refreshes the finger to touch map before the base update runs.
	/// </summary>
	protected override void Update()
	{
		// update map of fingers to touches at the beginning of each frame
		UpdateFingerTouchMap();
	
		// call base
		base.Update();
	}
}
