/*
 * Holds data types and escort-interruption state machines used by Actor. MoveAnimationModulator
 * and AttackInfo are plain containers, and AttackInfo.Clear restores every field to its default.
 * The radio and door interruptions each come as a leader class for the captor and a follower class
 * for the captive, and each UpdateStateMachine call performs one step of the current State. The
 * two sides coordinate only through each other's State. The leader writes commands into the
 * follower's State, and the follower advances itself to waiting states that the leader polls. The
 * escort resumes once both reach Resume_Escort.
 */
using UnityEngine;
using System;

/// <summary>
/// Serialized so the animator parameter and its three bounds are set as data; the properties expose
/// them read-only.
/// </summary>
[System.Serializable]
public class MoveAnimationModulator
{
    [SerializeField] private AnimatorIdentifierPair parameter;
    [SerializeField] private float min;
    [SerializeField] private float normalMax;
    [SerializeField] private float upperMax;

    public AnimatorIdentifierPair Parameter
    {
        get { return parameter; }
    }

    public float Min
    {
        get { return min; }
    }

    public float NormalMax
    {
        get { return normalMax; }
    }

    public float UpperMax
    {
        get { return upperMax; }
    }
}

namespace Character
{
    /// <summary>
    /// Describes one attack. Constructing it and calling Clear give the same state: no target, zero
    /// target points, every facing NONE, hash 0 and LineOfSight true.
    /// </summary>
    public class AttackInfo
    {
        public enum RotationTarget
        {
            None,
            AttackTarget,
            Cover,
            OppositeAttackTarget,
        }

        private Actor targetActor;
        private Vector3 weaponAttackTarget;
        private Vector3 ikAttackTarget;
        private RotationTarget attackRotationTarget;
        private Facing coverAttackFacing;
        private Facing attackFacingFromTargetsPerspective;
        private Facing ambushAttackFacing;
        private int animationHash;
        private bool weaponFired;
        private bool coverAttack;
        private bool currentAttackIsAmbush;

        public bool LineOfSight { get; set; }

        public Facing AmbushAttackFacing
        {
            get { return ambushAttackFacing; }
            set { ambushAttackFacing = value; }
        }

        public Facing AttackFacingFromTargetsPerspective
        {
            get { return attackFacingFromTargetsPerspective; }
            set { attackFacingFromTargetsPerspective = value; }
        }

        public RotationTarget AttackRotationTarget
        {
            get { return attackRotationTarget; }
            set { attackRotationTarget = value; }
        }

        public Facing CoverAttackFacing
        {
            get { return coverAttackFacing; }
            set { coverAttackFacing = value; }
        }

        public bool CurrentAttackIsAmbush
        {
            get { return currentAttackIsAmbush; }
            set { currentAttackIsAmbush = value; }
        }

        public Vector3 IkAttackTarget
        {
            get { return ikAttackTarget; }
            set { ikAttackTarget = value; }
        }

        public Vector3 WeaponAttackTarget
        {
            get { return weaponAttackTarget; }
            set { weaponAttackTarget = value; }
        }

        public bool WeaponFired
        {
            get { return weaponFired; }
            set { weaponFired = value; }
        }

        public bool CoverAttack
        {
            get { return coverAttack; }
            set { coverAttack = value; }
        }

        public Actor TargetActor
        {
            get { return targetActor; }
            set { targetActor = value; }
        }

        public int AnimationHash
        {
            get { return animationHash; }
            set { animationHash = value; }
        }

        public AttackInfo()
        {
            Clear();
        }

        public void Clear()
        {
            weaponAttackTarget = Vector3.zero;
            ikAttackTarget = Vector3.zero;

            targetActor = null;

            AttackRotationTarget = RotationTarget.None;
            coverAttackFacing = Facing.NONE;
            attackFacingFromTargetsPerspective = Facing.NONE;

            ambushAttackFacing = Facing.NONE;

            weaponFired = false;
            coverAttack = false;
            animationHash = 0;
            CurrentAttackIsAmbush = false;

            LineOfSight = true;
        }
    }
}

