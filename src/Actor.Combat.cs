/*
 * Drives an actor's attacks, incapacitation, escort skip and door opening, plus a few animation,
 * audio and icon helpers. An attack moves through attackingStatus. StartToAttack picks the
 * animation from the active weapon and sets ACTIVELY_ATTACKING. UpdateAttacking is then called
 * each frame: it waits for position, releases the weapon once and marks COMPLETED_ATTACKING.
 * EndAttacking clears attackInfo and restores the equipped weapon; INVALID and NO_WEAPON halt
 * UpdateAttacking until EndAttacking resets the status. Door opening follows a Begin, Update, End
 * order, and incapacitation a Begin then per-frame Update order.
 */
using UnityEngine;

/// <summary>
/// Attacking, being incapacitated and opening doors: the steps the AI actions drive.
/// </summary>
public partial class Actor : MonoBehaviour
{
    // Time an attack animation may take to start before the weapon is released anyway.
    private const float ATTACK_ANIMATION_START_TIMEOUT = 0.25f;
    /// <summary>
    /// Angle tolerance handed to IsFacingHeading both before a throw starts and while turning to a
    /// door.
    /// </summary>
    private const float ATTACK_FACING_THRESHOLD_DEG = 20f;

    /// <summary>
    /// Zeroed when an attack starts and advanced only while ACTIVELY_ATTACKING; it lets the weapon
    /// fire even if the attack animation never begins.
    /// </summary>
    private float timeSinceAttackStarted;

    #region Attacking
    /// <summary>
    /// True only for non-player actors whose equipped weapon exists and can be used; the active
    /// weapon is not consulted.
    /// </summary>
    public bool CanAttackWithoutCommands()
    {
        return !isPlayer && equippedWeapon != null && equippedWeapon.CanBeUsed();
    }

    /// <summary>
    /// A commanded attack goes ahead only on a conscious threat and with a usable weapon; otherwise
    /// the command turns into a pickpocket.
    /// </summary>
    public bool ShouldAttackTargetIfCommanded(Actor target)
    {
        return target != null && !target.IsUnconscious() && IsTargetAThreat(target) &&
            equippedWeapon != null && equippedWeapon.CanBeUsed();
    }

    /// <summary>
    /// Horizontal squared distance must be under sqrRange, the height gap under the collider's
    /// initial height, and the path direct. Example: with sqrRange 4, a target 1.5 away on the same
    /// level gives 2.25 and is in range. The same target 2 above the actor fails if
    /// initialColliderHeight is 1.8.
    /// </summary>
    public bool CheckInPositionToDoMeleeAttack(Actor target, float sqrRange)
    {
        return target != null &&
            MathAux.SqrMagnitudeIgnoreY(target.transform.position, _cachedTransform.position) < sqrRange &&
            Mathf.Abs(target.transform.position.y - _cachedTransform.position.y) < initialColliderHeight &&
            IsPathToTargetDirect(target.gameObject);
    }

    /// <summary>
    /// Unlike the melee check, distance here includes height and there is no separate vertical
    /// limit.
    /// </summary>
    public bool CheckInPositionToSprayAttack(Actor target, float sqrRange)
    {
        return target != null &&
            Vector3.SqrMagnitude(target.transform.position - _cachedTransform.position) < sqrRange &&
            IsPathToTargetDirect(target.gameObject);
    }

    public bool CheckInPositionToThrowGrenade(Actor target, float maxSqrRange)
    {
        // A minimum of zero lets any distance below the maximum pass, including a target standing
        // at the same spot.
        return CheckInPositionToThrowGrenade(target, 0f, maxSqrRange);
    }

    /// <summary>
    /// A throw needs the target between the two squared distances.
    /// </summary>
    public bool CheckInPositionToThrowGrenade(Actor target, float minSqrRange, float maxSqrRange)
    {
        if (target == null)
        {
            return false;
        }
        float sqrDistance = Vector3.SqrMagnitude(target.transform.position - _cachedTransform.position);
        // The minimum is inclusive and the maximum exclusive. Example: with min 4 and max 100, a
        // target 2 away (4) passes and one 10 away (100) fails.
        return sqrDistance >= minSqrRange && sqrDistance < maxSqrRange;
    }

