using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How an actor starts, spawns, despawns and registers itself, and the players' and inventories'
/// access points.
/// </summary>
public partial class Actor : MonoBehaviour
{
    private bool nonSerializedDataSet;
    private bool partiallyDisabledForVignette;
    private List<Renderer> renderersHiddenForVignette = new List<Renderer>();

    #region Unity messages
    private void Awake()
    {
        _cachedTransform = transform;
        animator = GetComponent<Animator>();
        colliderData = Character.ColliderData.GetFrom(gameObject);
        sensors = GetComponentInChildren<Sensors>();
        awarenessMgr = GetComponent<AwarenessMgr>();
        suspicionGauge = GetComponent<SuspicionGauge>();
        influencee = GetComponent<Influencee>();
        influencer = GetComponent<Influencer>();
        voice = GetComponent<Voice>();
        coverDetector = GetComponent<CoverDetector>();
        pathFinderAStar = GetComponent<PathfindAStar>();
        _personalRadio = GetComponentInChildren<PersonalRadio>();
        bodyScanHack = GetComponentInChildren<BodyScanHack>();
        outfitter = GetComponent<Outfitter>();
        if (breathParticles != null)
        {
            breathEffectController = new BreathEffectController(breathParticles);
        }
        movementSoundsRequester = new AudioCueSheetRequester(movementCueSheet, true);

        if (animator != null)
        {
            currentAnimationStateInfo = new AnimationStateInfo[animator.layerCount];
            nextAnimationStateInfo = new AnimationStateInfo[animator.layerCount];
            lookAtManager = new LookAtManager(animator);
            headTransform = GetBoneTransform(HumanBodyBones.Head);
        }
        if (visionReference == null)
        {
            visionReference = headTransform != null ? headTransform : _cachedTransform;
        }

        // The capsule the prefab was built with is the standing one.
        if (colliderData != null)
        {
            initialColliderHeight = colliderData.GetHeight();
            initialColliderCenterY = colliderData.GetCenterPositionRelative().y;
            standingCapsuleRadius = colliderData.GetRadius();
        }

        inputInformation = new InputInformation();
        escortInterruptions = new EscortInterruptions(this);

        if (sensors != null)
        {
            sensors.Owner = this;
            sensors.OnNormalHorizontalConeAngleChanged += BubbleUpHorizontalFOVEvent;
            sensors.OnNormalVerticalConeAngleChanged += BubbleUpVerticalFOVEvent;
            sensors.OnSightDistanceChanged += BubbleUpSightDistanceEvent;
        }
        if (awarenessMgr != null)
        {
            awarenessMgr.Owner = this;
            awarenessMgr.SetSensors(sensors);
        }

        if (isPlayer)
        {
            _playerActor = this;
            // Not parented: the held camera frame must not turn with the player.
            heldFrameOfReference = new GameObject(name + "FrameOfReference").transform;
        }

        TimeManager.RegisterOnPlaySpeedChangedCallback(OnPlaySpeedChanged);
        LoadAvoidanceTrigger();
    }

    private void Start()
    {
        // Actors placed in a scene are not spawned from a pool, so they set up here.
        OnSpawned();

        if (isPlayer)
        {
            if (SaveLoadMgr.Instance != null)
            {
                SaveLoadMgr.Instance.RegisterBlockSerializationFn(ShouldBlockSerialization);
            }
            if (ProgressionMgr.Instance != null)
            {
                ProgressionMgr.Instance.CostumeWearer.GameplayChar = this;
            }
        }
    }

    private void OnEnable()
    {
        if (!allActors.Contains(this))
        {
            allActors.Add(this);
        }
    }

    private void OnDisable()
    {
        allActors.Remove(this);
    }

