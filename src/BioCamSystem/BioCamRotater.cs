/*
 * Rotation logic for cameras. AutoSearchController steps a LookAtRotater through search
 * directions, holding at each one. On Track it switches to the given position, then returns to the
 * direction stored as currentSearchDirection once the track hold ends. LookAtRotater turns a
 * BioCamJoint toward a stored direction until the joint reports arrival. For manual input,
 * FixedRotater ignores all input. SwipeAndHoldRotater keeps finger input on one axis at a time and
 * accelerates while a finger is down. It brakes on release, a direction change or an approaching
 * angle limit, and feeds normalised speed to an optional movement loop.
 */
using UnityEngine;

namespace BioCamSystem
{
    /// <summary>
    /// Driven by Update with the frame delta. Disabling it releases the rotater's look-at so the
    /// joint stops being steered.
    /// </summary>
    public class AutoSearchController : Controller
    {
        public enum State
        {
            Search = 0,
            Track = 1,
        }
        
        private LookAtRotater lookAt;
        private Transform pivot;
        private Vector3[] searchTargetDirections;
        private Vector3 currentSearchDirection;
        private int nextSearchIndex;
        private State status = State.Search;

        /// <summary>
        /// Counts Update calls since the rotater reported arrival. The hold timer starts only from
        /// the second such call. The count is capped at int.MaxValue so it cannot overflow.
        /// </summary>
        private int framesDone = 0;
        private float holdTimer = 0f;
        private float searchSpeed;
        private float trackSpeed;
        private float searchHoldTime;
        private float trackHoldTime;

        public AutoSearchController(LookAtRotater lookAt, Transform pivot, AutoSearchConfig config)
        {
            this.lookAt = lookAt;
            this.pivot = pivot;
            // Directions are taken once, relative to the pivot's position at construction, as
            // unnormalised world vectors. Moving a search target later has no effect.
            searchTargetDirections = new Vector3[config.SearchTargets.Length]; 
            for (int i = 0; i < searchTargetDirections.Length; i++)
            {
                searchTargetDirections[i] = config.SearchTargets[i].position - pivot.position;
            }
            searchSpeed = config.SearchSpeed;
            trackSpeed = config.TrackSpeed;
            searchHoldTime = config.SearchHoldTime;
            trackHoldTime = config.TrackHoldTime;

            if (searchTargetDirections.Length > 0)
            {
                currentSearchDirection = searchTargetDirections[0];
                lookAt.SetLookAtDirection(currentSearchDirection);
                // With one target the next index is also 0, so the camera keeps returning to it.
                // With none, the index is -1, and the length check in FinishHoldLookAt keeps it
                // from ever being read.
                nextSearchIndex = searchTargetDirections.Length > 1 ? 1 : 0;
            }
            else
            {
                nextSearchIndex = -1;
                currentSearchDirection = pivot.forward;
            }
        }

        /// <summary>
        /// Gets the LookAtRotater used by this controller.
        /// </summary>
        public LookAtRotater Rotater { get { return lookAt; } }

        /// <summary>
        /// Gets the state of this controller. 
        /// </summary>
        public State Status { get { return status; } }

        /// <summary>
        /// Gets if this controller is inthe middle of a rest period. If the controller is not looking at a target it has arrived at, this value would be false.
        /// </summary>
        public bool IsHolding { get { return holdTimer > 0; } }

        protected override void OnDisable()
        {
            lookAt.EndLookAt();
        }

        public override void Update(float dt)
        {
            // The speed is chosen every frame, so a switch from Track back to Search changes the
            // turn rate on the next Update.
            lookAt.Speed = status == State.Search ? searchSpeed : trackSpeed;
            lookAt.Update(dt);

            if (lookAt.Done)
            {
                // Wait on the arrived look at target for a frame before doing anything
                if (framesDone >= 1)
                {
                    // Example: with searchHoldTime 0.5 at 60 frames per second, the first arrived
                    // frame is skipped. Then dt adds up over about 30 frames before the next
                    // target is chosen.
                    holdTimer += dt;

                    if (holdTimer >= GetHoldTime())
                    {
                        FinishHoldLookAt();
                    }
                }
                if (framesDone < int.MaxValue) 
                {
                    framesDone++;
                }
            }
        }