    /// <summary>
    /// From cover a grenade goes over the cover, thrown to the side of the cover the target is on.
    /// </summary>
    private void DetermineGrenadeRotationTarget(Vector3 targetPosition, out Character.AttackInfo.RotationTarget rotationTarget, out Facing facing)
    {
        Vector3 toTarget = targetPosition - _cachedTransform.position;
        toTarget.y = 0f;
        // Height is dropped above, so only the horizontal side counts; a dot of exactly zero gives
        // RIGHT.
        facing = Vector3.Dot(toTarget, GetRightOfCoverNormal()) >= 0f ? Facing.RIGHT : Facing.LEFT;
        // Turning to the target is chosen only when the target lies on the normal's side of the
        // cover; otherwise the actor faces along the cover.
        rotationTarget = Vector3.Dot(toTarget, GetCoverNormal()) > 0f
            ? Character.AttackInfo.RotationTarget.AttackTarget
            : Character.AttackInfo.RotationTarget.Cover;
    }

    /// <summary>
    /// Throws start once the actor faces its rotation target; until then it turns towards it.
    /// </summary>
    private void AttemptToStartAttacking()
    {
        Vector3 heading = GetAttackRotationHeading();
        // A zero heading, as with no target or no rotation target, starts at once; StartToAttack
        // then reports a missing target as INVALID.
        if (heading.sqrMagnitude < Mathf.Epsilon || IsFacingHeading(heading, ATTACK_FACING_THRESHOLD_DEG))
        {
            StartToAttack();
        }
        else
        {
            // Staying NOT_ATTACKING makes the next UpdateAttacking call retry this check while the
            // turn proceeds.
            attackingStatus = AttackingStatus.NOT_ATTACKING;
            SetRequestedHeading(heading, true);
        }
    }

    private void StartToAttack()
    {
        // INVALID and NO_WEAPON make UpdateAttacking_Validate fail, so the attack halts until
        // EndAttacking resets the status.
        if (attackInfo == null || attackInfo.TargetActor == null)
        {
            attackingStatus = AttackingStatus.INVALID;
            return;
        }
        if (activeWeapon == null)
        {
            attackingStatus = AttackingStatus.NO_WEAPON;
            return;
        }

        // Any animation type other than Spray or Throw uses the tasing animation; the chosen hash
        // is also what UpdateAttacking watches and what cancelling clears.
        switch (activeWeapon.GetAnimationType())
        {
            case Weapon.AnimationType.Spray:
                attackInfo.AnimationHash = AnimHashes.spraying;
                break;
            case Weapon.AnimationType.Throw:
                attackInfo.AnimationHash = AnimHashes.throwing;
                break;
            default:
                attackInfo.AnimationHash = AnimHashes.tasing;
                break;
        }
        // A default target keeps GetAttackRotationHeading from returning zero during the attack.
        if (attackInfo.AttackRotationTarget == Character.AttackInfo.RotationTarget.None)
        {
            attackInfo.AttackRotationTarget = Character.AttackInfo.RotationTarget.AttackTarget;
        }
        // Worked out once from where the attacker stands when the attack begins, then handed to
        // Fire unchanged.
        attackInfo.AttackFacingFromTargetsPerspective = attackInfo.TargetActor.DetectIncomingAttackFacing(_cachedTransform.position);
        attackInfo.WeaponFired = false;

        // Movement stops before the animation is played; the timer and status are set last.
        CancelMovement();
        UnholsterActiveWeapon(false);
        PlayOneShotAnimationBool(attackInfo.AnimationHash, attackInfo.AnimationHash, 0);
        timeSinceAttackStarted = 0f;
        attackingStatus = AttackingStatus.ACTIVELY_ATTACKING;
    }

    public bool UpdateAttacking_Validate()
    {
        return attackInfo != null && attackInfo.TargetActor != null &&
            attackingStatus != AttackingStatus.INVALID && attackingStatus != AttackingStatus.NO_WEAPON;
    }

