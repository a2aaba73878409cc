public partial class Actor
{
	/// <summary>
	/// Stored in targetOneShotType alongside the one-shot's tag, parameter and layer.
	/// </summary>
	public enum OneShotType
	{
		BOOLEAN,
		INTEGER,
	}
}
