/*
 * Streams Unity scenes in and out additively and tells listeners how each scene moves through the
 * streaming lists. Awake registers this object as the singleton, builds the queues and the art
 * transformation table, then loads the current chapter's scenes synchronously. Callers queue load
 * and unload requests by scene name. Each Update drains those queues: loads start only while no
 * unload is pending, and at most two run at once. It then tracks finished async loads and advances
 * the nested EnsureScenesLoadedAlgorithm, which holds external requests in side queues while it
 * brings the open set to a requested list. When PreventArtLoad is set, art scenes are recorded in
 * a name list and reported as loaded without being loaded.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic;
using Rewired;
using VacuumShaders.CurvedWorld;

/// <summary>
/// The canary in the coal mine for performance when it comes to loading and unloading.
/// Two tasks:
/// 1. Load and unload scenes async
/// 2. Notify listeners about the progress of streaming
/// </summary>
public class SceneMaster : MonoBehaviour 
{
	// Currently, unity doesn't like LoadLevelAdditveAsync's with more than 2 scenes active in the queue
	// It's undocumented, but this is preventive
	private const int maxSimultaneousLoadingScenes = 2;

	/// <summary>
	/// Awake creates this list with a capacity equal to the concurrency limit, and
	/// LoadRequestedScenes reads Capacity as its slot count, so the count never grows past two.
	/// </summary>
	private List<ActivelyLoadingScene> activeLoadingScenes;
	
	[SerializeField]
	private ProgressionDatabase.EChapter ownerChapter;

	[SerializeField]
	private Scene masterNavGeo;
	[SerializeField]
	private bool selectAll = false;
	[SerializeField]
	private bool unselectAll = false;
	/// <summary>
	/// Chapters are matched by their ChapterNumber field, not by their position in this list.
	/// </summary>
	[SerializeField]
	private List<Chapter> chapters;

	/// <summary>
	/// One-based. LoadScenes refuses values below 1, and IsSceneValid tries the entry at index
	/// currentChapter - 1 first.
	/// </summary>
	[SerializeField]
	private int currentChapter = 1;

    [SerializeField] 
    private bool selectAllEnvArtGeos;

    [SerializeField] 
    private bool unselectAllEnvArtGeos;

    /// <summary>
    /// Each entry's scene name must be unique, because Awake adds the names to a dictionary with
    /// Add, which throws on a duplicate key.
    /// </summary>
    [SerializeField] 
    private List<Scene> envArtGeo;

    /// <summary>
    /// Names listed here pass IsSceneValid even when they are neither art scenes nor chapter
    /// scenes.
    /// </summary>
    [SerializeField] 
    private List<Scene> dynamicSceneRoots;

	/// <summary>
	/// FIFO queue of names, drained by LoadRequestedScenes in Update. Duplicates are allowed here
	/// and are filtered when dequeued.
	/// </summary>
	private Queue<string> requestedScenesToLoad;

	private Queue<string> requestedScenesToUnload;

	/// <summary>
	/// Starts as null. Null checks on it cast to object so that a plain reference comparison is
	/// used instead of Unity's overloaded equality.
	/// </summary>
	private List<SceneRoot> openSceneRoots = default(List<SceneRoot>);

	/// <summary>
	/// Set while Resources.UnloadUnusedAssets runs. While it is non-null, IsUnloading stays true
	/// and no new loads start.
	/// </summary>
	private AsyncOperation unloadingAsyncOperation;

	/// <summary>
	/// Names of scenes reported as loaded without a SceneRoot existing. Lookups always search
	/// openSceneRoots first and this list second.
	/// </summary>
	private List<string> openSpoofedSceneRoots = default(List<string>);

    /// <summary>
    /// Static, so the flag is shared by every SceneMaster. It is read when a load request is
    /// dequeued, not when it is queued.
    /// </summary>
    private static bool preventArtLoad;

    private static SceneMaster instance = null;

    /// <summary>
    /// Maps an art scene name to the PreloadTransformation that AddSceneRoot applies to that
    /// scene's root.
    /// </summary>
    private Dictionary<string, Scene.TransformationProperties> sceneTransformationTable;

	/// <summary>
	/// Stays null on any SceneMaster whose Awake found an existing instance, and Update returns
	/// early in that case, so such an object never streams anything.
	/// </summary>
	private SceneMaster.EnsureScenesLoadedAlgorithm ensureScenesLoadedAlgorithm;
	/// <summary>
	/// Requests made through the public API while the algorithm is running wait here. They move to
	/// the main queues after the algorithm finishes.
	/// </summary>
	private Queue<string> externalLoadRequestsOnHold;
	private Queue<string> externalUnloadRequestsOnHold;

    public delegate void SceneLoadStatusCallback(string scene);
	public delegate void StreamingScenesEventHandler(string sceneName, StreamingEventType sceneMovedToThisList);
    /// <summary>
    /// A normal load raises RequestForLoad, ActivelyLoading, then Loaded. A normal unload raises
    /// RequestForUnload, then SuccessfullyUnloaded.
    /// </summary>
    public enum StreamingEventType {RequestForLoad, ActivelyLoading, Loaded, RequestForUnload, SuccessfullyUnloaded};

    private event StreamingScenesEventHandler OnMovingToStreamingList;
	/// <summary>
	/// Fires when the last active async load finishes, when a load is spoofed, and early when a
	/// request names a scene that is already loaded while nothing else is queued or loading.
	/// </summary>
	private event SceneLoadStatusCallback sceneLoadFinished;
	private event SceneLoadStatusCallback sceneUnloadFinished;

	public void AddOnMovingToStreamingList(StreamingScenesEventHandler addEvent)
	{
		OnMovingToStreamingList += addEvent;
	}

	public void RemoveOnMovingToStreamingList(StreamingScenesEventHandler toRemove)
	{
		OnMovingToStreamingList -= toRemove;
	}

    public void RegisterSceneLoadFinishedCallback(SceneLoadStatusCallback fnc)
    {
        sceneLoadFinished += fnc;
    }

    public void RemoveSceneLoadFinishedCallback(SceneLoadStatusCallback fnc)
    {
        sceneLoadFinished -= fnc;
    }

    public void RegisterSceneUnloadFinishedCallback(SceneLoadStatusCallback fnc)
    {
        sceneUnloadFinished += fnc;
    }

    public void RemoveSceneUnloadFinishedCallback(SceneLoadStatusCallback fnc)
    {
        sceneUnloadFinished -= fnc;
    }

	/// <summary>
	/// Holds the first SceneMaster whose Awake ran. Reset clears it when that object is destroyed.
	/// </summary>
	public static SceneMaster Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Returns a new list, so later changes to the active loads do not affect the caller's copy.
	/// </summary>
	public IEnumerable<string> ListOfActiveLoadingScenes()
	{
		List<string> scenes = new List<string>();
		foreach( ActivelyLoadingScene scene in activeLoadingScenes )
			scenes.Add( scene.SceneName );
		return scenes;
	}

	public int CurrentChapter
	{
		get { return currentChapter; }
	}

	public ProgressionDatabase.EChapter OwnerChapter
	{
		get { return ownerChapter; }
	}

	public Scene MasterNavGeo
	{
		get { return masterNavGeo; }
	}

	public bool SelectAll
	{
		get { return selectAll; }
		set { this.selectAll = value; }
	}

	public bool UnselectAll
	{
		get { return this.unselectAll; }
		set { this.unselectAll = value; }
	}

	public List<Chapter> Chapters
	{
		get { return chapters; }
	}

	public bool SelectAllEnvArtGeos
	{
		get { return selectAllEnvArtGeos; }
        set { this.selectAllEnvArtGeos = value; }
	}

	public bool UnselectAllEnvArtGeos
	{
		get { return unselectAllEnvArtGeos; }
        set { this.unselectAllEnvArtGeos = value; }
	}

	public List<Scene> EnvArtGeo
	{
        get { return envArtGeo; }
        set { envArtGeo = value; }
	}

    public List<Scene> DynamicSceneRoots
    {
        get { return dynamicSceneRoots; }
    }

	// Used by test tools
	public IEnumerable<string> RequestedScenesToLoad
	{
		// Exposes the live queue itself rather than a copy.
		get { return requestedScenesToLoad; }
	}

	// Used by test tools
	public IEnumerable<string> RequestedScenesToUnload
	{
		get { return requestedScenesToUnload; }
	}

	/// <summary>
	/// A snapshot of real SceneRoot names in registration order. Spoofed scenes are not included.
	/// </summary>
	public List<string> ListOfLoadedScenes()
	{
		List<string> loadedScenes = new List<string>();
		for( int i = 0; i < openSceneRoots.Count; i++ ){
			loadedScenes.Add( openSceneRoots[i].sceneString );
		}
		return loadedScenes;
	}

    public static bool PreventArtLoad
    {
        get
        {
            return preventArtLoad;
        }
        set
        {
            preventArtLoad = value;
        }
    }

    /// <summary>
    /// Only the first instance initializes. The DisableOMNIToggle request and release bracket the
    /// whole setup, including the synchronous chapter load.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            if (AbcController.Instance != null)
            {
                AbcController.Instance.DisableOMNIToggle.Request();
            }

            if (StreamingDebugger.Instance == null)
            {
                StreamingDebugger.CreateInstance(this);
            }

            instance = this;

			// AddSceneRoot may already have created the list if a root registered first. In that
			// case the list is kept and LoadScenes merges in the roots it finds.
			if ( (object)openSceneRoots == null ) {
				openSceneRoots = FindAlreadyOpenSceneRoots();
			}

            if ((object)openSpoofedSceneRoots == null)
            {
                openSpoofedSceneRoots = new List<string>();
            }

            requestedScenesToLoad = new Queue<string>();
			requestedScenesToUnload = new Queue<string>();
			activeLoadingScenes = new List<ActivelyLoadingScene>( maxSimultaneousLoadingScenes );
			externalLoadRequestsOnHold = new Queue<string>();
			externalUnloadRequestsOnHold = new Queue<string>();
			// The algorithm receives the internal request methods, so its own requests bypass the
			// on-hold check that blocks external ones while it runs.
			ensureScenesLoadedAlgorithm = new SceneMaster.EnsureScenesLoadedAlgorithm( this, InternalRequestSceneUnload, InternalRequestSceneLoad );

			if( GlobalSingletonWrapper<SaveLoadMgr>.Instance == null )
			{
				GlobalSingletonWrapper<SaveLoadMgr>.CreateInstance();
			}

            if (InGameOptions.Instance.GamepadMode)
            {
                RewiredWrapper.Init();
            }

            InGameOptions.Instance.OnGamepadModeChanged += OnGamepadModeChanged;

            // Must exist before any AddSceneRoot call, because AddSceneRoot reads it without a
            // null check.
            sceneTransformationTable = new Dictionary<string, Scene.TransformationProperties>();

            for(int i = 0; i < envArtGeo.Count; i++)
            {
                sceneTransformationTable.Add(envArtGeo[i].GetSceneName(), envArtGeo[i].PreloadTransformation);
            }

            // Runs last, so that the queues, the algorithm and the transformation table are all
            // ready before any scene is loaded.
            LoadScenes();

            if (AbcController.Instance != null)
            {
                AbcController.Instance.DisableOMNIToggle.Release();
            }
        }
    }

    /// <summary>
    /// Adds LightProbeSettings to this same GameObject only when no instance exists yet.
    /// </summary>
    private void Start()
    {
        if (LightProbeSettings.Instance == null)
        {
            gameObject.AddComponent<LightProbeSettings>();
        }
    }

	void OnGamepadModeChanged(bool enabled){
		GlobalSingletonWrapper<SaveLoadMgr>.Instance.ReloadSave();
	}

	/// <summary>
	/// Returns -1 when the list has not been created yet, which is distinct from 0 open roots.
	/// </summary>
	public int GetNumberOfOpenSceneRoots()
	{
		if( (object)openSceneRoots != null ){
			return openSceneRoots.Count;
		}
		else{
			return -1;
		}
	}

    /// <summary>
    /// A duplicate registration only logs a warning. The transformation and the reparenting below
    /// still run for it. The transformation is applied only when root.sceneString is an art scene
    /// name from envArtGeo.
    /// </summary>
    public void AddSceneRoot( SceneRoot root )
    {
		if( (object)openSceneRoots == null ){
			openSceneRoots = new List<SceneRoot>();
		}

		if( openSceneRoots.Contains( root ) == false ){
			openSceneRoots.Add( root );
		}
		else{
			Debug.LogWarning( "[SceneMaster] The SceneRoot " + root.name + " already exists in an open SceneRoot", this );
		}

        Scene.TransformationProperties transformProps;
        if(sceneTransformationTable.TryGetValue(root.sceneString, out transformProps))
        {
            transformProps.ApplyToTransform(root.transform);
        }
        root.transform.parent = transform;
	}

	/// <summary>
	/// Does nothing if the root was never registered or the list does not exist yet.
	/// </summary>
	public void RemoveSceneRoot( SceneRoot root )
	{
		if( (object)openSceneRoots != null ){
			openSceneRoots.Remove( root );
		}
	}

	public bool IsSceneRootLoaded( string rootName )
	{
		int index = 0;
		bool spoofed = false;
		return IsSceneRootLoaded( rootName, ref index, ref spoofed );
	}

	/// <summary>
	/// When spoofed comes back false, index points into openSceneRoots; when it is true, index
	/// points into openSpoofedSceneRoots. Both are left unchanged if the name is not found.
	/// Example: a name found only at position 2 of the spoofed list yields index 2 with spoofed
	/// true.
	/// </summary>
	private bool IsSceneRootLoaded( string rootName, ref int index, ref bool spoofed )
	{
		bool isRootLoaded = false;

		for( int i = 0; i < openSceneRoots.Count; i++ )
		{
			if( SceneRoot.Equals( openSceneRoots[i].sceneString, rootName ) )
			{
				index = i;
				spoofed = false;
				isRootLoaded = true;
				break;
			}
		}

        if(openSpoofedSceneRoots != null && !isRootLoaded)
        {
            for(int i = 0; i < openSpoofedSceneRoots.Count; i++)
            {
                if(SceneRoot.Equals(openSpoofedSceneRoots[i], rootName))
                {
                    index = i;
                    spoofed = true;
                    isRootLoaded = true;
                    break;
                }
            }
        }

		return isRootLoaded;
	}

	/// <summary>
	/// Looks only at async loads already in flight, not at queued requests. A null name returns
	/// false.
	/// </summary>
	private bool IsSceneRootLoading( string rootName )
	{
		bool isRootLoading = false;

		if( rootName != null ) {
			for( int i = 0; i < activeLoadingScenes.Count; i++ ){
				if( SceneRoot.Equals( activeLoadingScenes[i].SceneName, rootName ) ){
					isRootLoading = true;
					break;
				}
			}
		}

		return isRootLoading;
	}

	/// <summary>
	/// A scene is valid if it is an art scene, a dynamic root, or in any chapter. The current
	/// chapter is tried before the full scan. Example: with currentChapter 3, chapters[2] is
	/// checked only if its ChapterNumber is 3; otherwise every chapter is scanned.
	/// </summary>
	private bool IsSceneValid( string rootName )
	{
        bool isValid = IsArtScene(rootName);

        if(isValid == false)
        {
            for(int i = 0; i < dynamicSceneRoots.Count && isValid == false; i++)
            {
                isValid |= dynamicSceneRoots[i].IsName(rootName);
            }
        }

        if(isValid == false)
        {
		
		    if( currentChapter - 1 >= 0 &&
			    currentChapter - 1 < chapters.Count &&
			    currentChapter == chapters[currentChapter-1].ChapterNumber )
		    {
			    isValid = DoesChapterContainScene( chapters[currentChapter-1], rootName );
		    }

		    if( isValid == false )
		    {			
			    isValid = IsSceneInChaptersList( rootName );
		    }
        }

		return isValid;
	}

	/// <summary>
	/// Also used by EnsureScenesLoadedAlgorithm to exclude chapter scenes from both its loads and
	/// its unloads.
	/// </summary>
	public bool IsSceneInChaptersList( string sceneName )
	{
		bool isInChaptersList = false;
		for( int i = 0; i < chapters.Count && isInChaptersList == false; i++ ){
			isInChaptersList |= DoesChapterContainScene( chapters[i], sceneName );
		}
		return isInChaptersList;
	}

	private static bool DoesChapterContainScene( Chapter chapter, string sceneName )
	{
		bool doesContainScene = false;
		
		for( int i = 0; i < chapter.scenes.Count && doesContainScene == false; i++ )
		{
			doesContainScene |= chapter.scenes[i].IsName( sceneName );
		}
		
		return doesContainScene;
	}

    /// <summary>
    /// Queues each art scene that is neither open nor spoofed. The requests go through
    /// RequestSceneLoad, so they are held while the algorithm runs.
    /// </summary>
    public void RequestLoadAllArt()
    {
        if(envArtGeo != null)
        {
            for(int i = 0; i < envArtGeo.Count; i++)
            {
                Scene artGeo = envArtGeo[i];
                bool foundOpenSceneRoot = false;
                foreach( SceneRoot sceneRoot in openSceneRoots ){
                    if(artGeo.IsName(sceneRoot.sceneString)){
                        foundOpenSceneRoot = true;
                        break;
                    }
                }
                
                if(openSpoofedSceneRoots != null && foundOpenSceneRoot == false)
                {
                    foreach(string spoof in openSpoofedSceneRoots)
                    {
                        if(artGeo.IsName(spoof))
                        {
                            foundOpenSceneRoot = true;
                            break;
                        }
                    }
                }
                
                if(foundOpenSceneRoot == false)
                {
                    string sceneName = envArtGeo[i].GetSceneName();
                    RequestSceneLoad(sceneName);
                }
            }
        }
    }

	/// <summary>
	/// Returns the first chapter whose ChapterNumber matches, or null.
	/// </summary>
	private Chapter FindChapter( int chapterNumber )
	{
		Chapter foundChapter = null;
		for( int i = 0; i < chapters.Count; i++ )
		{
			if( chapters[i].ChapterNumber == chapterNumber )
			{
				foundChapter = chapters[i];
				break;
			}
		}
		return foundChapter;
	}

	/// <summary>
	/// Held requests raise no RequestForLoad event, either now or when they are later moved to the
	/// main queue.
	/// </summary>
	public void RequestSceneLoad( string sceneName )
	{
		if (ExternalLoadUnloadRequestsAreAllowed ()) {
			InternalRequestSceneLoad( sceneName );
		} else {
			externalLoadRequestsOnHold.Enqueue( sceneName );
		}
	}

	private void InternalRequestSceneLoad( string sceneName )
	{
		requestedScenesToLoad.Enqueue( sceneName );
		
		if(OnMovingToStreamingList != null){
			OnMovingToStreamingList( sceneName, StreamingEventType.RequestForLoad );
		}
	}

	public void RequestSceneUnload( string sceneName )
	{
		if (ExternalLoadUnloadRequestsAreAllowed ()) {
			InternalRequestSceneUnload( sceneName );
		} else {
			externalUnloadRequestsOnHold.Enqueue( sceneName );
		}
	}

	private void InternalRequestSceneUnload( string sceneName )
	{
		requestedScenesToUnload.Enqueue( sceneName );
		if( OnMovingToStreamingList != null ){
			OnMovingToStreamingList( sceneName, StreamingEventType.RequestForUnload );
		}
	}

	/// <summary>
	/// If the algorithm is already running, the call is ignored and loadFinishedCallback is never
	/// invoked.
	/// </summary>
	public void RequestOnlyTheseScenesLoaded( string[] scenes, System.Action loadFinishedCallback )
	{
		if (ExternalLoadUnloadRequestsAreAllowed ()) {
			ensureScenesLoadedAlgorithm.RequestOnlyTheseScenesLoaded (scenes, loadFinishedCallback);
		}
	}

	private bool ExternalLoadUnloadRequestsAreAllowed()
	{
		return !ensureScenesLoadedAlgorithm.IsAlgorithmRunning ();
	}

	/// <summary>
	/// Acts only once nothing is queued, loading or unloading. From the external-wait state it
	/// issues its own requests. From the own-wait state it finishes. If its requests were empty
	/// because everything was already in place, it finishes on the next Update.
	/// </summary>
	private void CheckForNotifyingEnsureSceneLoadedAlgorithm()
	{
		if (IsUnloading () == false && IsLoadingOrHasRequest () == false) {
			if (ensureScenesLoadedAlgorithm.IsWaitingForExternalRequestsToFinish ()) {
				ensureScenesLoadedAlgorithm.RequestLoadsAndUnloadsToEnsureOnlyDesiredScenesLoaded ();
			} else if (ensureScenesLoadedAlgorithm.IsWaitingForOwnRequestsToFinish ()) {
				ensureScenesLoadedAlgorithm.FinishRequest ();
				// FinishRequest sets the state to NOT_IN_USE before it invokes the callback.
				// Requests made inside the callback therefore go straight to the main queues, and
				// the held requests are appended behind them.
				TransferRequestOnHoldToMainQueues ();
			}
		}
	}

	private void TransferRequestOnHoldToMainQueues()
	{
		TransferQueueContents (externalLoadRequestsOnHold, requestedScenesToLoad);
		TransferQueueContents (externalUnloadRequestsOnHold, requestedScenesToUnload);
	}

	/// <summary>
	/// Moves the items one by one, so their FIFO order is kept.
	/// </summary>
	private static void TransferQueueContents( Queue<string> fromQueue, Queue<string> toQueue )
	{
		while (fromQueue.Count > 0) {
			toQueue.Enqueue (fromQueue.Dequeue ());
		}
	}

    /// <summary>
    /// If Unity returns no AsyncOperation, the request is dropped with no event and no slot is
    /// used.
    /// </summary>
    private void PerformLoad(string sceneName)
    {
		AsyncOperation async = Application.LoadLevelAdditiveAsync( sceneName );

		if( (object)async != null )
		{
			ActivelyLoadingScene justLoadedScene = ActivelyLoadingScene.TrackAsyncSceneLoad( sceneName, async );
	
			if( justLoadedScene != null )
			{
				activeLoadingScenes.Add( justLoadedScene );
				
				if( OnMovingToStreamingList != null )
					OnMovingToStreamingList( sceneName, StreamingEventType.ActivelyLoading );
			}
		}
    }

    /// <summary>
    /// The lightmap is removed first, because RemoveSceneLightmap finds the root by name in
    /// openSceneRoots. The root is then taken out of the list before it is destroyed, so the list
    /// never holds a destroyed root.
    /// </summary>
    private void PerformUnload(int index)
    {
		if( index < openSceneRoots.Count
		   && index >= 0 ){
			string sceneName = openSceneRoots[index].sceneString;
	
			RemoveSceneLightmap( sceneName );
			
			// Destroys immediately so the root is fully removed this frame
			GameObject sceneRootGO = openSceneRoots[index].gameObject;
			openSceneRoots.RemoveAt( index );
			DestroyImmediate( sceneRootGO );
			
			if( OnMovingToStreamingList != null ) {
				OnMovingToStreamingList( sceneName, StreamingEventType.SuccessfullyUnloaded );
			}
			
			if( sceneUnloadFinished != null ) {
				sceneUnloadFinished( sceneName );
			}
		}
    }

	/// <summary>
	/// When LightmapSettingsUtil.RemoveAt returns true, every open root refreshes its lightmap
	/// indices. That includes the root being unloaded, which is still in the list at this point.
	/// </summary>
	private void RemoveSceneLightmap( string sceneName )
	{
		SceneRoot root = GetOpenSceneRoot( sceneName );
		if( (Object)root != null ){
			int lightmapIndex = root.Lightmap.FindLightmapIndex();
			if( (LightmapSettingsUtil.IsIndexValid( lightmapIndex ) && LightmapSettingsUtil.RemoveAt( lightmapIndex )) ) {
				FixLightmapIndices();
			}
		}
	}

	private void FixLightmapIndices()
	{
		Debug.LogWarning( "[SceneMaster] Lightmap array was degragmented so we must fix all the renderers." );
		for( int i = 0; i < openSceneRoots.Count; i++ ){
			openSceneRoots[i].FixLightmapIndices();
		}
	}

	public SceneRoot GetOpenSceneRoot( string name )
	{
		SceneRoot foundRoot = null;
		for( int i = 0; i < openSceneRoots.Count; i++ ){
			if( SceneRoot.Equals( openSceneRoots[i].sceneString, name ) ){
				foundRoot = openSceneRoots[i];
				break;
			}
		}
		return foundRoot;
	}

	private void PrintLightmapArrayFragmentation()
	{
		Debug.Log( "lightmap array: " + LightmapSettingsUtil.GetFragmentation() + " length: " + LightmapSettings.lightmaps.Length );
	}

	/// <summary>
	/// Loads are tried before unloads. A load still waits while an unload is queued or running, so
	/// an unload queued in the same frame delays it. The algorithm check runs last, so it sees the
	/// state after this frame's work.
	/// </summary>
	private void Update()
    {
        if (ensureScenesLoadedAlgorithm == null)
        {
            return;
        }

        LoadRequestedScenes();
        UnloadRequestedScenes();

		TrackActivelyLoadingScenes();
		CheckForNotifyingEnsureSceneLoadedAlgorithm ();

        if (StreamingDebugger.Instance != null)
        {
            StreamingDebugger.Instance.Update();
        }
    }

	/// <summary>
	/// Walks backwards so that RemoveAt does not skip entries. Example: if A then B finish in the
	/// same frame, B is removed first (count 1, no callback), then A (count 0), so
	/// sceneLoadFinished receives A.
	/// </summary>
	private void TrackActivelyLoadingScenes()
	{
		for( int i = activeLoadingScenes.Count - 1; i >= 0; --i )
		{
			ActivelyLoadingScene scene = activeLoadingScenes[i];
			if( scene.Status.isDone )
			{
				activeLoadingScenes.RemoveAt( i );
				
				if( OnMovingToStreamingList != null ){
					OnMovingToStreamingList( scene.SceneName, StreamingEventType.Loaded );
				}

				if( activeLoadingScenes.Count == 0 && sceneLoadFinished != null ){
					sceneLoadFinished( scene.SceneName );
				}
			}
		}
	}

	/// <summary>
	/// Each dequeued request is consumed even when it is rejected (already loading, or not valid).
	/// Rejected requests are not requeued and do not use a slot, so the loop goes on to the next
	/// one.
	/// </summary>
	private void LoadRequestedScenes()
	{
		if( IsUnloading() == false ) {
			while( requestedScenesToLoad.Count > 0 && activeLoadingScenes.Count < activeLoadingScenes.Capacity ) {
				// Check feasibility of load request
				string nextLoadRequest = requestedScenesToLoad.Dequeue();
				if( IsSceneRootLoading(nextLoadRequest ) == false ) {
					if( IsSceneRootLoaded( nextLoadRequest ) == false ) {
						if( IsSceneValid( nextLoadRequest ) ) {
							
							// Do we want to prevent the load?
							if( PreventArtLoad == false || IsArtScene(nextLoadRequest) == false )
							{
								PerformLoad(nextLoadRequest);
							}
							else
							{
								SpoofSuccessfulLoad(nextLoadRequest);
							}
						}
					}
					else {
						// Do an early notification if there are no loading and no requested scenes and the scene is already loaded.
						// We have to do this after we've tried for the most to load the scene.
						if( requestedScenesToLoad.Count == 0 && activeLoadingScenes.Count == 0 ) {
							if( sceneLoadFinished != null ) {
								sceneLoadFinished( nextLoadRequest );
							}
						}
					}
				}
			}
		}
	}

    public bool IsUnloading()
    {
        return (requestedScenesToUnload != null && requestedScenesToUnload.Count > 0) || unloadingAsyncOperation != null;
	}

    /// <summary>
    /// Raises the same events as a real load within a single call. The scene never enters
    /// activeLoadingScenes, so sceneLoadFinished fires even while other loads are still running.
    /// </summary>
    private void SpoofSuccessfulLoad(string sceneName)
    {
        if (OnMovingToStreamingList != null)
        {
            OnMovingToStreamingList.Invoke(sceneName, StreamingEventType.ActivelyLoading);
        }

        if (openSpoofedSceneRoots != null)
        {
            openSpoofedSceneRoots.Add(sceneName);
        }

        if (OnMovingToStreamingList != null)
        {
            OnMovingToStreamingList.Invoke(sceneName, StreamingEventType.Loaded);
        }

        if (sceneLoadFinished != null)
        {
            sceneLoadFinished.Invoke(sceneName);
        }
    }

    /// <summary>
    /// The condition is checked before the iterator, so the loop stops right after the first match.
    /// Example: for envArtGeo [X, Y] and name Y, pass one sets false and i becomes 1, pass two sets
    /// true and i becomes 2, and the loop exits. An empty list gives false.
    /// </summary>
    private bool IsArtScene(string name)
    {
        bool isArtGeo = false;
        for(int i = 0; i < envArtGeo.Count && isArtGeo == false; isArtGeo = envArtGeo[i].IsName(name), i++)
        {
        }
        return isArtGeo;
	}

	/// <summary>
	/// Drains the whole queue in one frame, with no limit. Requests for scenes that are still
	/// loading, not open or not valid are dropped.
	/// </summary>
	private void UnloadRequestedScenes()
	{
        bool requestedScenesUnloading = false;

        while (requestedScenesToUnload.Count > 0) {
			string name = requestedScenesToUnload.Dequeue();
			if( IsSceneRootLoading( name ) == false ) {
				int index = -1;
                bool spoofedRoot = false;

				// The index is meaningful only for the list that spoofedRoot selects, which is why
				// the branch below picks either a real unload or a spoofed one.
				if( IsSceneRootLoaded( name, ref index, ref spoofedRoot ) && IsSceneValid( name ) ) {

                    if (!spoofedRoot)
                    {
                        PerformUnload(index);
                        requestedScenesUnloading = true;
                    }
                    else
                    {
                        SpoofSuccessfulUnload(index);
                    }
				}
			}
        }

        if (requestedScenesUnloading)
        {
            // Started only when a real root was destroyed. A later unload replaces this reference
            // with a new operation.
            unloadingAsyncOperation = Resources.UnloadUnusedAssets();
        }

        // Cleared once Unity reports the operation done. Until then, IsUnloading keeps loads
        // waiting.
        if (unloadingAsyncOperation != null && unloadingAsyncOperation.isDone)
        {
            unloadingAsyncOperation = null;
        }
	}

    /// <summary>
    /// Removes the name from the spoofed list and raises the unload notifications. An index outside
    /// the list does nothing.
    /// </summary>
    private void SpoofSuccessfulUnload(int index)
    {
        if(openSpoofedSceneRoots != null && index >= 0 && index < openSpoofedSceneRoots.Count)
        {
            string sceneName = openSpoofedSceneRoots[index];
            openSpoofedSceneRoots.RemoveAt(index);

            if (OnMovingToStreamingList != null)
            {
                OnMovingToStreamingList.Invoke(sceneName, StreamingEventType.SuccessfullyUnloaded);
            }

            if (sceneUnloadFinished != null)
            {
                sceneUnloadFinished.Invoke(sceneName);
            }
        }
    }

    private List<SceneRoot> FindAlreadyOpenSceneRoots()
    {
        List<SceneRoot> foundRoots = new List<SceneRoot>();

        // Unity's FindObjectsOfType returns only active objects, so inactive SceneRoots are not
        // picked up.
        SceneRoot[] roots = (SceneRoot[])FindObjectsOfType( typeof( SceneRoot ) );

        if( roots != null && roots.Length > 0 ) {
            foundRoots.AddRange(roots);
        }

        return foundRoots;
    }

    /// <summary>
    /// Runs synchronously under a high thread-priority request that is released at the end. No path
    /// returns early, so the release is reached unless something throws.
    /// </summary>
    private void LoadScenes()
	{
		ThreadPriorityManager.HighPriorityRequest.Request();

		List<SceneRoot> allSceneRoots = FindAlreadyOpenSceneRoots();

		if( (object)openSceneRoots == null ){
			openSceneRoots = allSceneRoots;
		}
		else{
			// Roots already registered are skipped, and so are roots whose name is in the spoofed
			// list.
			for( int i = 0; i < allSceneRoots.Count; i++ ){
				if( openSceneRoots.Contains( allSceneRoots[i] ) == false ){
                    bool add = true;
                    if(openSpoofedSceneRoots != null)
                    {
                        add = !openSpoofedSceneRoots.Contains(allSceneRoots[i].sceneString);
                    }
                    
                    if(add)
                    {
                        openSceneRoots.Add( allSceneRoots[i] );
                    }
				}
			}
		}
        // Get the chapter we need to load
        if (currentChapter >= 1)
		{
            int chapterIndexToLoad = -1;
            
            for (int i = 0; i < chapters.Count; i++)
            {
                if (chapters[i].ChapterNumber == currentChapter)
                {
                    chapterIndexToLoad = i;
                    break;
                }
            }

            if (chapterIndexToLoad != -1)
            {
                // True when the master nav scene is already open or spoofed, or when a load was
                // issued for a non-empty name. It stays false when there is no masterNavGeo.
                bool isNavLoaded = false;
                if (masterNavGeo != null)
                {
                    bool foundNav = false;
                    foreach (SceneRoot root in openSceneRoots)
                    {
                        if (masterNavGeo.IsName(root.sceneString))
                        {
                            foundNav = true;
                            isNavLoaded = true;
                            break;
                        }
                    }
                    
                    if(openSpoofedSceneRoots != null)
                    {
                        foreach(string name in openSpoofedSceneRoots)
                        {
                            if(masterNavGeo.IsName(name))
                            {
                                foundNav = true;
                                isNavLoaded = true;
                                break;
                            }
                        }
                    }
                    
                    if(foundNav == false)
                    {
                        string mNavGeoName = masterNavGeo.GetSceneName();
                        if (mNavGeoName != null && mNavGeoName != string.Empty)
                        {
                            Application.LoadLevelAdditive(mNavGeoName);
                            isNavLoaded = true;
                        }
                    }
                    else
                    {
                        isNavLoaded = true;
                    }
                }
                else
                {
                    isNavLoaded = false;
                }

                // Load appropriate art geo here.
                for (int i = 0; i < chapters[chapterIndexToLoad].scenes.Count; i++)
                {
                    Scene currScene = chapters[chapterIndexToLoad].scenes[i];
                    SceneRoot foundInOpenSceneRoots = null;

                    foreach (SceneRoot root in openSceneRoots)
                    {
                        if (currScene.IsName(root.sceneString))
                        {
                            foundInOpenSceneRoots = root;
                            break;
                        }
                    }
                    
                    bool foundInOpenSpoof = false;
                    if(openSpoofedSceneRoots != null && foundInOpenSceneRoots == null)
                    {
                        foreach(string name in openSpoofedSceneRoots)
                        {
                            if(currScene.IsName(name))
                            {
                                foundInOpenSpoof = true;
                                break;
                            }
                        }
                    }
                    
                    
                    // A temporary nav root is looked for only when the master nav is not loaded
                    // and the scene defines OptTempNav.
                    SceneRoot foundTempNavSceneRoot = null;
                    if (isNavLoaded == false && currScene.OptTempNav != null)
                    {
                        // If we find the scene root in this list, destroy it since we'll use the real mNav.
                        foreach (SceneRoot root in openSceneRoots)
                        {
                            if (SceneRoot.Equals(currScene.OptTempNavName, root.sceneString))
                            {
                                foundTempNavSceneRoot = root;
                                break;
                            }
                        }
                    }

                    // A scene that is missing, not spoofed and marked Load is loaded. A scene that
                    // is open but not marked Load is destroyed along with its temporary nav root.
                    // An open scene marked Load is left as it is.
                    if (foundInOpenSceneRoots == null)
                    {
                        if(foundInOpenSpoof == false)
                        {
                            if ( currScene.Load )
                            {
                                string cSceneName = currScene.GetSceneName();
                                Application.LoadLevelAdditive( cSceneName );
                            }
                        }
                        else
                        {
                            Debug.Log ("[SceneMaster] Scene \"" + currScene.GetSceneName() + "\" is loaded in spoofed list so not doing anything.", this);
                        }
                    }
                    else if ( currScene.Load == false )
                    {
                        // Unity defers DestroyObject until after the current update loop, so the
                        // object still exists for the rest of this method.
                        DestroyObject( foundInOpenSceneRoots.gameObject );
                        if( isNavLoaded == false && foundTempNavSceneRoot != null ) {
                            DestroyObject( foundTempNavSceneRoot.gameObject );
                        }
                    }
                }
            }
            else
            {
				Debug.LogError( "[SceneMaster] No chapter in the list of all chapters contains Chapter Index: " + currentChapter + ". Can't load next chapter.", this );
            }
        }
        else
        {
			Debug.LogError( "[SceneMaster] Current chapter ithisndex (" + currentChapter + ") is out of range!", this );
        }

		ThreadPriorityManager.HighPriorityRequest.Release();
    }

	/// <summary>
	/// Unity also calls Reset in the editor when the component is reset. The instance is cleared
	/// only if it is this object.
	/// </summary>
	private void Reset()
	{
		if( this == instance ){
			instance = null;
		}
	}

    public bool IsLoadingOrHasRequest()
    {
        return (activeLoadingScenes != null && activeLoadingScenes.Count > 0) || (requestedScenesToLoad != null && requestedScenesToLoad.Count > 0);
    }

	public bool IsLoadingOrUnloading()
	{
		return IsLoadingOrHasRequest() || IsUnloading();
	}

	/// <summary>
	/// RemoveRefs drops the algorithm's references to this object and to its callbacks.
	/// </summary>
	void OnDestroy()
	{
		Reset();
		
		if(StreamingDebugger.Instance != null)
		{
			StreamingDebugger.Destroy(this);
		}
		
		if (ensureScenesLoadedAlgorithm != null)
		{
			ensureScenesLoadedAlgorithm.RemoveRefs();
		}
        InGameOptions.Instance.OnGamepadModeChanged -= OnGamepadModeChanged;
	}

    public string[] CompileSceneRootLists(bool forAssetBundle = true)
    {
        List<string> s = new List<string>();

        return s.ToArray();
    }

	/// <summary>
	/// Ensure scene loaded algorithm.
	/// This will make sure that our SceneMaster has only the scenes we've chosen asked for loaded.
	/// It will prevent new asynchronous loads and unloads while after requesting for loads and unloads needed to keep the desired scenes active and
	/// it will only notify the game when the loads and unloads have finished...
	/// When it's waiting for external requests to finish we won't let any internal requests through so it will prioritize reaching a point 
	/// when it can request the loads and unloads.
	/// </summary>
	public class EnsureScenesLoadedAlgorithm
	{
		private SceneMaster ownerSceneMaster;
		private System.Action<string> internalRequestSceneUnload;
		private System.Action<string> internalRequestSceneLoad;
		/// <summary>
		/// Moves from NOT_IN_USE, optionally through
		/// WAITING_FOR_CURRENT_EXTERNAL_REQUESTS_TO_FINISH, to WAITING_FOR_MY_REQUESTS_TO_FINISH,
		/// and back to NOT_IN_USE through FinishRequest.
		/// </summary>
		private AlgorithmState algorithmState;
		private string[] scenesToEnsureLoaded;
		private System.Action scenesToEnsureLoadedCallback;

		enum AlgorithmState
		{
			NOT_IN_USE,
			WAITING_FOR_CURRENT_EXTERNAL_REQUESTS_TO_FINISH,
			WAITING_FOR_MY_REQUESTS_TO_FINISH
		}

		public EnsureScenesLoadedAlgorithm( SceneMaster sceneMaster, System.Action<string> internalUnloadRequest, System.Action<string> internalLoadRequest )
		{
			this.ownerSceneMaster = sceneMaster;
			this.internalRequestSceneUnload = internalUnloadRequest;
			this.internalRequestSceneLoad = internalLoadRequest;
			this.algorithmState = AlgorithmState.NOT_IN_USE;
			this.scenesToEnsureLoaded = null;
			this.scenesToEnsureLoadedCallback = null;
		}

		public void RemoveRefs()
		{
			this.ownerSceneMaster = null;
			this.internalRequestSceneLoad = null;
			this.internalRequestSceneUnload = null;
			this.scenesToEnsureLoadedCallback = null;
		}

		/// <summary>
		/// Keeps a reference to the caller's array, not a copy. If anything is loading, queued or
		/// unloading, the requests are deferred until CheckForNotifyingEnsureSceneLoadedAlgorithm
		/// sees the idle state.
		/// </summary>
		public void RequestOnlyTheseScenesLoaded( string[] scenes, System.Action loadFinishedCallback )
		{
			this.scenesToEnsureLoaded = scenes;
			this.scenesToEnsureLoadedCallback = loadFinishedCallback;
			if (this.ownerSceneMaster.IsUnloading () || this.ownerSceneMaster.IsLoadingOrHasRequest ()) {
				this.algorithmState = AlgorithmState.WAITING_FOR_CURRENT_EXTERNAL_REQUESTS_TO_FINISH;
			}
			else{
				RequestLoadsAndUnloadsToEnsureOnlyDesiredScenesLoaded();
			}
		}

		/// <summary>
		/// Unloads are queued before loads, and chapter scenes are excluded from both. Example:
		/// loaded [A, B, C] with C in a chapter, desired [B, D]: A is unloaded, C is kept and D is
		/// loaded.
		/// </summary>
		public void RequestLoadsAndUnloadsToEnsureOnlyDesiredScenesLoaded()
		{
			// Only real SceneRoots are listed, so a spoofed scene in the desired set gets a load
			// request. LoadRequestedScenes then finds it already loaded and skips it.
			List<string> loadedScenes = ownerSceneMaster.ListOfLoadedScenes ();
			RequestUnloadForScenesNotInSet (loadedScenes);
			RequestLoadForScenesInSet (loadedScenes);
			this.algorithmState = AlgorithmState.WAITING_FOR_MY_REQUESTS_TO_FINISH;
		}

		/// <summary>
		/// Requests unloading scenes that is not in the scenes set and is not in a chapter list.
		/// </summary>
		private void RequestUnloadForScenesNotInSet( List<string> loadedScenes )
		{
			for (int i = 0; i < loadedScenes.Count; i++) {
				string sceneName = loadedScenes[i];
				if (CamoArrayUtil.Contains (scenesToEnsureLoaded, sceneName) == false
					&& ownerSceneMaster.IsSceneInChaptersList (sceneName) == false) {
					internalRequestSceneUnload (sceneName);
				}
			}
		}

		/// <summary>
		/// Requests loading scenes that is in the scenes set and is not in a chapter list.
		/// </summary>
		private void RequestLoadForScenesInSet( List<string> loadedScenes )
		{
			for (int i = 0; i < scenesToEnsureLoaded.Length; i++) {
				string sceneName = scenesToEnsureLoaded[i];
				if (loadedScenes.Contains (sceneName) == false
				    && ownerSceneMaster.IsSceneInChaptersList (sceneName) == false) {
					internalRequestSceneLoad (sceneName);
				}
			}
		}

		/// <summary>
		/// The state is cleared before the callback runs, so the callback may start a new request
		/// right away.
		/// </summary>
		public void FinishRequest()
		{
			System.Action finishedCallback = this.scenesToEnsureLoadedCallback;
			this.scenesToEnsureLoadedCallback = null;
			this.scenesToEnsureLoaded = null;
			this.algorithmState = AlgorithmState.NOT_IN_USE;
			if( finishedCallback != null ) {
				finishedCallback();
			}
		}

		public bool IsAlgorithmRunning()
		{
			return this.algorithmState != AlgorithmState.NOT_IN_USE;
		}

		public bool IsWaitingForExternalRequestsToFinish()
		{
			return this.algorithmState == AlgorithmState.WAITING_FOR_CURRENT_EXTERNAL_REQUESTS_TO_FINISH;
		}

		public bool IsWaitingForOwnRequestsToFinish()
		{
			return this.algorithmState == AlgorithmState.WAITING_FOR_MY_REQUESTS_TO_FINISH;
		}
	}

	/// <summary>
	/// Pairs a scene name with the AsyncOperation of its additive load. TrackActivelyLoadingScenes
	/// polls isDone on it.
	/// </summary>
	private class ActivelyLoadingScene
	{
		string sceneName;
		AsyncOperation status;

		public ActivelyLoadingScene()
		{
			
		}

		public string SceneName
		{
			get{ return sceneName; }
		}

		public AsyncOperation Status
		{
			get{ return status; }
		}

		/// <summary>
		/// Returns null and logs an error when either argument is null. PerformLoad tracks nothing
		/// in that case.
		/// </summary>
		public static ActivelyLoadingScene TrackAsyncSceneLoad( string sceneName, AsyncOperation async )
		{
			ActivelyLoadingScene trackedLoad;

			if( sceneName != null && (object)async != null )
			{
				trackedLoad = new ActivelyLoadingScene();
				trackedLoad.sceneName = sceneName;
				trackedLoad.status = async;
			}
			else
			{
				trackedLoad = null;
				Debug.LogError( "Invalid parameter passed top TrackAsynSceneLoad" );
			}

			return trackedLoad;
		}
	}
}
