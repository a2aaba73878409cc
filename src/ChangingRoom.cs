/*
 * Runs costume changes for a player-controlled actor standing in this room. EnterRoom starts a
 * per-frame loop that shows the costume UI only while gameplay input is active and
 * CanChangeCostumes holds; ExitRoom tears everything down. BeginCostumeChange starts a timed
 * routine. It reserves the AI node, suppresses X-ray through a SafeRequester and waits out the
 * fade and flash. It then swaps the costume on every ICostumeable under the actor, releases the
 * requests and clears the reservation. _coroutine doubles as the in-progress lock, so a second
 * change is ignored until CleanupAfterCostumeChange resets it.
 */
using UnityEngine;
using System.Collections;
using System;

public class ChangingRoom : MonoBehaviour
{
    /// <summary>
    /// Non-null while ChangeCostumeRoutine runs; BeginCostumeChange refuses to start another change
    /// until CleanupAfterCostumeChange sets it back to null.
    /// </summary>
    private Coroutine _coroutine = null;

    private Actor _actor = null;
    private CostumeWearer _wearer = null;
    /// <summary>
    /// Held only while the new costume is being equipped; released at the end of the routine, when
    /// the room is exited mid-change, and on destroy.
    /// </summary>
    private SafeRequester _requestSmootherLoad;
    /// <summary>
    /// Created fresh for each change and nulled once released, so a non-null value means X-ray is
    /// currently suppressed by this room.
    /// </summary>
    private SafeRequester _requestDisableXray = null;
    /// <summary>
    /// The per-frame UI loop started by EnterRoom; ExitRoom stops it and OnDisable drops the
    /// handle.
    /// </summary>
    private Coroutine insideRoomRoutine;
    private AINode _aiNode;
    public CostumeWearer Wearer { get { return _wearer; } }
    public Actor Actor { get { return _actor; } }
    public bool ChangingInProgress { get; private set; }

    private void Awake()
    {
        _requestSmootherLoad = new SafeRequester(ThreadPriorityManager.LowPriorityRequest);
        _aiNode = GetComponent<AINode>();
    }

    /// <summary>
    /// Releases any outstanding X-ray suppression so the toggle is not left disabled when the room
    /// goes away mid-change.
    /// </summary>
    private void OnDisable()
    {
        if (_requestDisableXray != null)
        {
            _requestDisableXray.Release();
            _requestDisableXray = null;
        }
        insideRoomRoutine = null;
    }

    private void OnDestroy()
    {
        _requestSmootherLoad.Release();
    }

    public static bool Supported()
    {
        return PlatformVersioningSystem.BuildPlatformUtil.IsPlaystationPlatform();
    }

    /// <summary>
    /// All of these must hold: an actor is inside, it is not attacking from hiding or being
    /// pursued, it is not being escorted, the node is not reserved for engagement by someone else,
    /// and the current costume can be removed.
    /// </summary>
    public bool CanChangeCostumes()
    {
        if (_actor == null) { return false; }
        if (_actor.AttackFromHidingTarget != null || _actor.GetIsBeingPursued()) { return false; }
        if (_actor.IsInEscortProcess()) { return false; }
        if (_aiNode != null)
        {
            // A node reserved by this same actor passes, which matters because
            // ChangeCostumeRoutine reserves the node for the actor and CanChangeCostumes is
            // checked again every frame by the UI loop.
            if (!_aiNode.HasAnyReservationBy(_actor) && _aiNode.IsReservedForEngagement()) { return false; }
        }
        if (_wearer == null || !_wearer.CurrentCostume.CanBeRemoved(_actor)) { return false; }
        
        return true;
    }

    /// <summary>
    /// Only the actor receiving input is tracked. The UI loop starts only on supported platforms
    /// after the costume event has fired, and only if some costume is unlocked or a non-default one
    /// is worn, so there is something to pick or to take off.
    /// </summary>
    public void EnterRoom(Actor actor)
    {
        if (actor == AbcController.Instance.InputReciever)
        {
            _actor = actor;
            _wearer = GlobalSingletonWrapper<ProgressionMgr>.Instance.CostumeWearer;
            if (Supported() && GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered("Gamepad_CostumesON"))
            {
                var unlocks = CostumeDatabase.Instance.UnlockedCostumeIDs;
                if (unlocks.Count > 0 || _wearer.CurrentCostume != CostumeDatabase.Default)
                {
                    insideRoomRoutine = StartCoroutine(InsideRoomRoutine());
                }
            }
        }
    }

