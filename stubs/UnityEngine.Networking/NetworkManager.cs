// Stand-in for Unity's UNet NetworkManager: starts a host (server + its own client), a server or a client on
// networkAddress:networkPort (loopback), and turns connection events into the virtual callbacks the game overrides.
// The base callbacks do what UNet's did: a connected client gets ready and asks for a player; the server makes
// playerPrefab for it; a disconnected client stops; a disconnected connection loses its player objects.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string networkAddress = "127.0.0.1";
		public int networkPort = NetworkSettings.Port("PUPPETFEVER_PORT", 7777);
		public GameObject playerPrefab;
		// Prefabs a client may have to make when the server spawns an object (matched by name).
		public List<GameObject> spawnPrefabs = new List<GameObject>();
		public NetworkClient client;

		ConnectionConfig m_ConnectionConfig = new ConnectionConfig();
		public ConnectionConfig connectionConfig { get { return m_ConnectionConfig; } }

		private void Awake()
		{
			singleton = this;
		}

		public bool StartServer() { return StartServer(int.MaxValue); }

		bool StartServer(int maxConnections)
		{
			if (!NetworkServer.Listen(networkPort)) return false;
			NetworkServer.s_Manager = this;
			NetworkServer.s_MaxConnections = maxConnections;
			return true;
		}

		public NetworkClient StartHost() { return StartHost(m_ConnectionConfig, int.MaxValue); }

		public NetworkClient StartHost(ConnectionConfig config, int maxConnections)
		{
			if (config != null) m_ConnectionConfig = config;
			if (!StartServer(maxConnections)) return null;
			client = NetworkServer.ConnectLocalClient();
			client.m_Manager = this;
			return client;
		}

		public NetworkClient StartClient()
		{
			client = new NetworkClient();
			client.m_Manager = this;
			client.Connect(networkAddress, networkPort);
			return client;
		}

		public void StopHost()
		{
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (NetworkServer.active) NetworkServer.Shutdown();
		}

		public void StopClient()
		{
			if (client == null) return;
			client.DestroyClientObjects();
			client.Shutdown();
			client = null;
		}

		public bool IsClientConnected() { return client != null && client.isConnected; }

		// Stops the server and the client of the manager and forgets it.
		public static void Shutdown()
		{
			NetworkManager manager = singleton;
			singleton = null;
			if ((object)manager != null) manager.StopHost();
		}

		// ---------------- callbacks ----------------

		public virtual void OnServerConnect(NetworkConnection conn) { }

		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
			if (conn.lastError != NetworkError.Ok) Debug.LogError("ServerDisconnected due to error: " + conn.lastError);
		}

		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
				return;
			}
			// playerControllerId is ignored and the player always starts at the origin; Unity's
			// base uses a registered start position when there is one.
			GameObject player = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			NetworkServer.AddPlayerForConnection(conn, player);
		}

		public virtual void OnClientConnect(NetworkConnection conn)
		{
			// Always asks for player 0 once ready; Unity's base OnClientConnect does so only when
			// autoCreatePlayer is set.
			conn.SendBytes(MsgType.Ready, new byte[0]);
			NetworkWriter w = new NetworkWriter();
			w.Write((short)0);
			conn.SendBytes(MsgType.AddPlayer, w.ToArray());
		}

		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
			if (conn.lastError != NetworkError.Ok) Debug.LogError("ClientDisconnected due to error: " + conn.lastError);
		}
	}
}
