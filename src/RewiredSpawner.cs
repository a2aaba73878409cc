/*
 * Scene hook that creates the RewiredWrapper singleton from Awake.
 */
using UnityEngine;

public class RewiredSpawner : MonoBehaviour
{
	void Awake()
	{
		RewiredWrapper.Init();
	}
}