    /// <summary>
    /// Before the attack starts the actor waits to be in position; once it starts, the weapon is
    /// released at the animation's fire point and the attack completes when the animation ends.
    /// </summary>
    public void UpdateAttacking()
    {
        if (!UpdateAttacking_Validate())
        {
            return;
        }
        Actor target = attackInfo.TargetActor;
        // Refreshed on each call so a moving target is aimed at where its face is now; IK uses the
        // same point.
        attackInfo.WeaponAttackTarget = target.GetFacePosition();
        attackInfo.IkAttackTarget = attackInfo.WeaponAttackTarget;

        // TOO_FAR is rechecked on every call, so the attack starts by itself once pursuit is no
        // longer needed; only throws wait to face their rotation target.
        if (attackingStatus == AttackingStatus.NOT_ATTACKING || attackingStatus == AttackingStatus.TOO_FAR)
        {
            if (activeWeapon == null)
            {
                attackingStatus = AttackingStatus.NO_WEAPON;
            }
            else if (ShouldPursueBeforeAttacking(target.gameObject))
            {
                attackingStatus = AttackingStatus.TOO_FAR;
            }
            else if (activeWeapon.GetAnimationType() == Weapon.AnimationType.Throw)
            {
                AttemptToStartAttacking();
            }
            else
            {
                StartToAttack();
            }
        }
        else if (attackingStatus == AttackingStatus.ACTIVELY_ATTACKING)
        {
            timeSinceAttackStarted += Time.deltaTime;
            bool playingAttack = IsPlayingAnimationTag(attackInfo.AnimationHash, 0);
            if (!attackInfo.WeaponFired)
            {
                // The weapon fires when the animator's fire curve passes 0.1, or when the attack
                // animation still is not playing after the timeout. Example: at 0.3 seconds with
                // no attack animation playing, the weapon fires anyway.
                bool atFirePoint = animator.GetFloat(AnimHashes.fire) > 0.1f ||
                    (!playingAttack && timeSinceAttackStarted > ATTACK_ANIMATION_START_TIMEOUT);
                if (atFirePoint)
                {
                    activeWeapon.Fire(attackInfo.WeaponAttackTarget, target, attackInfo.AttackFacingFromTargetsPerspective);
                    // The flag makes Fire run once per attack. After a timeout release the
                    // animation is still not playing, so the next call completes the attack.
                    attackInfo.WeaponFired = true;
                }
            }
            else if (!playingAttack)
            {
                // Completion needs both the release and the end of the animation.
                attackingStatus = AttackingStatus.COMPLETED_ATTACKING;
            }
        }
    }

    public void EndAttacking()
    {
        // Only an attack in progress is cancelled; the status is reset in every case.
        if (attackingStatus == AttackingStatus.ACTIVELY_ATTACKING)
        {
            CancelAttacking();
        }
        attackingStatus = AttackingStatus.NOT_ATTACKING;
        if (attackInfo != null)
        {
            // An attack animation that never started is not left queued.
            CancelOneShotAnimation(attackInfo.AnimationHash);
            attackInfo.Clear();
        }
        StopLookAt();
        // Restores the equipped weapon as the active one after the attack.
        SetActiveWeapon(equippedWeapon);
    }

    /// <summary>
    /// Stops an attack in progress without releasing the weapon.
    /// </summary>
    public void CancelAttacking()
    {
        if (activeWeapon != null && activeWeapon.IsFiring())
        {
            activeWeapon.StopFire();
        }
        if (attackInfo != null)
        {
            CancelOneShotAnimation(attackInfo.AnimationHash);
            // Clearing the animator bool stops an attack animation already playing, not only a
            // queued one. attackInfo itself is kept; EndAttacking is what clears it.
            animator.SetBool(attackInfo.AnimationHash, false);
        }
        attackingStatus = AttackingStatus.NOT_ATTACKING;
    }

    private Vector3 GetAttackRotationHeading()
    {
        if (attackInfo == null || attackInfo.TargetActor == null)
        {
            return Vector3.zero;
        }
        Vector3 toTarget = attackInfo.TargetActor.transform.position - _cachedTransform.position;
        toTarget.y = 0f;
        switch (attackInfo.AttackRotationTarget)
        {
            case Character.AttackInfo.RotationTarget.OppositeAttackTarget:
                return -toTarget;
            case Character.AttackInfo.RotationTarget.Cover:
                // Along the right of the cover normal, reversed when the cover facing is LEFT.
                return GetRightOfCoverNormal() * (attackInfo.CoverAttackFacing == Facing.LEFT ? -1f : 1f);
            case Character.AttackInfo.RotationTarget.AttackTarget:
                return toTarget;
            default:
                return Vector3.zero;
        }
    }

