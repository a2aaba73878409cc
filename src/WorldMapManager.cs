using System;
using System.Collections;
using MapMode;
using UnityEngine;

/// <summary>
/// The map mode: it shows the current scene's map level through the main camera, one floor at
/// a time, collapsing the floor in on entering and expanding it on leaving, and gives the map UI
/// what it shows of the floors.
/// </summary>
public class WorldMapManager : MonoBehaviour
{
    public struct FloorInformation
    {
        public bool hasPlayer;
        public bool revealed;
        public bool currentDisplayed;
        public int displayNumber;
    }

    [Serializable]
    public class LabelName
    {
        public int[] guid;
        public string name;
    }

    private const string MapAudioCueSheet = "UI_MAPVIEW";

    private static WorldMapManager instance = null;

    [SerializeField]
    private Material[] geoColorMaterials = new Material[0];
    [SerializeField]
    private LabelName[] labelNames = new LabelName[0];
    [SerializeField]
    private Font dynamicLabelFont = null;
    [SerializeField]
    private float collapseTime = 0.5f;
    [SerializeField]
    private Vector3 cameraOffset = new Vector3(0f, 60f, -30f);

    private NetworkMode.UserControlState previousState = NetworkMode.UserControlState.Gameplay;
    private bool isEnteringOrExiting;
    private WorldMapLevel currentLevel;

    public event Action OnFloorChanged;
    public event Action OnMapFinishedLoadingData;

    public static WorldMapManager Instance
    {
        get { return instance; }
    }

    public bool IsEnteringOrExiting
    {
        get { return isEnteringOrExiting; }
    }

    public Font DynamicLabelFont
    {
        get { return dynamicLabelFont; }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        SetCurrentLevel(null);
        if (instance == this)
        {
            instance = null;
        }
    }

    public Material RetrieveColorByType(MapGeoColor color)
    {
        int index = (int)color;
        return index < geoColorMaterials.Length ? geoColorMaterials[index] : null;
    }

    /// <summary>
    /// The name of the map label with this GUID; null when it has none.
    /// </summary>
    public string GetLabelName(int[] guid)
    {
        for (int i = 0; i < labelNames.Length; ++i)
        {
            if (labelNames[i].guid != null && guid != null && System.Linq.Enumerable.SequenceEqual(labelNames[i].guid, guid))
            {
                return labelNames[i].name;
            }
        }
        return null;
    }

    /// <summary>
    /// What the UI shows of each floor of the current map; false while no map is loaded.
    /// </summary>
    public bool GetCurrentMapFloorInfo(ref FloorInformation[] floorInfo)
    {
        if (currentLevel == null)
        {
            return false;
        }

        WorldMapFloor[] floors = currentLevel.AllFloors;
        if (floorInfo == null || floorInfo.Length != floors.Length)
        {
            floorInfo = new FloorInformation[floors.Length];
        }

        for (int i = 0; i < floors.Length; ++i)
        {
            floorInfo[i].hasPlayer = floors[i].InterestInfo.hasPlayer;
            floorInfo[i].revealed = floors[i].Revealed;
            floorInfo[i].currentDisplayed = i == currentLevel.FloorToDisplayIndex;
            floorInfo[i].displayNumber = i + 1;
        }
        return true;
    }

    /// <summary>
    /// Shows the current scene's map from the floor the player was last on, with the camera over
    /// the player when the player shows on it.
    /// </summary>
    public void EnterMapMode(NetworkMode.UserControlState previous)
    {
        previousState = previous;
        SetCurrentLevel(SceneMapInformation.IsThereMapForCurrentMasterScene()
            ? WorldMapLevel.FetchWorldMapLevel(SceneMapInformation.Instance.GetMapIDForCurrentMasterScene())
            : null);
        if (currentLevel == null)
        {
            return;
        }

        currentLevel.gameObject.SetActive(true);
        currentLevel.UpdateProgression();
        currentLevel.DisplayInitialFloor();
        currentLevel.RenderDetails(true);
        currentLevel.RenderBorder(true);

        bool isBasedOnPlayerPosition;
        Vector3 focus = currentLevel.GetInitialFocusPoint(out isBasedOnPlayerPosition);
        Camera mainCamera = BioCamManager.Instance != null ? BioCamManager.Instance.MainCamera : null;
        if (mainCamera != null)
        {
            mainCamera.transform.position = focus + cameraOffset;
            mainCamera.transform.LookAt(focus);
        }

        if (currentLevel.FloorToDisplayIndex >= 0)
        {
            StartCoroutine(Transition(true));
        }

        if (OnMapFinishedLoadingData != null)
        {
            OnMapFinishedLoadingData();
        }
    }

    public void TryExitMapMode()
    {
        TryExitMapMode(previousState);
    }

    /// <summary>
    /// Leaves the map for the given control state once the floor has expanded back. Does
    /// nothing outside the map or while the map is coming in or going out.
    /// </summary>
    public void TryExitMapMode(NetworkMode.UserControlState nextState)
    {
        if (isEnteringOrExiting || NetworkMode.Instance == null || NetworkMode.Instance.ControlState != NetworkMode.UserControlState.Map)
        {
            return;
        }

        previousState = nextState;
        if (currentLevel != null && currentLevel.FloorToDisplayIndex >= 0)
        {
            StartCoroutine(Transition(false));
        }
        else
        {
            FinishExit();
        }
    }

    public void ChangeCurrentlyDisplayedFloor(int floorIndex)
    {
        if (currentLevel != null && !isEnteringOrExiting)
        {
            AudioCuePlayer.PlayAudioCue(MapAudioCueSheet, UIMapMode.AudioCue_SwitchFloor_Success, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
            currentLevel.ChangeFloor(floorIndex);
        }
    }

    public void FailChangeFloor()
    {
        AudioCuePlayer.PlayAudioCue(MapAudioCueSheet, UIMapMode.AudioCue_SwitchFloor_Failure, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
    }

    private IEnumerator Transition(bool entering)
    {
        isEnteringOrExiting = true;
        if (entering)
        {
            currentLevel.CollapseFloor(currentLevel.FloorToDisplayIndex, collapseTime);
        }
        else
        {
            currentLevel.ExpandFloor(currentLevel.FloorToDisplayIndex, collapseTime);
        }

        RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();
        timer.StartTimer(collapseTime);
        while (timer.Iterate())
        {
            yield return null;
        }

        isEnteringOrExiting = false;
        if (!entering)
        {
            FinishExit();
        }
    }

    private void FinishExit()
    {
        if (currentLevel != null)
        {
            currentLevel.RenderDetails(false);
            currentLevel.RenderBorder(false);
            currentLevel.HideAll();
        }
        NetworkMode.Instance.SwitchToMode(previousState);
    }

    private void SetCurrentLevel(WorldMapLevel level)
    {
        if (currentLevel != null)
        {
            currentLevel.OnFloorChange -= HandleFloorChange;
        }
        currentLevel = level;
        if (currentLevel != null)
        {
            currentLevel.OnFloorChange += HandleFloorChange;
        }
    }

    private void HandleFloorChange()
    {
        if (OnFloorChanged != null)
        {
            OnFloorChanged();
        }
    }
}