public partial class Actor : MonoBehaviour
{
    private sealed partial class EscortLeaderRadioInterruption : EscortRadioInterruption
    {
        /// <summary>
        /// Once the radio is no longer hacked, both sides resume if this leader still holds the
        /// captive; otherwise the leader breaks off. While the radio stays hacked, seeing or
        /// touching the captive updates its last known position, and a captive found under another
        /// captor ends the escort. If there is no captive and the radio is still hacked, nothing
        /// changes.
        /// </summary>
        private void FixingRadio()
        {
            if (!Context.IsRadioHacked())
            {
                if (Captive != null && Captive.captor == Context)
                {
                    State = LeaderState.Resume_Escort;
                    // Setting the follower's State lets its UpdateStateMachine reach the
                    // Resume_Escort case and reset the interruptions.
                    GetPartnetInterruption().State = FollowerState.Resume_Escort;
                }
                else
                {
                    State = LeaderState.Break_Escort;
                }
            }
            else if (Captive != null)
            {
                if (Context.sensors.IsTargetVisible(Captive.gameObject) || Context.sensors.IsIntersectingCharacter(Captive))
                {
                    // The position is recorded even when this leader is still the captor; only a
                    // different captor breaks the escort.
                    Container.LastKnownPrisonerPosition = Captive._cachedTransform.position;

                    if (Captive.captor != Context)
                    {
                        State = LeaderState.Break_Escort;
                    }
                }
            }
        }

        /// <summary>
        /// The leader side never reports an escape window.
        /// </summary>
        public override bool GetIsInEscapeWindow()
        {
            return false;
        }

        public override void Reset()
        {
            // The smart object is released only if the radio was being fixed, and this happens
            // before radio is nulled, because the reference is needed to reach it.
            if (State == LeaderState.Fixing_Radio && radio != null)
            {
                Context.DeactivateSmartObject(radio.gameObject);
            }

            radio = null;
            State = LeaderState.Not_Interrupted;

            base.Reset();
        }
    }

    /// <summary>
    /// Follower side of the radio interruption: the captive stops and waits in an escape window
    /// until the leader's outcome reaches its State.
    /// </summary>
    private sealed class EscortFollowerRadioInterruption : EscortRadioInterruption
    {
        public FollowerState State { get; set; }

        public override void BeginInterruption()
        {
            base.BeginInterruption();
            State = FollowerState.Interrupt_Escort;
        }

        public override bool GetIsInEscapeWindow()
        {
            // True only while the interruption is active and the first update has moved State from
            // Interrupt_Escort to Escape_Window.
            return isInterrupting
                && State == FollowerState.Escape_Window;
        }

        public override void UpdateStateMachine()
        {
            // Movement is paused on every update, whatever the state, so the captive holds
            // position for the whole interruption.
            Context.PauseMovement();

            switch (State)
            {
                case FollowerState.Interrupt_Escort:
                    State = FollowerState.Escape_Window;
                    break;
                // Stays here until the leader writes Resume_Escort into this State.
                case FollowerState.Escape_Window:
                    break;
                case FollowerState.Resume_Escort:
                case FollowerState.Break_Escort:
                    // Both outcomes end the interruption through the shared container.
                    Container.ResetInterruptions();
                    break;
            }
        }

        public override void Reset()
        {
            State = FollowerState.Not_Interrupted;

            base.Reset();
        }
    }

    /// <summary>
    /// Shared base for both sides of a locked-door interruption. It holds the door plus the
    /// position and path saved when the escort stopped, so each side can walk back and continue.
    /// </summary>
    private abstract class EscortDoorInterruption : EscortInterruption
    {
        protected Door doorInterruptingEscort;
        protected Vector3 preInterruptEscortPosition;
        protected TraversablePath preInterruptEscortPath;

        public Door Door
        {
            get { return doorInterruptingEscort; }
            set { doorInterruptingEscort = value; }
        }

