/*
 * An enum with four values, Int, Bool, Trigger and Crossfade, numbered 0 to 3 in declaration
 * order.
 */
namespace AI
{
	public enum AnimParameterType
	{
		Int,
		Bool,
		Trigger,
		Crossfade,
	}
}
