/*
 * A full-screen image effect that copies its material on wake, writes Fade into the copy's "_Fade"
 * each frame, and blits the camera image through it, or plainly when there is no material.
 */
using UnityEngine;

namespace TorbeRen
{
	public class CollarPostEffect : MonoBehaviour
	{
		[SerializeField] private Material _material;
		[SerializeField] [Range(0f, 1f)] private float _fade;

		public float Fade
		{
			get { return _fade; }
			set { _fade = value; }
		}

		private void Awake()
		{
			// The copy keeps Fade changes off the shared material asset; OnDestroy destroys only
			// this copy.
			_material = new Material(_material);
			_material.name += " (Instance)";
		}

		private void OnDestroy()
		{
			Destroy(_material);
			_material = null;
		}

		private void OnRenderImage(RenderTexture src, RenderTexture dst)
		{
			if (_material != null) {
				_material.SetFloat("_Fade", _fade);
				Graphics.Blit (src, dst, _material);
			}
			else {
				Graphics.Blit (src, dst);
			}
		}
	}
}
