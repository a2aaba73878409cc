using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracks the actors inside the parent door's trigger volume and rebuilds the door's intent and
/// capture counts every frame.
/// </summary>
public class DoorTrigger : MonoBehaviour
{
    #region Members

    private const string cueSheet 	= "Prop_D_General";
    private const string cueName 	= "Prop_D_General_Denied";

    private Door door = null;
   	private List<Actor> charactersWithin = null;
   	private bool intentToBeUsed = false;

	private int numberActorsInStruggle = 0;
	private int numberActorsInEscort = 0;

    #endregion // Members

    #region Accessors
   	public bool IntentToBeUsed
	{
		get { return this.intentToBeUsed; }
	}

	public int NumberActorsInCaptureProcess
	{
		get 
		{ 
			return this.numberActorsInStruggle + this.numberActorsInEscort;
		} 
	}

	public int NumberActorsInStruggle
	{
		get { return this.numberActorsInStruggle; }
	}

	#endregion // Accessors

    #region MonoBehaviour Messages

	private void Start()
    {
        // The trigger must be a child of the Door, because Update and the handlers below use door
        // without a null check.
        this.door = this.transform.parent.GetComponent<Door>();
        this.charactersWithin = new List<Actor>(10);
		this.intentToBeUsed = false;

		// Requested here and released in OnDestroy, so each trigger keeps one request open.
		CueSheetManager.RequestCueSheet( DoorTrigger.cueSheet );

		// A despawned actor may never raise OnTriggerExit, so this delegate is what drops it from
		// the list.
		Blackboard.RegisterForDespawnDelegate( OnGameObjectDespawned );
    }

    private void OnDestroy()
    {
        CueSheetManager.ReleaseCueSheet( DoorTrigger.cueSheet );
        Blackboard.RemoveFromDespawnDelegate( OnGameObjectDespawned );
    }

	private void Update()
	{
		bool useHopePromptToUnlockDoor = true;
		// Every output is rebuilt each frame and reflects only the actors inside right now.
		this.intentToBeUsed = false;
		this.numberActorsInStruggle = 0;
		this.numberActorsInEscort = 0;
		bool nonPlayerIsNearby = false;

		for( int i = 0; i < this.charactersWithin.Count; ++i )
		{
			Actor actor = this.charactersWithin[i];

			if( actor.HasDoorOnCurrentPath( this.door ) == true )
			{
				// While the door is locked, intent only holds if this actor manages the unlock.
				// The |= keeps a true set by an earlier actor.
				if( this.door.IsLocked == true )
				{
					// the door is locked
					this.intentToBeUsed |= this.door.TryToUnlockBy( actor );
				}
				else if( actor.IsPlayer() == true )
				{
					// our Hope should not open the door due to its rules
					if( !this.door.ShouldStopHopeWhenUnlocked() )
					{
						this.intentToBeUsed = true;
					}
					else
					{
						// Under the stop rule, the player only counts as wanting through if it
						// could unlock the door.
						this.intentToBeUsed |= this.door.CanBeUnlockedBy( actor, false, true, false );
					}
				}
				else
				{
					// the door is unlocked
					this.intentToBeUsed = true;
				}
			}

			// Gamepad intent is checked apart from path intent, so either one can set intent.
			if( actor.ShouldDoorOpenGamepad() == true )
			{
				if( this.door.IsLocked == true )
				{
					// the door is locked
					this.intentToBeUsed |= this.door.TryToUnlockBy( actor );
				}
				else
				{
					this.intentToBeUsed |= useHopePromptToUnlockDoor;
				}
			}

			if( actor.IsPlayer() == false )
			{
				nonPlayerIsNearby = true;
			}

			// Struggle wins over escort, so one actor is never counted twice in
			// NumberActorsInCaptureProcess.
			if( actor.IsInCaptureStruggle() == true )
			{
				this.numberActorsInStruggle++;
			}
			else if( actor.IsInEscortProcess() == true )
			{
				this.numberActorsInEscort++;
			}
		}

		// potentially automatically lock the door
		if( !this.intentToBeUsed && nonPlayerIsNearby )
		{
			// Only locks when nobody wants through and a non-player is inside. The player alone
			// never causes a lock here.
			this.TryAutomaticLock();
		}
	}

	private bool TryAutomaticLock()
	{
		bool locked = false;
		if( this.door.AutomaticLocking && !this.door.IsLocked && this.door.CanBeLocked && !this.door.IsHackedShut )
		{
			// Doors that must be locked remotely are left alone here.
			if( !this.door.HasToBeLockedRemotely() )
			{
				locked = this.door.TrySetLock( true );
			}
		}
		// False if any condition failed or TrySetLock refused.
		return locked;
	}

