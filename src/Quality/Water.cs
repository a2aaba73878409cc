/*
 * Water quality category, which exposes its effective level as an EWater value and supplies its
 * localization key.
 */
namespace Quality
{
	public sealed class Water : BaseEnumCategory< Water , EWater >
	{
		public static EWater EValue
		{
			get
			{
				return (EWater) Effective.Value;
			}
			set
			{
				Effective.Value = (int) value;
			}
		}


		protected override string GetLocID()
		{
			return "QualityCategory82671752";
		}
	}
}
