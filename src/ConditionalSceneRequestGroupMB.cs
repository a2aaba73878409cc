/*
 * Exposes a serialized scene request group as a component, returning an empty list when no group
 * is assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConditionalSceneRequestGroupMB : MonoBehaviour, IConditionalSceneRequestGroup {
    [SerializeField]
    private ConditionalSceneRequestGroup _sceneRequestGroup;

    public List<string> GetScenes(bool onlySatisfied) {
        return _sceneRequestGroup != null ? _sceneRequestGroup.GetScenes(onlySatisfied) : new List<string>();
    }
}
