/*
 * Post-effects quality category, which exposes its effective level as an EPostEffects value and
 * supplies "postfx" as its serial ID along with its localization key.
 */
namespace Quality
{
	public sealed class PostEffects : BaseEnumCategory< PostEffects , EPostEffects >
	{
		public static EPostEffects EValue
		{
			get
			{
				return (EPostEffects) Effective.Value;
			}
			set
			{
				Effective.Value = (int) value;
			}
		}


		public override string GetSerialID()
		{
			return "postfx";
		}


		protected override string GetLocID()
		{
			return "QualityCategory56078844";
		}
	}
}
