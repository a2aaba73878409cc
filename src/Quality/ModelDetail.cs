/*
 * Model-detail quality setting that turns its enum level into Unity LOD bias, soft vegetation and
 * skinning settings.
 */
using UnityEngine;


namespace Quality
{
	public sealed class ModelDetail : BaseEnumCategory<ModelDetail, EModelDetail>
	{
		public ModelDetail ()
		{

		}

		public static EModelDetail EValue
		{
			get
			{
				return (EModelDetail)Effective.Value;
			}

			set
			{
				Effective.Value = (int)value;
			}
		}

		public override void Apply ()
		{
			// Levels up to Low halve the LOD bias, levels up to Medium keep it at 1, and anything
			// higher doubles it. Every branch keeps maximumLODLevel at 0 and four-bone skinning,
			// and only the Medium branch turns soft vegetation off.
			if (EValue <= EModelDetail.Low)
			{
				QualitySettings.maximumLODLevel = 0; 
				QualitySettings.lodBias = 0.5f;
				QualitySettings.softVegetation = true;
				QualitySettings.blendWeights = BlendWeights.FourBones;

			} 
			else if (EValue <= EModelDetail.Medium)
			{
				QualitySettings.maximumLODLevel = 0; 
				QualitySettings.lodBias = 1.0f;
				QualitySettings.softVegetation = false;
				QualitySettings.blendWeights = BlendWeights.FourBones;
			} 
			else
			{

				QualitySettings.maximumLODLevel = 0; 
				QualitySettings.lodBias = 2.0f;
				QualitySettings.softVegetation = true;
				QualitySettings.blendWeights = BlendWeights.FourBones; 
			}
		}

		public override string GetSerialID ()
		{
			return "models";
		}

		protected override string GetLocID()
		{
			return "QualityCategory92712008"; // "Model Detail"
		}
	}
}