        private float GetHoldTime()
        {
            float holdTime = status == State.Search ? searchHoldTime : trackHoldTime;
            return holdTime;
        }

        private void FinishHoldLookAt()
        {
            holdTimer = 0;

            if (status == State.Search)
            {
                // Move to the next search target, if one exists
                if (searchTargetDirections.Length > 0)
                {
                    // nextSearchIndex already points past the current target and wraps, so with
                    // three targets the order after the first is 1, 2, 0, 1, …
                    lookAt.SetLookAtDirection(searchTargetDirections[nextSearchIndex]);

                    // Update next search target index
                    if (++nextSearchIndex >= searchTargetDirections.Length)
                    {
                        nextSearchIndex = 0;
                    }
                }
            }
            else // Track
            {
                // Return to searching
                lookAt.SetLookAtDirection(currentSearchDirection);
                // currentSearchDirection is set only in the constructor, so tracking always ends
                // by turning back to the first search target, or to the pivot's forward direction
                // if there are none.
                status = State.Search;
            }

            framesDone = 0;
        }

        /// <summary>
        /// Tells this controller to search on something, if possible.
        /// </summary>
        /// <param name="position">The place to look towards.</param>
        public void Track(Vector3 position)
        {
            // Called on every frame a target is seen. Each call resets the frame count and hold
            // timer, so the track hold starts only once sightings stop and the rotater has
            // arrived.
            lookAt.SetLookAtDirection(position - pivot.position);
            status = State.Track;
            framesDone = 0;
            holdTimer = 0;
        }
    }

    /// <summary>
    /// Serialized settings read once by AutoSearchController's constructor. With the defaults,
    /// searching turns at 15 and holds 0.5 seconds, and tracking turns at 60 and holds 4 seconds.
    /// </summary>
    [System.Serializable]
    public class AutoSearchConfig
    {
        [SerializeField]
        private Transform[] searchTargets;

        [SerializeField]
        private float searchSpeed = 15f;

        [SerializeField]
        private float trackSpeed = 60f;

        [SerializeField]
        private float searchHoldTime = 0.5f;

        [SerializeField]
        private float trackHoldTime = 4f;

        public Transform[] SearchTargets { get { return searchTargets; } }
        public float SearchSpeed { get { return searchSpeed; } }
        public float TrackSpeed { get { return trackSpeed; } }
        public float SearchHoldTime { get { return searchHoldTime; } }
        public float TrackHoldTime { get { return trackHoldTime; } }
    }

    /// <summary>
    /// Holds the joint and optional movement loop shared by every rotater kind. Update does nothing
    /// unless a subclass overrides it.
    /// </summary>
    public abstract class BaseRotater
    {
        protected BioCamJoint joint;
        protected MovementLoop movementLoop;

        public BaseRotater(BioCamJoint joint, MovementLoop movementLoop)
        {
            this.joint = joint;
            this.movementLoop = movementLoop;
        }

        public virtual void Update(float time)
        {}
    }

    public sealed class LookAtRotater : BaseRotater
    {
        /// <summary>
        /// Done starts true, so nothing turns until SetLookAtDirection is called.
        /// </summary>
        private Vector3 direction = new Vector3(0f, 0f, 1f);
        private float speed = 10f;
        private bool done = true;

        public LookAtRotater(BioCamJoint joint, MovementLoop movementLoop) : base(joint, movementLoop) { }

        public Vector3 Direction { get { return direction; } }
        public float Speed { get { return speed; } set { speed = value; } }
        public bool Done { get { return done; } }

        /// <summary>
        /// Sets this rotater to look towards a specific direction. It will gradually turn towards that direction at a specified rate.
        /// </summary>
        /// <param name="direction">A world-space vector pointing towards the desired direction. Will be normalized.</param>
        public void SetLookAtDirection(Vector3 direction)
        {
            this.direction = direction.normalized;
            done = false;
        }

        /// <summary>
        /// Makes this rotater stop looking at a specific direction, and only rotate when other rotaters want to rotate to some other place.
        /// </summary>
        public void EndLookAt()
        {
            // Aiming at the pivot's current forward direction and marking done stops Update from
            // turning the joint any further.
            direction = joint.Pivot.forward;
            done = true;
        }

