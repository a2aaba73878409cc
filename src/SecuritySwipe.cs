/*
 * Tints a door's security panel effect to show whether the door is hacked shut, unlocked or
 * locked. Awake finds the Door on the parent or grandparent, and Initialize caches the material of
 * the "fx" child and applies the first tint. Later calls to UpdateLockedEffect reapply the tint
 * from the door's current state.
 */
using UnityEngine;

public class SecuritySwipeColors
{
	#region Accessors

	public static Color Hacked
	{
		// Same value as Locked, so a hacked panel and a locked panel show the same tint.
		get { return new Color( 1, 0, 0, 0.2f ); }
	}

	public static Color Locked
	{
		get { return new Color( 1, 0, 0, 0.2f ); }
	}

	public static Color Unlocked
	{
		get { return new Color( 0, 1, 1, 0.2f ); }
	}

	#endregion // Accessors
}

public class SecuritySwipe : MonoBehaviour
{
	#region Inspector Members

	[SerializeField]
	private bool ignorePanel = false;

	#endregion // Inspector Members

	#region Members

	private Door door = null;
	private Material screen = null;
	private Material fx = null;

	#endregion // Members

	#region Methods

	private void Awake()
	{
		if( this.transform.parent != null )
		{
			door = this.transform.parent.GetComponent<Door>();
			
			if( door == null && this.transform.parent.parent != null )
			{
				door = this.transform.parent.parent.GetComponent<Door>();
			}
		}
	}

	public void Initialize()
	{
		if( !ignorePanel )
		{
			Transform fxTransform = this.transform.FindChild( "fx" );
			if( fxTransform != null )
			{
				Renderer fxRenderer = fxTransform.GetComponent<Renderer>();
				if( fxRenderer != null )
				{
					this.fx = fxRenderer.material;
				}
			}

			UpdateLockedEffect();
		}
		else
		{
			this.gameObject.SetActive( false );
			Object.Destroy( this.gameObject );
		}
	}

	public void UpdateLockedEffect()
	{
		if( !ignorePanel && this.fx != null )
		{
			Color color;

			// Hacked is checked first, so a door that is hacked shut gets that tint whatever its
			// lock state.
			if( door.IsHackedShut )
			{
				color = SecuritySwipeColors.Hacked;
			}
			else if( !door.IsLocked )
			{
				color = SecuritySwipeColors.Unlocked;
			}
			else
			{
				color = SecuritySwipeColors.Locked;
			}

			this.fx.SetColor( "_TintColor", color );
		}
	}

	public Door GetDoor()
	{
		return this.door;
	}

	#endregion // Methods
}