        /// <summary>
        /// Sealed at false, so no door interruption ever opens an escape window.
        /// </summary>
        public sealed override bool GetIsInEscapeWindow()
        {
            return false;
        }

        public override void Reset()
        {
            base.Reset();
            doorInterruptingEscort = null;
            preInterruptEscortPath = null;
            // Clears the engagement node set while stepping aside or engaging the door, so it does
            // not outlive the interruption.
            Context.SetEngagementNode(null);
        }
        /// <summary>
        /// The leader writes Step_Aside, Waiting_For_Captor_To_Get_Back_In_Line, Get_Back_In_Line
        /// and Resume_Escort into this State; the follower sets the others itself.
        /// </summary>
        public enum FollowerState
        {
            Not_Interrupted = 0,
            Interrupt_Escort = 1,
            Waiting_For_Captor_Command = 2,
            Step_Aside = 3,
            Stepping_Aside = 4,
            Waiting_For_Engaged_Captor = 5,
            Holding_Pattern = 6,
            Waiting_For_Captor_To_Get_Back_In_Line = 8,
            Get_Back_In_Line = 9,
            Getting_Back_In_Line = 10,
            Ready_To_Resume_Escort = 11,
            Resume_Escort = 12,
        }
        /// <summary>
        /// Listed in the order of a full run; each Move or Get_Back_In_Line state issues a move,
        /// and its -ing partner waits on it.
        /// </summary>
        public enum LeaderState
        {
            Not_Interrupted = 0,
            Interrupt_Escort = 1,
            Tell_Captive_To_Step_Aside = 2,
            Waiting_For_Captive_To_Step_Aside = 3,
            Move_To_Door = 4,
            Moving_To_Door = 5,
            Engage_Door = 6,
            Engaging_Door = 7,
            Done_Engaging_Door = 8,
            Get_Back_In_Line = 10,
            Getting_Back_In_Line = 11,
            Tell_Captive_To_Get_Back_In_Line = 12,
            Waiting_For_Captive_To_Get_Back_In_Line = 13,
            Resume_Escort = 14,
        }
    }

    /// <summary>
    /// Captor side of the door interruption. It stops at a door that is hacked shut, gets the
    /// captive out of the way, works the door, walks back to where it stopped and resumes.
    /// </summary>
    private sealed class EscortLeaderDoorInterruption : EscortDoorInterruption
    {
        public LeaderState State { get; set; }

        private EscortFollowerDoorInterruption GetPartnerInterruption()
        {
            return Captive.escortInterruptions.Door as EscortFollowerDoorInterruption;
        }

        public override void BeginInterruption()
        {
            base.BeginInterruption();
            State = EscortDoorInterruption.LeaderState.Interrupt_Escort;
        }

        public override void UpdateStateMachine()
        {
            switch (State)
            {
                case EscortDoorInterruption.LeaderState.Not_Interrupted:
                    break;
                case EscortDoorInterruption.LeaderState.Interrupt_Escort:
                    InterruptEscort();
                    break;
                case EscortDoorInterruption.LeaderState.Tell_Captive_To_Step_Aside:
                    TellCaptiveToStepAside();
                    break;
                case EscortDoorInterruption.LeaderState.Waiting_For_Captive_To_Step_Aside:
                    WaitingForCaptiveToStepAside();
                    break;
                case EscortDoorInterruption.LeaderState.Move_To_Door:
                    MoveToDoor();
                    break;
                case EscortDoorInterruption.LeaderState.Moving_To_Door:
                    MovingToDoor();
                    break;
                case EscortDoorInterruption.LeaderState.Engage_Door:
                    EngageDoor();
                    break;
                case EscortDoorInterruption.LeaderState.Engaging_Door:
                    EngagingDoor();
                    break;
                case EscortDoorInterruption.LeaderState.Done_Engaging_Door:
                    DoneEngagingDoor();
                    break;
                case EscortDoorInterruption.LeaderState.Get_Back_In_Line:
                    GetBackInLine();
                    break;
                case EscortDoorInterruption.LeaderState.Getting_Back_In_Line:
                    GettingBackInLine();
                    break;
                case EscortDoorInterruption.LeaderState.Tell_Captive_To_Get_Back_In_Line:
                    TellCaptiveToGetBackInLine();
                    break;
                case EscortDoorInterruption.LeaderState.Waiting_For_Captive_To_Get_Back_In_Line:
                    WaitingForCaptiveToGetBackInLine();
                    break;
                case EscortDoorInterruption.LeaderState.Resume_Escort:
                    ResumeEscort();
                    break;
            }
        }

