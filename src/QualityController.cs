/*
 * Swaps a renderer's materials, shadow, light-probe and offscreen-update settings to match the
 * current quality level. Each inspector-set RendererProperties entry carries a SettingsMap of
 * requirements. The last entry whose requirements are met is copied onto the target renderer at
 * Start. It is copied again whenever UpdateCurrentQualityLevel is called, so the renderer follows
 * later quality changes only through that call.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class QualityController : MonoBehaviour
{
	[SerializeField] private Renderer _targetRenderer					= default(Renderer);
	[SerializeField] private RendererProperties[] _qualityLevelPropertiesArray = default(RendererProperties[]);

	public Renderer TargetRenderer
	{
		get{ return _targetRenderer; }
		set{ _targetRenderer = value; }
	}


	void Start()
	{
		MatchRendererValuesWithQualityLevel();
	}

	/// <summary>
	/// Not triggered by quality changes on its own; callers invoke it to re-run the selection.
	/// </summary>
	public void UpdateCurrentQualityLevel()
	{
		MatchRendererValuesWithQualityLevel();
	}

	private void MatchRendererValuesWithQualityLevel()
	{
		RendererProperties nextRendererProperties = GetRendererFromQuality ();

		// If either the target renderer or the selected entry is null, nothing is copied and the
		// renderer keeps its current state.
		if(_targetRenderer != null && nextRendererProperties != null)
		{
			nextRendererProperties.CopyRendererValuesTo(_targetRenderer);
		}
	}

	private RendererProperties GetRendererFromQuality()
	{
		RendererProperties rendererProperties = null;

		if(_qualityLevelPropertiesArray != null && _qualityLevelPropertiesArray.Length > 0)
		{
			// Entry 0 is the fallback when no requirements are met. Because the loop keeps
			// overwriting, the last satisfied entry wins: if entries 0 and 1 are satisfied and
			// entry 2 is not, entry 1 is used. The array should therefore be ordered from lowest
			// to highest requirements.
			rendererProperties = _qualityLevelPropertiesArray[0];

			for(int arrayIndex = 0; arrayIndex < _qualityLevelPropertiesArray.Length; arrayIndex++)
			{
				if( _qualityLevelPropertiesArray[arrayIndex].Requirements.Satisfied() )
				{
					rendererProperties = _qualityLevelPropertiesArray[arrayIndex];
				}
			}
		}

		return rendererProperties;
	}


	[Serializable]
	public class RendererProperties
	{
		#pragma warning disable 0414
		[SerializeField] private string							_name = "Default";
		#pragma warning restore
		[SerializeField] private bool							_castShadows;
		[SerializeField] private bool							_receiveShadows;
		[SerializeField] private bool							_useLightProbes;
		[SerializeField] private Transform						_lightProbeAnchor;
		[SerializeField] private Material[]						_sharedMaterials;
		[SerializeField] private bool							_updateWhenOffscreen;
		[SerializeField] private Quality.SettingsMap 			_requirements;

		public string Name
		{
			get{ return _name;} set{ _name = value;}
		}

		public bool CastShadows
		{
			get{ return _castShadows;} set{ _castShadows = value;}
		}

		public bool ReceiveShadows
		{
			get{ return _receiveShadows;} set{ _receiveShadows = value;}
		}

		public bool UseLightProbes
		{
			get{ return _useLightProbes;} set{ _useLightProbes = value;}
		}

		public Transform LightProbeAnchor
		{
			get{ return _lightProbeAnchor;} set{ _lightProbeAnchor = value;}
		}

		public Material[] SharedMaterials
		{
			get{ return _sharedMaterials;} set{ _sharedMaterials = value;}
		}

		public bool UpdateWhenOffscreen
		{
			get{ return _updateWhenOffscreen;} set{ _updateWhenOffscreen = value;}
		}

		public Quality.SettingsMap Requirements
		{
			get{ return _requirements; } set{_requirements = value;}
		}

		/// <summary>
		/// Copies only the renderer-facing values; Name and Requirements stay as they were on the
		/// destination, and the materials array reference is shared.
		/// </summary>
		public void CopyRendererValuesTo(RendererProperties dest)
		{
			if (dest != null)
			{
				dest.SharedMaterials = SharedMaterials;
				dest.CastShadows = CastShadows;
				dest.ReceiveShadows = ReceiveShadows;
				dest.UseLightProbes = UseLightProbes;
				dest.LightProbeAnchor = LightProbeAnchor;
				dest.UpdateWhenOffscreen = UpdateWhenOffscreen;
			}
		}


		public void CopyRendererValuesFrom(Renderer source)
		{
			if (source != null)
			{
				SharedMaterials = source.sharedMaterials;
				// Any casting mode other than Off, such as TwoSided or ShadowsOnly, is stored as
				// true, and CopyRendererValuesTo later writes it back as On.
				CastShadows = (source.shadowCastingMode == ShadowCastingMode.Off) ? false : true;
				ReceiveShadows = source.receiveShadows;
				UseLightProbes = source.useLightProbes;
				LightProbeAnchor = source.probeAnchor;


				// This is an exact type check; for any other renderer type, UpdateWhenOffscreen
				// keeps its previous value.
				if (source.GetType() == typeof(SkinnedMeshRenderer))
				{
					SkinnedMeshRenderer skinnedSource = (SkinnedMeshRenderer)source;
					UpdateWhenOffscreen = skinnedSource.updateWhenOffscreen;
				}
			}
		}


		public void CopyRendererValuesTo(Renderer dest)
		{
			if (dest != null)
			{
				dest.sharedMaterials = SharedMaterials;
				dest.shadowCastingMode = (CastShadows) ? ShadowCastingMode.On : ShadowCastingMode.Off;
				dest.receiveShadows = ReceiveShadows;
				dest.useLightProbes = UseLightProbes;
				dest.probeAnchor = LightProbeAnchor;

				if (dest.GetType() == typeof(SkinnedMeshRenderer))
				{
					SkinnedMeshRenderer skinnedDest = (SkinnedMeshRenderer)dest;
					skinnedDest.updateWhenOffscreen = UpdateWhenOffscreen;
				}
			}
		}
	}		
}
