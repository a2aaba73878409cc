/*
 * Tracks a suspicion value that weighted stimuli raise and time lowers, and maps it to one of four
 * stages. A stimulus is scaled by the current stage's modifier, so each unit of suspicion gets
 * harder to add as the stage rises. Each frame the value decays toward a settable floor and is
 * clamped between that floor and 4.0. Whenever the stage derived from the value differs from the
 * last one seen, OnChangedSuspicionStage fires.
 */
using UnityEngine;

public class SuspicionGauge : MonoBehaviour
{
    public enum SuspicionStage
    {
        NO_SUSPICION,
        LOCAL_SEARCH_BEHAVIOR,
        GLOBAL_THREAT_LEVEL_2,
        GLOBAL_THREAT_LEVEL_3
    }

    public enum SuspicionWeight
    {
        LOW,
        MEDIUM,
        HIGH,
        VERY_HIGH
    }


    const float thresholdToLocalSearch = 1.0f;
    const float thresholdToGlobalThreatLevel2 = 2.0f;
    const float thresholdToGlobalThreatLevel3 = 3.0f;
    const float maxSuspicionValue = thresholdToGlobalThreatLevel3 + 1.0f;
    /// <summary>
    /// A decay of 0.02 per second takes 50 seconds to remove one full stage of suspicion.
    /// </summary>
    const float decreaseRate = 0.02f;

    float currentSuspicionValue;

    SuspicionStage currentSuspicionStage;
    SuspicionStage previousSuspicionStage;

    float minimalThreshold;

    /// <summary>
    /// Indexed by the SuspicionWeight ordinal, so the order here must match that enum.
    /// </summary>
    float[] suspicionWeightValues = new float[]
    {
        0.7f,
        1.25f,
        2.2f,
        3.2f
    };

    /// <summary>
    /// Indexed by the SuspicionStage ordinal. For example, at 1.5 (LOCAL_SEARCH_BEHAVIOR) a HIGH
    /// stimulus adds 2.2 × 0.5 = 1.1, giving 2.6 and GLOBAL_THREAT_LEVEL_2.
    /// </summary>
    float[] stageModifiers =
    {
        1.0f,
        0.5f,
        0.25f,
        0.25f
    };

    public float CurrentSuspicionValue
    {
        get
        {
            return currentSuspicionValue;
        }
    }

    public SuspicionStage CurrentSuspicionStage
    {
        get
        {
            return currentSuspicionStage;
        }
    }



    public delegate void EventDelegateOnChangedSuspicionStage();
    public event EventDelegateOnChangedSuspicionStage OnChangedSuspicionStage;

    void Start()
    {
        ResetSuspicionValue();
        SetMinimalThreshold(SuspicionStage.NO_SUSPICION);
    }

    void Update()
    {
        // The stage is read before the decay, so a drop below a threshold is noticed on the next
        // frame.
        UpdateSuspicionStage();
        currentSuspicionValue -= decreaseRate * Time.deltaTime;
        // The clamp keeps decay from going below the floor that SetMinimalThreshold set.
        currentSuspicionValue = Mathf.Clamp(currentSuspicionValue, minimalThreshold, maxSuspicionValue);
    }

    void UpdateSuspicionStage()
    {
        currentSuspicionStage = GetCurrentSuspicionStage();

        if (previousSuspicionStage != currentSuspicionStage)
        {
            if (OnChangedSuspicionStage != null)
            {
                OnChangedSuspicionStage();
            }

            // previousSuspicionStage starts at NO_SUSPICION, the enum's default value, so the
            // first stage change is detected relative to that.
            previousSuspicionStage = currentSuspicionStage;
        }
    }

    public void AddStimuli(SuspicionWeight stimuli)
    {
        SuspicionStage stage = GetCurrentSuspicionStage();
        float stageModifier = stageModifiers[(int)stage];

        currentSuspicionValue += GetSuspicionWeightValue(stimuli) * stageModifier;
        currentSuspicionValue = Mathf.Clamp(currentSuspicionValue, minimalThreshold, maxSuspicionValue);
        UpdateSuspicionStage();
    }

    public void ResetSuspicionValue()
    {
        currentSuspicionValue = 0.0f;
    }

    /// <summary>
    /// Sets only the floor; the current value is raised to it by the next clamp or by
    /// SnapValueToMinimalThreshold.
    /// </summary>
    public void SetMinimalThreshold(SuspicionStage suspicionStage)
    {
        if(suspicionStage == SuspicionStage.NO_SUSPICION)
        {
            minimalThreshold = 0.0f;
        }

        if(suspicionStage == SuspicionStage.LOCAL_SEARCH_BEHAVIOR)
        {
            minimalThreshold = thresholdToLocalSearch;
        }

        if(suspicionStage == SuspicionStage.GLOBAL_THREAT_LEVEL_2)
        {
            minimalThreshold = thresholdToGlobalThreatLevel2;
        }

        if(suspicionStage == SuspicionStage.GLOBAL_THREAT_LEVEL_3)
        {
            minimalThreshold = thresholdToGlobalThreatLevel3;
        }
    }

    public void SnapValueToMinimalThreshold()
    {
        currentSuspicionValue = minimalThreshold;
    }

    public SuspicionStage GetCurrentSuspicionStage()
    {
        SuspicionStage returnStage;

        // Each threshold belongs to the higher stage: a value of exactly 1.0 gives
        // LOCAL_SEARCH_BEHAVIOR.
        if (currentSuspicionValue < thresholdToLocalSearch)
        {
            returnStage = SuspicionStage.NO_SUSPICION;
        }
        else if (currentSuspicionValue < thresholdToGlobalThreatLevel2)
        {
            returnStage = SuspicionStage.LOCAL_SEARCH_BEHAVIOR;
        }
        else if (currentSuspicionValue < thresholdToGlobalThreatLevel3)
        {
            returnStage = SuspicionStage.GLOBAL_THREAT_LEVEL_2;
        }
        else
        {
            returnStage = SuspicionStage.GLOBAL_THREAT_LEVEL_3;
        }

        return returnStage;
    }

    float GetSuspicionWeightValue(SuspicionWeight suspicionWeight)
    {
        return suspicionWeightValues[(int) suspicionWeight];
    }

    public int GetIntendedThreatLevelRaise()
    {
        int threatRaise;

        SuspicionStage currentStage = GetCurrentSuspicionStage();

        if (currentStage == SuspicionStage.GLOBAL_THREAT_LEVEL_2)
        {
            threatRaise = 1;
        }
        else if (currentStage == SuspicionStage.GLOBAL_THREAT_LEVEL_3)
        {
            threatRaise = 2;
        }
        else
        {
            // Below GLOBAL_THREAT_LEVEL_2, int.MinValue is returned instead of 0.
            threatRaise = int.MinValue;
        }

        return threatRaise;
    }
}
