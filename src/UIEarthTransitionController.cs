using UnityEngine;

public class UIEarthTransitionController : MonoBehaviour {
    private string _targetScene;

    /// <summary>
    /// Set the target scene before playing the transition.
    /// </summary>
    public string TargetScene
    {
        set { _targetScene = value; }
    }

    /// <summary>
    /// Loads the scene set last through TargetScene, which must be set before this runs.
    /// </summary>
    private void OnTransitionComplete()
    {
        LevelLoadMgr.LoadLevel(_targetScene, false);
    }
}