    private void UpdateAttackRotation(float deltaTime)
    {
        Vector3 heading = GetAttackRotationHeading();
        // A zero heading has no direction to normalize, so the actor is left as it is.
        if (heading.sqrMagnitude > Mathf.Epsilon)
        {
            RotateTowardsHeading(heading.normalized, RotationDirection.Shortest, traversalRotationSpeedMax, deltaTime);
        }
    }
    #endregion

    #region Incapacitation
    public void BeginIncapacitation()
    {
        // Interaction is off until EndIncapacitation.
        if (influencer != null)
        {
            influencer.enabled = false;
        }
        CancelMovement();
        if (attackingStatus == AttackingStatus.ACTIVELY_ATTACKING)
        {
            CancelAttacking();
        }
        CancelQueuedOneShot();
        StopLookAt();
        if (isPlayer)
        {
            // Players are also marked to keep the weapon holstered.
            shouldKeepWeaponHolstered = true;
        }
        HolsterActiveWeapon(false);
        OnCombatEffectChanged();
    }

    /// <summary>
    /// A new effect restarts the incapacitation clock and its particles.
    /// </summary>
    public void OnCombatEffectChanged()
    {
        incapacitationTimer = 0f;
        if (IsUnconscious())
        {
            // Clearing wake keeps an unconscious actor from waking while the new effect runs.
            animator.SetBool(AnimHashes.wake, false);
        }
        if (combatEffectParticles != null)
        {
            for (int i = 0; i < combatEffectParticles.Length; ++i)
            {
                combatEffectParticles[i].Play();
            }
        }
    }

    public void UpdateIncapacitation()
    {
        // Only counts up by frame time; it must be called each frame of incapacitation for the
        // clock to advance.
        incapacitationTimer += Time.deltaTime;
    }
    #endregion

    #region Escort
    /// <summary>
    /// Ends this captive's escort at once: it is locked in its cell, and its captor carries on as
    /// after a confinement. Without a cell the captive is simply released.
    /// </summary>
    public void SkipEscort()
    {
        // The captor is kept locally because captor is cleared before the leader is told; a
        // non-captive returns at once.
        Actor leader = captor;
        if (leader == null)
        {
            return;
        }
        if (confinedCell == null)
        {
            EscapeEscort(false);
            return;
        }
        // The captive is moved, marked confined and its cell doors hooked before the cell locks.
        Teleport(confinedCell.transform.position, false);
        isConfinedToCell = true;
        HookConfinementCellDoors(true);
        confinedCell.LockUp(false);
        captor = null;
        leader.SkipToConfinement_Captor(this);
    }
    #endregion

    #region Doors
    public void BeginOpenDoor()
    {
        // Clears any alignment from an earlier door so the new attempt starts unaligned.
        alignedToOpenDoor = false;
    }

    /// <summary>
    /// Turns to the door, opens it, and counts as aligned once it stands open.
    /// </summary>
    public void UpdateOpenDoor(GameObject doorObject)
    {
        Door door = doorObject != null ? doorObject.GetComponent<Door>() : null;
        if (door == null)
        {
            // Without a Door component the actor counts as aligned at once.
            alignedToOpenDoor = true;
            return;
        }
        Vector3 toDoor = door.GetDoorCenter() - _cachedTransform.position;
        toDoor.y = 0f;
        // Turning comes first; the door is opened only once the actor faces its centre within the
        // threshold, or stands on it.
        if (toDoor.sqrMagnitude > Mathf.Epsilon && !IsFacingHeading(toDoor, ATTACK_FACING_THRESHOLD_DEG))
        {
            SetRequestedHeading(toDoor, true);
        }
        else if (!door.IsOpen())
        {
            door.OpenDoor(true);
        }
        // Read from the door on every call, so a door that closes again clears alignment.
        alignedToOpenDoor = door.IsOpen();
    }

