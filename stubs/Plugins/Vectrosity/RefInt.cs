// Stand-in for Vectrosity's shared index: an int held by reference, so its holder sees it change when the list it indexes shrinks.
namespace Vectrosity
{
	public class RefInt
	{
		public int i;

		public RefInt(int value)
		{
			i = value;
		}
	}
}
