/*
 * Moves objects found by GUID onto the position and rotation of paired destination transforms when
 * started. Each start resolves every pair's GUID through the global table, keeps only pairs that
 * have both a source object and a destination, moves those sources, then empties the list so the
 * next start resolves again. Failures are logged per pair and that pair is skipped; if the table
 * is not ready, nothing moves. StopEvent throws, so the event is start-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransformersTheMovieEvent : DynamicEvent {
    /// <summary>
    /// One GUID-named source and its destination; the source object is filled in at run time and is
    /// not serialized.
    /// </summary>
    [Serializable]
    public class TransformPair {
        [SerializeField, HideInInspector]
        private SerializableGUID _sourceObjectGUID;

        [SerializeField, HideInInspector]
        private Transform _destinationTransform;

        private GameObject _sourceObject;

        public SerializableGUID SourceObjectGUID {
            get {
                return _sourceObjectGUID;
            }
        }

        public void SetSourceObject(GameObject go) {
            _sourceObject = go;
        }

        /// <summary>
        /// True only when both ends are set, which TransformSourceObjectToDestination needs in
        /// order to avoid a null dereference.
        /// </summary>
        public bool Validate() {
            return _destinationTransform != null && _sourceObject != null;
        }

        /// <summary>
        /// Copies world position and rotation only; scale and parent are unchanged.
        /// </summary>
        public void TransformSourceObjectToDestination() {
            _sourceObject.transform.position = _destinationTransform.position;
            _sourceObject.transform.rotation = _destinationTransform.rotation;
        }
    }

    [SerializeField]
    private List<TransformPair> _sourceTransformPairs;

    /// <summary>
    /// Holds the resolved pairs only during StartEvent and is null or empty between starts.
    /// </summary>
    private List<TransformPair> _validTransformPairs;

    public override void StartEvent() {
        HookUpSourceObjectsToGUIDs();
        TransformAllValidTransformPairs();
        ClearValidTransformPairsList();
    }

    private void HookUpSourceObjectsToGUIDs() {
        if (_sourceTransformPairs != null && _sourceTransformPairs.Count > 0) {
            if (GUID.GlobalGUIDTableIsInitializedAndHasEntries) {
                // Cleared first so the list holds only the pairs resolved by this call.
                ClearValidTransformPairsList();

                for (int i = 0; i < _sourceTransformPairs.Count; ++i) {
                    TransformPair pair = _sourceTransformPairs[i];
                    SerializableGUID sourceObjectGUID = pair.SourceObjectGUID;
                    if (SerializableGUID.IsValid(sourceObjectGUID)) {
                        GameObject go = sourceObjectGUID.GetLinkedGameObject();
                        if (go != null) {
                            // The source is set before Validate, so at this point a pair fails
                            // only on a missing destination.
                            pair.SetSourceObject(go);
							if (pair.Validate()) {
								if (_validTransformPairs == null) {
									_validTransformPairs = new List<TransformPair>();
								}
								_validTransformPairs.Add(pair);
							}
							else {
								Debug.LogError(string.Format("[TransformersTheMovieEvent] HookUpSourceObjectsToGUIDs - '{0}' contains invalid data (most likely invalid destination Transform)!", name), this);
							}
                        }
                        else {
                            Debug.LogError(string.Format("[TransformersTheMovieEvent] HookUpSourceObjectsToGUIDs - '{0}' contains object GUID {1}, but no loaded object in the game contains this GUID! (Maybe the owning scene root isn't loaded yet?)", name, sourceObjectGUID.GuidAsIntArray), this);
                        }
                    }
                    else {
                        Debug.LogError(string.Format("[TransformersTheMovieEvent] HookUpSourceObjectsToGUIDs - '{0}' contains object GUID {1}, but this is not a valid GUID!", name, sourceObjectGUID.GuidAsIntArray), this);
                    }
                }
            }
            else {
                // With the table not ready, nothing is hooked up and the list stays empty, so no
                // object moves.
                Debug.LogError("[TransformersTheMovieEvent] HookUpSourceObjectsToGUIDs - The table of all GUIDs is either empty or null!  Can't hook objects up!", this);
            }
        }
    }

    private void ClearValidTransformPairsList() {
        if (_validTransformPairs != null && _validTransformPairs.Count > 0) {
            _validTransformPairs.Clear();
        }
    }

    private void TransformAllValidTransformPairs() {
        if (_validTransformPairs != null && _validTransformPairs.Count > 0) {
            for (int i = 0; i < _validTransformPairs.Count; ++i) {
                TransformPair pair = _validTransformPairs[i];
                if (pair != null) {
                    pair.TransformSourceObjectToDestination();
                }
            }
        }
    }

    public override void StopEvent() {
        throw new NotSupportedException("TransformersTheMovieEvent does not support StopEvent");
    }
}
