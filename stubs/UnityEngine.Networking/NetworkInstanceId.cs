// Stand-in for Unity's UNet NetworkInstanceId: the id a spawned object has on the server and on every client.
namespace UnityEngine.Networking
{
	public struct NetworkInstanceId
	{
		readonly uint m_Value;

		public NetworkInstanceId(uint value) { m_Value = value; }

		public uint Value { get { return m_Value; } }

		public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }
		public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }
		public override bool Equals(object obj) { return obj is NetworkInstanceId && ((NetworkInstanceId)obj).m_Value == m_Value; }
		public override int GetHashCode() { return (int)m_Value; }
		public override string ToString() { return m_Value.ToString(); }
	}
}
