using UnityEngine;

/// <summary>
/// The screen distortion of a level where OMNI is corrupt. A refused action adds a spike of
/// negative feedback that then dies down; the shaders read its strength as _CorruptOMNIFeedback.
/// </summary>
public class CorruptOMNIPostEffectManager : MonoBehaviour
{
	private static CorruptOMNIPostEffectManager instance;

	[SerializeField]
	private float spikeAmount = 1f;
	[SerializeField]
	private float maxFeedback = 2f;
	[Tooltip("Feedback lost per second.")]
	[SerializeField]
	private float decayRate = 2f;

	private float feedback;

	/// <summary>
	/// Does nothing in a level without the effect.
	/// </summary>
	public static void AttemptAddNegativeFeedbackSpike()
	{
		if (instance != null)
		{
			instance.feedback = Mathf.Min(instance.maxFeedback, instance.feedback + instance.spikeAmount);
		}
	}

	private void Awake()
	{
		instance = this;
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
		feedback = Mathf.Max(0f, feedback - decayRate * Time.unscaledDeltaTime);
		Shader.SetGlobalFloat("_CorruptOMNIFeedback", feedback);
	}
}
