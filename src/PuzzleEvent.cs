/*
 * Activates the linked PuzzleHack on start. StopEvent throws, so this event must only be started.
 */
using System;
using UnityEngine;

public class PuzzleEvent : DynamicEvent {
    [SerializeField]
    private PuzzleHack _puzzleHack;

    public override void StartEvent() {
        if (_puzzleHack != null) {
            _puzzleHack.ActivatePuzzle();
        }
    }

	public override void StopEvent() {
        throw new NotImplementedException("PuzzleEvent does not support StopEvent");
	}
}
