/**
 * Behavior of characters in the game. This should be used to store generic stats.
 * Derived versions of character that require different logic per character would
 * use different classes (Player/NPC).
 *
 */

using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An entity with movement characteristics that can be alive or dead.
/// </summary>
public partial class Actor : MonoBehaviour
{

    private UIStatus.Action GetUIStatusActionForHidingSpot(PointOfInterest poi)
    {
        UIStatus.Action action;

        switch (poi.HidingSpotType)
        {
            // A point of interest with no hiding spot type shows a generic interaction, while
            // unlisted hiding types show generic hiding.
            case PointOfInterest.HidingSpot.None:
                {
                    action = UIStatus.Action.INTERACTING_GENERIC;
                    break;
                }
            case PointOfInterest.HidingSpot.Locker:
                {
                    action = UIStatus.Action.HIDING_LOCKER;
                    break;
                }
            case PointOfInterest.HidingSpot.Podium:
                {
                    action = UIStatus.Action.HIDING_ALCOVE;
                    break;
                }
            case PointOfInterest.HidingSpot.WaterCooler:
                {
                    action = UIStatus.Action.HIDING_WATERCOOLER;
                    break;
                }
            default:
                {
                    action = UIStatus.Action.HIDING_GENERIC;
                    break;
                }
        }

        return action;
    }

    private UIStatus.Action GetUIStatusForItemContainer(ItemContainer itemContainer)
    {
        UIStatus.Action action;

        switch (itemContainer.GetIconType())
        {
            case ItemContainer.IconType.Locker:
            // Locker and any unlisted icon type share the locker action.
            default:
                {
                    action = UIStatus.Action.ITEMCONTAINER_LOCKER;
                    break;
                }
            case ItemContainer.IconType.WallBox:
                {
                    action = UIStatus.Action.ITEMCONTAINER_WALLBOX;
                    break;
                }
            case ItemContainer.IconType.DeskBox:
                {
                    action = UIStatus.Action.ITEMCONTAINER_DESKBOX;
                    break;
                }
        }

        return action;
    }

    public PathPoint GetGoalPathpoint()
    {
        PathPoint pathpoint;

        // Falls back to nextDestination when there is no path or the path reports no goal point;
        // the result can still be null.
        if (currentPath == null || !currentPath.GetGoalPathpoint(out pathpoint))
        {
            pathpoint = nextDestination;
        }

        return pathpoint;
    }

