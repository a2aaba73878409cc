/*
 * Typed enum view of the effective CPU power level, read and written through Effective.Value.
 */
namespace Quality
{
	public sealed class CPUPower : BaseEnumCategory< CPUPower , ECPUPower >
	{
		public static ECPUPower EValue
		{
			get
			{
				return (ECPUPower) Effective.Value;
			}
			set
			{
				Effective.Value = (int) value;
			}
		}
	}
}
