/*
 * Pairs a scene name with optional restrictions; the request holds when there are none, or when
 * their result differs from the invert flag.
 */
using System;
using UnityEngine;

[Serializable]
public class ConditionalSceneRequest {
    [SerializeField]
    private string _sceneName;
    [SerializeField]
    private ProgressionRestrictions _restrictions;
    [SerializeField]
    private bool _invertRestrictions;

    public string SceneName {
        get {
            return _sceneName;
        }
    }

    public bool IsSatisfied() {
        return _restrictions == null || _restrictions.IsSatisfied() != _invertRestrictions;
    }
}