    /// <summary>
    /// Runs once per spawn; OnDespawned undoes it through UnRegisterDelegates.
    /// </summary>
    private void OnSpawned()
    {
        if (nonSerializedDataSet)
        {
            return;
        }
        nonSerializedDataSet = true;

        ClearPerceptionData();
        SetNonSerializedData();
        ApplyGuardConfigDependentData();
        Blackboard.RegisterForDespawnDelegate(OnGameObjectDespawned);
        LocateCurrentWaypoint();
    }

    private void UnRegisterDelegates()
    {
        Blackboard.RemoveFromDespawnDelegate(OnGameObjectDespawned);
        if (guardTracked)
        {
            UINetworkBar.UnRegisterActiveGuard(this);
            guardTracked = false;
        }
        nonSerializedDataSet = false;
    }
    #endregion

    #region Spawning
    public void ConfigureGuard(GuardConfig config)
    {
        if (awarenessMgr != null)
        {
            awarenessMgr.ConfigureGuard(config);
        }
        ApplyGuardConfigDependentData();
    }

    /// <summary>
    /// Called by the spawner once the inventory and the spawner's data are in place.
    /// </summary>
    public void PostSpawn()
    {
        OnSpawned();
        UpdateNetviewInventoryObject();
        Spawnee spawnee = GetComponent<Spawnee>();
        if (spawnee != null)
        {
            SetupLootPouch(spawnee);
        }
    }

    /// <summary>
    /// A guard spawns holding the first weapon its inventory carries, unless one is equipped.
    /// </summary>
    private void SetUpNonInventoryEquipment()
    {
        MasterInventory inventory = GetInventory();
        if (inventory != null && inventory.EquippedWeaponItem == null)
        {
            foreach (BaseItemInstance item in inventory.Items.Values)
            {
                WeaponItem weaponItem = item as WeaponItem;
                if (weaponItem != null)
                {
                    inventory.EquipItem(weaponItem);
                    break;
                }
            }
        }
    }

    private void UnloadWeapon()
    {
        SetUnholsteredWeapon(null, false);
        equippedWeapon = null;
        activeWeapon = null;
        if (weapons != null)
        {
            foreach (Weapon weapon in weapons.Values)
            {
                if (weapon != null)
                {
                    Destroy(weapon.gameObject);
                }
            }
            weapons.Clear();
        }
    }
    #endregion

    #region Player and all actors
    public static Actor GetPlayer()
    {
        return _playerActor;
    }

    /// <summary>
    /// Hides every non-player actor for a vignette, or shows them again. Hidden actors count as
    /// partially disabled until shown.
    /// </summary>
    public static void HideAllAIActors(bool hide)
    {
        for (int i = 0; i < allActors.Count; i++)
        {
            Actor actor = allActors[i];
            if (!actor.isPlayer && actor.partiallyDisabledForVignette != hide)
            {
                actor.partiallyDisabledForVignette = hide;
                if (hide)
                {
                    foreach (Renderer renderer in actor.GetComponentsInChildren<Renderer>())
                    {
                        if (renderer.enabled)
                        {
                            renderer.enabled = false;
                            actor.renderersHiddenForVignette.Add(renderer);
                        }
                    }
                }
                else
                {
                    for (int r = 0; r < actor.renderersHiddenForVignette.Count; r++)
                    {
                        if (actor.renderersHiddenForVignette[r] != null)
                        {
                            actor.renderersHiddenForVignette[r].enabled = true;
                        }
                    }
                    actor.renderersHiddenForVignette.Clear();
                }
            }
        }
    }

    public bool WasPartiallyDisabledForVignette()
    {
        return partiallyDisabledForVignette;
    }

    private void LocateCurrentWaypoint()
    {
        _lastWaypointUpdatePosition = _cachedTransform.position;
        Waypoint located = Waypoint.LocateNearWaypoint(_cachedTransform.position);
        if (located != null)
        {
            currentWaypoint = located;
        }
    }

    public Vector3 GetFacePosition()
    {
        return visionReference != null ? visionReference.position : _cachedTransform.position + Vector3.up * initialColliderHeight;
    }

