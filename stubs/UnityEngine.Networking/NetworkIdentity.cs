// Stand-in for Unity's UNet NetworkIdentity: the component that gives a spawned object its net id and tells where it lives
// (server, client, local player). Objects never spawned count as the server's when this process runs a server and as
// a client's when it has a connected client (UNet spawned scene objects by itself).
namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		internal uint m_NetId;

		bool SpawnedOnServer { get { return NetworkServer.IsSpawned(this); } }
		bool SpawnedOnClient { get { return NetworkClient.IsClientObject(this); } }

		public NetworkInstanceId netId { get { return new NetworkInstanceId(SpawnedOnServer || SpawnedOnClient ? m_NetId : 0u); } }

		public bool isServer { get { return !SpawnedOnClient && NetworkServer.active; } }

		public bool isClient
		{
			get
			{
				if (SpawnedOnClient) return true;
				if (SpawnedOnServer) return NetworkServer.LocalClientConnected;
				return NetworkClient.AnyConnected();
			}
		}

		public bool isLocalPlayer { get { return NetworkServer.IsLocalPlayer(this) || NetworkClient.IsLocalPlayer(this); } }
	}
}
