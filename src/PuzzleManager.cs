/*
 * Abstract base that PuzzleHack looks up on spawned puzzle prefabs and starts through Initialize.
 */
using System;
using UnityEngine;

public abstract class PuzzleManager : MonoBehaviour, ISelfManagedPuzzle
{
	public abstract void Initialize(string paramXMLFileName, Action paramCompletionCallback);
}