        /// <summary>
        /// Estimates what direction this rotater would be pointing after a specific amount of time.
        /// </summary>
        /// <param name="timeInFuture">The number of seconds in the future.</param>
        /// <returns>The direction the rotator would be looking towards, at the specified time.</returns>
        public Vector3 EstimateDirection(float timeInFuture)
        {
            // The angle allowed is time × speed. Example: 0.5 seconds at the default speed of 10
            // gives 5.
            Vector3 newDirection = joint.CalculateAngleWhenRotatedTowardsDirection(direction, timeInFuture * speed);
            return newDirection;
        }

        public override void Update(float dt)
        {
            if (!done)
            {
                // done comes from the joint's return value, so it becomes true once the joint
                // reports it has reached the direction, and turning stops.
                done = joint.RotateTowardsDirection(direction, dt, Speed);
            }
        }
    }

    /// <summary>
    /// Input-driven base class. SetInput takes per-frame finger deltas, EndInput marks the finger
    /// lifted, and StopRotation halts at once. The Vector2 overload just splits into x and y.
    /// </summary>
    public abstract class ManualRotater : BaseRotater
    {
        public ManualRotater(BioCamJoint joint, MovementLoop movementLoop) : base(joint, movementLoop)
        { }

        public abstract void SetInput(float x, float y);
        public virtual void SetInput(Vector2 dir) { SetInput(dir.x, dir.y); }

        public abstract void EndInput();
        public abstract void StopRotation();
        public abstract bool IsRotatingSignificantly();
    }

    /// <summary>
    /// Never moves and never reports significant rotation, whatever input it gets.
    /// </summary>
    public sealed class FixedRotater : ManualRotater
    {
        public FixedRotater(BioCamJoint joint, MovementLoop movementLoop) : base(joint, movementLoop) { }

        public override void SetInput(float x, float y)
        { }

        public override void EndInput()
        { }

        public override void StopRotation()
        { }

        public override bool IsRotatingSignificantly()
        {
            return false;
        }
    }

    public sealed class SwipeAndHoldRotater : ManualRotater
    {
        /// <summary>
        /// A normalised speed of 0 maps to a horizontal limit of 50, and 1 maps to 110. The
        /// vertical limit is about 81% of the horizontal one. Acceleration and deceleration are
        /// chosen so that rest-to-max takes 0.37 seconds and max-to-rest takes 0.2114 seconds.
        /// </summary>
        private const float MINIMUM_MAX_SPEED = 50f;
        private const float MAXIMUM_MAX_SPEED = 110f;
        private const float VERT_SPEED_PERCENT = 0.8108f;
        private const float TIME_TO_REACH_MAX_FROM_REST = 0.37f;
        private const float TIME_TO_REACH_REST_FROM_MAX = 0.2114f;
        private const float SIGNIFICANCE_THRESHOLD = 0.2f;
        private const float APPROX_RANGE = 0.0001f;

        private Vector2 inputDirection;
        private Vector2 activeDirection;
        private float currentRotationSpeed;
        private bool fingerDown;
        /// <summary>
        /// The smallest per-axis finger delta that can start movement from rest or switch axis. The
        /// tuning values below are the defaults until SetRotationParametersFromNormalizedMaxSpeed
        /// overwrites them.
        /// </summary>
        private float swipeHoldThresholdToMove = 0.025f;
        private float swipeHoldAcceleration = 200f;
        private float swipeHoldNormalDeceleration = 350f;
        private float swipeHoldDirectionChangeDeceleration = 350f;
        private float swipeHoldSpeedLimit = 70f;
        private float swipeHoldVerticalSpeedLimit = 60f;

        public SwipeAndHoldRotater(BioCamJoint joint, MovementLoop movementLoop)
            : base(joint, movementLoop)
        {
            currentRotationSpeed = 0f;
            inputDirection = Vector2.zero;
            activeDirection = inputDirection;
            fingerDown = false;
        }

        public void SetRotationParametersFromNormalizedMaxSpeed(float normalizedMaxSpeed)
        {
            // Example: 0.5 gives 50 + 60 × 0.5 = 80. That sets a vertical limit of about 64.9,
            // acceleration of 80 / 0.37 ≈ 216.2 and deceleration of 80 / 0.2114 ≈ 378.4.
            float maxSpeed = GetMaxSpeedFromNormalizedValue(normalizedMaxSpeed);
            SetRotationParametersForMaxSpeed(maxSpeed);
        }