        private void InterruptEscort()
        {
            // Only a door that is hacked shut starts the sequence. Otherwise the captive's
            // SkipEscort is called and State stays at Interrupt_Escort.
            if (doorInterruptingEscort.IsHackedShut)
            {
                preInterruptEscortPosition = Context.transform.position;
                // Position and path are captured before CancelMovement, so GetBackInLine and
                // ResumeEscort can return to them.
                preInterruptEscortPath = Context.currentPath != null ? (TraversablePath)Context.currentPath.Clone() : null;
                Context.CancelMovement();
                State = EscortDoorInterruption.LeaderState.Tell_Captive_To_Step_Aside;

                AINode engagementNode = doorInterruptingEscort.GetComponent<AINode>();
                if (engagementNode != null)
                {
                    // Set only when the door carries an AINode; DoneEngagingDoor clears it again.
                    Context.SetEngagementNode(engagementNode);
                }
            }
            else
            {
                Captive.SkipEscort();
            }
        }

        private void TellCaptiveToStepAside()
        {
            EscortFollowerDoorInterruption captiveInterruption = GetPartnerInterruption();
            captiveInterruption.State = EscortDoorInterruption.FollowerState.Step_Aside;
            State = EscortDoorInterruption.LeaderState.Waiting_For_Captive_To_Step_Aside;
        }

        private void WaitingForCaptiveToStepAside()
        {
            EscortFollowerDoorInterruption captiveInterruption = GetPartnerInterruption();
            // The follower reaches this state after stepping aside, or at once if the door has no
            // node to step to.
            if (captiveInterruption.State == EscortDoorInterruption.FollowerState.Waiting_For_Engaged_Captor)
            {
                State = EscortDoorInterruption.LeaderState.Move_To_Door;
            }
        }

        private void MoveToDoor()
        {
            GameObject engagementAlignment = Context.GetEngagementAlignment(doorInterruptingEscort.gameObject);
            if (engagementAlignment != null)
            {
                Context.MoveToDestination(engagementAlignment.transform.position);
                // If MoveToDestination leaves the actor not traversing, the door is engaged from
                // where the actor stands.
                if (Context.traversalStatus == TraversalStatus.TRAVERSING)
                {
                    State = EscortDoorInterruption.LeaderState.Moving_To_Door;
                }
                else
                {
                    State = EscortDoorInterruption.LeaderState.Engage_Door;
                }
            }
            else
            {
                State = EscortDoorInterruption.LeaderState.Engage_Door;
            }
        }

        private void MovingToDoor()
        {
            // NO_PATH also ends the wait, so an unreachable spot cannot stall the sequence; the
            // door is then engaged from the current position.
            if (Context.traversalStatus == TraversalStatus.COMPLETE || Context.traversalStatus == TraversalStatus.NO_PATH)
            {
                State = EscortDoorInterruption.LeaderState.Engage_Door;
            }
        }

        private void EngageDoor()
        {
            // Saves the captive's position before the leader turns to work the door.
            Container.LastKnownPrisonerPosition = Captive.transform.position;

            Vector3 toDoor = doorInterruptingEscort.transform.position - Context.transform.position;
            Context.SetRequestedHeading(toDoor, true);

            Context.PlayDialog("LockedDoorHelp");

            // From here EngagingDoor only polls IsHackedShut until it clears.
            doorInterruptingEscort.StartSolvingHacks(Context);

            // Engage_Door lasts a single leader update, and that is the window
            // WaitingForEngagedCaptor on the follower checks for.
            State = EscortDoorInterruption.LeaderState.Engaging_Door;
        }

