using UnityEngine;

/// <summary>
/// Represents a pickup item in the world that can be used for a variety of purposes, including crates of ammo,
/// benefits for our host, and the way that weapons get into crates to begin with.
/// </summary>
[DoNotSerializePublic]
public class PickUpItem : MonoBehaviour
{
	private const int UseDefaultStackAmount = 0;
	/// <summary>
	/// Seconds after any pickup attempt during which proximity triggers are ignored.
	/// </summary>
	protected const float TriggerEnterCooldownTime = 1f;

	private const string PickupSoundCueSheet = "CHAR_Hope_Movement";
	private const string PickupSoundCue = "GenericItemPickup";

	/// <summary>
	/// Results returned by PickUp; only PickUpFailed is negative.
	/// </summary>
	public const int PickUpFailed = -1;
	public const int PickUpSuccessObjectRemoved = 1;
	public const int pickUpSuccessObjectSwapped = 2;
	public const int pickUpSuccessObjectPartiallyRemoved = 3;

	// Used to determine how much to give out upon successful item retrieval.
	// 0 defaults to the default instance of the item in the database.
	[SerializeField]
	private int _initialQuantity = UseDefaultStackAmount;

	// Used to force the initial quantity of the item in this pickup.  If this is specified and then updated, the changes will be reflected in the pickup.
	[SerializeThis]
	private BaseItemInstance _itemReference = null;

	[SerializeField]
	private bool playPickupDialog = true;

	[Tooltip("Start fired when the player takes the entire quantity of items stored in this pickup.")]
	[SerializeField]
	protected DynamicEvent _eventOnObjectRemoved;

	[SerializeField]
	private string _itemID = string.Empty;

	[SerializeField]
	protected bool _canPickUpOnProximity = true;

	[SerializeThis]
	protected bool _spent = false;

	protected float _nextTimeToAcceptTriggerEnter = 0f;

	#region Properties

	public bool CanPickUpOnProximity
	{
		get { return _canPickUpOnProximity; }
	}

	public bool Spent
	{
		get { return _spent; }
	}

	#endregion // Properties


	#region RUNTIME

	// Use this for initialization
	void Awake()
	{
		SetDefaults();
	}

	void OnSpawned()
	{
		SetDefaults();
	}

	void OnDespawned()
	{
		// Marks the pickup spent even when it is despawned by something other than PickUp.
		_spent = true;
	}

	/// <summary>
	/// Dropping the cached instance makes a reused pooled pickup build a fresh item from _itemID.
	/// </summary>
	private void SetDefaults()
	{
		_itemReference = null;
		_spent = false;
		_nextTimeToAcceptTriggerEnter = 0f;
	}

	// Start is called just before any of the Update methods is called the first time.
	void Start()
	{
	}