        public float GetNormalizedSpeedValue()
        {
            // Inverse of GetMaxSpeedFromNormalizedValue. Example: the default limit of 70 gives
            // (70 − 50) / 60 ≈ 0.333.
            return (this.swipeHoldSpeedLimit - MINIMUM_MAX_SPEED) / (MAXIMUM_MAX_SPEED-MINIMUM_MAX_SPEED);
        }

        public float GetMaxSpeedFromNormalizedValue(float normalizedValue)
        {
            return MINIMUM_MAX_SPEED + (MAXIMUM_MAX_SPEED-MINIMUM_MAX_SPEED) * normalizedValue;
        }

        private void SetRotationParametersForMaxSpeed(float maxSpeed)
        {
            this.swipeHoldSpeedLimit = maxSpeed;
            this.swipeHoldVerticalSpeedLimit = this.swipeHoldSpeedLimit*VERT_SPEED_PERCENT;

            this.swipeHoldAcceleration = this.swipeHoldSpeedLimit / TIME_TO_REACH_MAX_FROM_REST;
            this.swipeHoldNormalDeceleration = this.swipeHoldSpeedLimit / TIME_TO_REACH_REST_FROM_MAX;
            this.swipeHoldDirectionChangeDeceleration = this.swipeHoldNormalDeceleration;
        }

        public override void SetInput(float fingerDeltaX, float fingerDeltaY)
        {
            float fingerDeltaXMagnitude = Mathf.Abs(fingerDeltaX);
            float fingerDeltaYMagnitude = Mathf.Abs(fingerDeltaY);

            // From rest, small deltas on both axes are ignored and fingerDown stays false. Once
            // one axis reaches the threshold, the larger axis wins and the other is zeroed, and
            // equal magnitudes go to vertical. Example: (0.03, 0.01) gives input (0.03, 0).
            if (inputDirection.x == 0 && inputDirection.y == 0)
            {
                if (fingerDeltaXMagnitude >= swipeHoldThresholdToMove || fingerDeltaYMagnitude >= swipeHoldThresholdToMove)
                {
                    this.fingerDown = true;

                    // if the finger is swiping roughly vertically,
                    // limit the user to vertical rotation only
                    if (fingerDeltaXMagnitude > fingerDeltaYMagnitude)
                    {
                        this.inputDirection.x = fingerDeltaX;
                        this.inputDirection.y = 0f;
                    }
                    else {
                        this.inputDirection.y = fingerDeltaY;
                        this.inputDirection.x = 0f;
                    }

                    activeDirection = inputDirection;
                }
            }
            else
            {
                // While moving, deltas along the current axis add up. A crossing delta switches
                // axis only if it reaches the threshold. Example: input (0.05, 0) and delta (0.01,
                // 0.04) switch to (0, 0.04). Every path keeps at most one axis nonzero.
                this.fingerDown = true;

                // if the finger is swiping roughly vertically,
                // limit the user to vertical rotation only
                if (fingerDeltaXMagnitude > fingerDeltaYMagnitude)
                {
                    if (!MathAux.Approx(inputDirection.x, 0f, APPROX_RANGE))
                    {
                        // accumulate the horizontal finger swipe delta
                        this.inputDirection.x = this.inputDirection.x + fingerDeltaX;
                    }
                    else if (!MathAux.Approx(inputDirection.y, 0f, APPROX_RANGE))
                    {
                        // require drag to exceed threshold drag before switching from hort <-> vert
                        // in this situation
                        if (fingerDeltaXMagnitude >= swipeHoldThresholdToMove)
                        {
                            // switch rotation to be horizontal
                            this.inputDirection.y = 0f;
                            this.inputDirection.x = fingerDeltaX;
                        }
                    }
                }
                else
                {
                    if (!MathAux.Approx(inputDirection.y, 0f, APPROX_RANGE))
                    {
                        // accumulate vertical drag delta
                        this.inputDirection.y = this.inputDirection.y + fingerDeltaY;
                    }
                    else if (!MathAux.Approx(inputDirection.x, 0f, APPROX_RANGE) &&
                        fingerDeltaYMagnitude >= swipeHoldThresholdToMove)
                    {
                        // switch rotation to be vertical
                        this.inputDirection.x = 0f;
                        this.inputDirection.y = fingerDeltaY;
                    }
                }
            }

            // Clamping makes long drags saturate at ±1. The input's size then scales the reachable
            // speed in GetMaxSpeed.
            this.inputDirection.x = Mathf.Clamp(this.inputDirection.x, -1, 1);
            this.inputDirection.y = Mathf.Clamp(this.inputDirection.y, -1, 1);
        }