    public void EndOpenDoor(GameObject doorObject, bool success)
    {
        alignedToOpenDoor = false;
        if (!success)
        {
            CancelMovement();
        }
    }
    #endregion

    #region Animation helpers
    public void StartMatchTarget(int animationTag, Vector3 position, Quaternion rotation, AvatarTarget target, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
    {
        // Only records the request in matchTargetStarter; no match begins in this call.
        matchTargetStarter = new MatchTargetStarter(animationTag, position, rotation, target, weightMask, startNormalizedTime, targetNormalizedTime);
    }

    public void ClearMatchTargetStarter()
    {
        matchTargetStarter = null;
    }

    public void InterruptMatchTarget(bool completeMatch)
    {
        // Drops a pending starter as well as stopping the animator's current match; with
        // completeMatch true the animator snaps to the target.
        matchTargetStarter = null;
        animator.InterruptMatchTarget(completeMatch);
    }

    /// <summary>
    /// Grows the capsule towards the radius only while the wider capsule stays clear.
    /// </summary>
    private void SafelyIncreaseColliderRadius(float targetRadius)
    {
        float currentRadius = GetCapsuleRadius();
        // Shrinking or keeping the radius needs no check and always eases towards it.
        if (currentRadius >= targetRadius)
        {
            InterpolateCapsuleRadius(targetRadius, Time.deltaTime);
            return;
        }
        // The test capsule runs from just above the radius at the feet up to the current height
        // minus the radius, never below the bottom. Example: radius 0.5 and height 1.8 give ends
        // at 0.55 and 1.3; a height of 0.8 gives both ends at 0.55, a sphere.
        Vector3 bottom = _cachedTransform.position + Vector3.up * (targetRadius + 0.05f);
        Vector3 top = _cachedTransform.position + Vector3.up * Mathf.Max(targetRadius + 0.05f, GetCurrentCapsuleHeight() - targetRadius);
        // If blocked, the radius stays put this call and is tried again on the next.
        if (!Physics.CheckCapsule(bottom, top, targetRadius, RepubliqueCollision.NavigationCollisionLayers))
        {
            InterpolateCapsuleRadius(targetRadius, Time.deltaTime);
        }
    }

    private void UpdateMovementSounds()
    {
        if (IsMoving() && !IsIncapacitated())
        {
            timeSinceLastFootstep += Time.deltaTime;
            // Run and walk have separate intervals. Example: a walk interval of 0.5 plays the
            // first step 0.5 seconds after moving starts and one every 0.5 after that.
            float stride = intentionToRun ? runFootstepInterval : walkFootstepInterval;
            if (timeSinceLastFootstep >= stride)
            {
                timeSinceLastFootstep = 0f;
                AudioCuePlayer.PlayAudioCue(movementCueSheet, footstepCue, _cachedTransform.position);
            }
        }
        else
        {
            // Standing still or incapacitated resets the count, so steps restart from a full
            // interval.
            timeSinceLastFootstep = 0f;
        }
    }

    private void FinalizeMovementSounds()
    {
        timeSinceLastFootstep = 0f;
        movementSoundsRequester.Dispose();
    }
    #endregion

    #region Icons
    private string ActionToIcon(UIStatus.Action action)
    {
        // NONE gives an empty icon name; any other action uses its enum name.
        return action == UIStatus.Action.NONE ? string.Empty : action.ToString();
    }

    /// <summary>
    /// While hidden, the player's icon offers leaving the hiding spot.
    /// </summary>
    private void UpdateHidingIcon()
    {
        if (characterIcon == null && UICharacterIcon.Instance != null)
        {
            characterIcon = UICharacterIcon.Instance;
        }
        // The icon is redone only when it last showed another action or has been hidden, not every
        // frame.
        if (characterIcon != null && (lastInteractionTypeInRange != UIStatus.Action.HIDING_LEAVE || !characterIcon.Visible))
        {
            characterIcon.HideIcon();
            characterIcon.ShowIcon(ActionToIcon(UIStatus.Action.HIDING_LEAVE));
            lastInteractionTypeInRange = UIStatus.Action.HIDING_LEAVE;
        }
    }
    #endregion
}
