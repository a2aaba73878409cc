/*
 * Hack that loads another scene. Activation may prepare a player spawn link, switches to a BioCam
 * on this object if one exists, blocks the OMNI toggle, and starts the room load with a standard
 * fade and save. Without a scene name it only plays the fail sound and logs an error. It also
 * refreshes its widgets when the cinematic reader unblocks cameras while the user is in network
 * control.
 */
using UnityEngine;

public class LevelLoadHack : BioHack
{
    [SerializeField]
    string sceneName;

    [SerializeField]
    string playerSpawnLinkName;

    [SerializeField]
    CinematicReader _cinematicReader;

    public string SceneName
    {
        get { return sceneName; }
    }

    protected override void InitCustom()
    {
        hackType = hackTypes.LevelLoad;

        if(_cinematicReader != null)
        {
            _cinematicReader.OnLevelLoadHackCamerasUnblock += OnLevelLoadHackCameraUnblock;
        }

        // Network mode is exited when this hack runs.
        _exitNetworkModeOnHack = true;
    }

    protected override string GetDefaultSuccessCue()
    {
        return defaultCameraSuccessCue;
    }

    protected override void HandleActivateHack()
    {
        if(string.IsNullOrEmpty(sceneName) == false)
        {
            // The spawn link is optional; without it the scene loads with no spawn preparation.
            if(string.IsNullOrEmpty(playerSpawnLinkName) == false)
            {
                if(GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
                {
                    GlobalSingletonWrapper<ProgressionMgr>.Instance.PrepForSceneTransitionSpawn(playerSpawnLinkName, sceneName);
                }
                else
                {
                    Debug.LogError("[LevelLoadHack] Spawn link specified but no progression manager exists.", this);
                }
            }

            PlaySuccessSound();
            
            BioCam theCam = GetComponent<BioCam>();
            // The camera switch is skipped when this object has no BioCam.
            if(theCam != null)
            {
                BioCamManager.Instance.SwitchToBioCam(theCam, true, false);
            }

            if (AbcController.Instance != null)
            {
                AbcController.Instance.DisableOMNIToggle.Request();
            }

            WorldStateSaveData.LoadRoomWithStandardFadeAndSave(sceneName);
        }
        else
        {
            PlayFailSound();
            Debug.LogError("[LevelLoadHack] No scene to load specified.", this);
        }
    }

    private void OnLevelLoadHackCameraUnblock()
    {
        // Widgets are refreshed only while the user is in network control.
        if (NetworkMode.Instance.ControlState == NetworkMode.UserControlState.Network)
        {
            hackWidget.RefreshWidgets();
        }
    }
}
