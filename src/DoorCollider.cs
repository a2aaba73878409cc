/*
 * Links a collider object to its Door so other code can reach the door through the collider; Start
 * logs an error when no Door is assigned.
 */
using UnityEngine;

public class DoorCollider : MonoBehaviour
{
	#region Members

	[SerializeField]
	private Door doorReference;

	#endregion // Members

	#region Accessors

	public Door DoorReference
	{
		get { return this.doorReference; }
	}

	#endregion // Accessors

	#region MonoBehaviour Messages

	private void Start()
	{
		if( this.doorReference == null )
		{
			Debug.LogError( "[DOOR_COLLIDER] No Door reference is assigned on this collider.", this );
		}
	}

	#endregion // MonoBehaviour Messages
}