        private void EngagingDoor()
        {
            if (!doorInterruptingEscort.IsHackedShut)
            {
                State = EscortDoorInterruption.LeaderState.Done_Engaging_Door;
            }
        }

        private void DoneEngagingDoor()
        {
            // Releases reservations on the leader's target node and clears the engagement nodes on
            // both actors before heading back.
            Context.targetAINode.ClearAllReservations();
            Context.SetEngagementNode(null);

            if (Captive != null)
            {
                Captive.SetEngagementNode(null);
            }

            State = EscortDoorInterruption.LeaderState.Get_Back_In_Line;
        }

        private void GetBackInLine()
        {
            Context.MoveToDestination(preInterruptEscortPosition);
            if (Context.traversalStatus == TraversalStatus.TRAVERSING)
            {
                State = EscortDoorInterruption.LeaderState.Getting_Back_In_Line;
                // Parks the follower in a state with no action until TellCaptiveToGetBackInLine
                // sends it back too, so the captive moves only after the leader has returned.
                GetPartnerInterruption().State = FollowerState.Waiting_For_Captor_To_Get_Back_In_Line;
            }
            else
            {
                State = EscortDoorInterruption.LeaderState.Tell_Captive_To_Get_Back_In_Line;
            }
        }

        private void GettingBackInLine()
        {
            if (Context.traversalStatus == TraversalStatus.COMPLETE || Context.traversalStatus == TraversalStatus.NO_PATH)
            {
                State = EscortDoorInterruption.LeaderState.Tell_Captive_To_Get_Back_In_Line;
            }
        }

        private void TellCaptiveToGetBackInLine()
        {
            EscortFollowerDoorInterruption captiveInterruption = GetPartnerInterruption();
            captiveInterruption.State = EscortDoorInterruption.FollowerState.Get_Back_In_Line;
            State = EscortDoorInterruption.LeaderState.Waiting_For_Captive_To_Get_Back_In_Line;
        }

        private void WaitingForCaptiveToGetBackInLine()
        {
            EscortFollowerDoorInterruption captiveInterruption = GetPartnerInterruption();
            // Both sides switch to Resume_Escort in the same step, so each then runs its own
            // ResumeEscort.
            if (captiveInterruption.State == EscortDoorInterruption.FollowerState.Ready_To_Resume_Escort)
            {
                State = EscortDoorInterruption.LeaderState.Resume_Escort;
                captiveInterruption.State = EscortDoorInterruption.FollowerState.Resume_Escort;
            }
        }

        private void ResumeEscort()
        {
            // On success the whole interruption is reset. Otherwise a route to confinement is
            // requested and State is left at Resume_Escort, so the next update runs this again
            // unless something else resets it.
            if (Context.TryResumePreEscortInterruptPath(preInterruptEscortPath))
            {
                Container.ResetInterruptions();
            }
            else
            {
                Context.EscortPrisoner_RepathToConfinement();
            }
        }

        public override void Reset()
        {
            State = EscortDoorInterruption.LeaderState.Not_Interrupted;
            base.Reset();
        }
    }

    /// <summary>
    /// Captive side of the door interruption. It stops, hands the door to its captor, then follows
    /// the leader's commands, first stepping aside and later walking back to where it stopped.
    /// </summary>
    private sealed class EscortFollowerDoorInterruption : EscortDoorInterruption
    {
        public FollowerState State { get; set; }

        private EscortLeaderDoorInterruption GetPartnerInterruption()
        {
            return Captor.escortInterruptions.Door as EscortLeaderDoorInterruption;
        }

        public override void BeginInterruption()
        {
            base.BeginInterruption();
            State = FollowerState.Interrupt_Escort;
        }

