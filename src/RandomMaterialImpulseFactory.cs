/*
 * Pairs a new curve from _curveFactory with a randomly chosen material for each impulse.
 */
using UnityEngine;

public class RandomMaterialImpulseFactory
    : MaterialImpulseFactory
{
    [SerializeField]
    private Material[] _materials = null;

    [SerializeField]
    private ICurveFactory _curveFactory = null;


    public override MaterialImpulse Create()
    {
        return new MaterialImpulse(_curveFactory.Create(), GetRandomMat());
    }

    private Material GetRandomMat()
    {
        // The int overload excludes the upper bound, so every index is valid.
        return _materials[Random.Range(0, _materials.Length)];
    }
}
