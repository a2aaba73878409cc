/*
 * Typed enum view of the effective memory level, read and written through Effective.Value.
 */
namespace Quality
{
	public sealed class Memory : BaseEnumCategory< Memory , EMemory >
	{
		public static EMemory EValue
		{
			get
			{
				return (EMemory) Effective.Value;
			}
			set
			{
				Effective.Value = (int) value;
			}
		}
	}
}
