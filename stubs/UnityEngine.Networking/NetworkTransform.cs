// Stand-in for Unity's UNet NetworkTransform: the server sends a spawned object's world position and rotation to the
// clients when it moved (at most every sendInterval of game time); a client's copy takes them on.

namespace UnityEngine.Networking
{
	public class NetworkTransform : NetworkBehaviour
	{
		const float sendInterval = 0.1f;

		float m_LastSendTime = float.NegativeInfinity;
		bool m_HaveSent;
		Vector3 m_LastPosition;
		Quaternion m_LastRotation;

		public override bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			writer.Write(transform.position);
			writer.Write(transform.rotation);
			return true;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			Vector3 position = reader.ReadVector3();
			Quaternion rotation = reader.ReadQuaternion();
			if (isServer) return;
			transform.position = position;
			transform.rotation = rotation;
		}

		internal bool ShouldSend()
		{
			if (Time.time - m_LastSendTime < sendInterval) return false;
			return !m_HaveSent || transform.position != m_LastPosition || transform.rotation != m_LastRotation;
		}

		internal void MarkSent()
		{
			m_HaveSent = true;
			m_LastSendTime = Time.time;
			m_LastPosition = transform.position;
			m_LastRotation = transform.rotation;
		}
	}
}
