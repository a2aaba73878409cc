/*
 * Holds the eight patrol routes set in the inspector for the NPC this spawner produces: four
 * threat levels, each with a separate gamepad variant. It mirrors them into a
 * PatrolRouteCollection, which OnEnable rebuilds. SetPatrolRoutes also rebuilds it after copying
 * routes from another IPatrolRoutes source, then hands the new collection to the spawned actor, if
 * there is one. Awake creates a WorkScheduler for subclasses to give to what they spawn. Static
 * debug helpers find every spawner and call virtual kill and revive hooks, which are empty here,
 * so only overriding subclasses react.
 */
using UnityEngine;

public class BaseNPCSpawner : Spawner, IPatrolRoutes
{
    #region Inspector Fields

    [SerializeField] private PatrolRoute _patrolRouteOnGuarded = null;
    [SerializeField] private PatrolRoute _patrolRoute          = null;
    [SerializeField] private PatrolRoute _patrolRouteOnHigh    = null;
    [SerializeField] private PatrolRoute _patrolRouteOnSevere  = null;

    [SerializeField] private PatrolRoute _gamepadPatrolRouteOnGuarded = null;
    [SerializeField] private PatrolRoute _gamepadPatrolRoute          = null;
    [SerializeField] private PatrolRoute _gamepadPatrolRouteOnHigh    = null;
    [SerializeField] private PatrolRoute _gamepadPatrolRouteOnSevere  = null;

    #endregion

    #region Fields

    /// <summary>
    /// Built as a new object on each regeneration rather than edited in place; only SetPatrolRoutes
    /// pushes the rebuilt instance on to the spawned actor.
    /// </summary>
    private PatrolRouteCollection _patrolRoutes;

    /// <summary>
    /// Created once in Awake, so subclasses that override Awake must call base.Awake before using
    /// it; CharacterSpawner assigns this same instance to each actor it spawns.
    /// </summary>
    protected WorkScheduler _workScheduler;

    /// <summary>
    /// Assigned by subclasses when they spawn; null while nothing is spawned, and
    /// UpdateNPCPatrolRoutes checks for that.
    /// </summary>
    protected Actor _spawnedActor;

    #endregion

    #region Properties

    public PatrolRoute PatrolRouteGuarded
    {
        get { return _patrolRouteOnGuarded; }
    }

    /// <summary>
    /// The Elevated route is stored in the unsuffixed _patrolRoute field, so both names mean the
    /// same route; the gamepad pair follows the same pattern.
    /// </summary>
    public PatrolRoute PatrolRouteElevated
    {
        get { return _patrolRoute; }
    }

    public PatrolRoute PatrolRouteHigh
    {
        get { return _patrolRouteOnHigh; }
    }

    public PatrolRoute PatrolRouteSevere
    {
        get { return _patrolRouteOnSevere; }
    }

    public PatrolRoute GamepadPatrolRouteGuarded
    {
        get { return _gamepadPatrolRouteOnGuarded; }
    }

    public PatrolRoute GamepadPatrolRouteElevated
    {
        get { return _gamepadPatrolRoute; }
    }

    public PatrolRoute GamepadPatrolRouteHigh
    {
        get { return _gamepadPatrolRouteOnHigh; }
    }

    public PatrolRoute GamepadPatrolRouteSevere
    {
        get { return _gamepadPatrolRouteOnSevere; }
    }

    public WorkScheduler WorkScheduler
    {
        get { return _workScheduler; }
    }

    public Actor SpawnedActor
    {
        get { return _spawnedActor; }
    }

    #endregion

    #region Unity Methods

    protected virtual void Awake()
    {
        _workScheduler = new WorkScheduler();
    }

	protected virtual void OnEnable()
	{
		RegeneratePatrolRouteCollection();
	}

    #endregion

	/// <summary>
	/// Copies all eight fields into a fresh collection; it must run after any field changes, or the
	/// collection keeps the old routes.
	/// </summary>
	private void RegeneratePatrolRouteCollection()
	{
        _patrolRoutes = new PatrolRouteCollection();

        _patrolRoutes.patrolRouteOnGuarded = _patrolRouteOnGuarded;
        _patrolRoutes.patrolRoute          = _patrolRoute;
        _patrolRoutes.patrolRouteOnHigh    = _patrolRouteOnHigh;
        _patrolRoutes.patrolRouteOnSevere  = _patrolRouteOnSevere;

        _patrolRoutes.gamepadPatrolRouteOnGuarded = _gamepadPatrolRouteOnGuarded;
        _patrolRoutes.gamepadPatrolRoute          = _gamepadPatrolRoute;
        _patrolRoutes.gamepadPatrolRouteOnHigh    = _gamepadPatrolRouteOnHigh;
        _patrolRoutes.gamepadPatrolRouteOnSevere  = _gamepadPatrolRouteOnSevere;
	}

    /// <summary>
    /// Order matters: fields are overwritten first, then the collection is rebuilt from them, and
    /// only then is it pushed to the actor. The routes argument is dereferenced without a check, so
    /// it must not be null.
    /// </summary>
    public void SetPatrolRoutes(IPatrolRoutes routes)
    {
        _patrolRouteOnGuarded = routes.PatrolRouteGuarded;
        _patrolRoute          = routes.PatrolRouteElevated;
        _patrolRouteOnHigh    = routes.PatrolRouteHigh;
        _patrolRouteOnSevere  = routes.PatrolRouteSevere;

        _gamepadPatrolRoute          = routes.GamepadPatrolRouteElevated;
        _gamepadPatrolRouteOnGuarded = routes.GamepadPatrolRouteGuarded;
        _gamepadPatrolRouteOnHigh    = routes.GamepadPatrolRouteHigh;
        _gamepadPatrolRouteOnSevere  = routes.GamepadPatrolRouteSevere;

        RegeneratePatrolRouteCollection();
        UpdateNPCPatrolRoutes();
    }

	/// <summary>
	/// Does nothing when no actor is spawned; an actor spawned later gets nothing from this call.
	/// </summary>
	private void UpdateNPCPatrolRoutes()
	{
		if (_spawnedActor != null)
		{
            _spawnedActor.SetPatrolRoutesForGlobalThreatLevels(_patrolRoutes);
		}
	}

    /// <summary>
    /// Unity's FindObjectsOfType returns active objects only, so spawners on inactive objects are
    /// skipped by both debug helpers.
    /// </summary>
    public static void Debug_KillAllDespawned()
    {
        var allSpawners = GameObject.FindObjectsOfType<BaseNPCSpawner>();
        foreach (var spawner in allSpawners)
        {
            spawner.Debug_KillDespawned();
        }
    }

    public static void Debug_ReviveAllDespawned()
    {
        var allSpawners = GameObject.FindObjectsOfType<BaseNPCSpawner>();
        foreach (var spawner in allSpawners)
        {
            spawner.Debug_ReviveDespawned();
        }
    }

    /// <summary>
    /// Empty in the base class; CharacterSpawner overrides it to route the item to its actor,
    /// stored state or loadout.
    /// </summary>
    public virtual void GrantItem(string itemID)
    {
    }

    #region Virtual Methods

    protected virtual void Debug_KillDespawned() { }
    protected virtual void Debug_ReviveDespawned() { }

    #endregion
}
