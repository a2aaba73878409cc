/*
 * Shader detail category that turns the effective level into one of three global shader keyword
 * sets, saved under "shaders".
 */
using UnityEngine;


namespace Quality
{
	public sealed class ShaderDetail : BaseEnumCategory< ShaderDetail , EShaderDetail >
	{
		public static EShaderDetail EValue
		{
			get
			{
				return (EShaderDetail) Effective.Value;
			}
			set
			{
				Effective.Value = (int) value;
			}
		}


		public override void Apply()
		{
			// Thresholds: 300 and up selects advanced, 200 to 299 selects simple, and anything
			// lower selects minimal.
			if( (int) EValue >= 300 )
			{
				SetToAdvanced();
			}
			else if( (int) EValue >= 200 )
			{
				SetToSimple();
			}
			else
			{
				SetToMinimal();
			}
		}


		public override string GetSerialID()
		{
			return "shaders";
		}


		protected override string GetLocID()
		{
			return "QualityCategory90460384";
		}


		/// <summary>
		/// Each SetTo method enables its own keyword and disables the other two, so exactly one of
		/// the three is on after any call. This holds whatever state an earlier call left behind.
		/// </summary>
		public static void SetToAdvanced()
		{
			Shader.EnableKeyword( "ISADVANCED" );
			Shader.DisableKeyword( "ISSIMPLE" );
			Shader.DisableKeyword( "ISMINIMAL" );
		}


		public static void SetToSimple()
		{
			Shader.DisableKeyword( "ISADVANCED" );
			Shader.EnableKeyword( "ISSIMPLE" );
			Shader.DisableKeyword( "ISMINIMAL" );
		}


		public static void SetToMinimal()
		{
			Shader.DisableKeyword( "ISADVANCED" );
			Shader.DisableKeyword( "ISSIMPLE" );
			Shader.EnableKeyword( "ISMINIMAL" );
		}
	}
}
