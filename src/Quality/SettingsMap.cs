/*
 * Serializable set of one level per quality category, used either as a requirement set or as a
 * preset. Satisfied compares it with the effective settings. Apply writes it into those settings
 * and then applies all categories. LoadFromEffective copies the effective settings back into the
 * struct.
 */
using UnityEngine;

namespace Quality
{
	[System.Serializable]
	public struct SettingsMap
	{
		[SerializeField]
		[Tooltip("For particles and some lighting effects.")]
		public EParticles			particles;
		[SerializeField]
		[Tooltip("Currently only effects mobile.")]
		public EWater				water;
		[SerializeField]
		[Tooltip("Use for general lighting quality also. NB: Very Low = mobile, Low = PC no shadows")]
		public EShadows				shadows;
		[SerializeField]
		[Tooltip("Mainy used to enable high quality post effects.")]
		public EPostEffects			postEffects;
		[SerializeField]
		[Tooltip("Use for assets with high texture memory.")]
		public ETextureSize			textureSize;
		[SerializeField]
		[Tooltip("Increase level of detail. Note that on some low settings the first LOD is disabled.")]
		public EModelDetail			modelDetail;
		[SerializeField]
		[Tooltip("Used for varying shader levels.")]
		public EShaderDetail		shaderDetail;
		[SerializeField]
		[Tooltip("For CPU intensive content.")]
		public ECPUPower			cpuPower;
		[SerializeField]
		[Tooltip("Use to not load content on low memory devices. MOBILE ONLY.")]
		public EMemory		        memory;


		/// <summary>
		/// True only when every field is at or below the matching effective level. A requirement
		/// passes when the effective level is equal or higher and fails when it is lower. The
		/// &amp;= form evaluates all nine comparisons without short-circuiting.
		/// </summary>
		public bool Satisfied()
		{
			bool satisfied = true;
			satisfied &= water <= Water.EValue;
			satisfied &= particles <= Particles.EValue;
			satisfied &= shadows <= Shadows.EValue;
			satisfied &= postEffects <= PostEffects.EValue;
			satisfied &= textureSize <= TextureSize.EValue;
			satisfied &= modelDetail <= ModelDetail.EValue;
			satisfied &= shaderDetail <= ShaderDetail.EValue;
			satisfied &= cpuPower <= CPUPower.EValue;
			satisfied &= memory <= Memory.EValue;

			return satisfied;
		}

		public void Apply(bool applyExpensiveChanges = true)
		{
			Particles.EValue = particles;
			Water.EValue = water;
			Shadows.EValue = shadows;
			PostEffects.EValue = postEffects;
			TextureSize.EValue = textureSize;
			ModelDetail.EValue = modelDetail;
			ShaderDetail.EValue = shaderDetail;
			CPUPower.EValue = cpuPower;
			Memory.EValue = memory;

			// Categories.Apply runs only once, after all nine values are set, and receives the
			// flag that lets callers skip expensive changes.
			Categories.Apply(applyExpensiveChanges);
		}

		public void LoadFromEffective()
		{
			water = Water.EValue;
			particles = Particles.EValue;
			shadows = Shadows.EValue;
			postEffects = PostEffects.EValue;
			textureSize = TextureSize.EValue;
			modelDetail = ModelDetail.EValue;
			shaderDetail = ShaderDetail.EValue;
			cpuPower = CPUPower.EValue;
			memory = Memory.EValue;
		}
	}
}
