using UnityEngine;

/// <summary>
/// The level's fog, used by every camera that has no FogSettings of its own.
/// </summary>
[RequireComponent(typeof(FogSettings))]
public class DefaultFog : MonoBehaviour
{
	private static DefaultFog instance;

	public static DefaultFog Instance { get { return instance; } }

	public FogSettings FogSettings { get; private set; }

	private void Awake()
	{
		instance = this;
		FogSettings = GetComponent<FogSettings>();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
