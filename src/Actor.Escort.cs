/*
 * Pauses an escort when something interrupts it and decides whether the walk goes on or breaks.
 * Each kind of interruption exists as a leader object and a follower object; EscortInterruptions
 * holds both and hands out the one matching the actor's current role. The leader's
 * BeginInterruption sets Interrupt_Escort, and its first update pauses the captor, records where
 * the captive is and begins the captive's side on the same tick. The distraction follower pauses
 * every tick and holds an escape window until its state is set to resume or break. Resuming or
 * breaking ends in ResetInterruptions, which clears the interrupting flags so updates stop.
 */
using UnityEngine;

public partial class Actor : MonoBehaviour
{
    /// <summary>
    /// One kind of break in an escort, seen from one side. The captor (leader) drives the order of
    /// states and writes the captive's (follower's) state at each handover.
    /// </summary>
    private abstract class EscortInterruption
    {
        /// <summary>
        /// Set by BeginInterruption and cleared by Reset; EscortInterruptions updates and queries
        /// only interruptions with it set.
        /// </summary>
        protected bool isInterrupting;

        public Actor Context { get; private set; }
        public EscortInterruptions Container { get; private set; }

        /// <summary>
        /// Read live from the actor, so it turns null once the escort link is dropped; the state
        /// machines check it before use.
        /// </summary>
        protected Actor Captive
        {
            get { return Context.captive; }
        }

        protected Actor Captor
        {
            get { return Context.captor; }
        }

        public bool IsInterrupting
        {
            get { return isInterrupting; }
        }

        /// <summary>
        /// Must run before any other call; the EscortInterruptions constructor does it for all six
        /// objects.
        /// </summary>
        public void Init(Actor context, EscortInterruptions container)
        {
            Context = context;
            Container = container;
        }

        public virtual void BeginInterruption()
        {
            isInterrupting = true;
        }

        public abstract bool GetIsInEscapeWindow();

        public abstract void UpdateStateMachine();

        /// <summary>
        /// Clears only the flag; the distraction subclasses also put their state and distraction
        /// back.
        /// </summary>
        public virtual void Reset()
        {
            isInterrupting = false;
        }
    }

    /// <summary>
    /// The captor's radio was jammed: the captor stops to fix it, and the captive may slip away
    /// meanwhile.
    /// </summary>
    private abstract class EscortRadioInterruption : EscortInterruption
    {
        public enum LeaderState
        {
            Not_Interrupted,
            Interrupt_Escort,
            Fixing_Radio,
            Resume_Escort,
            Break_Escort,
        }

        public enum FollowerState
        {
            Not_Interrupted,
            Interrupt_Escort,
            Escape_Window,
            Resume_Escort,
            Break_Escort,
        }
    }

    private sealed partial class EscortLeaderRadioInterruption : EscortRadioInterruption
    {
        /// <summary>
        /// Taken from the captor when the interruption starts; if it is null, nothing is activated
        /// or put away.
        /// </summary>
        private Radio radio;

        public LeaderState State { get; set; }

        /// <summary>
        /// The captive's container hands out the follower object while the captive is not a leader;
        /// otherwise the cast gives null.
        /// </summary>
        private EscortFollowerRadioInterruption GetPartnetInterruption()
        {
            return Captive.escortInterruptions.Radio as EscortFollowerRadioInterruption;
        }

        public override void BeginInterruption()
        {
            base.BeginInterruption();
            // The next UpdateStateMachine call runs InterruptEscort.
            State = LeaderState.Interrupt_Escort;
        }

        public override void UpdateStateMachine()
        {
            switch (State)
            {
                case LeaderState.Interrupt_Escort:
                    InterruptEscort();
                    break;
                case LeaderState.Fixing_Radio:
                    FixingRadio();
                    break;
                // Resume and break each run for one tick: resetting the interruptions clears the
                // flag, so this object is not updated again.
                case LeaderState.Resume_Escort:
                    PutRadioAway();
                    Context.ResumeMovement();
                    Container.ResetInterruptions();
                    break;
                case LeaderState.Break_Escort:
                    PutRadioAway();
                    Container.BreakEscort();
                    break;
            }
        }

        private void PutRadioAway()
        {
            if (radio != null)
            {
                Context.DeactivateSmartObject(radio.gameObject);
            }
        }

