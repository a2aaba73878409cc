/*
 * Controls the globe shown in phase 3. Start hides its meshes, bloom objects and dependent
 * objects; SetActive later shows them, scales the globe up from zero and starts each region's
 * enter fade. While the globe is live, UpdateGlobeState passes one decay value to every
 * still-active region and to the data trails. DeactivateRegion drops a region from that set, fades
 * it out and rebuilds the trail spawn points from the remaining regions' vertices. At the end of
 * the phase, iTween grows the bloom proxy, or on the mobile path raises the bloom card's alpha
 * boost before enabling the proxy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TorbeRen
{
    public class GlobeManager : Singleton<GlobeManager>
    {
        [SerializeField]
        Vector3 _phase3EndBloomProxyScale = new Vector3(4.0f, 4.0f, 1.0f);

        [SerializeField]
        private GlobeRegion[] _regions;

        [SerializeField]
        private MeshRenderer[] _globeMeshes;
        [SerializeField]
        private MeshRenderer[] _metamorphosis;
        [SerializeField]
        private MeshRenderer _bloomProxy;
        [SerializeField]
        private MeshRenderer _mobileBloomCard;
        [SerializeField]
        private DataTrailSpawner _dataTrails;
        [SerializeField]
        private GameObject[] _dependentGameObjects;
        [SerializeField]
        private float _globeRadius = 7.64f;
        public float GlobeRadius { get { return _globeRadius; } }
        private List<GlobeRegion> _activeRegions; // Initiallized as props
        /// <summary>
        /// Working list of regions, copied from the serialized array on first use so regions can be
        /// removed without changing _regions; every loop here reads it through this property, so it
        /// exists before use.
        /// </summary>
        private List<GlobeRegion> ActiveRegions
        {
            get
            {
                if(_activeRegions == null)
                {
                    _activeRegions = new List<GlobeRegion>(_regions);
                }
                return _activeRegions;
            }
        }

        // Call to initialize the globe for use
        private void Start()
        {
            // Keep everything off until we're active
            SetActiveStateOfDependentGOs(false);
            SetEnableStateOfRenderers(_globeMeshes, false);
            SetEnableStateOfRenderers(_metamorphosis, false);
            _mobileBloomCard.enabled = false;
            _bloomProxy.enabled = false;
        }

        // Call to turn on the "live" state for the globe
        public void SetActive(float fadeDelay, float fadeTime)
        {
            // Turn on all of the globe active state
            SetActiveStateOfDependentGOs(true);
            SetEnableStateOfRenderers(_globeMeshes, true);
            SetEnableStateOfRenderers(_metamorphosis, true);
            // The scale-up lasts the sum of the delay and the fade time, so the globe grows over
            // the same total span as the region fades.
            BeginScaleUpGlobe(fadeDelay + fadeTime);
            for (int i=0; i<ActiveRegions.Count; ++i)
            {
				ActiveRegions [i].Phase3EnterTransition (fadeDelay, fadeTime);
            }

        }
        
        private void SetEnableStateOfRenderers(MeshRenderer[] renderers, bool enabled)
        {
            for (int i=0; i<renderers.Length; ++i)
            {
                renderers[i].enabled = enabled;
            }
        }

        private void SetActiveStateOfDependentGOs(bool active)
        {
            for (int i=0; i<_dependentGameObjects.Length; ++i)
            {
                _dependentGameObjects[i].SetActive(active);
            }
        }

        // Call to update the globe activity state based on decay (does not show/hide globe itself)
        public void UpdateGlobeState(float decayValue)
        {
            // Update the regions
            for (int i=0; i<ActiveRegions.Count; ++i)
            {
                // Deactivated regions are no longer in the list, so the decay value does not
                // override their fade-out.
                ActiveRegions[i].SetActivityLevel(decayValue);
            }

            _dataTrails.UpdateState(decayValue);
        }

        public void Mobile_Phase3End_AmplifyBloomCard(float time)
        {
            _mobileBloomCard.enabled = true;
            SetBloomCardIntensity(0.0f);
            // iTween calls SetBloomCardIntensity by name on this object on each update, with a
            // value moving linearly from 0 to 1.33 over the given time. It then calls
            // OnCompleteAmplifyBloomCard, which turns the bloom proxy on.
            iTween.ValueTo(base.gameObject,
				iTween.Hash(
					"name", "Mobile_Phase3End_AmplifyBloomCard",
					"from", 0.0f,
					"to", 1.33f,
					"time", time,
					"onupdate", "SetBloomCardIntensity",
					"oncomplete", "OnCompleteAmplifyBloomCard",
					"easetype", iTween.EaseType.linear
				)
			);
        }

        private void SetBloomCardIntensity(float value)
        {
            // Accessing material gives this renderer its own material instance, so the
            // _AlphaBooster change does not affect other renderers that share the material.
            _mobileBloomCard.material.SetFloat("_AlphaBooster", value);
        }

        void OnCompleteAmplifyBloomCard()
        {
            _bloomProxy.enabled = true;
        }

        public void Phase3End_ScaleBloomProxy(float delayTime, float scaleTime)
        {
            _bloomProxy.enabled = true;
            // Starting from zero scale makes the proxy grow from nothing to
            // _phase3EndBloomProxyScale after delayTime, over scaleTime.
            _bloomProxy.transform.localScale = Vector3.zero;
            iTween.ScaleTo(_bloomProxy.gameObject,
                iTween.Hash(
                    "scale", _phase3EndBloomProxyScale,
                    "delay", delayTime,
                    "time", scaleTime,
                    "easeType", iTween.EaseType.linear
                )
            );
        }

        private void BeginScaleUpGlobe(float time)
        {
            // ScaleFrom sets the globe to zero scale at once and animates it back to its current
            // scale on an ease-out curve.
            iTween.ScaleFrom(base.gameObject,
                iTween.Hash(
                    "scale", Vector3.zero,
                    "time", time,
                    "easeType", iTween.EaseType.easeOutCubic
                )
            );
        }
        
		/// <summary>
		/// Concatenates the cached vertices of every active region into one new array; with all
		/// regions removed it returns an empty array.
		/// </summary>
		public Vector3[] GetActiveRegionVertices()
		{
			List<Vector3> vertices = new List<Vector3> ();
			for (int iRegion=0; iRegion<ActiveRegions.Count; iRegion++)
			{
                vertices.AddRange(ActiveRegions [iRegion].GetCachedVerticesRelativeToParent());
			}
			return vertices.ToArray ();
		}

        public void DeactivateRegion(GlobeRegion region, float regionFadeOutTime)
        {
            // Removing the region first means GetActiveRegionVertices below leaves it out of the
            // new trail spawn points. A region that is not in the list is still faded.
            ActiveRegions.Remove(region);
            region.FadeActivityLevelTo(0.0f, regionFadeOutTime);
            _dataTrails.UpdateSpawnPoints(GetActiveRegionVertices());
        }
    }
}