        public override void UpdateStateMachine()
        {
            switch (State)
            {
                case FollowerState.Not_Interrupted:
                    break;
                case FollowerState.Interrupt_Escort:
                    InterruptEscort();
                    break;
                case FollowerState.Waiting_For_Captor_Command:
                    WaitingForCaptorCommand();
                    break;
                case FollowerState.Step_Aside:
                    StepAside();
                    break;
                case FollowerState.Stepping_Aside:
                    SteppingAside();
                    break;
                case FollowerState.Waiting_For_Engaged_Captor:
                    WaitingForEngagedCaptor();
                    break;
                case FollowerState.Holding_Pattern:
                    HoldingPattern();
                    break;
                case FollowerState.Waiting_For_Captor_To_Get_Back_In_Line:
                    WaitingForCaptorToGetBackInLine();
                    break;
                case FollowerState.Get_Back_In_Line:
                    GetBackInLine();
                    break;
                case FollowerState.Getting_Back_In_Line:
                    GettingBackInLine();
                    break;
                case FollowerState.Ready_To_Resume_Escort:
                    ReadyToResumeEscort();
                    break;
                case FollowerState.Resume_Escort:
                    ResumeEscort();
                    break;
            }
        }

        private void InterruptEscort()
        {
            preInterruptEscortPosition = Context.transform.position;
            if (Context.currentPath != null)
            {
                // Saved before CancelMovement, as on the leader side, for GetBackInLine and
                // ResumeEscort.
                preInterruptEscortPath = (TraversablePath)Context.currentPath.Clone();
            }
            else
            {
                preInterruptEscortPath = null;
            }
            Context.CancelMovement();

            // Passes the door to the captor's HandleEscortDoorLocked; from here the follower waits
            // until the leader writes a command.
            Captor.HandleEscortDoorLocked(doorInterruptingEscort);
            State = EscortDoorInterruption.FollowerState.Waiting_For_Captor_Command;
        }

        /// <summary>
        /// No action: only the leader leaves this state, by writing Step_Aside.
        /// </summary>
        private void WaitingForCaptorCommand()
        {

        }

        private void StepAside()
        {
            // Without an AINode on the door, the captive stays put and reports it is waiting at
            // once.
            AINode engagementNode = doorInterruptingEscort.GetComponent<AINode>();
            if (engagementNode != null)
            {
                Context.SetEngagementNode(engagementNode);
                State = EscortDoorInterruption.FollowerState.Stepping_Aside;
            }
            else
            {
                State = EscortDoorInterruption.FollowerState.Waiting_For_Engaged_Captor;
            }
        }

        private void SteppingAside()
        {
            if (Context.traversalStatus == TraversalStatus.COMPLETE || Context.traversalStatus == TraversalStatus.NO_PATH)
            {
                State = EscortDoorInterruption.FollowerState.Waiting_For_Engaged_Captor;
            }
        }

        private void WaitingForEngagedCaptor()
        {
            EscortLeaderDoorInterruption captorInterruption = GetPartnerInterruption();
            // Matches only if this update falls in the single leader update spent in Engage_Door.
            // Otherwise the follower stays here until the leader writes a later command.
            if (captorInterruption.State == EscortDoorInterruption.LeaderState.Engage_Door)
            {
                State = EscortDoorInterruption.FollowerState.Holding_Pattern;
            }
        }

        /// <summary>
        /// HoldingPattern, WaitingForCaptorToGetBackInLine and ReadyToResumeEscort do nothing; the
        /// leader changes State out of each of them.
        /// </summary>
        private void HoldingPattern()
        {

        }

        private void WaitingForCaptorToGetBackInLine()
        {

        }

        private void GetBackInLine()
        {
            Context.MoveToDestination(preInterruptEscortPosition);
            // Not traversing means no move started, so the captive is ready straight away.
            if (Context.traversalStatus == TraversalStatus.TRAVERSING)
            {
                State = EscortDoorInterruption.FollowerState.Getting_Back_In_Line;
            }
            else
            {
                State = EscortDoorInterruption.FollowerState.Ready_To_Resume_Escort;
            }
        }