        /// <summary>
        /// The captor halts and takes up its radio; the captive's side of the interruption starts
        /// on the same tick.
        /// </summary>
        private void InterruptEscort()
        {
            // Without a captive there is nothing to interrupt, so the next tick breaks the escort.
            if (Captive == null)
            {
                State = LeaderState.Break_Escort;
                return;
            }

            // The captive's position at the moment the escort stops.
            Container.LastKnownPrisonerPosition = Captive.transform.position;
            Context.PauseMovement();
            // The captive's side starts on this same tick, so both stop together.
            GetPartnetInterruption().BeginInterruption();

            radio = Context.GetRadio();
            if (radio != null)
            {
                Context.ActivateSmartObject(radio.gameObject);
            }
            State = LeaderState.Fixing_Radio;
        }
    }

    /// <summary>
    /// A distraction caught the captor's eye: the captor stops and watches it for a while, and the
    /// captive may slip away meanwhile.
    /// </summary>
    private abstract class EscortDistractionInterruption : EscortInterruption
    {
        public enum LeaderState
        {
            Not_Interrupted,
            Interrupt_Escort,
            Distracted,
            Resume_Escort,
            Break_Escort,
        }

        public enum FollowerState
        {
            Not_Interrupted,
            Interrupt_Escort,
            Escape_Window,
            Resume_Escort,
            Break_Escort,
        }

        /// <summary>
        /// Set by the caller before the interruption begins; Reset clears it.
        /// </summary>
        public Distraction Distraction { get; set; }

        public override void Reset()
        {
            Distraction = null;
            base.Reset();
        }
    }

    private sealed class EscortLeaderDistractionInterruption : EscortDistractionInterruption
    {
        /// <summary>
        /// The longest the captor watches a distraction before walking on.
        /// </summary>
        private const float distractedDuration = 3.0f;

        /// <summary>
        /// Zeroed when the captor stops and advanced on each Distracted tick.
        /// </summary>
        private float timeDistracted;

        public LeaderState State { get; set; }

        private EscortFollowerDistractionInterruption GetPartnerInterruption()
        {
            return Captive.escortInterruptions.Distraction as EscortFollowerDistractionInterruption;
        }

        public override void BeginInterruption()
        {
            base.BeginInterruption();
            State = LeaderState.Interrupt_Escort;
        }

        public override bool GetIsInEscapeWindow()
        {
            // Only the captive's side ever opens an escape window.
            return false;
        }

        public override void UpdateStateMachine()
        {
            switch (State)
            {
                case LeaderState.Interrupt_Escort:
                    InterruptEscort();
                    break;
                case LeaderState.Distracted:
                    Distracted();
                    break;
                case LeaderState.Resume_Escort:
                    Context.ResumeMovement();
                    Container.ResetInterruptions();
                    break;
                case LeaderState.Break_Escort:
                    Container.BreakEscort();
                    break;
            }
        }

        private void InterruptEscort()
        {
            if (Captive == null || Distraction == null)
            {
                // With no captive the escort breaks; with a captive but no distraction it resumes
                // without ever pausing.
                State = Captive == null ? LeaderState.Break_Escort : LeaderState.Resume_Escort;
                return;
            }

            Container.LastKnownPrisonerPosition = Captive.transform.position;
            Context.PauseMovement();
            // Turns the captor towards the distraction while it stands.
            Context.SetRequestedHeading(Distraction.transform.position - Context.transform.position, true);
            GetPartnerInterruption().BeginInterruption();
            timeDistracted = 0.0f;
            State = LeaderState.Distracted;
        }

        /// <summary>
        /// Losing the captive breaks the escort; otherwise it resumes once the distraction ends or
        /// has held the captor long enough. Both sides switch on the same tick.
        /// </summary>
        private void Distracted()
        {
            timeDistracted += Time.deltaTime;

            // A captive now held by another captor also counts as lost.
            if (Captive == null || Captive.captor != Context)
            {
                State = LeaderState.Break_Escort;
            }
            else if (timeDistracted > distractedDuration || !Distraction.IsEnabledAndPerceptible())
            {
                // Example: with the 3 second limit and frames of 0.02, the tick where the total
                // first passes 3.0 resumes; a distraction that stops being enabled or perceptible
                // resumes sooner.
                State = LeaderState.Resume_Escort;
                // Written into the captive's object on the same tick, so its next update ends the
                // follower side.
                GetPartnerInterruption().State = FollowerState.Resume_Escort;
            }
        }

        public override void Reset()
        {
            // State goes back first, then the base clears the distraction and the flag.
            State = LeaderState.Not_Interrupted;
            base.Reset();
        }
    }

    private sealed class EscortFollowerDistractionInterruption : EscortDistractionInterruption
    {
        public FollowerState State { get; set; }

        public override void BeginInterruption()
        {
            base.BeginInterruption();
            State = FollowerState.Interrupt_Escort;
        }

