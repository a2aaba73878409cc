/*
 * Starts a full scene load with the standard fade and save. It first tells ProgressionMgr where to
 * spawn when a spawn link is named, and disables input according to _blockInput. StopEvent throws,
 * so the event is start-only.
 */
using System;
using UnityEngine;

public class SceneLoadEvent : DynamicEvent {
    [Header("This supports a FULL scene load only.")]
    [SerializeField]
    string _levelToLoad;

    [SerializeField]
    string _spawnLink;

    [SerializeField]
    bool _blockInput;

    Util.InputDisabler _inputDisabler;

    public override void StartEvent() {
        if( string.IsNullOrEmpty( _spawnLink ) == false &&
            GlobalSingletonWrapper<ProgressionMgr>.Instance != null ) {
            GlobalSingletonWrapper<ProgressionMgr>.Instance.PrepForSceneTransitionSpawn( _spawnLink, _levelToLoad );
        }

        // _inputDisabler is created in Awake, so StartEvent relies on Awake having run first.
        _inputDisabler.Disable();
        WorldStateSaveData.LoadRoomWithStandardFadeAndSave( _levelToLoad );
    }

    public override void StopEvent() {
        throw new NotImplementedException( "SceneLoadEvent does not support StopEvent" );
    }

    void Awake() {
        _inputDisabler = new Util.InputDisabler( _blockInput, _blockInput, _blockInput, false );
    }

    void OnDestroy() {
        // Input is re-enabled when this component is destroyed.
        _inputDisabler.Reenable();
    }
}
