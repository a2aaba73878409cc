/*
 * Represents one mouth of a duct that links to another AirDuct, exposing teleport and trigger
 * points. It reports whether it is locked to map progression data, and plays its vent animation
 * forward or backward to open and close. The lock state comes from an optional UsageRestrictions
 * component. The map is refreshed at Start and whenever that component reports being permanently
 * satisfied.
 */
using UnityEngine;

public class AirDuct : MonoBehaviour
{
	public enum AirDuctUsageState
	{
		NONE,
		BEGIN_UNLOCKING,
		UNLOCKING,
		BEGIN_OPENING,
		OPENING,
		ENTERING,
		TELEPORTING,
		WAITING,
		EXITING
	};

	/// <summary>
	/// Start clamps the serialized minTimeToTeleport into 0..10, so 15 becomes 10 and -2 becomes 0.
	/// </summary>
	private const float maxTeleportTime = 10.0f;

	[SerializeField]
	private string mapObjectID;

	[SerializeField]
	private AirDuct airDuctConnected;

	[SerializeField]
	private Transform teleportPoint;

	[SerializeField]
	private Transform doorOpenCloseTriggerPoint;

	[SerializeField]
	private float minTimeToTeleport;

	[SerializeField]
	private Animation ventAnimation;

	[SerializeField]
	private string animationName = "write_VentOpenInside";

	[SerializeField]
	private bool throwUpAFade = true;

	private UsageRestrictions usageRestrictions;

	private bool currentlyOpen;

	public Transform TeleportPoint
	{
		get
		{
			return teleportPoint;
		}
	}

	public Transform DoorTriggerPoint
	{
		get
		{
			return doorOpenCloseTriggerPoint;
		}
	}

	public bool ThrowUpAFade
	{
		get
		{
			return throwUpAFade;
		}
	}

	public UsageRestrictions Restrictions
	{
		get
		{
			return usageRestrictions;
		}
	}

	public AirDuct ConnectedAirDuct
	{
		get
		{
			return airDuctConnected;
		}
	}

	public Transform ConnectionPoint
	{
		get
		{
			return doorOpenCloseTriggerPoint;
		}
	}

	public bool IsOpen
	{
		get
		{
			return currentlyOpen;
		}
	}

	public float MinTimeToTeleport
	{
		get
		{
			return minTimeToTeleport;
		}
	}

	#region Unity Methods

	private void Awake()
	{
		usageRestrictions = GetComponent<UsageRestrictions>();

		if (usageRestrictions != null)
		{
			// The handler is removed in OnDestroy.
			usageRestrictions.HandleOnPermaSatisfied += OnPermaSatisfied;
		}
	}

	private void Start()
	{
		if (minTimeToTeleport < 0)
		{
			minTimeToTeleport = 0;
		}
		else if (minTimeToTeleport > maxTeleportTime)
		{
			minTimeToTeleport = maxTeleportTime;
		}

		UpdateMap();
		// The vent is marked closed regardless of its animation pose, so the first Open(true)
		// plays the clip.
		currentlyOpen = false;
	}

	private void OnDestroy()
	{
		if (usageRestrictions != null)
		{
			usageRestrictions.HandleOnPermaSatisfied -= OnPermaSatisfied;
		}

		usageRestrictions = null;
		airDuctConnected = null;
		teleportPoint = null;
		doorOpenCloseTriggerPoint = null;
	}

	#endregion

	private void UpdateMap()
	{
		// Skipped when no map object ID is set or the master scene has no map. Otherwise it stores
		// IsLocked under the "Lck" key for this object.
		if (!string.IsNullOrEmpty(mapObjectID) && MapMode.SceneMapInformation.IsThereMapForCurrentMasterScene())
		{
			MapMode.ProgressionData.SetBooleanValue(MapMode.SceneMapInformation.Instance.GetMapIDForCurrentMasterScene(), mapObjectID, "Lck", IsLocked());
		}
	}

	private void OnPermaSatisfied()
	{
		UpdateMap();
	}

	private bool IsLocked()
	{
		// A duct without a restrictions component is never locked.
		return usageRestrictions != null && usageRestrictions.IsRestrictive();
	}

	/// <summary>
	/// Safely gets an alignment that shoudl be expected to be near this ductmouth.
	/// This method is to be used to find out which alignment is intended to be associated with this ductmouth.
	/// </summary>
	public AlignmentNode GetAlignmentNode()
	{
		AlignmentNode retVal;

		AINode node = GetComponent<AINode>();
		if (node != null)
		{
			retVal = node.GetFirstEngagementAlignment();
		}
		else
		{
			retVal = null;
		}

		return retVal;
	}

	/// <summary>
	/// Gets the position where an actor should teleport to upon entering the ductmouth.
	/// </summary>
	/// <returns>Object's position</returns>
	public Vector3 GetTeleportPosition()
	{
		return teleportPoint.transform.position;
	}

	/// <summary>
	/// Gets the position where an actor should teleport to upon entering the ductmouth.
	/// </summary>
	/// <returns>Object's position with Y position adjusted to the floor</returns>
	public Vector3 GetTeleportPositionOnFloor()
	{
		Vector3 retVal;

		RaycastHit hit;
		// Casts down at most 2 units against the navigation layers and snaps only Y to a hit. For
		// example, a point at y=1.5 over a floor at y=0 returns y=0. With no hit, the point is
		// returned unchanged.
		if (Physics.Raycast(teleportPoint.transform.position, -Vector3.up, out hit, 2.0f, RepubliqueCollision.NavigationCollisionLayers))
		{
			retVal = new Vector3(teleportPoint.transform.position.x, hit.point.y, teleportPoint.transform.position.z);
		}
		else
		{
			retVal = teleportPoint.transform.position;
		}

		return retVal;
	}

	public Quaternion GetTeleportRotation()
	{
		Quaternion retVal = teleportPoint.transform.rotation;
		// Right-multiplying turns the rotation 180 degrees about the teleport point's own up axis,
		// so the result faces opposite its forward.
		retVal *= Quaternion.AngleAxis(180, Vector3.up);
		return retVal;
	}

	public bool RequiresOpeningBeforeEntering()
	{
		return ventAnimation != null;
	}

	public void Open(bool open)
	{
		if (RequiresOpeningBeforeEntering())
		{
			// Opening plays at speed 1 and closing at speed -1. A clip that is already playing
			// only has its direction flipped.
			if (open && !currentlyOpen)
			{
				ventAnimation[animationName].speed = 1;

				if (!ventAnimation.IsPlaying(animationName))
				{
					ventAnimation.Play(animationName);
				}
			}
			else if (!open && currentlyOpen)
			{
				ventAnimation[animationName].speed = -1;

				if (!ventAnimation.IsPlaying(animationName))
				{
					// A stopped clip at time 0 is moved to its end, so reverse playback has the
					// full length to run through.
					if (MathAux.Approx(ventAnimation[animationName].time, 0, 0.01f))
					{
						ventAnimation[animationName].time = ventAnimation[animationName].length;
					}
					ventAnimation.Play(animationName);
				}
			}

			// Repeating the current state does not replay the clip.
			currentlyOpen = open;
		}
	}
}