        public override void EndInput()
        {
            fingerDown = false;
        }

        public override void Update(float time)
        {
            UpdateRotationSpeed(time);
            UpdateRotationAngle(time);

            if (movementLoop != null)
            {
                // Speed is always divided by the horizontal limit. With default tuning, a vertical
                // turn at full speed reports 60 / 70 ≈ 0.86 to the movement loop.
                float norm = currentRotationSpeed / swipeHoldSpeedLimit;
                movementLoop.Update(norm, time);
            }
        }

        private void UpdateRotationSpeed(float time)
        {
            bool aboutToHitAngleLimit = IsAboutToHitAngleLimit();
            bool directionChangeRequested = IsDirectionChangeRequested();

            // Speed grows only while a finger is down, the direction hasn't reversed and the joint
            // isn't near its limit. Example: limit 70, input x 0.5 and acceleration 200 reach the
            // cap of 35 after 0.175 seconds.
            if (!directionChangeRequested && !aboutToHitAngleLimit && fingerDown)
            {
                float maxSpeed = GetMaxSpeed();

                // set forward to slowly accelerate
                currentRotationSpeed = currentRotationSpeed + swipeHoldAcceleration * time;
                currentRotationSpeed = Mathf.Clamp(currentRotationSpeed, 0f, maxSpeed);
            }
            else
            {
                // decide the deceleration rate
                float deceleration = directionChangeRequested ? swipeHoldDirectionChangeDeceleration : swipeHoldNormalDeceleration;
                currentRotationSpeed = currentRotationSpeed - deceleration*time;

                if (currentRotationSpeed <= 0f)
                {
                    currentRotationSpeed = 0f;

                    // activeDirection catches up with inputDirection only once speed reaches zero.
                    // A reversal therefore first brakes along the old direction, then accelerates
                    // the new way.
                    activeDirection = inputDirection;

                    if (directionChangeRequested && fingerDown)
                    {
                        // if the stop was caused by a direction change request, update active rotation
                        // parameters.  Setting them now will make the current direction update immediate.
                        if (movementLoop != null)
                        {
                            // The loop is stopped only for a stop caused by a direction change
                            // with the finger still down. A plain release lets the loop wind down
                            // through Update's normalised speed.
                            movementLoop.Stop(true);
                        }
                    }
                }

                if (!fingerDown)
                {
                    // Releasing clears the input, so the next SetInput starts from rest and must
                    // pass the threshold again.
                    this.inputDirection.x = 0f;
                    this.inputDirection.y = 0f;
                }
            }
        }

        private bool UpdateRotationAngle(float time)
        {
            bool didStop;

            if (currentRotationSpeed > 0f)
            {
                // update swipe hold angles
                float rotationAngleDelta = currentRotationSpeed * time;

                bool didHorizontalStop;
                bool didVerticalStop;

                if (!MathAux.Approx(activeDirection.x, 0f, APPROX_RANGE))
                {
                    // SetInput keeps only one axis nonzero, so at most one of these branches turns
                    // the joint each frame, with the sign of its axis.
                    rotationAngleDelta *= Mathf.Sign(activeDirection.x);
                    didHorizontalStop = joint.RotateHorizontal(rotationAngleDelta);
                }
                else
                {
                    didHorizontalStop = false;
                }

                if (!MathAux.Approx(activeDirection.y, 0f, APPROX_RANGE))
                {
                    rotationAngleDelta *= Mathf.Sign(activeDirection.y);
                    didVerticalStop = joint.RotateVertical(rotationAngleDelta);
                }
                else
                {
                    didVerticalStop = false;
                }

                didStop = didHorizontalStop || didVerticalStop;
            }
            else
            {
                didStop = true;
            }

            return didStop;
        }

