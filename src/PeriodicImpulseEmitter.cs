/*
 * Emits impulses into the aggregator at intervals between _minDuration and _maxDuration. It uses a
 * LoopTimer whose period and variation are recomputed every frame from those fields. Each elapsed
 * loop rolls once against _successChance.
 */
using UnityEngine;

using Util;

public class PeriodicImpulseEmitter
    : MonoBehaviour
{
    [SerializeField]
    private MaterialImpulseAggregator _impulseAggregator = null;

    [SerializeField]
    private MaterialImpulseFactory _factory = null;

    [Range(0.1f, 50f)]
    [SerializeField]
    private float _minDuration = 10f;

    [Range(0.1f, 50f)]
    [SerializeField]
    private float _maxDuration = 10f;

    [Range(0f, 1f)]
    [SerializeField]
    private float _successChance = 1f;

    private LoopTimer _loopTimer;

    private float AveragePeriod
    {
        get { return 0.5f * (_minDuration + _maxDuration); }
    }

    private float PercentVariation
    {
        get
        {
            // Half the range relative to the mean: a min of 8 and a max of 12 give an average of
            // 10 and a variation of 0.2.
            return 0.5f * Mathf.Abs(_maxDuration - _minDuration)
                / AveragePeriod;
        }
    }

    private void Awake()
    {
        _loopTimer = new LoopTimer();
        _loopTimer.Variation = PercentVariation;
        _loopTimer.LoopDuration = AveragePeriod;
        _loopTimer.Running = true;
    }

    private void Update()
    {
        _loopTimer.Variation = PercentVariation;

        // Reassigns LoopDuration only when MathAux.Approx says it no longer matches the average
        // within 0.01.
        if (!MathAux.Approx(
                AveragePeriod,
                _loopTimer.LoopDuration,
                0.01f))
        {
            _loopTimer.LoopDuration = AveragePeriod;
        }

        int numIterations = _loopTimer.Update(Time.unscaledDeltaTime);
        AttemptEmitPulses(numIterations);
    }

    private void AttemptEmitPulses(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Random.value can be 1, so a chance of 1 always emits.
            if (Random.value <= _successChance)
            {
                _impulseAggregator.AddImpulse(_factory.Create());
            }
        }
    }
}
