/// <summary>
/// A curve over a limited domain, sampled by time since an impulse began.
/// </summary>
public interface ICurve
{
    float DomainMin { get; }

    float DomainMax { get; }

    float Evaluate(float t);
}
