using UnityEngine;

/// <summary>
/// Awareness tuning for one kind of guard, applied by the spawner to each guard it spawns. Each
/// exit threshold sits below its enter threshold, and Low, Med and High rise in order.
/// </summary>
public class GuardConfig : ScriptableObject
{
    [SerializeField] private float lowRatingExitThreshold = 2.0f;
    [SerializeField] private float lowRatingEnterThreshold = 5.0f;
    [SerializeField] private float medRatingExitThreshold = 15.0f;
    [SerializeField] private float medRatingEnterThreshold = 25.0f;
    [SerializeField] private float highRatingExitThreshold = 40.0f;
    [SerializeField] private float highRatingEnterThreshold = 48.0f;
    [SerializeField] private float maxRating = 60.0f;
    [SerializeField] private float visionIncreaseRate = 50.0f;
    [SerializeField] private float decayRate = 15.0f;

    public float LowRatingExitThreshold { get { return lowRatingExitThreshold; } }
    public float LowRatingEnterThreshold { get { return lowRatingEnterThreshold; } }
    public float MedRatingExitThreshold { get { return medRatingExitThreshold; } }
    public float MedRatingEnterThreshold { get { return medRatingEnterThreshold; } }
    public float HighRatingExitThreshold { get { return highRatingExitThreshold; } }
    public float HighRatingEnterThreshold { get { return highRatingEnterThreshold; } }
    public float MaxRating { get { return maxRating; } }
    public float VisionIncreaseRate { get { return visionIncreaseRate; } }
    public float DecayRate { get { return decayRate; } }
}