    /// <summary>
    /// Where the actor will be in the given time if it keeps its current velocity.
    /// </summary>
    public Vector3 GetPredictedMovementOffset(float time)
    {
        if (!IsMoving() || colliderData == null)
        {
            return Vector3.zero;
        }
        Vector3 velocity = colliderData.VelocityCalculator.SmoothVelocity;
        velocity.y = 0.0f;
        return velocity * time;
    }

    public void TriggeredDistraction(DynamicDistraction distraction)
    {
        triggeredDistraction = distraction;
    }

    public void BecameStartled()
    {
        becameStartled = true;
    }

    public HidingSpotState GetHidingSpotState()
    {
        return hidingSpotState;
    }
    #endregion

    #region Inventory
    public MasterInventory GetInventory()
    {
        if (isPlayer && ProgressionMgr.Instance != null)
        {
            // The progression manager keeps it, but what goes into it belongs to the player.
            MasterInventory playerInventory = ProgressionMgr.Instance.PlayerInventory;
            if (playerInventory.Owner != this)
            {
                playerInventory.SetOwner(this);
            }
            return playerInventory;
        }
        return _nonPlayerInventory;
    }

    /// <summary>
    /// The player's inventory lives in the progression manager; this sets a non-player's.
    /// </summary>
    public void SetInventory(MasterInventory inventory)
    {
        _nonPlayerInventory = inventory;
        UpdateNetviewInventoryObject();
    }

    /// <summary>
    /// Only the player carries money; it is kept by the progression manager.
    /// </summary>
    public Currency GetCurrency()
    {
        return isPlayer && ProgressionMgr.Instance != null ? ProgressionMgr.Instance.PlayerCurrency : null;
    }

    public WeaponItem GetEquippedWeaponItem()
    {
        MasterInventory inventory = GetInventory();
        return inventory != null ? inventory.EquippedWeaponItem : null;
    }

    /// <summary>
    /// A non-player carrying items wears a pouch at its pouch socket that holds its inventory; an
    /// empty inventory takes the pouch away.
    /// </summary>
    private void SetupLootPouch(Spawnee spawnee)
    {
        MasterInventory inventory = GetInventory();
        bool hasItems = !isPlayer && inventory != null && inventory.Items.Count > 0;
        if (!hasItems)
        {
            if (spawnedPouch != null)
            {
                Destroy(spawnedPouch.gameObject);
                spawnedPouch = null;
            }
            return;
        }

        if (spawnedPouch == null && lootPouchPrefab != null && pouchSocket != null)
        {
            spawnedPouch = (PickUpInventory)Instantiate(lootPouchPrefab, pouchSocket.position, pouchSocket.rotation);
            spawnedPouch.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
        }
        if (spawnedPouch != null)
        {
            spawnedPouch.SetStateData(spawnee.Spawner as CharacterSpawner, inventory, pouchSocket.position, pouchSocket.rotation);
            // Worn pouches cannot be picked up until they drop.
            if (spawnedPouch.Collider != null)
            {
                spawnedPouch.Collider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Drops the worn pouch where it is; it stays in the world to be picked up.
    /// </summary>
    private void DetachPouch()
    {
        if (spawnedPouch != null)
        {
            spawnedPouch.transform.parent = null;
            if (spawnedPouch.Collider != null)
            {
                spawnedPouch.Collider.enabled = true;
            }
            spawnedPouch = null;
        }
    }

    public void SetNearPickup(bool near, PickUpItem pickup)
    {
        if (near)
        {
            if (!pickupsInRange.Contains(pickup))
            {
                pickupsInRange.Add(pickup);
            }
        }
        else
        {
            pickupsInRange.Remove(pickup);
            if (nearestPickupInteraction == pickup)
            {
                nearestPickupInteraction = null;
            }
        }
        nearPickup = pickupsInRange.Count > 0;
    }
    #endregion
}
