/*
 * Shadow quality category, saved under "shadows". It reports whether dynamic shadows are on, which
 * happens at level 300 and up, and it turns the level into a settings suffix.
 */
namespace Quality
{
	public sealed class Shadows : BaseEnumCategory< Shadows , EShadows >
	{
		public static EShadows EValue
		{
			get
			{
				return (EShadows) Effective.Value;
			}
			set
			{
				Effective.Value = (int) value;
			}
		}


		public static bool DynamicEnabled
		{
			get
			{
				return ( (int) EValue >= 300 );
			}
		}


		public static string GetQualitySettingPostFix()
		{
			// Upper bounds are tested in order: 200 gives "S0", 250 gives "S1", 400 gives "S2",
			// and 401 or more gives "S3".
			if( ( (int) EValue ) <= 200 )
			{
				return "S0";
			}
			else if( ( (int) EValue ) <= 300 )
			{
				return "S1";
			}
			else if( ( (int) EValue ) <= 400 )
			{
				return "S2";
			}
			else
			{
				return "S3";
			}
		}


		public override string GetSerialID()
		{
			return "shadows";
		}


		protected override string GetLocID()
		{
			return "QualityCategory42142384";
		}
	}
}
