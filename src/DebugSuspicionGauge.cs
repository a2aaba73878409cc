using UnityEngine;

/// <summary>
/// A text label over a guard's head showing its suspicion stage and value, for tuning.
/// </summary>
public class DebugSuspicionGauge : MonoBehaviour
{
    public static bool debugSuspicionGaugeOn = false;

    private SuspicionGauge suspicionGauge;
    private TextMesh textMesh;

    /// <summary>
    /// Binds the label to the suspicion gauge of the actor it hangs under.
    /// </summary>
    public void Init()
    {
        suspicionGauge = GetComponentInParent<SuspicionGauge>();
        textMesh = GetComponent<TextMesh>();
    }

    void Update()
    {
        if (suspicionGauge != null && textMesh != null)
        {
            textMesh.text = suspicionGauge.CurrentSuspicionStage + " " + suspicionGauge.CurrentSuspicionValue.ToString("0.0");
        }
    }
}
