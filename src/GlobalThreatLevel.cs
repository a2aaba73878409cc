/// <summary>
/// Lowest to highest; the manager steps through and indexes arrays by position.
/// </summary>
public enum GlobalThreatLevel
{
	GUARDED,
	ELEVATED,
	HIGH,
	SEVERE,
}
