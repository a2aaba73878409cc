/// <summary>
/// Builds a fresh curve for each impulse.
/// </summary>
public interface ICurveFactory
{
    ICurve Create();
}