        public override bool GetIsInEscapeWindow()
        {
            // Needs both the flag and the window state, so a reset object never reports a window.
            return isInterrupting && State == FollowerState.Escape_Window;
        }

        public override void UpdateStateMachine()
        {
            // The captive is held in place on every tick of the interruption, even the tick it
            // ends.
            Context.PauseMovement();

            switch (State)
            {
                case FollowerState.Interrupt_Escort:
                    // The first tick opens the escape window, which lasts until the leader changes
                    // the state.
                    State = FollowerState.Escape_Window;
                    break;
                case FollowerState.Escape_Window:
                    break;
                case FollowerState.Resume_Escort:
                case FollowerState.Break_Escort:
                    // The captive resets its own interruptions, ending its side.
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
    /// An actor's door, radio and distraction interruptions. Which side of each it plays, leader or
    /// follower, is asked of the actor each time, since it is the player who is escorted.
    /// </summary>
    private sealed class EscortInterruptions
    {
        private readonly Actor context;

        /// <summary>
        /// Two objects per kind, created once per actor and reused for every escort.
        /// </summary>
        private readonly EscortDoorInterruption leaderDoor = new EscortLeaderDoorInterruption();
        private readonly EscortDoorInterruption followerDoor = new EscortFollowerDoorInterruption();
        private readonly EscortRadioInterruption leaderRadio = new EscortLeaderRadioInterruption();
        private readonly EscortRadioInterruption followerRadio = new EscortFollowerRadioInterruption();
        private readonly EscortDistractionInterruption leaderDistraction = new EscortLeaderDistractionInterruption();
        private readonly EscortDistractionInterruption followerDistraction = new EscortFollowerDistractionInterruption();

        public EscortInterruptions(Actor context)
        {
            this.context = context;
            // Both sides are initialised, so either can be used whichever role the actor plays.
            EscortInterruption[] all = { leaderDoor, followerDoor, leaderRadio, followerRadio, leaderDistraction, followerDistraction };
            for (int i = 0; i < all.Length; ++i)
            {
                all[i].Init(context, this);
            }
        }

        /// <summary>
        /// Where the captive was last seen by the captor during an interruption.
        /// </summary>
        public Vector3 LastKnownPrisonerPosition { get; set; }

        public EscortDoorInterruption Door
        {
            // Chosen on each call, so a change of role switches objects at once.
            get { return context.IsEscortLeader() ? leaderDoor : followerDoor; }
        }

        public EscortRadioInterruption Radio
        {
            get { return context.IsEscortLeader() ? leaderRadio : followerRadio; }
        }

        public EscortDistractionInterruption Distraction
        {
            get { return context.IsEscortLeader() ? leaderDistraction : followerDistraction; }
        }

        private EscortInterruption[] Current
        {
            // Builds a new array of three on each read, in door, radio, distraction order; each
            // loop below reads it once.
            get { return new EscortInterruption[] { Door, Radio, Distraction }; }
        }

        public bool GetIsEscortInterrupted()
        {
            EscortInterruption[] current = Current;
            for (int i = 0; i < current.Length; ++i)
            {
                // True if any interruption of the actor's current role is under way.
                if (current[i].IsInterrupting)
                {
                    return true;
                }
            }
            return false;
        }

        public bool GetIsInEscapeWindow()
        {
            EscortInterruption[] current = Current;
            for (int i = 0; i < current.Length; ++i)
            {
                if (current[i].IsInterrupting && current[i].GetIsInEscapeWindow())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the state machine of each interruption under way.
        /// </summary>
        public void UpdateInterruptions()
        {
            EscortInterruption[] current = Current;
            for (int i = 0; i < current.Length; ++i)
            {
                // The flag is checked per element, so if one interruption resets them all, those
                // after it are skipped for this call.
                if (current[i].IsInterrupting)
                {
                    current[i].UpdateStateMachine();
                }
            }
        }

        public void ResetInterruptions()
        {
            // Only the three objects of the actor's current role are reset; the other role's
            // objects keep their state.
            EscortInterruption[] current = Current;
            for (int i = 0; i < current.Length; ++i)
            {
                current[i].Reset();
            }
        }

        /// <summary>
        /// The captive got away: the captor gives up the escort and looks for the prisoner where it
        /// was last seen.
        /// </summary>
        public void BreakEscort()
        {
            // Interruptions are reset first, so none keeps running once the escort is broken.
            ResetInterruptions();
            if (context.captive != null)
            {
                // The hand-off happens only while this actor still has a captive.
                context.BreakEscortOnPrisonerEscaped();
            }
        }
    }
}
