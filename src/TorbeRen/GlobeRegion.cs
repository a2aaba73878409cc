/*
 * Represents one area of the globe mesh whose particle systems and border alpha follow an activity
 * level in the range 0 to 1. The level is set directly through SetActivityLevel or tweened by
 * FadeActivityLevelTo, while Phase3EnterTransition fades the continent and border material alphas
 * in from zero. A counter of running tweens gates direct updates: while any tween started here is
 * running, SetActivityLevel calls are ignored. StopAllTweens resets that counter together with the
 * tweens. The region also caches its mesh vertices, offset by its local position, for use as spawn
 * points.
 */
using UnityEngine;
using ParticlePlayground;

namespace TorbeRen
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class GlobeRegion : MonoBehaviour
    {
        [SerializeField]
        private PlaygroundParticlesC[] _particleSystems;

        [SerializeField]
        private int _continentIndex;

        [SerializeField]
        private int _borderIndex = 1;

        [Range(0.0f, 1.0f), SerializeField]
        private float _borderMinFadeValue = 0.1f;

        private Mesh _mesh;
        private MeshRenderer _meshRenderer;
        private Vector3[] _cachedWorldVertices;
        /// <summary>
        /// Starts at full activity and is always kept in the range 0 to 1 by
        /// SanitizeActivityLevelInput.
        /// </summary>
        private float _activityLevel = 1.0f;
        /// <summary>
        /// Counts tweens started here that have not yet reported completion; OnCompleteTween
        /// decrements it and StopAllTweens sets it to zero.
        /// </summary>
        private int _tweensRunningCount = 0;
        public float ActivityLevel { get { return _activityLevel; } }

        private Mesh RegionMesh
        {
            get
            {
                if (_mesh == null)
                {
                    _mesh = GetComponent<MeshFilter>().sharedMesh;
                }
                return _mesh;
            }
        }

        private MeshRenderer RegionMeshRenderer
        {
            get
            {
                if (_meshRenderer == null)
                {
                    _meshRenderer = GetComponent<MeshRenderer>();
                }
                return _meshRenderer;
            }
        }

        private Color ContinentColor
        {
            get
            {
                // The getter reads from sharedMaterials, while the setter writes through
                // materials; that gives this renderer its own material copies, so a colour change
                // stays local to this region.
                return RegionMeshRenderer.sharedMaterials[_continentIndex].color;
            }

            set
            {
                RegionMeshRenderer.materials[_continentIndex].color = value;
            }
        }

        private Color BorderColor
        {
            get
            {
                return RegionMeshRenderer.sharedMaterials[_borderIndex].color;
            }

            set
            {
                RegionMeshRenderer.materials[_borderIndex].color = value;
            }
        }

        /// <summary>
        /// Built once, from a copy of the mesh vertices shifted by the local position only.
        /// Rotation and scale are not applied, and later moves of the region are not reflected. The
        /// same array is returned on every call, so callers must not modify it.
        /// </summary>
        public Vector3[] GetCachedVerticesRelativeToParent()
        {
            // Lazy build the cached verts
            if (_cachedWorldVertices == null)
            {
                _cachedWorldVertices = RegionMesh.vertices;
                Transform t = transform;
                for (int i = 0; i < _cachedWorldVertices.Length; i++)
                {
                    _cachedWorldVertices[i] += t.localPosition;
                }
            }
            return _cachedWorldVertices;
        }

        public void SetActivityLevel(float value)
        {
            // Don't update until tweens are complete
            if (_tweensRunningCount == 0)
            {
                SetActivityLevelInternal(value);
            }
        }

        private void SetActivityLevelInternal(float value)
        {
            value = SanitizeActivityLevelInput(value);
            _activityLevel = value;

            for (int i = 0; i < _particleSystems.Length; i++)
            {
                // Update particle system affected by activity level
                _particleSystems[i].particleMask = Mathf.RoundToInt((1 - _activityLevel) * _particleSystems[i].particleCount);

                // Turn off if activity is zero
                _particleSystems[i].gameObject.SetActive(_activityLevel != 0.0f);
            }

            // Also affect region's border's alpha by the value
            SetBorderAlpha(Mathf.Lerp(_borderMinFadeValue, 1.0f, value));
        }

        /// <summary>
        /// The second argument is passed to iTween as speed, so the duration depends on distance:
        /// fading from 1 to 0 at speed 2 takes half a second. When the clamped target already
        /// equals the current level, no tween starts and the counter stays at zero.
        /// </summary>
        public void FadeActivityLevelTo(float to, float speed)
        {
            // Stop other tweens, start new one
            StopAllTweens();
            to = SanitizeActivityLevelInput(to);
            if (to != _activityLevel)
            {
                _tweensRunningCount++;
                iTween.ValueTo(base.gameObject,
                    iTween.Hash(
                        "from", _activityLevel,
                        "to", to,
                        "speed", speed,
                        "easetype", iTween.EaseType.linear,
                        "onupdate", "SetActivityLevelInternal",
                        "oncomplete", "OnCompleteTween"
                    )
                );
            }
        }

        public void Phase3EnterTransition(float time, float delay)
        {
            // Stop other tweens, start new one
            StopAllTweens();
            // The current alpha is captured before zeroing, so the tween fades back up to the
            // material's existing value.
            float continentAlpha = ContinentColor.a;
            SetContinentAlpha(0.0f);
            // Both tweens increment the counter, so direct activity updates stay blocked until
            // both have completed.
            _tweensRunningCount++;
            iTween.ValueTo(base.gameObject,
				iTween.Hash(
					"from", 0.0f,
					"to", continentAlpha,
					"delay", delay,
					"time", time,
					"easetype", iTween.EaseType.linear,
					"onupdate", "SetContinentAlpha",
					"oncomplete", "OnCompleteTween"
				)
			);

            float borderAlpha = BorderColor.a;
            SetBorderAlpha(0.0f);
            _tweensRunningCount++;
            iTween.ValueTo(base.gameObject,
				iTween.Hash(
					"from", 0.0f,
					"to", borderAlpha,
					"delay", delay,
					"time", time,
					"easetype", iTween.EaseType.linear,
					"onupdate", "SetBorderAlpha",
					"oncomplete", "OnCompleteTween"
				)
			);
        }

        public void StopAllTweens()
        {
            iTween.Stop(base.gameObject);
            // Zeroing here keeps the counter in step, since stopped tweens never call
            // OnCompleteTween.
            _tweensRunningCount = 0;
        }

        private void OnCompleteTween()
        {
            // The guard keeps a late completion from driving the count below zero after
            // StopAllTweens has reset it.
            if (_tweensRunningCount > 0)
            {
                _tweensRunningCount--;
            }
        }

        private void SetContinentAlpha(float alpha)
        {
            Color c = ContinentColor;
            c.a = alpha;
            ContinentColor = c;
        }

        private void SetBorderAlpha(float alpha)
        {
            Color c = BorderColor;
            c.a = alpha;
            BorderColor = c;
        }

        private static float SanitizeActivityLevelInput(float input)
        {
            return Mathf.Clamp01(input);
        }
    }
}
