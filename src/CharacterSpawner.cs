/*
 * Spawns and despawns guards through static lists shared by every CharacterSpawner. Each instance
 * is in either the spawned or the not-spawned list, and may also be in the waiting-to-spawn,
 * waiting-to-despawn and prioritized lists. SetPrioritizedGuards and difficulty changes run
 * UpdateQueueingOfPrioritizedGuards, which sorts spawners into the waiting lists.
 * UpdateCharacterPools then despawns waiting actors that allow it and, unless spawning is
 * disabled, spawns waiting ones and drops loot. A despawned guard's state is kept as
 * CharacterStateData and reloaded on its next spawn, so position, inventory and lasting
 * unconsciousness survive despawning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(InventoryLoadoutMgr))]
[DoNotSerializePublic]
public sealed class CharacterSpawner : BaseNPCSpawner
{
    /// <summary>
    /// Chosen per spawner in the inspector to pick a dialog cue sheet through _allSheets.
    /// </summary>
    private enum DialogOption
    {
        A,
        B,
        C,
        D,
        E,
        F,
        G
    }

    /// <summary>
    /// Entry A doubles as the fallback in GetDialogSheetName when an option has no entry.
    /// </summary>
    private static Dictionary<DialogOption, String> _allSheets = new Dictionary<DialogOption, string>()
        {
            { DialogOption.A, "Guard_Wild" },
            { DialogOption.B, "GuardB_Wild" },
            { DialogOption.C, "GuardC_Wild" },
            { DialogOption.D, "GuardD_Wild" },
            { DialogOption.E, "GuardE_Wild" },
            { DialogOption.F, "GuardF_Wild" },
            { DialogOption.G, "GuardG_Wild" }
        };

    /// <summary>
    /// A spawner moves between this list and _currentlyNotSpawned only in SpawnCharacters and
    /// Despawn, so at any time it is in exactly one of the two.
    /// </summary>
    private static List<CharacterSpawner> _currentlySpawned;
    /// <summary>
    /// Every instance joins this list in Awake and leaves it only when it spawns or is destroyed.
    /// </summary>
    private static List<CharacterSpawner> _currentlyNotSpawned;
    /// <summary>
    /// Filled by UpdateQueueingOfPrioritizedGuards and by Despawn; SpawnCharacters only spawns
    /// spawners found here.
    /// </summary>
    private static List<CharacterSpawner> _currentlyWaitingToSpawn;
    private static List<CharacterSpawner> _currentlyWaitingToDespawn;
    /// <summary>
    /// Replaced as a whole by SetPrioritizedGuards; membership decides whether a spawner should be
    /// alive.
    /// </summary>
    private static List<CharacterSpawner> _currentlyPrioritized;

    /// <summary>
    /// While any request is outstanding, spawning and loot drops are skipped, but despawning still
    /// runs.
    /// </summary>
    private static RequestCounter _disableSpawning;

    /// <summary>
    /// Set when a loot drop is adopted or spawned, so SpawnLootBags creates at most one drop per
    /// spawner.
    /// </summary>
    private bool addedLootDrop = false;

    [Tooltip("The restrictions are checked while attempting to spawn a prioritized character. A spawned character will not continue checking the restrictions. A character is able to spawn far later than it was prioritized as long as the restrictions become met. Use with caution.")]
    [SerializeField] private ProgressionRestrictions _progressionRestrictions = null;
    [SerializeField] private string _passportXmlName = "";
    /// <summary>
    /// Usually null while the actor is alive: it is cleared after being loaded into a new actor and
    /// set again on despawn or by CacheWorldState_StoreAliveCharacterState.
    /// </summary>
    [SerializeThis] private CharacterStateData _stateData;

    /// <summary>
    /// A spawned actor that refused deprioritization; DespawnCharacters skips it, and each requeue
    /// resets it.
    /// </summary>
    private static Actor _singleExtraDeprioritizedGuard;

    /// <summary>
    /// Only drops owned by this spawner are parented here; the flag then blocks SpawnLootBags from
    /// creating another.
    /// </summary>
    public void SetLootDrop(PickUpInventory lootDrop)
    {
        if (lootDrop.OriginalOwner == this)
        {
            lootDrop.transform.parent = this.transform;
            this.addedLootDrop = true;
        }
    }

	[SerializeField] private GuardConfig _guardConfig;
    [SerializeField] private DialogOption _dialogOption;
    [SerializeField] private Difficulty _minimumDifficultySetting = Difficulty.Easy;

    private CueSheetRequester _dialogRequester;

    /// <summary>
    /// Runs once before the type is first used; besides creating the shared lists it subscribes
    /// difficulty changes to a requeue.
    /// </summary>
    static CharacterSpawner()
    {
        _currentlySpawned = new List<CharacterSpawner>(5);
        _currentlyNotSpawned = new List<CharacterSpawner>();
        _currentlyWaitingToSpawn = new List<CharacterSpawner>(4);
        _currentlyWaitingToDespawn = new List<CharacterSpawner>(5);
        _currentlyPrioritized = new List<CharacterSpawner>(4);
        InGameOptions.Instance.OnChangedDifficulty += OnChangedDifficulty;

        _disableSpawning = new RequestCounter();
    }

    public static List<CharacterSpawner> CurrentlyWaitingToSpawn
    {
        get
        {
            return _currentlyWaitingToSpawn;
        }
    }


    public static RequestCounter DisableSpawning
    {
        get
        {
            return _disableSpawning;
        }
    }

    public string PassportXmlName
    {
        get { return _passportXmlName; }
    }

    public static Actor SingleExtraDeprioritizedGuard
    {
        get { return _singleExtraDeprioritizedGuard; }
        set { _singleExtraDeprioritizedGuard = value; }
    }

    #region Unity Methods

    /// <summary>
    /// base.Awake creates the WorkScheduler first. Any state data is cleared, an empty passport
    /// name falls back to a default, and restrictions not set in the inspector are looked up on
    /// this object.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _currentlyNotSpawned.Add(this);
        _stateData = null;

        if(string.IsNullOrEmpty(_passportXmlName))
        {
            _passportXmlName = "guard_sample";
        }

        _dialogRequester = new DialogCueSheetRequester(GetDialogSheetName(), true);

        if (_progressionRestrictions == null)
        {
            _progressionRestrictions = GetComponent<ProgressionRestrictions>();
        }
    }

    /// <summary>
    /// Removes this spawner from all five static lists so later pool passes never touch a destroyed
    /// spawner.
    /// </summary>
    void OnDestroy()
    {
        _currentlySpawned.Remove(this);
        _currentlyNotSpawned.Remove(this);
        _currentlyWaitingToSpawn.Remove(this);
        _currentlyWaitingToDespawn.Remove(this);
        _currentlyPrioritized.Remove(this);

        _spawnedActor = null;
        _stateData = null;
        _dialogRequester.Dispose();
    }

    /// <summary>
    /// Registers the static pool update; the pool name it receives selects which spawners
    /// SpawnCharacters and SpawnLootBags visit.
    /// </summary>
    void Start()
    {
        RegisterUpdater(UpdateCharacterPools);
    }

    #endregion

    private void StoreStateData(CharacterStateData stateData)
    {
        _stateData = stateData;
    }

    /// <summary>
    /// Only acts on pickups owned here whose inventory differs from the stored one. A spawned actor
    /// takes the pickup's inventory; otherwise the stored state's inventory is overwritten; with
    /// neither, nothing happens.
    /// </summary>
    public void UpdateStateDataFromPickUp(PickUpInventory pickUp)
    {
        if(pickUp.OriginalOwner == this)
        {
            if (_stateData == null || pickUp.Inventory != _stateData.Inventory)
            {
                if (SpawnedActor != null)
                {
                    SpawnedActor.SetInventory(pickUp.Inventory);
                }
                else if (_stateData != null)
                {
                    _stateData.Inventory.ReplaceWithInventory(pickUp.Inventory, false);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing without stored state, so a pickup for a never-despawned guard is left unset.
    /// </summary>
    public void InitPickUpInventory(PickUpInventory pickUp)
    {
        if (_stateData != null)
        {
            pickUp.SetStateData(this, _stateData.Inventory, _stateData.Position, _stateData.Rotation);
        }
    }

    /// <summary>
    /// Falls back to option A's sheet if the chosen option is missing from the table.
    /// </summary>
    public string GetDialogSheetName()
    {
        string sheetName;
        if (!_allSheets.TryGetValue(_dialogOption, out sheetName))
        {
            sheetName = _allSheets[DialogOption.A];
        }
        return sheetName;
    }

    /// <summary>
    /// The difficulty check compares enum order, so the current setting must be at or above the
    /// minimum; a spawner with no restrictions component counts as satisfied.
    /// </summary>
    private bool RestrictionsSatisfied()
    {
        return (Difficulty)InGameOptions.Instance.DifficultySetting >= _minimumDifficultySetting
            && (_progressionRestrictions == null || _progressionRestrictions.IsSatisfied());
    }

    private void ClearStateData()
    {
        _stateData = null;
    }

    #region Spawner Implementation

    /// <summary>
    /// Blocks spawning during deserialization and while a spawnee already exists, on top of the
    /// CanRespawn checks.
    /// </summary>
    protected override bool CanSpawn()
    {
        return !SaveLoadMgr.IsDeserializing
            && Spawnee == null
            && CanRespawn();
    }

    /// <summary>
    /// With no stored state only the restrictions matter; a permanently unconscious guard can never
    /// respawn.
    /// </summary>
    public bool CanRespawn()
    {
        return (_stateData == null || !_stateData.IsCharacterUnconsciousForever()) && RestrictionsSatisfied();
    }

    #endregion

    /// <summary>
    /// The new list fully replaces the old priorities, and every spawner is requeued against it at
    /// once.
    /// </summary>
    public static void SetPrioritizedGuards(List<CharacterSpawner> spawnersToPrioritize)
    {
        _currentlyPrioritized.Clear();
        _currentlyPrioritized.AddRange(spawnersToPrioritize);

        UpdateQueueingOfPrioritizedGuards();
    }

    private static void OnChangedDifficulty()
    {
        UpdateQueueingOfPrioritizedGuards();
    }

    /// <summary>
    /// Spawned guards that are no longer prioritized or can no longer respawn are queued to
    /// despawn, and their actors are told; the rest are unqueued and cleared. Not-spawned guards
    /// that are prioritized and can respawn are queued to spawn; the rest are unqueued, and
    /// permanently unconscious ones may grant collectibles.
    /// </summary>
    private static void UpdateQueueingOfPrioritizedGuards()
    {
        // Reset so it reflects only this pass; a guard kept from an earlier pass is despawnable
        // again unless it refuses once more.
        _singleExtraDeprioritizedGuard = null; // If this is populated, it might have a reason for staying alive.
        // We need to identify spawned guards that no longer want to live.
        for (int i = 0; i < _currentlySpawned.Count; i++)
        {
            var currSpawner = _currentlySpawned[i];

            if (!currSpawner.CanRespawn() || !_currentlyPrioritized.Contains(currSpawner))
            {
                if (!_currentlyWaitingToDespawn.Contains(currSpawner))
                {
                    _currentlyWaitingToDespawn.Add(currSpawner);
                    var spawnedActor = currSpawner._spawnedActor;
                    if (spawnedActor != null)
                    {
                        spawnedActor.InformOfDeprioitization();
                        if (!spawnedActor.CanBeDeprioritized())
                        {
                            // If several actors refuse deprioritization, only the last one checked
                            // is kept here; the others stay queued and wait for CanBeDespawned.
                            _singleExtraDeprioritizedGuard = spawnedActor;
                        }
                        else
                        {
                            // Actors that accept deprioritization replan immediately so they can
                            // reach a state where they may be despawned.
                            spawnedActor.ForceReplan();
                        }
                    }
                }
            }
            else
            {
                _currentlyWaitingToDespawn.Remove(currSpawner);
                var spawnedActor = currSpawner._spawnedActor;
                if (spawnedActor != null)
                {
                    spawnedActor.ClearDeprioritization();
                }
            }
        }

        for (int i = 0; i < _currentlyNotSpawned.Count; i++)
        {
            var currSpawner = _currentlyNotSpawned[i];

            if (currSpawner.CanRespawn() && _currentlyPrioritized.Contains(currSpawner))
            {
                if (!_currentlyWaitingToSpawn.Contains(currSpawner))
                {
                    _currentlyWaitingToSpawn.Add(currSpawner);
                }
            }
            else
            {
                // A permanently unconscious guard whose stored inventory is empty will never spawn
                // again, so its collectible loadout goes straight to the player.
                if (currSpawner._stateData != null && currSpawner._stateData.IsCharacterUnconsciousForever() && currSpawner._stateData.Inventory.Items.Count == 0)
                {
                    InventoryLoadoutMgr invMgr = currSpawner.GetComponent<InventoryLoadoutMgr>();
                    // Only the first loadout item is checked for type and ownership, but every
                    // item is granted: with loadout [collectible X, Y] and no X held, both X and Y
                    // are granted; if X is held, none are.
                    if (invMgr.ItemIDs.Count > 0 && ItemDatabase.Instance.GetBaseItem(invMgr.ItemIDs[0]).ItemType == EItemType.Collectible)
                    {
                        Actor player = Actor.GetPlayer();
                        if(player != null && player.GetInventory() != null)
                        {
                            if (!player.GetInventory().HasItem(invMgr.ItemIDs[0]))
                            {
                                for (int j = 0; j < invMgr.ItemIDs.Count; j++)
                                {
                                    ItemGranter.GrantPlayerItem(invMgr.ItemIDs[j]);
                                }
                            }
                        }
                    }
                }
                _currentlyWaitingToSpawn.Remove(currSpawner);
            }
        }
    }

    /// <summary>
    /// Despawning runs before spawning so freed spawners can be requeued in the same pass; nothing
    /// runs while a save is being loaded.
    /// </summary>
    private static void UpdateCharacterPools(string poolName)
    {
        if (SaveLoadMgr.IsDeserializing) { return; }

        DespawnCharacters(poolName);

        if (!_disableSpawning.HasRequests())
        {
            SpawnCharacters(poolName);
            SpawnLootBags(poolName);
        }
    }

    /// <summary>
    /// Visits only this pool's spawners that are queued and pass CanSpawn. Stored state is loaded
    /// into the new actor and then cleared; a spawner with no state gets its fresh loadout instead.
    /// </summary>
    private static void SpawnCharacters(string poolName)
    {
        List<Spawner> spawnersInPool = SpawnerManager.Instance.GetSpawnersInPool(poolName);
        if (spawnersInPool != null)
        {
            for (int i = 0; i < spawnersInPool.Count; i++)
            {
                Spawner spawner = spawnersInPool[i];
                CharacterSpawner charSpawner = (CharacterSpawner)spawner;
                if (charSpawner != null && _currentlyWaitingToSpawn.Contains(charSpawner))
                {
                    if (charSpawner.CanSpawn())
                    {
                        Transform spawnedObject = charSpawner.Spawn(spawner.transform.position, spawner.transform.rotation);
                        if (spawnedObject != null)
                        {
                            Actor actor = spawnedObject.GetComponent<Actor>();
                            if (actor != null)
                            {
                                charSpawner._spawnedActor = actor;
                                if (charSpawner._stateData != null)
                                {
                                    actor.LoadStateData(charSpawner._stateData);

                                    // A restored guard with an empty inventory gets its loadout
                                    // back only if the first item is a collectible the player does
                                    // not already hold.
                                    if (charSpawner._stateData.Inventory.Items.Count == 0)
                                    {
                                        InventoryLoadoutMgr invMgr = charSpawner.GetComponent<InventoryLoadoutMgr>();
                                        if (invMgr.ItemIDs.Count > 0 && ItemDatabase.Instance.GetBaseItem(invMgr.ItemIDs[0]).ItemType == EItemType.Collectible)
                                        {
                                            Actor player = Actor.GetPlayer();
                                            if (player != null && player.GetInventory() != null)
                                            {
                                                if (!player.GetInventory().HasItem(invMgr.ItemIDs[0]))
                                                {
                                                    InventoryLoadoutMgr.SetupActorLoadout(actor, invMgr);
                                                }
                                            }
                                        }
                                    }

                                    charSpawner.ClearStateData();
                                }
                                else
                                {
                                    InventoryLoadoutMgr invMgr = charSpawner.GetComponent<InventoryLoadoutMgr>();
                                    InventoryLoadoutMgr.SetupActorLoadout(actor, invMgr);
                                }

                                actor.LoadUniqueCharacterData();
                                // Clears any deprioritization left on the actor, then applies the
                                // guard config and runs PostSpawn.
                                actor.ClearDeprioritization();

                                if (charSpawner._guardConfig != null)
                                {
                                    actor.ConfigureGuard(charSpawner._guardConfig);
                                }
                                
                                actor.PostSpawn();

                                // The actor shares the spawner's single WorkScheduler instance,
                                // created in BaseNPCSpawner.Awake.
                                actor.WorkScheduler = charSpawner.WorkScheduler;
                            }

                            // The list moves happen whenever Spawn returns an object, even if it
                            // has no Actor component.
                            _currentlySpawned.Add(charSpawner);
                            _currentlyNotSpawned.Remove(charSpawner);
                            _currentlyWaitingToSpawn.Remove(charSpawner);
                        }
                    } 
                    else if (charSpawner._stateData != null && charSpawner._stateData.IsCharacterUnconsciousForever() && charSpawner._stateData.Inventory.Items.Count == 0)
                    {
                        InventoryLoadoutMgr invMgr = charSpawner.GetComponent<InventoryLoadoutMgr>();
                        if (invMgr.ItemIDs.Count > 0 && ItemDatabase.Instance.GetBaseItem(invMgr.ItemIDs[0]).ItemType == EItemType.Collectible)
                        {
                            Actor player = Actor.GetPlayer();
                            if (player != null && player.GetInventory() != null)
                            {
                                if (!player.GetInventory().HasItem(invMgr.ItemIDs[0]))
                                {
                                    for (int j = 0; j < invMgr.ItemIDs.Count; j++)
                                    {
                                        ItemGranter.GrantPlayerItem(invMgr.ItemIDs[j]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops loot once per spawner with no spawnee whose stored state is permanently unconscious
    /// and still holds items; does nothing without a LootSpawner instance.
    /// </summary>
    private static void SpawnLootBags(string poolName)
    {
        if (LootSpawner.Instance != null)
        {
            List<Spawner> spawnersInPool = SpawnerManager.Instance.GetSpawnersInPool(poolName);
            if (spawnersInPool != null)
            {
                for (int i = 0; i < spawnersInPool.Count; i++)
                {
                    Spawner spawner = spawnersInPool[i];
                    CharacterSpawner charSpawner = (CharacterSpawner)spawner;
                    if (charSpawner != null && !charSpawner.addedLootDrop && charSpawner.Spawnee == null
                        && charSpawner._stateData != null && charSpawner._stateData.IsCharacterUnconsciousForever()
                        && charSpawner._stateData.Inventory != null && charSpawner._stateData.Inventory.Items.Count > 0 )
                    {
                        charSpawner.addedLootDrop = true;
                        LootSpawner.Instance.SpawnLootDrop( charSpawner );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks backwards because Despawn removes entries from this list during the loop.
    /// </summary>
    private static void DespawnCharacters(string poolName)
    {
        if (_currentlyWaitingToDespawn != null && _currentlyWaitingToDespawn.Count > 0)
        {
            for (int i = _currentlyWaitingToDespawn.Count - 1; i >= 0; --i)
            {
                var spawner = _currentlyWaitingToDespawn[i];
                Actor actor = spawner._spawnedActor;
                // Entries with no actor, the protected extra guard, and actors that refuse
                // despawning stay queued for a later pass.
                if (actor != null && actor != _singleExtraDeprioritizedGuard && actor.CanBeDespawned())
                {
                    Despawn(spawner);
                }
            }
        }
    }

    /// <summary>
    /// State is captured from the actor after Despawn is called on its transform but before the
    /// reference is dropped, since nothing could rebuild it afterwards; _spawnedActor must be
    /// non-null.
    /// </summary>
    private void Despawn()
    {
        Despawn(_spawnedActor.transform);
        StoreStateData(_spawnedActor.CreateStateData());
        _spawnedActor.ClearDeprioritization();
        _spawnedActor = null;
    }

    /// <summary>
    /// A despawned spawner that is still prioritized is requeued at once, so it can spawn again on
    /// a later pass.
    /// </summary>
    private static void Despawn(CharacterSpawner spawner)
    {
        spawner.Despawn();
        _currentlyWaitingToDespawn.Remove(spawner);
        _currentlySpawned.Remove(spawner);
        _currentlyNotSpawned.Add(spawner);
        if (_currentlyPrioritized.Contains(spawner))
        {
            _currentlyWaitingToSpawn.Add(spawner);
        }
    }

	/// <summary>
	/// The item goes to the first target available: the live actor, then the stored inventory, then
	/// the loadout component.
	/// </summary>
	public override void GrantItem(string itemID)
	{
        if (_spawnedActor != null)
        {
            ItemGranter.GrantItem(_spawnedActor, itemID);
        }
        else if (_stateData != null && _stateData.Inventory != null)
        {
            ItemGranter.GrantItem(_stateData.Inventory, itemID);
        }
        else
        {
            var invMgr = GetComponent<InventoryLoadoutMgr>();
            if (invMgr != null)
            {
                ItemGranter.GrantItem(invMgr, itemID);
            }
        }
	}

    /// <summary>
    /// Takes the last spawned entry each time; Despawn removes it from _currentlySpawned, so the
    /// loop ends. CanBeDespawned and the extra guard are ignored here.
    /// </summary>
    public static void ForceDespawnAll()
    {
        while (_currentlySpawned.Count > 0)
        {
            CharacterSpawner spawner = _currentlySpawned[_currentlySpawned.Count-1];
            Despawn(spawner);
            // State with no combat effect is rebuilt at the spawner's own position and rotation,
            // keeping inventory and write time, so the guard respawns at its spawn point.
            if (spawner._stateData != null && spawner._stateData.PrimaryCombatEffect == null)
            {
                spawner._stateData = new CharacterStateData(spawner._stateData.PrimaryCombatEffect, spawner.transform.position, spawner.transform.rotation, spawner._stateData.Inventory, spawner._stateData.TimeDataWritten);
            }
        }
    }

    /// <summary>
    /// Snapshots every live actor's state without despawning it; the next SpawnCharacters load will
    /// clear it again.
    /// </summary>
    public static void CacheWorldState_StoreAliveCharacterState()
    {
        if (_currentlySpawned != null && _currentlySpawned.Count > 0)
        {
            for (int i = _currentlySpawned.Count - 1; i >= 0; --i)
            {
                Actor actor = _currentlySpawned[i]._spawnedActor;
                if (actor != null)
                {
                    _currentlySpawned[i].StoreStateData(actor.CreateStateData());
                }
            }
        }
    }
	
    /// <summary>
    /// Only when nothing is spawned: stores a Death effect built with positive infinity at the
    /// spawner's transform, keeping any stored inventory and time 0.
    /// </summary>
    protected override void Debug_KillDespawned()
    {
        if (spawnee == null)
        {
            _stateData = new CharacterStateData(
                new CombatEffect(CombatEffect.EffectType.Death, false, float.PositiveInfinity, Facing.FORWARD),
                this.transform.position,
                this.transform.rotation,
                _stateData != null ? _stateData.Inventory : null,
                0.0);
        }
    }

    /// <summary>
    /// Revives only stored state whose effect is unconscious. Inventory is kept with a cleared
    /// effect; without inventory the state is dropped, so the next spawn uses the fresh loadout.
    /// </summary>
    protected override void Debug_ReviveDespawned()
    {
        if (spawnee == null && _stateData != null && _stateData.PrimaryCombatEffect != null && _stateData.PrimaryCombatEffect.IsUnconsciousEffect())
        {
            if (_stateData.Inventory != null)
            {
                _stateData = new CharacterStateData(null, this.transform.position, this.transform.rotation, _stateData.Inventory, 0.0);
            }
            else
            {
                _stateData = null;
            }
        }
    }
}
