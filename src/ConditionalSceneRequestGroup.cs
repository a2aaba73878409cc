/*
 * Collects scene names from a serialized list of conditional requests, optionally keeping only
 * those whose conditions hold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ConditionalSceneRequestGroup {
    [SerializeField]
    private List<ConditionalSceneRequest> _conditionalRequests;

    public List<string> GetScenes(bool onlySatisfied) {
        List<string> scenes = new List<string>();

        if (_conditionalRequests != null) {
            for (int i = 0; i < _conditionalRequests.Count; i++) {
                ConditionalSceneRequest request = _conditionalRequests[i];
                // When onlySatisfied is false, every request's scene is included whatever its
                // conditions.
                if (!onlySatisfied || request.IsSatisfied()) {
                    scenes.AddUnique(request.SceneName);
                }
            }
        }

        return scenes;
    }
}
