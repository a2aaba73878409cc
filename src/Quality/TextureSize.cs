/*
 * Texture quality category, saved under "textures", whose Apply sets Unity's global texture limit
 * and anisotropic filtering from the effective level.
 */
using UnityEngine;


namespace Quality
{
	public sealed class TextureSize : BaseEnumCategory< TextureSize , ETextureSize >
	{
		public static ETextureSize EValue
		{
			get
			{
				return (ETextureSize) Effective.Value;
			}
			set
			{
				Effective.Value = (int) value;
			}
		}


		public override void Apply()
		{
			// At 200 or below, a masterTextureLimit of 1 skips the top mipmap, so textures load at
			// half resolution, and anisotropic filtering is disabled.
			if( (int) EValue <= 200 )
			{
				QualitySettings.masterTextureLimit = 1;
				QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
			}
			else
			{
				QualitySettings.masterTextureLimit = 0;
				QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
			}
		}


		public override string GetSerialID()
		{
			return "textures";
		}


		protected override string GetLocID()
		{
			return "QualityCategory66018172";
		}
	}
}
