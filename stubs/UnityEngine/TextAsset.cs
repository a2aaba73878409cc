// Stand-in for UnityEngine.TextAsset: a text or binary file loaded through Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public byte[] bytes
		{
			get { return (byte[])m_Bytes.Clone(); }
		}

		// The bytes read as UTF-8, without a byte order mark.
		public string text
		{
			get { return Decode(m_Bytes); }
		}

		internal static string Decode(byte[] data)
		{
			int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, skip, data.Length - skip);
		}

		public override string ToString()
		{
			return text;
		}
	}
}
