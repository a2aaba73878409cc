/*
 * Watches SceneMaster's scene streaming and, on request, measures how much memory each scene adds.
 * Streaming events arrive through callbacks registered in the constructor. Each scene gets a
 * SceneTracker that must follow the expected state order, and Update checks every frame for scenes
 * stuck too long in a state and, every few seconds, for duplicate names in SceneMaster's lists.
 * Problems go to a static log, the console and optionally a toast. The memory test is a state
 * machine driven by Update's timers and by the load and unload callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StreamingDebugger
{
    /// <summary>
    /// Seconds a scene may stay in any state other than Loaded before a single time-out message is
    /// raised.
    /// </summary>
    private const float maxTime = 10.0f;
    private const float displayErrorTime = 5.0f;
    /// <summary>
    /// Seconds between duplicate scans of SceneMaster's four lists.
    /// </summary>
    private const float duplicateCheckTime = 5.0f;

    /// <summary>
    /// Receives one SceneStats for each scene the memory test measures.
    /// </summary>
    public delegate void MemoryTestDataReceiver(SceneStats result);

    /// <summary>
    /// Called once when the memory test ends, with the success flag and a message.
    /// </summary>
    public delegate void MemoryTestResponder(bool success, string message);

    #region Singleton Way
    /// <summary>
    /// With a null SceneMaster nothing is registered and sceneTrackerLookUp stays null.
    /// UpdateCounter returns early in that case, and Update logs an error every duplicateCheckTime
    /// seconds.
    /// </summary>
    private StreamingDebugger(SceneMaster sceneMaster)
    {
        if (sceneMaster != null)
        {
            this.sceneMaster = sceneMaster;
            sceneMaster.AddOnMovingToStreamingList(OnMovingToStreamingList);

            sceneTrackerLookUp = new Dictionary<string, SceneTracker>();
            showPopUpMessages = true;
            currentTestState = TestState.NOT_TESTING;
            sceneMaster.RegisterSceneLoadFinishedCallback(OnLoad);
            sceneMaster.RegisterSceneUnloadFinishedCallback(OnUnload);
        }
        else
        {
            Debug.LogError("[StreamingDebugger] SceneMaster is null");
        }
    }

    private static StreamingDebugger instance = null;

    /// <summary>
    /// Static, so it outlives Destroy and a later CreateInstance. Nothing in this class removes
    /// entries, so it grows with every reported message.
    /// </summary>
    private static LinkedList<string> errorLog = new LinkedList<string>();

    /// <summary>
    /// A second call only logs an error and keeps the existing instance and its registrations.
    /// </summary>
    public static void CreateInstance(SceneMaster sceneMaster)
    {
        if (instance == null)
        {
            instance = new StreamingDebugger(sceneMaster);
        }
        else
        {
            Debug.LogError("[StreamingDebugger] Tried to create instance when it already exists.");
        }
    }

    public static StreamingDebugger Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Handlers are removed from the SceneMaster passed in, so it must be the one given to
    /// CreateInstance. Clearing sceneMaster makes any still-held reference log errors in Update
    /// instead of querying a stale master.
    /// </summary>
    public static void Destroy(SceneMaster sceneMaster)
    {
        if (instance != null)
        {
            sceneMaster.RemoveOnMovingToStreamingList(instance.OnMovingToStreamingList);
            sceneMaster.RemoveSceneLoadFinishedCallback(instance.OnLoad);
            sceneMaster.RemoveSceneUnloadFinishedCallback(instance.OnUnload);
            instance.sceneMaster = null;
            instance = null;
        }
        else
        {
            Debug.LogError("[StreamingDebugger] Tried to destroy null instance.");
        }
    }

    /// <summary>
    /// Returns the live static list itself, so it also shows messages added after the call.
    /// </summary>
    public static IEnumerable<string> ErrorLog
    {
        get
        {
            return errorLog;
        }
    }
    #endregion

    #region Shared properties

    /// <summary>
    /// Keyed by scene name. A scene is present from its first RequestForLoad until
    /// SuccessfullyUnloaded.
    /// </summary>
    private Dictionary<string, SceneTracker> sceneTrackerLookUp;

    private SceneMaster sceneMaster;

    private float timeSinceDuplicateCheck;

    /// <summary>
    /// Gates only the toast. Messages are always appended to errorLog and sent to Debug.LogError.
    /// </summary>
    private bool showPopUpMessages;

    public bool ShowPopUpMessages
    {
        get { return showPopUpMessages; }
        set { showPopUpMessages = value; }
    }

    /// <summary>
    /// Seconds the memory test waits after a load or unload has settled before it measures or loads
    /// the next scene.
    /// </summary>
    private float delayTime = 2.0f;

    public float DelayTime
    {
        get
        {
            return delayTime;
        }
        set
        {
            // Negative values clamp to 0; for example, -1 becomes 0, so each wait ends on the next
            // Update.
            if (value >= 0)
            {
                delayTime = value;
            }
            else
            {
                delayTime = 0;
            }
        }
    }

    /// <summary>
    /// One measured result: the scene name and the change in used memory, in the units
    /// MemoryUsageWrapper.GetUsedMemory returns. Sorting uses string.CompareTo on the name, which
    /// is culture-sensitive.
    /// </summary>
    public class SceneStats : IComparable<SceneStats>
    {
        private string sceneName;

        private long memory;

        public SceneStats(string name, long memory)
        {
            this.sceneName = name;
            this.memory = memory;
        }

        public string SceneName
        {
            get
            {
                return sceneName;
            }
        }

        public long Memory
        {
            get
            {
                return memory;
            }
        }

        public int CompareTo(SceneStats other)
        {
            return sceneName.CompareTo(other.sceneName);
        }

        public string GetCsvString()
        {
            return sceneName + "," + memory;
        }
    }

    #endregion

    /// <summary>
    /// Order per frame: advance state timers, scan for duplicates when the interval has elapsed,
    /// then step the memory test.
    /// </summary>
    public void Update()
    {
        UpdateCounter();

        timeSinceDuplicateCheck += Time.deltaTime;
        if (timeSinceDuplicateCheck >= duplicateCheckTime)
        {
            if (sceneMaster != null)
            {
                DuplicateCheck(sceneMaster.RequestedScenesToLoad, "RequestedScenesToLoad");
                DuplicateCheck(sceneMaster.ListOfActiveLoadingScenes(), "ActiveLoadingScenes");
                DuplicateCheck(sceneMaster.ListOfLoadedScenes(), "LoadedScenes");
                DuplicateCheck(sceneMaster.RequestedScenesToUnload, "RequestedScenesToUnload");
            }
            else
            {
                Debug.LogError("[StreamingDebugger] SceneMaster is null.  Cannot test for duplicates.");
            }

            // Reset to zero rather than reduced by the interval, so time beyond five seconds is
            // dropped.
            timeSinceDuplicateCheck = 0;
        }

        UpdateMemoryTest();
    }

    #region Streamings Events

    /// <summary>
    /// Only RequestForLoad may introduce an untracked scene. It creates the tracker, and any other
    /// first event for an unknown scene is reported.
    /// </summary>
    private void OnMovingToStreamingList(string sceneName, SceneMaster.StreamingEventType sceneMovedToThisState)
    {
        if (sceneTrackerLookUp.ContainsKey(sceneName))
        {
            SceneTracker temp = sceneTrackerLookUp[sceneName];
            TestForValidSceneStates(temp, sceneMovedToThisState);
        }
        else
        {
            if (sceneMovedToThisState == SceneMaster.StreamingEventType.RequestForLoad)
            {
                SceneTracker newSceneTracker = new SceneTracker(sceneName, SceneMaster.StreamingEventType.RequestForLoad);
                sceneTrackerLookUp.Add(sceneName, newSceneTracker);
            }
            else
            {
                DisplayErrorMessages("Scene " + sceneName + " moved to streaming list but is in state " + sceneMovedToThisState.ToString()
                    + ". Expected: " + SceneMaster.StreamingEventType.RequestForLoad.ToString() + ".", displayErrorTime);
            }
        }
    }

    /// <summary>
    /// The legal chain is RequestForLoad, ActivelyLoading, Loaded, RequestForUnload,
    /// SuccessfullyUnloaded, and RequestForUnload is also accepted directly from RequestForLoad.
    /// Each accepted step resets the scene's timer through ChangeState.
    /// </summary>
    private void TestForValidSceneStates(SceneTracker sceneTracker, SceneMaster.StreamingEventType sceneMovedToThisState)
    {
        switch (sceneMovedToThisState)
        {
            // A repeated RequestForLoad for a tracked scene is ignored: its state and timer are
            // left unchanged.
            case SceneMaster.StreamingEventType.RequestForLoad:
                {

                }
                break;

            case SceneMaster.StreamingEventType.ActivelyLoading:
                {
                    if (sceneTracker.CurState == SceneMaster.StreamingEventType.RequestForLoad)
                    {
                        sceneTracker.ChangeState(sceneMovedToThisState);
                    }
                    else
                    {
                        DisplayErrorMessages("Illegal Transition : " + sceneTracker.SceneName + " From " + sceneTracker.CurState + " To " + sceneMovedToThisState, displayErrorTime);
                    }
                    break;
                }

            case SceneMaster.StreamingEventType.Loaded:
                {
                    if (sceneTracker.CurState == SceneMaster.StreamingEventType.ActivelyLoading)
                    {
                        sceneTracker.ChangeState(sceneMovedToThisState);
                    }
                    else
                    {
                        DisplayErrorMessages("Illegal Transition : " + sceneTracker.SceneName + " From " + sceneTracker.CurState + " To " + sceneMovedToThisState, displayErrorTime);
                    }
                    break;
                }

            case SceneMaster.StreamingEventType.RequestForUnload:
                {
                    //When chapters are chomped and replaced, scenes are moved to RequestForUnload before Loaded
                    if (sceneTracker.CurState == SceneMaster.StreamingEventType.Loaded || sceneTracker.CurState == SceneMaster.StreamingEventType.RequestForLoad)
                    {
                        sceneTracker.ChangeState(sceneMovedToThisState);
                    }
                    else
                    {
                        DisplayErrorMessages("Illegal Transition : " + sceneTracker.SceneName + " From " + sceneTracker.CurState + " To " + sceneMovedToThisState, displayErrorTime);
                    }
                    break;
                }
            case SceneMaster.StreamingEventType.SuccessfullyUnloaded:
                {
                    if (sceneTracker.CurState == SceneMaster.StreamingEventType.RequestForUnload)
                    {
                        // The tracker is removed instead of moved to a new state, so a later
                        // RequestForLoad for this name starts a fresh tracker.
                        sceneTrackerLookUp.Remove(sceneTracker.SceneName);
                    }
                    else
                    {
                        DisplayErrorMessages("Illegal Transition : " + sceneTracker.SceneName + " From " + sceneTracker.CurState + " To " + sceneMovedToThisState, displayErrorTime);
                    }
                    break;
                }
            default:
                {
                    DisplayErrorMessages("This shouldn't happen", displayErrorTime);
                    break;
                }
        }
    }

    /// <summary>
    /// Loaded scenes do not accumulate time. The message fires only on the frame the timer crosses
    /// maxTime; for example, 9.98 plus 0.033 gives 10.013 and raises it, and the next frame starts
    /// at 10.013, which is not below 10, so it stays silent.
    /// </summary>
    private void UpdateCounter()
    {
        if (sceneTrackerLookUp == null)
        {
            return;
        }

        Dictionary<string, SceneTracker>.Enumerator enumerator = sceneTrackerLookUp.GetEnumerator();

        while (enumerator.MoveNext())
        {
            string sceneName = enumerator.Current.Key;

            // Only a field on the SceneTracker object is changed, not the dictionary, so the
            // running enumerator stays valid.
            SceneTracker sceneTracker = sceneTrackerLookUp[sceneName];
            
            if (sceneTracker.CurState != SceneMaster.StreamingEventType.Loaded)
            {
                float temp = sceneTracker.TimeInCurState;
                sceneTracker.TimeInCurState += Time.deltaTime;

                if (temp < maxTime && sceneTracker.TimeInCurState >= maxTime)
                {
                    DisplayErrorMessages("Scene Time-Out @ " + maxTime + ": " + sceneTracker.SceneName + " In " + sceneTracker.CurState, displayErrorTime);
                }
            }
        }
    }

    protected class SceneTracker
    {
        private string sceneName;

        protected float timeInCurState;

        private SceneMaster.StreamingEventType curState;

        public SceneTracker(string sceneString, SceneMaster.StreamingEventType state)
        {
            sceneName = sceneString;
            timeInCurState = 0;
            curState = state;
        }

        public string SceneName
        {
            get { return sceneName; }
        }

        public float TimeInCurState
        {
            get { return timeInCurState; }
            set { timeInCurState = value; }
        }

        public SceneMaster.StreamingEventType CurState
        {
            get { return curState; }
        }

        /// <summary>
        /// Every transition restarts the time-out clock for the new state.
        /// </summary>
        public void ChangeState(SceneMaster.StreamingEventType newState)
        {
            curState = newState;
            timeInCurState = 0;
        }
    }

    /// <summary>
    /// Compares each element with every element, itself included, case-insensitively, so a count
    /// above 1 means another match. Each copy is reported: for ["A", "a", "B"], both "A" and "a"
    /// count 2 and produce two messages. The collection is enumerated more than once, and null is
    /// skipped.
    /// </summary>
    private void DuplicateCheck(IEnumerable<string> enumerable, string collectionName)
    {
        if (enumerable != null)
        {
            IEnumerator<string> enumerator1 = enumerable.GetEnumerator();

            while (enumerator1.MoveNext())
            {
                string sceneName1 = enumerator1.Current;
                int numSceneMatches = 0;
                
                IEnumerator<string> enumerator2 = enumerable.GetEnumerator();

                while (enumerator2.MoveNext())
                {
                    string sceneName2 = enumerator2.Current;
                    if (sceneName1.Equals(sceneName2, StringComparison.OrdinalIgnoreCase))
                    {
                        numSceneMatches++;
                    }
                }
                if (numSceneMatches > 1)
                {
                    DisplayErrorMessages(collectionName + " has duplicates of " + sceneName1, displayErrorTime);
                }
            }
        }
    }

    /// <summary>
    /// The raw text goes to errorLog and the toast. Only the console line gets the prefix, because
    /// the prefix is added after both are built.
    /// </summary>
    private void DisplayErrorMessages(string message, float displayTime)
    {
        errorLog.AddLast(message);

        UIToastMessage newMessage = new UIToastMessage(message, displayTime);

        UIMenuManager menuManager = UIMenuManager.Instance;

        message = "[StreamingDebugger] " + message;

        if (showPopUpMessages)
        {
            if (menuManager != null)
            {
                menuManager.LaunchToastMessage(newMessage);
            }
            else
            {
                Debug.LogError("[StreamingDebugger] UIMenuManager instance is null.");
            }
        }

        Debug.LogError(message);
    }

    #endregion

    #region  Memory Test

    /// <summary>
    /// The scenes to measure, in measuring order. It is null when no test is running.
    /// </summary>
    private List<string> sceneNames;

    private int currentSceneIndex;

    /// <summary>
    /// Used memory recorded just before the current scene's load request; it is the baseline for
    /// that scene's result.
    /// </summary>
    private long memoryWithoutScene;

    private float timeSinceWait;

    private MemoryTestResponder memoryTestResponder;

    private MemoryTestDataReceiver memoryTestDataReceiver;

    private TestState currentTestState;

    /// <summary>
    /// Flow: WAITING_TO_BEGIN while open roots unload, then WAITING_AFTER_UNLOAD. After delayTime,
    /// the baseline is read and a load is requested (WAITING_FOR_EVENT). OnLoad sets
    /// WAITING_AFTER_LOAD, and after delayTime the result is reported and an unload is requested
    /// (WAITING_FOR_EVENT). OnUnload advances the index, back to WAITING_AFTER_UNLOAD or success.
    /// Calling again mid-test replaces the callbacks without notifying the previous responder.
    /// </summary>
    public void RunMemoryTest(MemoryTestResponder responseFunction, MemoryTestDataReceiver receiveFunction)
    {
        bool successfullyInit = InitializeTestVariables(responseFunction, receiveFunction);

        if (successfullyInit)
        {
            // With nothing open there is no unload to wait for, so the first timed wait starts at
            // once. Otherwise OnUnload moves on once the open count reaches zero.
            if (sceneMaster.GetNumberOfOpenSceneRoots() > 0)
            {
                RequestUnloadAllScenes();
            }
            else
            {
                currentTestState = TestState.WAITING_AFTER_UNLOAD;
            }
        }

        else
        {
            string failureReason = "Cannot test since there are no scenes in SceneMaster.";

            EndMemoryTest(false, failureReason);

            Debug.LogError("[StreamingDebugger] " + failureReason);
        }
    }

    /// <summary>
    /// Rebuilds the scene list on every call. The counters and callbacks are stored only when the
    /// list is non-empty.
    /// </summary>
    private bool InitializeTestVariables(MemoryTestResponder responseFunction, MemoryTestDataReceiver receiveFunction)
    {
        sceneNames = GetAllScenes();

        bool hasScenes;

        if (sceneNames.Count > 0)
        {
            currentSceneIndex = 0;
            memoryWithoutScene = 0;
            timeSinceWait = 0;

            memoryTestResponder = responseFunction;
            memoryTestDataReceiver = receiveFunction;

            hasScenes = true;
        }
        else
        {
            hasScenes = false;
        }

        return hasScenes;
    }

    /// <summary>
    /// Collects EnvArtGeo, MasterNavGeo, chapter scenes and dynamic roots in that order. Null Scene
    /// entries are skipped silently, entries with empty names are reported, and repeated names are
    /// kept once.
    /// </summary>
    private List<string> GetAllScenes()
    {
        List<string> list = new List<string>();

        // Add all EnvArtGeo scene that are not null or empty
        for (int i = 0; i < sceneMaster.EnvArtGeo.Count; i++)
        {
            TryToAddScene(list, sceneMaster.EnvArtGeo[i], "EnvArtGeo[" + i + "]");
        }

        // Add MasterNavGeo
        TryToAddScene(list, sceneMaster.MasterNavGeo, "MasterNavGeo");

        // Add Chapter scenes
        for (int i = 0; i < sceneMaster.Chapters.Count; i++)
        {
            Chapter chapter = sceneMaster.Chapters[i];
            for (int j = 0; j < chapter.scenes.Count; j++)
            {
                TryToAddScene(list, chapter.scenes[j], "Chapters[" + i + "].Scenes[" + j + "]");
            }
        }
        
        // Add any dynamically loaded scenes
        for (int i = 0; i < sceneMaster.DynamicSceneRoots.Count; i++)
        {
            TryToAddScene(list, sceneMaster.DynamicSceneRoots[i], "DynamicSceneRoots[" + i + "]");
        }

        return list;
    }

    /// <summary>
    /// Requests unloads only for listed scenes that are loaded; OnUnload then waits for the open
    /// count to reach zero.
    /// </summary>
    private void RequestUnloadAllScenes()
    {
        for (int i = 0; i < sceneNames.Count; i++)
        {
            if (sceneMaster.IsSceneRootLoaded(sceneNames[i]))
            {
                sceneMaster.RequestSceneUnload(sceneNames[i]);
            }
        }

        currentTestState = TestState.WAITING_TO_BEGIN;
    }

    /// <summary>
    /// Returns true only when the name is newly added. A repeat returns false without a message,
    /// and the Contains check is case-sensitive, unlike DuplicateCheck.
    /// </summary>
    private bool TryToAddScene(List<string> sceneNames, Scene scene, string location)
    {
        bool addedScene = false;
        
        if (scene != null)
        {
            string sceneName = scene.GetSceneName();
            
            if ((!string.IsNullOrEmpty(sceneName)))
            {
                if (!sceneNames.Contains(sceneName))
                {
                    sceneNames.Add(sceneName);
                    addedScene = true;
                }
            }
            else
            {
                DisplayErrorMessages("SceneMaster \"" + Application.loadedLevelName + "\" has a scene name in " + location + " that is null or empty.", displayErrorTime);
            }
        }

        return addedScene;
    }

    /// <summary>
    /// The baseline is read immediately before the load request so that the later difference covers
    /// just this scene. A scene that is already loaded would spoil the baseline, so the test ends
    /// instead.
    /// </summary>
    private void TestCurrentScene()
    {
        if (currentSceneIndex >= 0 && currentSceneIndex < sceneNames.Count)
        {
            if (!sceneMaster.IsSceneRootLoaded(sceneNames[currentSceneIndex]))
            {
                string memoryAsString;

                MemoryUsageWrapper.GetUsedMemory(out memoryAsString, out memoryWithoutScene);

                sceneMaster.RequestSceneLoad(sceneNames[currentSceneIndex]);
            }
            else
            {
                const string memoryTestFailedMessage = "Scene was not supposed be loaded when trying to measure memory.  Please rerun test.";

                EndMemoryTest(false, memoryTestFailedMessage);
                
                Debug.LogError("[StreamingDebugger] " + memoryTestFailedMessage);
            }
        }
        else
        {
            const string memoryTestFailedMessage = "Invalid current index.";
            
            EndMemoryTest(false, memoryTestFailedMessage);
           
            Debug.LogError("[StreamingDebugger] " + memoryTestFailedMessage);
        }
    }

    /// <summary>
    /// Example: a baseline of 200,000,000 and a reading of 230,000,000 give 30,000,000. The value
    /// is a signed long and can be negative if other memory was freed meanwhile. The index is not
    /// advanced here but in OnUnload.
    /// </summary>
    private void MeasureMemoryWithScene()
    {
        string memoryAsString;

        long memory;

        MemoryUsageWrapper.GetUsedMemory(out memoryAsString, out memory);

        long memUsage = memory - memoryWithoutScene;

        if (memoryTestDataReceiver != null)
        {
            memoryTestDataReceiver(new SceneStats(sceneNames[currentSceneIndex], memUsage));
        }

        sceneMaster.RequestSceneUnload(sceneNames[currentSceneIndex]);
    }

    /// <summary>
    /// The timer runs only in the two WAITING_AFTER states and restarts at zero when it fires. The
    /// open-root checks, exactly 0 after an unload and exactly 1 after a load, guard the
    /// measurement against stray scenes.
    /// </summary>
    private void UpdateMemoryTest()
    {
        if (currentTestState == TestState.WAITING_AFTER_UNLOAD || currentTestState == TestState.WAITING_AFTER_LOAD)
        {
            timeSinceWait += Time.deltaTime;

            if (timeSinceWait >= delayTime)
            {
                timeSinceWait = 0;

                if (currentTestState == TestState.WAITING_AFTER_UNLOAD)
                {
                    if (sceneMaster.GetNumberOfOpenSceneRoots() == 0)
                    {
                        TestCurrentScene();
                    }
                    else
                    {
                        const string memoryTestFailedMessage = "There should be exactly 0 loaded scenes at this point.  Please rerun test.";

                        EndMemoryTest(false, memoryTestFailedMessage);

                        Debug.LogError("[StreamingDebugger] " + memoryTestFailedMessage);
                    }
                }
                else
                {
                    if (sceneMaster.GetNumberOfOpenSceneRoots() == 1)
                    {
                        MeasureMemoryWithScene();
                    }
                    else
                    {
                        const string memoryTestFailedMessage = "There should be exactly one loaded scene at this point.  Please rerun test.";

                        EndMemoryTest(false, memoryTestFailedMessage);

                        Debug.LogError("[StreamingDebugger] " + memoryTestFailedMessage);
                    }
                }

                // A step that called EndMemoryTest has already set NOT_TESTING, and this check
                // keeps it from being overwritten.
                if (currentTestState != TestState.NOT_TESTING)
                {
                    currentTestState = TestState.WAITING_FOR_EVENT;
                }
            }
        }
    }

    /// <summary>
    /// The responder is invoked before the reset, so a test started from inside the responder would
    /// have its state cleared by the lines that follow.
    /// </summary>
    private void EndMemoryTest(bool success, string message)
    {
        if (memoryTestResponder != null)
        {
            memoryTestResponder(success, message);
        }

        memoryTestResponder = null;
        memoryTestDataReceiver = null;
        sceneNames = null;
        currentTestState = TestState.NOT_TESTING;
    }

    /// <summary>
    /// Loads are handled only while waiting for an event. The name must match exactly and
    /// case-sensitively, and any other scene ends the test as failed.
    /// </summary>
    private void OnLoad(string sceneName)
    {
        if (currentTestState == TestState.WAITING_FOR_EVENT)
        {
            if (sceneName.Equals(sceneNames[currentSceneIndex]))
            {
                currentTestState = TestState.WAITING_AFTER_LOAD;
            }
            else
            {
                const string memoryTestFailedMessage = "Unexpected scene loaded, results are likely incorrect.  Please rerun test.";

                EndMemoryTest(false, memoryTestFailedMessage);

                Debug.LogError("[StreamingDebugger] " + memoryTestFailedMessage);
            }
        }
    }

    /// <summary>
    /// In WAITING_TO_BEGIN, each unload callback rechecks the open count, and only the last one
    /// moves the test on. In WAITING_FOR_EVENT, the expected unload advances the index; with 3
    /// scenes, the unload at index 2 makes the index 3, equal to Count, which reports success.
    /// </summary>
    private void OnUnload(string sceneName)
    {
        if (currentTestState == TestState.WAITING_TO_BEGIN)
        {
            if (sceneMaster.GetNumberOfOpenSceneRoots() <= 0)
            {
                currentTestState = TestState.WAITING_AFTER_UNLOAD;
            }
        }
        else if (currentTestState == TestState.WAITING_FOR_EVENT)
        {
            if (sceneName.Equals(sceneNames[currentSceneIndex]))
            {
                currentSceneIndex++;

                if (currentSceneIndex < sceneNames.Count)
                {
                    currentTestState = TestState.WAITING_AFTER_UNLOAD;
                }
                else
                {
                    EndMemoryTest(true, "Success!");
                }
            }
            else
            {
                const string memoryTestFailedMessage = "Unexpected scene unloaded, results are likely incorrect.  Please rerun test.";

                EndMemoryTest(false, memoryTestFailedMessage);

                Debug.LogError("[StreamingDebugger] " + memoryTestFailedMessage);
            }
        }
    }

    private enum TestState
    {
        NOT_TESTING,
        WAITING_TO_BEGIN,
        WAITING_FOR_EVENT,
        WAITING_AFTER_UNLOAD,
        WAITING_AFTER_LOAD,
    }
    #endregion
}