    /// <summary>
    /// Checked every frame: the UI is created once while conditions hold (CreateInstance is skipped
    /// if one exists) and destroyed whenever they fail or input leaves gameplay, so it reappears
    /// when they pass again.
    /// </summary>
    private IEnumerator InsideRoomRoutine()
    {
        while (true)
        {
            if (NetworkMode.GetUserControlState() == NetworkMode.UserControlState.Gameplay)
            {
                if (CanChangeCostumes())
                {
                    if (CostumeUI.Instance == null)
                    {
                        CostumeUI.CreateInstance(this, CostumeDatabase.Instance.GetUnlockedCostumes(true));
                    }
                }
                else
                {
                    CostumeUI.DestroyInstance();
                }
            }
            else
            {
                CostumeUI.DestroyInstance();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Ignores any actor other than the tracked one. If a change is running, it is stopped and both
    /// requests the routine would have released are released here. Cleanup runs before _actor is
    /// nulled because clearing the node reservation needs the actor. Unused assets are then
    /// unloaded and a garbage collection is forced.
    /// </summary>
    public void ExitRoom(Actor actor)
    {
        if (_actor == actor)
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _requestSmootherLoad.Release();
                if (_requestDisableXray != null)
                {
                    _requestDisableXray.Release();
                    _requestDisableXray = null;
                }
            }
            CleanupAfterCostumeChange();
            CostumeUI.DestroyInstance();
            if (insideRoomRoutine != null)
            {
                StopCoroutine(insideRoomRoutine);
            }
            _actor = null;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Silently ignored while a change is already running or when CanChangeCostumes fails.
    /// </summary>
    public void BeginCostumeChange(ICostume costume)
    {
        if (_coroutine == null)
        {
            if (CanChangeCostumes())
            {
                _coroutine = StartCoroutine(ChangeCostumeRoutine(costume));
            }
        }
    }

    /// <summary>
    /// Timeline: 0.3 s fade, taser cue, 1.78 s flash, equip, 0.4 s return, then cleanup. That is
    /// about 2.48 s plus any load time. ChangingInProgress stays true throughout so other code can
    /// tell a change is under way.
    /// </summary>
    private IEnumerator ChangeCostumeRoutine(ICostume costume)
    {
        ChangingInProgress = true;
        // Reserve AINode, keep NPC from running off while  changing.
        if (_aiNode != null) { _aiNode.ReserveEngagementAlignment(_actor); }

        XRayToggle toggle = _actor.GetComponentInChildren<XRayToggle>();
        // Disable always on xray, so you can see the taser VFX.
        _requestDisableXray = new SafeRequester(toggle != null ? toggle.DisableCounter : null);
        _requestDisableXray.Request();
        // Wait for fade to black
        yield return new WaitForSeconds(0.3f);
        AudioCuePlayer.PlayAudioCue("CHAR_Hope_Movement", "TaseFront", _actor.GetCenterPositionWorld());
            // Wait for the flash to build.
            yield return new WaitForSeconds(1.78f);

        // Equip costume, then smoother load.
        _wearer.CurrentCostume = costume;
        _requestSmootherLoad.Request();

        ICostumeable[] costumeables = _actor.GetComponentsInChildren<ICostumeable>();
        IEnumerator[] waits = new IEnumerator[0];
        for (int i = 0; i < costumeables.Length; ++i)
        {
            costumeables[i].EquipCostume(costume);
        }

        while (true)
        {
            bool anyStillGoing = false;
            for(int i = 0; i < waits.Length; ++i)
            {
                if (waits[i].MoveNext())
                {
                    anyStillGoing = true;
                }
            }
            if (!anyStillGoing) { break; }
            yield return null;
        }

        // Both requests are released before the final wait so loading priority and X-ray return
        // while the screen fades back in.
        _requestSmootherLoad.Release();

        // Turn on XRay again.
        _requestDisableXray.Release();
        _requestDisableXray = null;
        // Wait for screen to come back
        yield return new WaitForSeconds(0.4f);

        // Cleanup.
        CleanupAfterCostumeChange();
    }

    /// <summary>
    /// Resets the in-progress state and frees the node reservation; _actor must still be set for
    /// the reservation to be cleared.
    /// </summary>
    void CleanupAfterCostumeChange()
    {
        ChangingInProgress = false;
        _coroutine = null;
        if (_aiNode != null && _actor != null)
        {
            _aiNode.ClearReservation(_actor);
        }
    }

    /// <summary>
    /// Assumes an actor is inside; _actor is dereferenced without a null check.
    /// </summary>
    public void EjectActor()
    {
        _actor.ExitHidingSpot();
    }
}
