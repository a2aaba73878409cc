/*
 * Pops a shelf in each time it is enabled: the scale is set near zero, and a coroutine grows it to
 * full size over 0.15 seconds of real time.
 */
using System.Collections.Generic;
using UnityEngine;

public class JournalismPuzzleShelf : MonoBehaviour
{
	private Transform cachedTransform;

	private void Awake()
	{
		this.cachedTransform = base.transform;
	}

	private void OnEnable()
	{
		this.cachedTransform.localScale = Vector3.one * Mathf.Epsilon;
		base.StartCoroutine(this.ScaleTransformCoroutine(1f));
	}

	private IEnumerator<float> ScaleTransformCoroutine(float goalScale)
	{
		Vector3 originalScale = this.cachedTransform.localScale;
		float startTime = Time.realtimeSinceStartup;
		while (Vector3.Distance(goalScale * Vector3.one, this.cachedTransform.localScale) > Mathf.Epsilon)
		{
			// This is the fraction of the 0.15 s that has passed. At 0.075 s it is 0.5, giving
			// about half size. Lerp clamps it, so from 1 on the scale equals the goal and the loop
			// ends.
			float lerp = (Time.realtimeSinceStartup - startTime) / 0.15f;
			this.cachedTransform.localScale = Vector3.Lerp(originalScale, goalScale * Vector3.one, lerp);
			yield return lerp;
		}
		this.cachedTransform.localScale = goalScale * Vector3.one;
		yield return 1f;
	}
}
