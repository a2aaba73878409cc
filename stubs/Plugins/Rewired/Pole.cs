// Stand-in for Rewired.Pole: the direction an element drives an axis.
namespace Rewired
{
	public enum Pole
	{
		Positive,
		Negative
	}
}
