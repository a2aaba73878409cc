using UnityEngine;

/// <summary>
/// A puzzle solved by collecting things in the world. Once started it listens for changes
/// (Subscribe); each change asks for a completion check, which runs on the next frame the network
/// mode is idle. Once complete it stops listening.
/// </summary>
public abstract class BaseCollectionPuzzle : MonoBehaviour
{
	private bool checkPending;
	private bool complete;

	/// <summary>
	/// Subclasses bring their state in line with the saved world here, before listening.
	/// </summary>
	protected virtual void Init()
	{
		checkPending = false;
		complete = false;
	}

	protected abstract void Subscribe();

	protected abstract void Unsubscribe();

	/// <summary>
	/// Counts what is collected and fires what is due. duringGame is false for the check made on
	/// load. True once the puzzle is complete.
	/// </summary>
	protected abstract bool CheckPuzzleComplete(bool duringGame);

	protected virtual void Start()
	{
		Init();
		Subscribe();
	}

	protected virtual void OnDestroy()
	{
		Unsubscribe();
	}

	protected void BeginCompletionCheck()
	{
		checkPending = true;
	}

	/// <summary>
	/// Runs a pending check at once.
	/// </summary>
	protected void CheckNow()
	{
		if (checkPending && !complete)
		{
			checkPending = false;
			if (CheckPuzzleComplete(true))
			{
				complete = true;
				Unsubscribe();
			}
		}
	}

	private void Update()
	{
		if (checkPending && NetworkMode.GetNetworkModeState() == NetworkMode.State.IDLE)
		{
			CheckNow();
		}
	}
}
