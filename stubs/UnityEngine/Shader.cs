// Stand-in for UnityEngine.Shader: named shaders, property ids, and the global properties and keywords set on them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly Dictionary<int, float> s_Floats = new Dictionary<int, float>();
		static readonly Dictionary<int, Vector4> s_Vectors = new Dictionary<int, Vector4>();
		static readonly Dictionary<int, Texture> s_Textures = new Dictionary<int, Texture>();
		static readonly Dictionary<int, Matrix4x4> s_Matrices = new Dictionary<int, Matrix4x4>();
		static readonly HashSet<string> s_Keywords = new HashSet<string>();

		Shader(string name)
		{
			this.name = name;
		}

		/// The shader of that name; the same one each time it is asked for.
		public static Shader Find(string name)
		{
			Shader shader;
			// In this stub any name gives a shader, created when first asked for and then kept.
			// Unity's Shader.Find returns null for a shader it does not have.
			if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader(name);
				s_Shaders[name] = shader;
			}
			return shader;
		}

		/// A number for the name, the same for the whole run.
		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id))
			{
				id = s_Ids.Count + 1;
				s_Ids[name] = id;
			}
			return id;
		}

		public static void SetGlobalFloat(string name, float value)
		{
			SetGlobalFloat(PropertyToID(name), value);
		}

		public static void SetGlobalFloat(int nameID, float value)
		{
			s_Floats[nameID] = value;
		}

		public static float GetGlobalFloat(string name)
		{
			float value;
			s_Floats.TryGetValue(PropertyToID(name), out value);
			return value;
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
			s_Vectors[PropertyToID(name)] = value;
		}

		public static void SetGlobalMatrix(string name, Matrix4x4 value)
		{
			s_Matrices[PropertyToID(name)] = value;
		}

		public static void SetGlobalTexture(string name, Texture value)
		{
			s_Textures[PropertyToID(name)] = value;
		}

		public static void EnableKeyword(string keyword)
		{
			s_Keywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			s_Keywords.Remove(keyword);
		}
	}
}
