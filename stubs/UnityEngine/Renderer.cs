// Stand-in for UnityEngine.Renderer: a renderer's materials and settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material[] m_Materials = new Material[0];
		private List<Material> m_Instances = new List<Material>();
		private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
		private bool m_ReceiveShadows = true;
		private ReflectionProbeUsage m_ReflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
		private bool m_UseLightProbes = true;
		private Transform m_ProbeAnchor;
		private int m_LightmapIndex = -1;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// No renderer runs, so there is no mesh extent: a point at the object's position.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// Reading gives this renderer its own copy of the shared material, made once.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
				{
					return null;
				}
				m_Materials[0] = Instance(m_Materials[0]);
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
				{
					m_Materials[i] = Instance(m_Materials[i]);
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		public ShadowCastingMode shadowCastingMode
		{
			get { return m_ShadowCastingMode; }
			set { m_ShadowCastingMode = value; }
		}

		public bool receiveShadows
		{
			get { return m_ReceiveShadows; }
			set { m_ReceiveShadows = value; }
		}

		public ReflectionProbeUsage reflectionProbeUsage
		{
			get { return m_ReflectionProbeUsage; }
			set { m_ReflectionProbeUsage = value; }
		}

		public bool useLightProbes
		{
			get { return m_UseLightProbes; }
			set { m_UseLightProbes = value; }
		}

		public Transform probeAnchor
		{
			get { return m_ProbeAnchor; }
			set { m_ProbeAnchor = value; }
		}

		public int lightmapIndex
		{
			get { return m_LightmapIndex; }
			set { m_LightmapIndex = value; }
		}

		// A copy owns none of the original's material copies.
		internal override void ResetCopy()
		{
			base.ResetCopy();
			m_Instances = new List<Material>();
		}

		private Material Instance(Material shared)
		{
			if (shared == null || m_Instances.Contains(shared))
			{
				return shared;
			}
			Material copy = new Material(shared);
			m_Instances.Add(copy);
			return copy;
		}
	}
}