    /// <summary>
    /// Call from <see cref="Blackboard"/> when a <see cref="GameObject"/> is despawned (destroyed).
    /// </summary>
	private void OnGameObjectDespawned( GameObject despawned )
	{
		Actor actorDespawned = despawned.GetComponent<Actor>();

		if( actorDespawned != null )
		{
			this.charactersWithin.Remove( actorDespawned );
		}
	}

    #endregion // MonoBehaviour Messages

    #region Collider Messages

	private void OnTriggerEnter( Collider other )
    {
    	Actor actor = Actor.GetActorFromCollider( other, helperOnly: true );

    	// The Contains check keeps a second collider of the same actor from adding it twice and
    	// subscribing to its inventory twice.
    	if( actor != null && !this.charactersWithin.Contains( actor ) )
		{
			this.charactersWithin.Add( actor );

			bool isGamePadMode = actor.IsPlayer() && InGameOptions.Instance.GamepadMode;

			if( this.door != null )
			{
				// Only a door that cannot be opened is handled on entry. Update handles the
				// others.
				if( this.door.CanBeOpened == false )
				{
					// the door can not be opened
					if( isGamePadMode )
					{
						// In gamepad mode the unlock is only attempted: the door does not open and
						// no denied cue plays.
						this.door.TryToUnlockBy( actor );
					}
					else if( actor.HasDoorOnCurrentPath( this.door ) )
					{
						bool doorOpened = this.door.TryToUnlockBy( actor );

						// open the door, if possible
						if( doorOpened == true )
						{
							this.door.OpenDoor( true );
						}
						else // the door is locked
						{
							AudioCuePlayer.PlayAudioCue( DoorTrigger.cueSheet, DoorTrigger.cueName, this.transform.position );
						}
					}
				}
			}

			MasterInventory inventory = actor.GetInventory();
			if( inventory != null )
			{
				// Removed again in OnTriggerExit once the actor leaves.
				inventory.OnItemAdded += this.Inventory_OnItemAdded;
			}
		}
    }

    private void OnTriggerExit( Collider other )
    {
    	Actor actor = Actor.GetActorFromCollider( other, helperOnly: true );

        // Remove returns false for an actor that was never tracked, so an exit without a matching
        // enter does nothing.
        if( actor != null 
         && this.charactersWithin.Remove( actor ) == true )
        {
        	if( CharacterCanLockOnExit( actor ) )
        	{
        		this.GuardDoorLockCheckOnExit( actor );
        	}

			MasterInventory inventory = actor.GetInventory();
			if( inventory != null )
			{
				inventory.OnItemAdded -= this.Inventory_OnItemAdded;
			}
        }
    }

    public bool IsActorWithin( Actor actor )
    {
        for( int i = 0; i < this.charactersWithin.Count; ++i )
        {
            if( actor == this.charactersWithin[ i ] )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Does this <see cref="door"/> care if this character enters or exits the door
    /// re: determining whether the door should lock or unlock?
    /// </summary>
	private static bool CharacterCanLockOnExit( Actor actor )
    {
    	// NOTE: Only guards can lock a door, so check that first

    	// We only care about Guards, so we will pass everything other type of Actor
	    return !actor.IsPlayer();
    }

	/// <summary>
	/// Guard has exited a door, check if it should be locked... guards only.
	/// </summary>
	private bool GuardDoorLockCheckOnExit( Actor guard )
	{
		bool allowLock = true;

		// check all remaining characters to see if they are a guard too and would prevent locking the door
		for( int i = 0; (i < this.charactersWithin.Count) && allowLock; ++i )
		{
			allowLock &= !CharacterCanLockOnExit( this.charactersWithin[ i ] );
		}

		return allowLock && this.TryAutomaticLock();
	}

	/// <summary>
	/// Items have been changed in the watched inventory.
	/// </summary>
	private void Inventory_OnItemAdded( MasterInventory source, BaseItemInstance itemInstance, bool newItemAdd )
	{
		if( this.door.IsLocked )
		{
			// check if changing the inventory actually opens the door
			UsageRestrictions restrictions = this.door.UsageRestrictions;
			// Only a newly added item that the door's item restriction requires leads to an unlock
			// attempt.
			if( newItemAdd 
			 && restrictions != null 
			 && restrictions.IsRestrictive_ItemsRequired() 
			 && restrictions.ItemsRequired_IsItemRequired( itemInstance.BaseItem.ID ) )
			{
				// find player
				for( int i = 0; i < this.charactersWithin.Count; ++i )
				{
					// Only the actor inside who owns the inventory gets the unlock attempt, and
					// only the first match.
					if( this.charactersWithin[ i ].GetInventory() == source )
					{
						// unlock and try to open the door
						this.door.TryToUnlockBy( this.charactersWithin[ i ] );
						break;
					}
				}
			}
		}
	}

    #endregion //Collider Messages
}