    /// <summary>
    /// This logic was split off into its own function as to leave room for less abstracted logic to be done precisely for gamepad interactions.
    /// </summary>
    /// <param name="goal"></param>
    private void UpdateStatusUIForGoal(AI.Goal goal)
    {
        if (OnUpdateStatusUI != null)
        {
            // A run intention that is still waiting on walk confirmation is shown and reported as
            // walking.
            bool intentionIsToRun = intentionToRun && !waitingToConfirmWalkCommand;

            UIStatus.Action action;

            if (goal is AI.IdleGoal)
            {
                action = UIStatus.Action.IDLE;
            }
            else if (goal is AI.PlayerCommandGoal)
            {
                // While entering or using a hiding spot, a player command shows plain walking or
                // running instead of a path-based icon.
                if (!(IsInteractingWithHidingSpotForHiding()))
                {
                    if (currentPath != null && !currentPath.Empty())
                    {
                        PathPoint dest = GetGoalPathpoint();

                        if(dest != null)
                        {
                            // The path goal counts as reached if it is the current waypoint, or if
                            // its snapped squared distance is under 0.25 (0.5 units).
                            if(dest.waypointBase == currentWaypoint || 
                                RepubliqueNavmesh.SqrMagnitudeNavmeshSnapped(dest.position, _cachedTransform.position, 0.3f) < 0.25f)
                            {
                                // User is trying to instruct a walk command, but they're already at the given waypoint dest.waypoint.
                                // We don't want to confirm the waypoint click, but we DO want to check to make sure the player is trying
                                // to issue a pathpoint instead.
                                Vector3 adjustClick = RepubliqueNavmesh.MoveClickedPointToNavMesh(inputInformation.ClickCommand.gameObject, inputInformation.ClickCommand.point, inputInformation.ClickCommand.normal);

                                // The negative line plays only when the raw click is more than 1.5
                                // units away (2.25 squared), so re-clicking the spot the actor
                                // stands on stays silent.
                                if(RepubliqueNavmesh.SqrMagnitudeNavmeshSnapped(adjustClick, _cachedTransform.position, 0.3f) > 2.25f)
                                {
                                    PlayDialog("Negative");
                                }
                            }

                            if (dest.IsCover)
                            {
                                if (intentionIsToRun == true)
                                {
                                    action = UIStatus.Action.COVERING_RUN;
                                }
                                else
                                {
                                    // The cover height is sampled 0.3 below the path point along
                                    // its cover normal, using both the initial and the current
                                    // capsule height.
                                    float coverHeight = coverDetector.GetCoverHeightAtPosition(dest.position + Vector3.down * 0.3f, dest.coverNormal, Vector3.up, 1.0f, initialColliderHeight, GetCurrentCapsuleHeight());
                                    
                                    // Relies on enum order: the member right after COVERING_WALK
                                    // is the tall-cover icon. Cover sampled at 1.0 gives
                                    // COVERING_WALK, while 1.5 (at or above 1.3) gives the next
                                    // member.
                                    action = UIStatus.Action.COVERING_WALK + (coverHeight < 1.3f ? 0 : 1);
                                }
                            }
                            else
                            {
                                // Relies on the run icon directly following WALKING in the enum,
                                // so running adds 1.
                                action = UIStatus.Action.WALKING + (intentionIsToRun == true ? 1 : 0);
                            }
                        }
                        else
                        {
                            action = UIStatus.Action.IDLE;
                        }
                    }
                    else
                    {
                        action = UIStatus.Action.IDLE;
                    }
                }
                else
                {
                    // Same enum-offset rule as the walking case above.
                    action = UIStatus.Action.WALKING + (intentionIsToRun == true ? 1 : 0);
                }
            }
            else if (goal is AI.TraverseAirductGoal)
            {
                action = UIStatus.Action.VENT;
            }
            else if (goal is AI.HideGoal)
            {
                PointOfInterest poi;

                GameObject target = goal.GetGoalTarget();

                if (target != null && (poi = target.GetComponent<PointOfInterest>()) != null)
                {
                    action = GetUIStatusActionForHidingSpot(poi);
                }
                else
                {
                    // A hide goal whose target is missing or has no PointOfInterest shows as
                    // blocked input.
                    action = UIStatus.Action.INPUT_BLOCKED;
                }
            }
            else if (goal is AI.ExplicitWorkGoal)
            {
                Interactable interactable;

                GameObject target = goal.GetGoalTarget();

                if (target != null && (interactable = target.GetComponent<Interactable>()) != null)
                {
                    action = interactable.IconType;
                }
                else
                {
                    action = UIStatus.Action.INTERACTING_GENERIC;
                }
            }
            else if (goal is AI.OpenDoorGoal)
            {
                action = UIStatus.Action.OPEN_DOOR;
            }
            else if (goal is AI.LootTargetGoal)
            {
                action = UIStatus.Action.STEALING;
            }
            else if (goal is AI.AttackTargetGoal)
            {
                if (activeWeapon != null)
                {
                    switch (activeWeapon.GetAnimationType())
                    {
                        case Weapon.AnimationType.Melee:
                            action = UIStatus.Action.ATTACKING_TASE;
                            break;

                        case Weapon.AnimationType.Spray:
                            action = UIStatus.Action.ATTACKING_SPRAY;
                            break;

                        // Throw and any unlisted animation type pick the icon by gas effect; any
                        // other effect falls back to the tase icon.
                        case Weapon.AnimationType.Throw:
                        default:
                            {
                                switch (activeWeapon.EffectType)
                                {
                                    case CombatEffect.EffectType.TearGas:
                                        action = UIStatus.Action.ATTACKING_TEAR_GRENADE;
                                        break;

                                    case CombatEffect.EffectType.SleepGas:
                                        action = UIStatus.Action.ATTACKING_SLEEP_GRENADE;
                                        break;

                                    default:
                                        action = UIStatus.Action.ATTACKING_TASE;
                                        break;
                                }
                                break;
                            }
                    }
                }
                else
                {
                    action = UIStatus.Action.INPUT_BLOCKED;
                }
            }
            else if (goal is AI.EscapeGoal)
            {
                action = UIStatus.Action.ESCAPING;
            }
            else if (goal is AI.StruggleGoal || goal is AI.GoToConfinementGoal || goal is AI.IncapacitatedGoal)
            {
                action = UIStatus.Action.INPUT_BLOCKED;
            }
            else if (goal is AI.PickupItemGoal)
            {
                ItemContainer itemContainer;

                GameObject target = goal.GetGoalTarget();

                if (target != null && (itemContainer = target.GetComponent<ItemContainer>()) != null)
                {
                    action = GetUIStatusForItemContainer(itemContainer);
                }
                else
                {
                    action = UIStatus.Action.PICK_UP_ITEM_GENERIC;
                }
            }
            else
            {
                action = UIStatus.Action.NONE;
            }

            // NONE means the goal type is not handled here, so no status event is raised at all.
            if (action != UIStatus.Action.NONE)
            {
                UIStatus.ActionModifier modifier = intentionIsToRun ? UIStatus.ActionModifier.RUN : UIStatus.ActionModifier.NONE;

                OnUpdateStatusUI(action, modifier);
            }
        }
    }

    /// <summary>
    /// If we are attempting to perform an action that is disruptive to the conversation, do not serialize.
    /// </summary>
    public bool ShouldBlockSerialization()
    {
        // Any one of these conditions is enough to block saving.
        return IsBeingEscorted() || CheckAnyGuardAttemptingCapture(gameObject) || IsInteractingWithHidingSpotForHiding() || ShouldBlockPlayerInputAndSaving();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Logs only when the app is being paused, not when it resumes.
        if (isPlayer && pauseStatus)
        {
            AnalyticsManager.NewEvent("Design:MinimizedWhere", transform.position);
        }
    }