	void OnTriggerEnter(Collider other)
	{
		// Only accept trigger enters that pass our update timer
		if (_canPickUpOnProximity && (Time.time >= _nextTimeToAcceptTriggerEnter))
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null)
			{
				if (actor.CanPickUpItemsOnProximity())
				{
					PickUp(actor);
				}
				else
				{
					// In gamepad mode the actor is told about a nearby pickup instead of
					// collecting it automatically.
					if (InGameOptions.Instance.GamepadMode && _canPickUpOnProximity)
					{
						actor.SetNearPickup(true, this);
					}
				}
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (InGameOptions.Instance.GamepadMode)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null)
			{
				actor.SetNearPickup(false, this);
			}
		}
	}

	public bool CanBePickedUp()
	{
		// Pickups are refused while a save is being deserialized, after they are spent, or when a
		// blocking component objects.
		return !SaveLoadMgr.IsDeserializing && !_spent && !PickupBlockedByComponent();
	}

	private bool PickupBlockedByComponent()
	{
		IBlockItemPickup blockComponent = GetComponent(typeof(IBlockItemPickup)) as IBlockItemPickup;
		return blockComponent != null && blockComponent.ShouldBlockItemPickup();
	}
	#endregion // RUNTIME

	#region PUBLIC_API

	/// <summary>
	/// Attempts to pick up the item instance indicated.
	/// </summary>
	/// <param name="actor">The actor attempting to pick up the item.</param>
	/// <returns>One of the pick up result constants indicating success/failure as required.</returns>
	public virtual int PickUp(Actor actor)
	{
		int result = PickUpFailed;

		if (CanBePickedUp())
		{
			// Reuses the instance left from an earlier swap or partial pickup before building a
			// new one.
			BaseItemInstance itemInstance = GetOrConstructItem();
			if (itemInstance != null)
			{
				// Make sure we set the item reference.  This may have just been created, or it might be the old one.
				ModificationTracker.NotifyChange(this);

				bool swappedItemQtys;

				// Should handle the quantity clamping.
				bool pickupResult = actor.AddItem(itemInstance, out swappedItemQtys);

				// Play the item pickup dialog
				if (playPickupDialog)
					PlayPickUpItemDialog(actor, itemInstance, pickupResult);

				if (pickupResult)
				{
					// Display a pickup notification if the player got the item
					if (actor.IsPlayer())
					{
						// Display a toast whether or not a new item was picked up due to different sets of rules for the two.
						ItemPickUpToast.Instance.OnItemPickUp(itemInstance.BaseItem);

						ProgressionMgr.StatTracker.OnItemAddedToInventory(this.name, itemInstance);
					}

					AudioCuePlayer.PlayAudioCue(
						PickupSoundCueSheet
						, PickupSoundCue
						, transform.position
						, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);

					// Resurrect the item in memory, since it may have existed in a pre-loaded item already.
					if (swappedItemQtys)
					{
						// Store this also on the pickup in case we need to regenerate from the pool.
						_itemReference = itemInstance;

						result = pickUpSuccessObjectSwapped;
					}
					else if ((itemInstance.Owner == null) && (itemInstance.Quantity > 0))
					{
						_itemReference = itemInstance;
						if (_itemReference.BaseItem.IsSwappable)
						{
							_itemReference = null;
						}

						result = pickUpSuccessObjectPartiallyRemoved;
					}
					else
					{
						_itemReference = null;

						result = PickUpSuccessObjectRemoved;
					}
				}
				else
				{
					result = PickUpFailed;
				}
			}
			else
			{
				result = PickUpFailed;
			}
		}
		else
		{
			result = PickUpFailed;
		}

		// Check setting of _spent here.  Moved from within the success handlers so that if the GameObject is de-spawned via external means, _spent is still true.
		if (result == PickUpSuccessObjectRemoved)
		{
			// Inform any recipients that the pickup was completed.
			if (_eventOnObjectRemoved != null)
			{
				_eventOnObjectRemoved.StartEvent();
			}

			// _spent is set and the object is despawned only on full removal, never on swap or
			// partial results.
			_spent = true;
			Poolable.DespawnOrDeactivate(this.gameObject);
		}

		if (_canPickUpOnProximity)
		{
			// The cooldown applies after every attempt, including failed ones.
			_nextTimeToAcceptTriggerEnter = Time.time + TriggerEnterCooldownTime;
		}

		return result;
	}

	#endregion // PUBLIC_API

	#region UTILITY

	private BaseItemInstance GetOrConstructItem()
	{
		BaseItemInstance resultInstance = null;

		if (_itemReference != null)
		{
			resultInstance = _itemReference;
		}
		else
		{
			ItemDatabase itemDatabase = ItemDatabase.Instance;
			if (itemDatabase != null)
			{
				if (itemDatabase.ConstructBaseItemInstance(null, _itemID, out resultInstance, true) && resultInstance != null)
				{
					// An _initialQuantity of 0 means the item's default stack amount, such as a
					// weapon's stackAmount.
					int actualAmountToAdd = (_initialQuantity == UseDefaultStackAmount) ? resultInstance.GetDefaultStackAmount() : _initialQuantity;
					resultInstance.SetQuantity(actualAmountToAdd);
				}
			}
		}

		return resultInstance;
	}

	private void PlayPickUpItemDialog(Actor owner, BaseItemInstance item, bool success)
	{
		string cueName;

		if(success)
		{
			cueName = ItemCueMapping.GetPickUpSuccessCueFromItem(item);
		}
		else
		{
			cueName = ItemCueMapping.GetPickUpFailureCueFromItem(item);
		}

		// Falls back to the generic success or failure cue when the mapped cue is missing from the
		// actor's sheet.
		if (DialogManager.DoesCueExist(owner.GetWildDialogSheet(), cueName))
		{
			owner.PlayItemPickupDialog(cueName);
		}
		else
		{
			// Backup in case something is screwed up in the mapping or XML
			if(success)
			{
				owner.PlayItemPickupDialog("PickUpItem_Success_Generic");
			}
			else
			{
				owner.PlayItemPickupDialog("PickUpItem_Failure_Generic");
			}
		}
	}

	#endregion // UTILITY

	private void OnDeserialized()
	{
		// Pickups that were spent when the game saved stay hidden after a load.
		if (_spent)
		{
			gameObject.SetActive(false);
		}
	}
}
