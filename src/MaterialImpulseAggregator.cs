/*
 * Collects active impulses and advances them each LateUpdate to drive a MaterialLerpPostEffect.
 * The summed impulse values become its lerp amount, and the strongest impulse's material becomes
 * its target.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialImpulseAggregator
    : MonoBehaviour
{
    [SerializeField]
    private MaterialLerpPostEffect _postEffect = null;

    [Range(1, 200)]
    [SerializeField]
    private int _maxSimultaneousImpulses = 50;

    private List<MaterialImpulse> _impulses = new List<MaterialImpulse>();

    public void AddImpulse(MaterialImpulse impulse)
    {
        // At the cap, new impulses are dropped silently.
        if (_impulses.Count < _maxSimultaneousImpulses)
        {
            _impulses.Add(impulse);
        }
    }

    public bool ContainsImpulse(MaterialImpulse impulse)
    {
        return _impulses.Contains(impulse);
    }

    public void ClearImpulses()
    {
        _impulses.Clear();
    }

    private void LateUpdate()
    {
        float lerp = 0f;
        float maxImpulseValue = 0f;
        Material maxMat = null;

        // Iterates backwards so RemoveAt does not shift entries not yet visited.
        for (int i = _impulses.Count - 1; i >= 0; i--)
        {
            MaterialImpulse impulse = _impulses[i];

            // Unscaled time keeps impulses advancing when the time scale changes or is zero.
            impulse.Update(Time.unscaledDeltaTime);
            float impulseValue = impulse.Evaluate();
            lerp += impulseValue;

            if (impulseValue > maxImpulseValue)
            {
                maxImpulseValue = impulseValue;
                maxMat = impulse.Mat;
            }

            if (impulse.HasImpulseFinished())
            {
                _impulses.RemoveAt(i);
            }
        }

        // When no impulse is positive this frame, the previous ToMat is kept. The LerpValue setter
        // clamps the sum to 0..1.
        if (maxMat != null)
        {
            _postEffect.ToMat = maxMat;
        }

        _postEffect.LerpValue = lerp;
    }
}
