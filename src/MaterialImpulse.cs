/*
 * Curve-driven value for one material over time. The owner advances elapsed time with Update and
 * reads the value with Evaluate.
 */
using UnityEngine;

public class MaterialImpulse
{
    private float _elapsedTime = 0f;

    public MaterialImpulse(ICurve impulse, Material mat)
    {
        Curve = impulse;
        Mat = mat;
        _elapsedTime = 0f;
    }

    public ICurve Curve { get; set; }

    public Material Mat { get; set; }

    public void Update(float deltaTime)
    {
        _elapsedTime += deltaTime;
    }

    public float Evaluate()
    {
        // Zero outside the curve's domain, otherwise the curve sample. With domain 1 to 3, elapsed
        // 3 still samples while 3.1 gives 0.
        return (HasImpulseStarted())
            ? (HasImpulseFinished())
                ? 0f
                : Curve.Evaluate(_elapsedTime)
            : 0f;
    }

    public bool HasImpulseStarted()
    {
        return _elapsedTime >= Curve.DomainMin;
    }

    public bool HasImpulseFinished()
    {
        return _elapsedTime > Curve.DomainMax;
    }
}