        private void GettingBackInLine()
        {
            if (Context.traversalStatus == TraversalStatus.COMPLETE || Context.traversalStatus == TraversalStatus.NO_PATH)
            {
                State = EscortDoorInterruption.FollowerState.Ready_To_Resume_Escort;
            }
        }

        private void ReadyToResumeEscort()
        {

        }

        private void ResumeEscort()
        {
            if (Context.TryResumePreEscortInterruptPath(preInterruptEscortPath))
            {
                Container.ResetInterruptions();
            }
            else
            {
                // On failure the captor, not the captive, is asked to repath, and State stays
                // Resume_Escort.
                Captor.EscortPrisoner_RepathToConfinement();
            }
        }

        public override void Reset()
        {
            base.Reset();
            State = FollowerState.Not_Interrupted;
        }
    }

    /// <summary>
    /// The half angles must equal the full ones halved (45 / 2 = 22.5 and 160 / 2 = 80), so change
    /// them in pairs.
    /// </summary>
    private static class CombatPieChart
    {
        public static class Normal
        {
            public const float backFacingAngle = 45;
            public const float forwardFacingAngle = 160;
            public const float halfBackFacingAngle = 22.5f;
            public const float halfForwardFacingAngle = 80;
        }
    }

    /// <summary>
    /// Result codes as int constants; ALIGNED is 0 and the rest run from 1 to 5.
    /// </summary>
    private static class PeekAlignmentTestResult
    {
        public const int ALIGNED = 0;
        public const int NOT_ALIGNED_TO_COVER = 1;
        public const int NOT_FACING_CORNER = 2;
        public const int DOOR_BLOCKING = 3;
        public const int TOO_FAR = 4;
        public const int TOO_CLOSE = 5;
    }

    public enum CombatStance
    {
        NotReady,
        Entering,
        Ready,
        Exiting,
    }

    private enum CoverControlAlignedDirection
    {
        NONE,
        COVER_NORMAL_OUT,
        COVER_NORMAL_IN,
        WAYPOINT_NEIGHBOR,
    }

    public delegate void BeginUsingSmartObjectHandler(GameObject smartObject, Actor user);
    public delegate void EndUsingSmartObjectHandler(GameObject smartObject, Actor user);
    public delegate void EventDelegateNewDistractionPerceived(Distraction distraction);
    public delegate void EventDelegateNewDoorStatePerceived(Door door);
    public delegate void EventDelegatePathTraversalStarted(TraversablePath path);

    public enum HidingSpotState
    {
        OUTSIDE = 0,
        ABOUT_TO_ENTER = 1,
        ENTERING = 2,
        INSIDE = 3,
        ABOUT_TO_LEAVE = 4,
        LEAVING = 5,
    }

    private delegate string ItemToCueMappingFunction(BaseItemInstance item);

    public enum Mood
    {
        PASSIVE,
        SUSPICIOUS,
        AGRO,
    }

    private enum ObstructionType
    {
        LOCK,
    }

    /// <summary>
    /// A struct, so a default instance has all three options false.
    /// </summary>
    private struct PathFindOptions
    {
        public bool ignoreCover;
        public bool rubberBanding;
        public bool smoothPath;
    }

    public enum PerceivedSafetyLevel
    {
        SAFE = 0,
        POTENTIAL_DANGER = 1,
        IN_DANGER = 2
    }

    public enum RotationDirection
    {
        Shortest,
        Clockwise,
        CounterClockwise
    }

    public enum SmartObjectUseState
    {
        None,
        Aligning,
        BeginInteracting,
        ActivelyInteracting,
        Completed,
    }

    private enum UltratechState
    {
        NOT_ACTIVE,
        APPROACHING_CORNER,
        STARTING_PEEK,
        PEEKING,
        SAW_TARGET,
        SAW_OTHER,
        WAITING_FOR_PLAYER_INPUT,
        TIME_OUT,
    }

    public delegate void UpdateStatusUI(UIStatus.Action action, UIStatus.ActionModifier modifier);
}
