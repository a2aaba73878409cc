using UnityEngine;
using GlobalThreatLevelSystem;

/// <summary>
/// The level's global threat: raised by successful calls for help and by stimuli, lowered by
/// hacks, and falling one step back toward the default each time no threat has been reconfirmed
/// for threatDecayTime seconds. Every actor is told when it changes. The per-level arrays are
/// indexed by GlobalThreatLevel.
/// </summary>
public class GlobalThreatLevelManager : MonoBehaviour
{
	private static GlobalThreatLevelManager instance;

	[SerializeField] private GlobalThreatLevel defaultThreatLevel = GlobalThreatLevel.GUARDED;
	[SerializeField] private GlobalThreatLevel minimumThreatLevel = GlobalThreatLevel.GUARDED;
	[SerializeField] private float threatDecayTime = 60f;
	[SerializeField] private int maxSimultaneousCalls = 1;
	[SerializeField] private Actor.Mood[] minimumMoods = { Actor.Mood.PASSIVE, Actor.Mood.SUSPICIOUS, Actor.Mood.SUSPICIOUS, Actor.Mood.AGRO };
	[SerializeField] private float[] awarenessIncreaseModifiers = { 1f, 1.25f, 1.5f, 2f };
	[SerializeField] private float[] awarenessDecayModifiers = { 1f, 0.75f, 0.5f, 0.25f };

	private GlobalThreatLevel currentThreatLevel;
	private float timeSinceThreatConfirmed;
	private CallCenter callCenter;

	public static GlobalThreatLevelManager Instance
	{
		get { return instance; }
	}

	public GlobalThreatLevel CurrentThreatLevel
	{
		get { return currentThreatLevel; }
	}

	public CallCenter CallCenter
	{
		get { return callCenter; }
	}

	private void Awake()
	{
		instance = this;
		currentThreatLevel = defaultThreatLevel;
		callCenter = new CallCenter(this, maxSimultaneousCalls);
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Update()
	{
		if (CurrentThreatLevelIsHigherThanDefault())
		{
			timeSinceThreatConfirmed += Time.deltaTime;
			if (timeSinceThreatConfirmed >= threatDecayTime)
			{
				SetThreatLevel(currentThreatLevel - 1, false);
			}
		}
	}

	/// <summary>
	/// A threat is still in sight: the level does not fall back yet.
	/// </summary>
	public void ReconfirmThreat()
	{
		timeSinceThreatConfirmed = 0f;
	}

	public void IncreaseThreatLevel()
	{
		SetThreatLevel(currentThreatLevel + 1, false);
	}

	public void DecreaseThreatLevel()
	{
		SetThreatLevel(currentThreatLevel - 1, false);
	}

	public void SetThreatLevelToDefault(bool silent)
	{
		SetThreatLevel(defaultThreatLevel, silent);
	}

	/// <summary>
	/// Raises the level to amount steps above the default; a level already higher is kept.
	/// </summary>
	public void SetThreatLevelRelativeToDefault(int amount, bool silent)
	{
		GlobalThreatLevel target = defaultThreatLevel + amount;
		if (target > currentThreatLevel)
		{
			SetThreatLevel(target, silent);
		}
	}

	/// <summary>
	/// How many steps the level is above the default (negative when below).
	/// </summary>
	public int CompareCurrentThreatLevelToDefault()
	{
		return currentThreatLevel - defaultThreatLevel;
	}

	public bool CurrentThreatLevelIsHigherThanDefault()
	{
		return currentThreatLevel > defaultThreatLevel;
	}

	public bool CurrentThreatLevelIsAboveMinimum()
	{
		return currentThreatLevel > minimumThreatLevel;
	}

	public bool CurrentThreatLevelIsMax()
	{
		return currentThreatLevel == GlobalThreatLevel.SEVERE;
	}

	public Actor.Mood GetMinimumMood()
	{
		return minimumMoods[(int)currentThreatLevel];
	}

	public float GetAwarenessIncreaseModifier()
	{
		return awarenessIncreaseModifiers[(int)currentThreatLevel];
	}

	public float GetAwarenessDecayModifier()
	{
		return awarenessDecayModifiers[(int)currentThreatLevel];
	}

	/// <summary>
	/// Clamps to the minimum and SEVERE; unless silent, every actor is told of a change.
	/// </summary>
	private void SetThreatLevel(GlobalThreatLevel threatLevel, bool silent)
	{
		if (threatLevel > GlobalThreatLevel.SEVERE)
		{
			threatLevel = GlobalThreatLevel.SEVERE;
		}
		if (threatLevel < minimumThreatLevel)
		{
			threatLevel = minimumThreatLevel;
		}
		timeSinceThreatConfirmed = 0f;
		if (threatLevel == currentThreatLevel)
		{
			return;
		}

		currentThreatLevel = threatLevel;
		if (!silent && Actor.allActors != null)
		{
			for (int i = 0; i < Actor.allActors.Count; ++i)
			{
				Actor.allActors[i].OnGlobalThreatLevelChange(currentThreatLevel);
			}
		}
	}
}
