/*
 * Turns a set of BioHack components on and off as an event and can also move NetworkMode between
 * its Network and Gameplay control states. On Start, the hacks named by GUID and the hacks linked
 * directly are merged into one runtime list, which StartEvent and StopEvent then walk. Stopping
 * either sets OverrideDisabled on each hack or, when perma-shutdown is on, shuts each hack down
 * for good and blocks every later start of the hacks. The mode switch still runs in that case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class NetworkModeEvent : DynamicEvent {
    [SerializeField][FormerlySerializedAs("_AffectNetworkMode")]
    private bool _affectNetworkMode;

    [FormerlySerializedAs("_BioHacks")][SerializeField]
    private BioHack[] _bioHacks;

    [SerializeField]
    private List<SerializableGUID> _bioHackGuids;

    private List<BioHack> _validBioHacks;

    [SerializeField]
    private bool _isPermaShutdown = true;

    private bool _hasPermaShutdown;

    private void Start() {
        HookUpBioHacksToGUIDs();
    }

    private void HookUpBioHacksToGUIDs() {
        // GUIDs are resolved only once the global table is filled. Before that, the GUID-linked
        // hacks are skipped and only the direct references are kept.
        if (_bioHackGuids != null && _bioHackGuids.Count > 0) {
            if (GUID.GlobalGUIDTableIsInitializedAndHasEntries) {
                _validBioHacks = SerializableGUID.GetComponentsFromGUIDs<BioHack>(_bioHackGuids);
            }
            else {
                _validBioHacks = new List<BioHack>();
            }
        }
        else {
            _validBioHacks = new List<BioHack>();
        }

        if (_bioHacks != null) {
            _validBioHacks.AddRange(_bioHacks);
        }

        // Both serialized sources are dropped once merged, so later code reads only
        // _validBioHacks.
        _bioHackGuids = null;
        _bioHacks = null;
    }

    public override void StartEvent() {
        StartHacks();

        if (_affectNetworkMode && NetworkMode.Instance != null) {
            NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Network);
        }
    }

    private void StartHacks(){
        if((_isPermaShutdown == true) && _hasPermaShutdown){ 
           return; 
        } 
        if (_validBioHacks != null && _validBioHacks.Count > 0) {
            for (int i = 0, count = _validBioHacks.Count; i < count; ++i) {
                if (_validBioHacks[i] != null) {
                    _validBioHacks[i].OverrideDisabled = false;
                }
            }
        }
    }

    public override void StopEvent() {
        if (_validBioHacks != null) {
            for (int i = 0, count = _validBioHacks.Count; i < count; ++i) {
                if (_validBioHacks[i] != null) {
                    if (_isPermaShutdown) {
                        // The flag is set only when a non-null hack is actually shut down, so an
                        // empty list leaves later starts open.
                        _hasPermaShutdown = true;
                        _validBioHacks[i].PermaShutdownHack();
                    }
                    else {
                        _validBioHacks[i].OverrideDisabled = true;
                    }
                }
            }
        }

        if (_affectNetworkMode && NetworkMode.Instance != null) {
            NetworkMode.Instance.SwitchToMode(NetworkMode.UserControlState.Gameplay);
        }
    }
}
