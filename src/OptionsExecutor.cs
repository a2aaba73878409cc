/*
 * When flagged as developer-commentary content, the object destroys itself at start if cached game
 * options exist and have commentary icons off. Without cached options it stays.
 */
using UnityEngine;

public class OptionsExecutor : MonoBehaviour
{
    [SerializeField]
    bool _isDevCommentary;


    // Use this for initialization
    void Start()
    {
        GameOptionsSaveData _saveData = (GlobalSingletonWrapper<GlobalAppController>.Instance != null &&
            GlobalSingletonWrapper<GlobalAppController>.Instance.HasCachedGameOptionsSaveData) ?
            GlobalSingletonWrapper<GlobalAppController>.Instance.CachedGameOptionsSaveData : null;

        if (_saveData != null && _isDevCommentary && !_saveData.IsDevCommentaryIconsOn)
        {
            Destroy(gameObject);
        }
    }
}
