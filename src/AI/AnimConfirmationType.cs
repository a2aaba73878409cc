/*
 * An enum with two values, Name and Tag, numbered 0 and 1 in declaration order.
 */
namespace AI
{
	public enum AnimConfirmationType
	{
		Name,
		Tag,
	}
}
