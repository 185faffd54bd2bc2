// Stand-in for Unity's UNet NetworkBehaviour: a script on a networked object; answers where it runs (through its
// NetworkIdentity) and writes / reads its state when spawned (OnSerialize / OnDeserialize with initialState true).
namespace UnityEngine.Networking
{
	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }

		public bool isServer { get { NetworkIdentity id = Identity; return id != null ? id.isServer : NetworkServer.active; } }
		public bool isClient { get { NetworkIdentity id = Identity; return id != null ? id.isClient : NetworkClient.AnyConnected(); } }
		public bool isLocalPlayer { get { NetworkIdentity id = Identity; return id != null && id.isLocalPlayer; } }
		public NetworkInstanceId netId { get { NetworkIdentity id = Identity; return id != null ? id.netId : new NetworkInstanceId(0); } }

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
	}
}
