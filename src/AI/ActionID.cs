/*
 * Identifiers for AI actions and world-state property keys, the types a property value can take, a
 * running, invalidated or complete status and the phases of an animation; the action and key enums
 * put Invalid at -1 so real entries count up from 0 to a closing Count.
 */
using UnityEngine;

namespace AI
{
    public enum ActionID
    {
        Invalid = -1,
        GotoTarget,
        Capture,
        Idle,
        KnockedOut,
        LookAtDisturbance,
        PickUp,
        LookAround,
        Pursuit,
        Revive,
        Attack,
        ForceDoor,
        RadioForHelp,
        Captured,
        FollowTarget,
        Confine,
        Defend,
        Loot,
        Escape,
        Pickpocket,
        OpenDoor,
        LeaveHidingSpot,
        WaitForPathClearance,
        PlaceMine,
        FixRadio,
        LeaveLevel,
        EnterLevel,
        AlignedToTarget,
        UseInteractable,
        UseHidingSpot,
        UseItemContainer,
        UsePointOfInterest,
        TraverseAirDuct,
        DeactivateDistraction,
        ActivateDistraction,
        PhoneView,
        PlayerControl,
        Startle,
        /// <summary>
        /// Investigation is value 37, so Count right after it is 38, equal to the number of
        /// actions.
        /// </summary>
        Investigation,
        // ACTION COUNT   
        Count,
    }

    public enum PROPERTY_TYPE
    {
        InvalidType = -1,
        /// <summary>
        /// Unset is 0, the default of any uninitialized PROPERTY_TYPE field, so a fresh property
        /// reads Unset rather than InvalidType.
        /// </summary>
        Unset = 0,
        Boolean,
        Variable,
        Vector3
    }

    public enum PROPERTY_KEY
    {
        InvalidKey = -1,
        AtTargetPosition,
        TargetCaptured,
        Idling,
        UsingObject,
        AttackExecuted,
        HasItem,
        AllyOk,
        DisturbanceExists,
        Incapacitated,
        PathClear,
        DisturbanceCleared,
        TargetFollowed,
        TargetConfined,
        Struggle,
        TargetLooted,
        Escaped,
        RaiseAlert,
        TargetPickpocketed,
        DoorOpened,
        InsideHidingSpot,
        OutOfHidingSpot,
        PlacedMine,
        FixedRadio,
        LeftArea,
        EnteredArea,
        AlignedToTarget,
        DistractionActive,
        TraversedVent,
        PhoneView,
        OnPlayerControl,
        /// <summary>
        /// Startle is key 30, so Count after it is 31, the number of property keys.
        /// </summary>
        Startle,
        // Always the last key        
        Count,
    }

    public enum Status
    {
        RUNNING,
        INVALIDATED,
        COMPLETE,
    }

    public enum AnimationState
    {
        Inactive,
        StartingAnimation,
        ConfimingAnimation,
        AnimationActive,
        Completed,
    }
}
