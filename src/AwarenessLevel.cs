/// <summary>
/// Four levels declared from None up to High, valued 0 to 3.
/// </summary>
public enum AwarenessLevel
{
	None,
	Low,
	Med,
	High,
}
