/*
 * On desktop builds, turns the movement key bindings into a 2D axis plus separate left and right
 * key relays, steps them every frame, and republishes their callbacks as static events. On other
 * platforms nothing is built, so the enable, disable and Update handlers do nothing. Listeners
 * subscribe to the static events rather than to this component.
 */
using UnityEngine;

public class BluePrintKeyboardControl : MonoBehaviour
{
	private IUpdatable[] _updatables;
	private AbstractAxis<Vector2> _movementAxis;
	private DigitalAxisEventRelay _leftAxis;
	private DigitalAxisEventRelay _rightAxis;

	public static event System.Action<Vector2> OnAxisUpdate;

	public static event System.Action OnAxisBegin;

	public static event System.Action OnAxisReturnToNeutral;

	public static event System.Action<float> OnLeftOrRightKeyDown;

	private void Awake()
	{
		if (PlatformVersioningSystem.BuildPlatformUtil.IsDesktopPlatform())
		{
			AbstractAxis<float> rightMovement = new AnalogAxis1D
			(
				RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_RIGHT),
				RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_LEFT),
				20f
			);
			AbstractAxis<float> upMovement = new AnalogAxis1D
			(
				RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_UP),
				RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_DOWN),
				20f
			);
			// The horizontal and vertical key axes are combined into one 2D axis, wrapped by
			// AnalogUnitCircleClamper before any listener sees a value.
			_movementAxis = new AnalogUnitCircleClamper(new AnalogAxis2D(rightMovement, upMovement));
			// The relays reuse the left and right bindings, so one key press feeds both the 2D
			// axis and a discrete left or right event.
			_leftAxis = new DigitalAxisEventRelay(RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_LEFT));
			_rightAxis = new DigitalAxisEventRelay(RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_RIGHT));

			_updatables = new IUpdatable[]
			{
				_movementAxis,
				_leftAxis,
				_rightAxis
			};
		}
	}

	private void OnEnable()
	{
		// Awake has already run by this point, so the axes exist on desktop. The handlers are
		// detached in OnDisable, and a disabled component stops republishing.
		if (_movementAxis != null)
		{
			_movementAxis.OnReceiveInput += OnCameraAxisReceiveInput;
			_movementAxis.OnInputBegin += OnCameraAxisInputBegin;
			_movementAxis.OnReturnToNeutral += OnCameraAxisReturnToNeutral;
		}

		if (_leftAxis != null)
		{
			_leftAxis.OnInputBegin += OnLeftKeyDown;
		}

		if (_rightAxis != null)
		{
			_rightAxis.OnInputBegin += OnRightKeyDown;
		}
	}

	private void OnDisable()
	{
		if (_movementAxis != null)
		{
			_movementAxis.OnReceiveInput -= OnCameraAxisReceiveInput;
			_movementAxis.OnInputBegin -= OnCameraAxisInputBegin;
			_movementAxis.OnReturnToNeutral -= OnCameraAxisReturnToNeutral;
		}

		if (_leftAxis != null)
		{
			_leftAxis.OnInputBegin -= OnLeftKeyDown;
		}

		if (_rightAxis != null)
		{
			_rightAxis.OnInputBegin -= OnRightKeyDown;
		}
	}

	private void Update()
	{
		if (_updatables != null)
		{
			for (int index = 0; index < _updatables.Length; ++index)
			{
				// Each axis only raises its callbacks when ticked with the frame's delta time.
				_updatables[index].Update(Time.deltaTime);
			}
		}
	}

	private void OnCameraAxisReceiveInput(Vector2 value)
	{
		if (OnAxisUpdate != null)
		{
			OnAxisUpdate(value);
		}
	}

	private void OnCameraAxisInputBegin()
	{
		if (OnAxisBegin != null)
		{
			OnAxisBegin();
		}
	}

	private void OnCameraAxisReturnToNeutral()
	{
		if (OnAxisReturnToNeutral != null)
		{
			OnAxisReturnToNeutral();
		}
	}

	private void OnRightKeyDown()
	{
		if (OnLeftOrRightKeyDown != null)
		{
			// Right reports +1 and left reports -1, both through the single OnLeftOrRightKeyDown
			// event.
			OnLeftOrRightKeyDown(1f);
		}
	}

	private void OnLeftKeyDown()
	{
		if (OnLeftOrRightKeyDown != null)
		{
			OnLeftOrRightKeyDown(-1f);
		}
	}
}