    private void SetAnimatorCullingMode()
    {
        if (animator != null)
        {
            // While time is stopped the animator always animates; at any nonzero time scale,
            // offscreen transform updates are culled.
            if (Time.timeScale < float.Epsilon)
            {
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
            else
            {
                animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            }
        }
    }

    private void OnPlaySpeedChanged(TimeManager.PlaySpeed playSpeed)
    {
        if (animator != null)
        {
            // Same culling rule as SetAnimatorCullingMode, keyed on the pause play speed instead
            // of timeScale.
            if (playSpeed == TimeManager.PlaySpeed.PAUSE_MODE)
            {
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
            else
            {
                animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            }
        }
    }

    public bool MoveSpeedModMod
    {
        get;
        set;
    }

    public bool StopForwardMovement
    {
        get { return stopForwardMovement; }
        set { stopForwardMovement = value; }
    }

    public bool IsGamepadCrouched
    {
        get { return isGamepadCrouched; }
    }

    public bool IsGamepadRunning
    {
        get { return isGamepadRunning; }
    }

    private bool IsEnteringFalseCornerCover
    {
        get { return isEnteringFalseCornerCover; }
        set { isEnteringFalseCornerCover = value; }
    }

    public bool CanNavCover
    {
        get { return canNavCover; }
        set
        {
            // Acts only on a real change. NavCoverTest runs only on the true-to-false edge;
            // turning cover on does not trigger it here.
            if (canNavCover != value)
            {
                canNavCover = value;

                // For the sake of responsiveness, we have observed that it is desirable to detect when cover brekas by dropping out of normal pathing coverpoints when the character leaves.
                // Notably, we only want to do this when exiting cover, not when we turn it on. The latter case is handled else where to help with entering a corner gamepad cover when
                // the promixity to the path cover is subthreshold for normal entry when it exists.
                if(canNavCover == false)
                {
                    NavCoverTest();
                }
            }
        }
    }

    public bool IsHopeInCornerTrigger
    {
        get { return isHopeInCornerTrigger; }
        set { isHopeInCornerTrigger = value; }
    }

    public GamepadCornerTrigger CornerTrigger
    {
        get { return cornerTrigger; }
        set { cornerTrigger = value; }
    }

    public PickUpInventory SpawnedPouch
    {
        get { return spawnedPouch; }
    }

    public float TimeSinceMoveStarted
    {
        get { return timeSinceMoveStarted; }
    }

    /// <summary>
    /// All three must hold: gamepad mode, this actor is the player, and overGamepadControl.
    /// </summary>
    public bool IsGamepadPlayer()
    {
        return InGameOptions.Instance.GamepadMode && IsPlayer() && overGamepadControl;
    }

    public bool ShouldDoorOpenGamepad()
    {
        return IsGamepadPlayer() && traversalStatus == TraversalStatus.MOVING_BY_GAMEPAD;
    }

    private bool IsAttacking()
    {
        // STEALING counts as an attack here, so the weapon button also triggers theft.
        return interactionTypeInRange == UIStatus.Action.ATTACKING_SLEEP_GRENADE || interactionTypeInRange == UIStatus.Action.ATTACKING_SPRAY
            || interactionTypeInRange == UIStatus.Action.ATTACKING_TASE || interactionTypeInRange == UIStatus.Action.ATTACKING_TEAR_GRENADE 
            || interactionTypeInRange == UIStatus.Action.STEALING;
    }

    private bool CanAcceptGamepadCommands()
    {
        // Commands need an input source, enabled input on the controller, no connected phone call,
        // and not the frame right after the pause menu closed.
        return hopeInput != null && AbcController.Instance != null && AbcController.Instance.IsHopeInputEnabled() &&
            (NetworkMode.Instance.GetCurrentPhoneCall() == null || !NetworkMode.Instance.GetCurrentPhoneCall().IsCallConnected()) && !NetworkMode.Instance.PauseMenuClosedLastFrame;
    }

    private void CheckGamepadCommands()
    {
        // Only this exit clears the displayed interaction. The two exits below keep whatever was
        // shown last.
        if (ShouldIgnorePlayerBasedOnOwnContext())
        {
            interactionTypeInRange = UIStatus.Action.NONE;
            return;
        }

        if(NetworkMode.Instance.ControlState != NetworkMode.UserControlState.Gameplay)
        {
            return;
        }

        // If we can't assign commands to the player, there's no use running this code.
        if(!CanAcceptGamepadCommands())
        {
            return;
        }

        interactionTypeInRange = UIStatus.Action.NONE;

        // Targeting runs only while not hiding. While hiding, the only action offered is leaving.
        if (hidingSpotState == HidingSpotState.OUTSIDE)
        {
            // Do Attack Target
            // Dot product of Actor Forward and XZ delta

            bool hasTarget = false;
            bool isGamepadInteraction = false;
            bool hasNearPickup = false;
            // This holds squared distance and is shared by all three searches, so the overall
            // nearest candidate wins. Later searches need a strictly smaller value, so ties favour
            // actors, then interactions.
            float closestDist = float.PositiveInfinity;

            Vector3 epicenter = transform.position;

            Vector3 pointerWorldPos = Vector3.zero;

            Collider fromCollider = colliderData.GetCollider();

            if(fromCollider != null)
            {
                epicenter = fromCollider.bounds.center;

                if(isGamepadCrouched)
                {
                    // When crouched, the probe origin is raised by how far the collider center
                    // dropped. For example, an initial center of 0.9 and a crouched center of 0.5
                    // lift it by 0.4.
                    epicenter.y += initialColliderCenterY - colliderData.GetCenterPositionRelative().y;
                }
            }

            // Not normalized; only the sign of its dot products is used, meaning within 90 degrees
            // of facing on the XZ plane.
            Vector2 actorForward = new Vector2(transform.forward.x, transform.forward.z);

            List<Sensors.CachedObjectComponents> detected = sensors.GetObjectsDetected();

            if (detected.Count > 0)
            {
                float sqrDetect = attackRange * attackRange;
                int i;
                for (i = 0; i < detected.Count; ++i)
                {
                    if (detected[i].transform != null)
                    {
                        if(detected[i].actor != null)
                        {

                            Actor target = detected[i].actor;

                            // An unusable active weapon skips every actor candidate, so only
                            // interactions and pickups remain.
                            if(target != null && activeWeapon != null && !activeWeapon.CanBeUsed())
                            {
                                continue;
                            }


                            if (target.IsUnconscious())
                            {
                                continue;
                            }

                            // Aims at the first child collider's bounds center when there is one,
                            // otherwise at the transform position.
                            Collider targetCollider = detected[i].gameObject.GetComponentInChildren<Collider>();

                            Vector3 delta;

                            if (targetCollider)
                            {
                                delta = targetCollider.bounds.center - epicenter;
                            }
                            else
                            {
                                delta = detected[i].transform.position - epicenter;
                            }


                            bool isForwardish = false;

                            Vector2 dirTest = new Vector2(delta.x, delta.z);

                            if (Vector2.Dot(dirTest, actorForward) > 0.0f)
                            {
                                isForwardish = true;
                            }

                            float currentSqrMag = delta.sqrMagnitude;

                            bool isCloseEnough = false;

                            // Figure out if we have any targets nearby first.
                            if (isForwardish && currentSqrMag < sqrDetect)
                            {
                                // Do final raycast, ensuring that we're supposed to follow through with this target.
                                // Although this logic is changing, we are adopting slightly stricter controls that ensure the player can't
                                // jump up, say, onto a stairwell.
                                
                                isCloseEnough = true;

                                RaycastHit hitInfo;

                                // If the ray hits anything, that thing must be the target or its
                                // child. If it hits nothing within range, the target is still
                                // accepted.
                                if (Physics.Raycast(epicenter, delta.normalized, out hitInfo, attackRange, RepubliqueCollision.InteractiveObjectLayers | RepubliqueCollision.NavigationCollisionLayers))
                                {
                                    isCloseEnough = hitInfo.collider.gameObject == detected[i].gameObject || hitInfo.collider.transform.IsChildOf(detected[i].transform);
                                }
                            }

                            if (isCloseEnough && currentSqrMag < closestDist)
                            {
                                // Only objects on the NPC layer become targets; other detected
                                // actors are ignored.
                                if(RepubliqueCollision.IsGameObjectOnLayer(detected[i].gameObject, RepubliqueCollision.NPCLayer))
                                {
                                    closestDist = currentSqrMag;
                                    nearestObjectInRangeForInteraction = detected[i];

                                    // Equals the target collider center or position, since delta
                                    // was measured from the epicenter.
                                    pointerWorldPos = epicenter + delta;
                                    hasTarget = true;
                                }
                                
                            }
                        }
                    }
                }
            }

            // Do Interactable Target
            // Dot product of Actor XZ Forward and XZ delta

            float sqrInteract = interactiveRange * interactiveRange;

            if (gamepadInteractions.Count > 0)
            {
                int i;
                for (i = 0; i < gamepadInteractions.Count; ++i)
                {
                    if (gamepadInteractions[i].CanInteract(this))
                    {
                        Vector3 delta;

                        delta = gamepadInteractions[i].ReferencePosition - epicenter;

                        float currentSqrMag = delta.sqrMagnitude;

                        if (currentSqrMag < sqrInteract)
                        {
                            bool isForwardish = false;

                            Vector2 dirTest = new Vector2(delta.x, delta.z);

                            if (Vector2.Dot(dirTest, actorForward) > 0.0f)
                            {
                                isForwardish = true;
                            }

                            if (isForwardish && currentSqrMag < closestDist)
                            {
                                closestDist = currentSqrMag;
                                hasTarget = true;
                                isGamepadInteraction = true;
                                nearestGamepadInteraction = gamepadInteractions[i];

                                pointerWorldPos = nearestGamepadInteraction.ReferencePosition;
                            }
                        }
                        else
                        {
                            // A trigger that can still be used but lies beyond interactive range
                            // is released with ForceRemove.
                            gamepadInteractions[i].ForceRemove(this);
                        }
                    }
                }
            }

            if (nearPickup)
            {
                int i;
                for(i = 0; i < pickupsInRange.Count; ++i)
                {
                    if (pickupsInRange[i].CanBePickedUp())
                    {
                        Vector3 delta;

                        delta = pickupsInRange[i].transform.position - epicenter;

                        float currentSqrMag = delta.sqrMagnitude;

                        if (currentSqrMag < sqrInteract)
                        {
                            bool isForwardish = false;

                            Vector2 dirTest = new Vector2(delta.x, delta.z);

                            if (Vector2.Dot(dirTest, actorForward) > 0.0f)
                            {
                                isForwardish = true;
                            }

                            if (isForwardish && currentSqrMag < closestDist)
                            {
                                closestDist = currentSqrMag;
                                hasTarget = true;
                                // A closer pickup overrides an interaction chosen earlier, so this
                                // flag must be reset here.
                                isGamepadInteraction = false;
                                hasNearPickup = true;
                                nearestPickupInteraction = pickupsInRange[i];

                                pointerWorldPos = pickupsInRange[i].transform.position;
                            }
                        }
                        else
                        {
                            SetNearPickup(false, pickupsInRange[i]);
                            // The decrement assumes SetNearPickup(false) removed this entry from
                            // pickupsInRange, so the element shifted into slot i is checked next.
                            --i;
                        }
                    }
                }
            }

            if (hasTarget)
            {
                hasSecondaryInteraction = false;

                if (isGamepadInteraction)
                {
                    interactionTypeInRange = nearestGamepadInteraction.InteractionType;

                    if (nearestGamepadInteraction.HasActiveSecondary(this))
                    {
                        hasSecondaryInteraction = true;
                        // The cast assumes only GamepadDualInteractiveTrigger reports an active
                        // secondary.
                        secondInteractTypeInRange = (nearestGamepadInteraction as GamepadDualInteractiveTrigger).SecondaryInteractionType;
                    }

                    // So, under current design there isn't a reason that these should conflict, but I wonder, as I believe DN karaoke conflicted with this,
                    // if we need to separate Interact and Activate in these cases. Lets hold off until we see a need...
                    if (hopeInput.GetButtonDown(BUTTON_INTERACT) && overGamepadControl && nearestGamepadInteraction.CanInteract(this))
                    {
                        nearestGamepadInteraction.Interact(this);
                    }
                    else if( nearestGamepadInteraction.HasActiveSecondary(this) && hopeInput.GetButtonDown("Map") && overGamepadControl)
                    {
                        (nearestGamepadInteraction as GamepadDualInteractiveTrigger).InteractSecondary(this);
                    }
                }
                else if(hasNearPickup)
                {
                    interactionTypeInRange = UIStatus.Action.PICK_UP_ITEM_GENERIC;

                    if (hopeInput.GetButtonDown(BUTTON_INTERACT) && overGamepadControl)
                    {
                        nearestPickupInteraction.PickUp(this);

                        // An item that is used up after pickup is dropped from the near list right
                        // away.
                        if(!nearestPickupInteraction.CanBePickedUp())
                        {
                            SetNearPickup(false, nearestPickupInteraction);
                        }

                    }
                }
                else
                {
                    UIStatus.Action action = ClassifyInteractionType(nearestObjectInRangeForInteraction);

                    interactionTypeInRange = action;

                    if (action != UIStatus.Action.NONE)
                    {
                        // The weapon fires only for attack or steal classifications. The click
                        // targets the transform position with an up normal and passes the held run
                        // button as the run flag.
                        if (IsAttacking() && hopeInput.GetButtonDown(BUTTON_USE_WEAPON) && overGamepadControl)
                        {
                            Vector3 hitPoint = nearestObjectInRangeForInteraction.transform.position;

                            OnSingleClick(new AI.ClickInformation() { gameObject = nearestObjectInRangeForInteraction.gameObject, point = hitPoint, normal = Vector3.up }, hopeInput.GetButton(BUTTON_RUN));
                        }
                    }
                }
                    
            }

            // Crouch toggling always clears running, and NavCoverTest re-checks cover for the new
            // height.
            if (hopeInput.GetButtonDown("ToggleCrouch"))
            {
                isGamepadCrouched = !isGamepadCrouched;
                isGamepadRunning = false;

                NavCoverTest();
            }

            // Holding run while crouched stands the actor up.
            if (isGamepadCrouched && hopeInput.GetButton(BUTTON_RUN))
            {
                isGamepadCrouched = false;
                isGamepadRunning = true;

                NavCoverTest();
            }

            // Running ends up mirroring the run button every frame, whatever the toggles above
            // set.
            isGamepadRunning = hopeInput.GetButton(BUTTON_RUN);
        }
        else
        {
            interactionTypeInRange = UIStatus.Action.HIDING_LEAVE;

            if (hopeInput.GetButtonDown(BUTTON_INTERACT))
            {
                ExitHidingSpot();
            }
        }
    }

    public void GamepadInteract(GameObject target, Vector3 position)
    {
        OnSingleClick(new AI.ClickInformation() { gameObject = target, point = position, normal = Vector3.up }, hopeInput.GetButton(BUTTON_RUN));
    }

    public void AddGamepadInteractTarget(GamepadInteractiveTrigger git)
    {
        // Keeps the list free of duplicates, so one trigger is never listed twice.
        if (!gamepadInteractions.Contains(git))
        {
            gamepadInteractions.Add(git);
        }
    }

    public void RemoveGamepadInteractTarget(GamepadInteractiveTrigger git)
    {
        gamepadInteractions.Remove(git);
    }

    /// <summary>
    /// Crouching cancels running, but standing up leaves running unchanged.
    /// </summary>
    public void Crouch(bool shouldCrouch = true)
    {
        isGamepadCrouched = shouldCrouch;

        if (shouldCrouch)
        {
            isGamepadRunning = false;
        }
    }

    protected float GetRunLean()
    {
        // Lean applies only to the gamepad player in the standing-forward animation tag when the
        // coverHeight parameter is above 0.5.
        bool enableStandingLean = IsGamepadPlayer() && IsPlayingAnimationTag(AnimHashes.standingForward) && animator.GetFloat(AnimHashes.coverHeight) > 0.5f;

        if (enableStandingLean)
        {
            Vector3 currentHeading = Transform.forward;
            Vector3 targetHeading = this.targetHeading;

            // Use 2D space to determine angle between current and target.
            float headingHeadingAngle = Vector2.Angle(new Vector2(currentHeading.x, currentHeading.z), new Vector2(targetHeading.x, targetHeading.z));

            // Past the gamepad turn threshold no lean is applied, and the result is 0.
            if (headingHeadingAngle <= angleToUseNonCoverTurnAnimationsGamepad)
            {
                // Are we turning left or right?
                Vector3 cross = Vector3.Cross(currentHeading, targetHeading);
                // Mathf.Sign returns 1 for zero, but an angle of 0 already gives zero lean.
                float turnDirection = Mathf.Sign(Vector3.Dot(cross.normalized, Vector3.up)); // 1.0f or -1.0f

                // To lean further than our threshold angle drops us into a turn animation, we'll linearly interpolate ourselves down to account for this.
                float adjustedMaxLean = Mathf.Min(maxLeanAngle, angleToUseNonCoverTurnAnimations);

                // 1.0 value to -1.0 value
                float leanFactor = Mathf.Min(headingHeadingAngle / adjustedMaxLean, 1.0f); // Note that we clamp this above 1.0f. Theres a subtle stopping at the sides that actually looks pretty good.

                // Apply our turn direction to define which side we're supposed to be leaning on.
                leanFactor *= turnDirection;

                return leanFactor;
            }
            return 0.0f;
        }

        return 0.0f;
    }

    public void SetNewReferenceFrame(BioCam switchingTo)
    {
        // Without a held frame or input source, nothing changes, not even the new camera
        // reference.
        if (heldFrameOfReference == null || hopeInput == null)
            return;

        Vector2 input = GetActualMoveInput();

        // Only the first switch during a hold snapshots the old camera. Switching again while
        // still holding keeps that original frame and input.
        if (holdingInputAfterCameraSwitch == false)
        {
            // Input inside the dead zone starts no hold; the new camera applies at once.
            if (input.sqrMagnitude > analogDeadZone * analogDeadZone)
            {
                if (transformReferenceForCharacterControl != null)
                {
                    holdingInputAfterCameraSwitch = true;
                    heldMoveInput = input;

                    // Move world transform to motif transform and assign the motif
                    heldFrameOfReference.position = transformReferenceForCharacterControl.position;
                    heldFrameOfReference.rotation = transformReferenceForCharacterControl.rotation;
                    heldFrameOfReference.localScale = transformReferenceForCharacterControl.lossyScale;
                }
            }
        }

        // A null camera clears the reference; heading queries then log an error and return zero.
        if (switchingTo != null)
            transformReferenceForCharacterControl = switchingTo.AssignedCamera.transform;
        else
            transformReferenceForCharacterControl = null;

        // This is contingent on using a constant slide rate.
        slideProgress = 0.0f;
    }

    private Vector2 GetActualMoveInput()
    {
        return new Vector2(hopeInput.GetAxis("MoveX"), hopeInput.GetAxis("MoveZ"));
    }

    public Vector2 GetGamepadMoveInput()
    {
        if (IsConfined())
        {
            // A confined actor gets zero input unless locked in and the cell is closed or
            // crushing.
            if (!ConfinedCell.IsClosed() && !ConfinedCell.IsDoorCrushing() || !IsLockedInConfinement())
            {
                return Vector2.zero;
            }
        }

        Vector2 input = GetActualMoveInput();

        if (holdingInputAfterCameraSwitch)
        {
            // Cancelling...

            if (input.sqrMagnitude <= analogDeadZone * analogDeadZone)
            {
                holdingInputAfterCameraSwitch = false;
                return input;
            }

            switch (InGameOptions.Instance.CamSwitchMethod)
            {
                case CamSwitchMethod.MaintainWorldHeading:
                    {
                        // cancel hold if direction opposite of heldInput (turning around)
                        if (Vector2.Dot(heldMoveInput, input) < 0.0f)
                        {
                            holdingInputAfterCameraSwitch = false;
                            return input;
                        }

                        // cancel hold if direction changes line (line defined by heldInput, as direction)
                        if (Mathf.Abs(Vector2.Dot(input, new Vector2(-heldMoveInput.y, heldMoveInput.x))) / heldMoveInput.magnitude > holdingLineDistanceThreshold)
                        {
                            // cancel
                            holdingInputAfterCameraSwitch = false;
                            return input;
                        }

                        // otherwise rework move direction to be direction of heldInput, but as magnitude input
                        return heldMoveInput.normalized * input.magnitude;
                    }
                case CamSwitchMethod.BlendWorldHeading:
                    {
                        // The blend ends once accumulated stick rotation (in degrees, added in
                        // GetGamepadInputHeading) passes slideRate.
                        if (slideProgress > slideRate)
                        {
                            // end
                            holdingInputAfterCameraSwitch = false;
                        }

                        return input;
                    }
                case CamSwitchMethod.BlendFrameOfReference:
                    {
                        if (slideProgress > slideRate)
                        {
                            // end
                            holdingInputAfterCameraSwitch = false;
                        }

                        return input;
                    }
                // MaintainFrameOfReference lands here: its hold lasts until the stick enters the
                // dead zone.
                default:
                    {
                        return input;
                    }
            }
        }


        return input;
    }

    public Vector3 GetUnalteredGamepadInputHeading(Vector2 movement)
    {
        if (transformReferenceForCharacterControl == null)
        {
            Debug.LogError("[Actor] transformReferenceForCharacterControl is null and should have been assigned before!", this);
            return Vector3.zero;
        }

        Vector3 movementHeading = Vector3.zero;

        movementHeading = transformReferenceForCharacterControl.TransformDirection(new Vector3(movement.x, 0.0f, movement.y));
        movementHeading.y = 0.0f;
        movementHeading.Normalize();

        return movementHeading;
    }

    private Vector3 GetGamepadInputHeading(Vector2 movement)
    {
        if (transformReferenceForCharacterControl == null)
        {
            Debug.LogError("[Actor] transformReferenceForCharacterControl is null and should have been assigned before!", this);
            return Vector3.zero;
        }

        Vector3 movementHeading = Vector3.zero;

        movementHeading = transformReferenceForCharacterControl.TransformDirection(new Vector3(movement.x, 0.0f, movement.y));
        movementHeading.y = 0.0f;
        movementHeading.Normalize();

        // Cleared every call; DoCoverStickiness may set it again below.
        StopForwardMovement = false;

        if (holdingInputAfterCameraSwitch)
        {
            switch (InGameOptions.Instance.CamSwitchMethod)
            {
                case CamSwitchMethod.MaintainWorldHeading:
                    {
                        // just output the world heading
                        movementHeading = heldHeading;
                        break;
                    }

                case CamSwitchMethod.BlendWorldHeading:
                    {
                        // output a slide from heldHeading to heading

                        if (NetworkMode.GetNetworkModeState() == NetworkMode.State.CAMERA_JUMP)
                        {
                            movementHeading = heldHeading;
                            heldMoveInput = movement;

                            break;
                        }

                        float remainingAngle = Vector3.Angle(movementHeading, heldHeading);
                        float deltaAngle = Vector3.Angle(movement, heldMoveInput);

                        // Within 2 degrees the blend finishes, and the live heading is stored for
                        // later holds.
                        if (remainingAngle < 2.0f)
                        {
                            holdingInputAfterCameraSwitch = false;
                            heldHeading = movementHeading;

                            break;
                        }

                        // Each degree of stick rotation uses up part of what remains of slideRate.
                        // For example, rate 90, progress 30 and a 15-degree turn gives 15/60 =
                        // 0.25. A still stick gives 0, so the heading only converges while the
                        // stick turns.
                        float lerpMagnitude = Mathf.Clamp01(deltaAngle / (slideRate - (slideProgress)));

                        slideProgress += deltaAngle;

                        // output some kind slide, stop at end
                        heldHeading = Vector3.Slerp(heldHeading, movementHeading, lerpMagnitude);

                        heldMoveInput = movement;
                        movementHeading = heldHeading;

                        break;
                    }
                case CamSwitchMethod.MaintainFrameOfReference:
                    {
                        // calculate output as if held frame of reference is still frame of reference
                        movementHeading = heldFrameOfReference.TransformDirection(new Vector3(movement.x, 0.0f, movement.y));
                        movementHeading.y = 0.0f;
                        movementHeading.Normalize();

                        break;
                    }
                case CamSwitchMethod.BlendFrameOfReference:
                    {
                        Vector3 frameHeading = heldFrameOfReference.TransformDirection(new Vector3(movement.x, 0.0f, movement.y));
                        frameHeading.y = 0.0f;
                        frameHeading.Normalize();

                        float remainingAngle = Vector3.Angle(movementHeading, frameHeading);
                        float deltaAngle = Vector3.Angle(movement, heldMoveInput);

                        // This is the part of the camera heading perpendicular to the held-frame
                        // heading. It is used as the second basis vector of the arc, not as a
                        // rotation axis.
                        Vector3 rotationAxis = movementHeading - Vector3.Project(movementHeading, frameHeading);
                        rotationAxis = rotationAxis.normalized;

                        // cancel rotation at end
                        if (remainingAngle < 2.0f)
                        {
                            holdingInputAfterCameraSwitch = false;
                        }
                        else
                        {
                            // calculate arc progress from slideProgress (as theta), and add delta angle for each known move input
                            float t = slideProgress / slideRate;

                            // While paused, the current stick change adds no extra step, and
                            // progress comes from slideProgress alone.
                            if (!TimeManager.IsGamePaused())
                            {
                                t += deltaAngle / (slideRate - slideProgress);
                            }

                            // For example, remaining 40 degrees at t 0.5 turns the output 20
                            // degrees from the held-frame heading toward the camera heading.
                            float theta = remainingAngle * t;

                            slideProgress += deltaAngle;

                            Vector3 outputHeading = rotationAxis * Mathf.Sin(theta * Mathf.Deg2Rad) + frameHeading * Mathf.Cos(theta * Mathf.Deg2Rad);
                            heldMoveInput = movement;

                            movementHeading = outputHeading;

                            break;
                        }

                        break;
                    }
            }

        }
        else
        {
            // Outside a hold, heldHeading tracks the live heading so the next hold starts from it.
            heldHeading = movementHeading;
        }

        // Order matters: stickiness works on the camera-adjusted heading, and collision adjustment
        // then works on the stuck heading.
        movementHeading = DoCoverStickiness(movementHeading);

        if (!IsTraversingCornerCover()) // Disable collision adjustment while traversing corner covers!
        {
            // Adjust input at collision by some amount where we can
            DoCollisionInputAdjustment(ref movementHeading);
        }

        return movementHeading;
    }

    /// <summary>
    /// We've determined that with how the cover dynamic is, if the player enters cover in a ninety-degree ish angle from the wall normal, they (a) generally will only want to exit that side
    /// and (b) if they exit that side they often drift around into a strafe as the exit animation plays. This stickiness helps preserve that intended direction that the player moved
    /// in to begin with. This is the extent of its responsibility.
    /// 
    /// Note that there's a bit of weirdness in moving directions that will never actually play the cover animation, but that cover keeps you strafing around. Watch out for this in playtests.
    /// It's sort of a game-feel problem, since the collision need to stop cover characters drifting into walls - and after this, since it's a very common use case where the player will want to
    /// move 90 degrees to the angle they're facing. It's something to watch out for though, as one element of expectation. Namely, one could imagine it would be resolved by coming to
    /// a full stop before beginning the strafe. Another option would be decreasing the cover range.
    /// 
    /// On the other hand, the animation reducing their forward movement does still help the player gauge the boundary between strafing while exterior on a wall. This may be somewhat an advantage
    /// of the stickiness, too.
    /// </summary>
    private Vector3 DoCoverStickiness(Vector3 inputHeading)
    {
        if (EnteringOrInCover())
        {
            Vector3 coverNormal = GetCoverNormal();

            Vector3 coverRight = GetRightOfCoverNormal();

            {
                float signOrRight = Mathf.Sign(Vector3.Dot(coverRight, inputHeading));
                // Points coverRight toward the side the input leans to. An exactly perpendicular
                // input gives a sign of 1.
                coverRight *= signOrRight != 0.0f ? signOrRight : 1.0f;
            }


            float right = Vector3.Angle(coverRight, inputHeading); // We surreptitously use Angle instead to arrive at a 180 angle when we're a over cover transition. Unfortunate, but so be it.

            // Snaps to the wall-parallel direction when the input is within coverStickinessAngle
            // of it, points into the wall, or the crouch-wall turn is playing.
            if (right < coverStickinessAngle || Vector3.Dot(coverNormal, inputHeading) < 0.0f || IsPlayingAnimationTag(AnimHashes.turnCrouchWall)) // If we're really close to a 90 degree input this frame considering purely the right, which extents x3 onto either side...
            {
                // Snap player
                float signedInAngle = MathAux.AngleSignedInDegrees(-coverNormal, inputHeading, Vector3.up);

                inputHeading = coverRight;

                headingAwayFromCover = false;

                // Pushing nearly straight into the wall (within the deadzone of the inward normal)
                // stops forward movement, except during corner traversal.
                if (signedInAngle > -coverInputHeadingDeadzone && signedInAngle < coverInputHeadingDeadzone && !IsTraversingCornerCover())
                {
                    StopForwardMovement = true;
                }
            }
            else
            {
                // True only while in cover with input that escaped every snap condition.
                headingAwayFromCover = true;
            }
        }
        else
        {
            headingAwayFromCover = false;
        }

        return inputHeading;
    }

    protected virtual void UpdateCollisionSensors(Vector3 inputHeading)
    {
        Vector3 normalizedHeading = inputHeading.normalized;

        Vector3 right = Vector3.Cross(Vector3.up, normalizedHeading);

        // By precedence, crouching uses only gamepadCapsuleRadius; lookAheadHorizOffsets is added
        // only when standing. The side rays are not normalized, so a larger offset splays them
        // wider.
        Vector3 rightCollisionSensor = normalizedHeading - right * (IsGamepadCrouched ? gamepadCapsuleRadius : colliderData.GetRadius() + lookAheadHorizOffsets);
        Vector3 leftCollisionSensor = normalizedHeading + right * (IsGamepadCrouched ? gamepadCapsuleRadius : colliderData.GetRadius() + lookAheadHorizOffsets);

        Vector3 startPos = colliderData.GetBottomPositionWorld();

        LayerMask wallLayer = RepubliqueCollision.NavigationCollisionLayers;

        // In cover the probe reaches at least coverRange times coverRangeStoppingDistance.
        float lookAhead = EnteringOrInCover() ? Mathf.Max(coverRange * coverRangeStoppingDistance, lookAheadDistance) : lookAheadDistance;

        // One bit per CollisionSensor value, cleared on each update. Read it with IsSensorHit.
        collisionSensorHits = 0;

        // All three rays start at knee height above the collider bottom and test only navigation
        // collision layers.
        if (Physics.Raycast(startPos + Vector3.up * kneeHeight, rightCollisionSensor, out collisionSensorHitInfo[(int)CollisionSensor.Right], lookAhead, wallLayer))
            collisionSensorHits |= 1 << (int)CollisionSensor.Right;
        if (Physics.Raycast(startPos + Vector3.up * kneeHeight, leftCollisionSensor, out collisionSensorHitInfo[(int)CollisionSensor.Left], lookAhead, wallLayer))
            collisionSensorHits |= 1 << (int)CollisionSensor.Left;
        if (Physics.Raycast(startPos + Vector3.up * kneeHeight, normalizedHeading, out collisionSensorHitInfo[(int)CollisionSensor.Front], lookAhead, wallLayer))
            collisionSensorHits |= 1 << (int)CollisionSensor.Front;
    }

    private bool IsSensorHit(CollisionSensor collisionSensor)
    {
        return (collisionSensorHits & (1 << (int)collisionSensor)) == (1 << (int)collisionSensor);
    }
}