        private bool IsAboutToHitAngleLimit()
        {
            bool aboutToHitAngleLimit;

            if (!MathAux.Approx(inputDirection.x, 0f, APPROX_RANGE))
            {
                // Checks whichever axis the input is on, using horizontal when x is nonzero and
                // vertical otherwise.
                aboutToHitAngleLimit = IsAboutToHitAngleLimitOnAxis(joint.FreedomRotation[0], inputDirection.x > 0f, joint.HorizontalLimits, joint.CurrentPivotAngle.x);
            }
            else
            {
                aboutToHitAngleLimit = IsAboutToHitAngleLimitOnAxis(joint.FreedomRotation[1], inputDirection.y > 0f, joint.VerticalLimits, joint.CurrentPivotAngle.y);
            }

            return aboutToHitAngleLimit;
        }

        private bool IsAboutToHitAngleLimitOnAxis(bool hasFreeRotationOnAxis, bool isMovingInPositiveDirection, Range range, float currentAngle)
        {
            bool aboutToHitAngleLimit;

            if (!hasFreeRotationOnAxis)
            {
                // This is the braking distance v² / (2 × deceleration). Example: at 70 with
                // deceleration 350, braking takes 0.2 seconds and covers 70 × 0.2 × 0.5 = 7.
                // Within 7 of the limit, the rotater starts braking. Axes with free rotation never
                // report a limit.
                float timeMovingLeft = currentRotationSpeed / swipeHoldNormalDeceleration;
                float distanceMovingLeft = currentRotationSpeed * timeMovingLeft * 0.5f;

                float distanceToRotationLimit;
                if (isMovingInPositiveDirection)
                {
                    distanceToRotationLimit = Mathf.Abs(range.max - currentAngle);
                }
                else
                {
                    distanceToRotationLimit = Mathf.Abs(currentAngle - range.min);
                }

                aboutToHitAngleLimit = distanceToRotationLimit <= distanceMovingLeft;
            }
            else
            {
                aboutToHitAngleLimit = false;
            }

            return aboutToHitAngleLimit;
        }

        private float GetMaxSpeed()
        {
            float maxSpeed;
            if (!MathAux.Approx(inputDirection.x, 0f, APPROX_RANGE))
            {
                // Example: a horizontal limit of 70 and input x of −0.5 give a cap of 35 after the
                // absolute value.
                maxSpeed = swipeHoldSpeedLimit * inputDirection.x;
            }
            else
            {
                maxSpeed = swipeHoldVerticalSpeedLimit * inputDirection.y;
            }
            maxSpeed = Mathf.Abs(maxSpeed);

            return maxSpeed;
        }

        private bool IsDirectionChangeRequested()
        {
            bool directionChangeRequested;

            // This is false only when active and input share a nonzero sign on the same axis. Both
            // being zero at rest counts as a change, which keeps an idle rotater in the braking
            // branch until the first real input copies across.
            if ((activeDirection.x > 0f && inputDirection.x > 0f) ||
                (activeDirection.x < 0f && inputDirection.x < 0f) ||
                (activeDirection.y < 0f && inputDirection.y < 0f) ||
                (activeDirection.y > 0f && inputDirection.y > 0f))
            {
                directionChangeRequested = false;
            }
            else
            {
                directionChangeRequested = true;
            }

            return directionChangeRequested;
        }

        public override void StopRotation()
        {
            // Unlike EndInput, this zeroes speed at once instead of letting it decay.
            // activeDirection is left alone and catches up on the next zero-speed frame.
            this.inputDirection = Vector3.zero;
            this.currentRotationSpeed = 0f;

            if (movementLoop != null)
            {
                movementLoop.Stop(true);
            }
        }

        public override bool IsRotatingSignificantly()
        {
            float absX = Mathf.Abs(inputDirection.x);
            float absY = Mathf.Abs(inputDirection.y);
            float maxMagAbs = Mathf.Max(absX, absY);

            // Example: an input of 0.15 on either axis is not significant, while 0.25 is.
            return maxMagAbs > SIGNIFICANCE_THRESHOLD;
        }
    }
}
