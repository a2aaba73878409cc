/*
 * Particle quality category, saved under "particles", whose Apply sets Unity's billboard facing
 * and particle raycast budget from the effective level.
 */
using UnityEngine;


namespace Quality
{
	public sealed class Particles : BaseEnumCategory< Particles , EParticles >
	{
		public static EParticles EValue
		{
			get
			{
				return (EParticles) Effective.Value;
			}
			set
			{
				Effective.Value = (int) value;
			}
		}


		public override string GetSerialID()
		{
			return "particles";
		}


		protected override string GetLocID()
		{
			return "QualityCategory30945626";
		}


		public override void Apply()
		{
			// Billboards face the camera position from level 300 up.
			QualitySettings.billboardsFaceCameraPosition = ( (int) EValue >= 300 );

			// Tested highest first: 450 gives 4096, 350 gives 2048, anything below 300 gives 4.
			if( (int) EValue >= 400 )
			{
				QualitySettings.particleRaycastBudget = 4096;
			}
			else if( (int) EValue >= 300 )
			{
				QualitySettings.particleRaycastBudget = 2048;
			}
			else
			{
				QualitySettings.particleRaycastBudget = 4;
			}
		}
	}
}
