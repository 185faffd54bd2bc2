// Stand-in for Unity's TextAsset: the text or bytes of a data file under Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];


		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString() { return text; }
	}
}
