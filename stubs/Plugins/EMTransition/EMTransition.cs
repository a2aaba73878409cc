// Stand-in for the EMTransition screen transition: playing it shows nothing (render only).
using UnityEngine;

public class EMTransition : MonoBehaviour
{
	public void Play()
	{
	}
}
