// Stand-in for UnityEngine.Material: a shader and the property values and keywords set on it (kept; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
		Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
		Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
		HashSet<string> m_Keywords = new HashSet<string>();

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public bool HasProperty(string name)
		{
			return HasProperty(Shader.PropertyToID(name));
		}

		public bool HasProperty(int nameID)
		{
			// This is true only for a property set on this material, whatever its shader, while
			// Unity answers from the shader's declared properties. A new material here has none,
			// so an unset float or colour reads as zero.
			return m_Floats.ContainsKey(nameID) || m_Colors.ContainsKey(nameID) || m_Vectors.ContainsKey(nameID) || m_Textures.ContainsKey(nameID);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			m_Floats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			float value;
			m_Floats.TryGetValue(nameID, out value);
			return value;
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			m_Colors[nameID] = value;
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			Color value;
			m_Colors.TryGetValue(nameID, out value);
			return value;
		}

		public void SetVector(string name, Vector4 value)
		{
			m_Vectors[Shader.PropertyToID(name)] = value;
		}

		public void SetTexture(string name, Texture value)
		{
			SetTexture(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			m_Textures[nameID] = value;
		}

		public Texture GetTexture(string name)
		{
			Texture value;
			m_Textures.TryGetValue(Shader.PropertyToID(name), out value);
			return value;
		}

		// A texture's scale and offset are kept as the shader sees them: the vector <name>_ST (scale xy, offset zw).
		public void SetTextureOffset(string name, Vector2 value)
		{
			Vector4 st = TextureST(name);
			SetVector(name + "_ST", new Vector4(st.x, st.y, value.x, value.y));
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			Vector4 st = TextureST(name);
			SetVector(name + "_ST", new Vector4(value.x, value.y, st.z, st.w));
		}

		Vector4 TextureST(string name)
		{
			Vector4 st;
			return m_Vectors.TryGetValue(Shader.PropertyToID(name + "_ST"), out st) ? st : new Vector4(1f, 1f, 0f, 0f);
		}

		public void EnableKeyword(string keyword)
		{
			m_Keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			m_Keywords.Remove(keyword);
		}

		public bool SetPass(int pass)
		{
			return true;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_Floats = new Dictionary<int, float>(mat.m_Floats);
			m_Colors = new Dictionary<int, Color>(mat.m_Colors);
			m_Vectors = new Dictionary<int, Vector4>(mat.m_Vectors);
			m_Textures = new Dictionary<int, Texture>(mat.m_Textures);
			m_Keywords = new HashSet<string>(mat.m_Keywords);
		}

		/// Blends the floats and colours of two materials; other properties stay as they are.
		public void Lerp(Material start, Material end, float t)
		{
			foreach (KeyValuePair<int, float> p in start.m_Floats)
			{
				float to;
				if (end.m_Floats.TryGetValue(p.Key, out to))
					m_Floats[p.Key] = Mathf.Lerp(p.Value, to, t);
			}
			foreach (KeyValuePair<int, Color> p in start.m_Colors)
			{
				Color to;
				if (end.m_Colors.TryGetValue(p.Key, out to))
					m_Colors[p.Key] = Color.Lerp(p.Value, to, t);
			}
		}

		// A copy made by Instantiate gets its own property tables.
		internal override void ResetCopy()
		{
			base.ResetCopy();
			CopyPropertiesFromMaterial(this);
		}
	}
}
