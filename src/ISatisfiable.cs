/// <summary>
/// A condition that restrictions, sequencers and triggers can test.
/// </summary>
public interface ISatisfiable
{
	bool IsSatisfied();
}
