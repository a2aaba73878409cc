/*
 * Reports satisfied when the referenced door's lock state matches the state chosen in the
 * Inspector; with no door assigned, IsSatisfied always returns false.
 */
using UnityEngine;

public class DoorLockStateSatisfiable : MonoBehaviour, ISatisfiable
{
	private enum LockState
	{
		Locked,
		Unlocked
	}

	[SerializeField]
	private Door _door = null;

	[SerializeField]
	private LockState _requiredState = LockState.Locked;

	public bool IsSatisfied()
	{
		bool isSatisfied = false;
		if( _door != null )
		{
			isSatisfied = ( _requiredState == LockState.Locked ) 
						? _door.IsLocked 
						: !_door.IsLocked;
		}
		return isSatisfied;
	}
}
