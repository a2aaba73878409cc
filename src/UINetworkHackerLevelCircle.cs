/*
 * Animates one ring of the hacker level display through iTween, using a UISlider value as the
 * ring's visible length. It rotates the ring by a random amount, collapses it by scaling up while
 * its length drains to 0, and redraws it by growing the length back while returning scale and
 * angle to the start values.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class UINetworkHackerLevelCircle : MonoBehaviour {

	public float delay;
	public float during = 2f;
	public float targetDegree = 180f;
	public float targetLength = 0.75f;

	public void Start()
	{
		// Sets the resting pose that TurnOnNewCircle later animates back to.
		transform.localScale = Vector3.one;
		transform.eulerAngles = new Vector3(0, 0, targetDegree);
		GetComponent<UISlider>().value = targetLength;
	}

	public void Play()
	{
		// Adds a random 120 to 240 degrees to the current z angle over during seconds, after
		// delay.
		iTween.RotateTo(gameObject, iTween.Hash(
			"z", UnityEngine.Random.Range(120.0f, 240.0f)+transform.eulerAngles.z,
			"time", during,
			"delay", delay,
			"easetype", iTween.EaseType.easeInOutExpo
			));
	}

	public void TurnOff()
	{
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", new Vector3(1, 1, 0) * 1.3f,
			"time", 1f,
			"delay", 0,
			"easetype", iTween.EaseType.easeInOutExpo
			));
		// iTween sends each value to UpdateHandler by name, which writes it to the slider.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", targetLength,
			"to", 0f,
			"time", 1f,
			"delay", 0,
			"onupdate", "UpdateHandler",
			"easetype", iTween.EaseType.easeInOutExpo
			));
	}

	public void TurnOnNewCircle()
	{
		// Starts at the 1.3 scale TurnOff ends with, then shrinks back to one while the length
		// grows from 0.
		transform.localScale = new Vector3(1, 1, 0) * 1.3f;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", targetLength,
			"time", 1,
			"delay", 0,
			"onupdate", "UpdateHandler",
			"easetype", iTween.EaseType.easeOutExpo
			));
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 1,
			"delay", 0,
			"easetype", iTween.EaseType.easeOutExpo
			));
		iTween.RotateTo(gameObject, iTween.Hash(
			"z", targetDegree,
			"time", 1,
			"delay", 0,
			"easetype", iTween.EaseType.easeOutExpo
			));
	}

	void UpdateHandler(float val)
	{
		GetComponent<UISlider>().value = val;
	}
}
