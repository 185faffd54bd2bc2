// Stand-in for Unity's UNet NetworkClient: connects to a server over TCP on the loopback address (or, on the host,
// to its own server in memory), sends messages, dispatches received ones to the registered handlers on the main
// thread, and makes / updates / destroys the objects the server spawns.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	/// <summary>
	/// Objects the server spawns are kept per client in m_Objects rather than in UNet's static
	/// ClientScene, so several clients in one process each hold their own copies, and
	/// NetworkIdentity answers isClient and isLocalPlayer by searching every client's map.
	/// </summary>
	public class NetworkClient
	{
		internal static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

		readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		readonly Dictionary<uint, NetworkIdentity> m_Objects = new Dictionary<uint, NetworkIdentity>();
		readonly HashSet<NetworkIdentity> m_LocalPlayers = new HashSet<NetworkIdentity>();
		internal ConcurrentQueue<NetEvent> m_Inbox = new ConcurrentQueue<NetEvent>();
		NetworkConnection m_Connection;
		bool m_Connected;
		bool m_IsLocal;
		internal NetworkManager m_Manager;   // gets the connect / disconnect callbacks

		public NetworkClient()
		{
			s_Clients.Add(this);
			NetworkLoop.Hook();
		}

		public NetworkConnection connection { get { return m_Connection; } }
		public bool isConnected { get { return m_Connected; } }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { m_Handlers[msgType] = handler; }

		// Connects in the background; OnClientConnect (or OnClientDisconnect with a Timeout error when no server takes it) follows in a later frame.
		public void Connect(string serverIp, int serverPort)
		{
			if (m_Connection != null) Disconnect();
			ConcurrentQueue<NetEvent> inbox = new ConcurrentQueue<NetEvent>();
			m_Inbox = inbox;
			// Only the literal "localhost" is mapped to an address; any other host name makes
			// IPAddress.Parse throw inside the thread's try and ends as a Timeout disconnect,
			// whereas UNet resolves host names through DNS.
			string host = serverIp == "localhost" ? "127.0.0.1" : serverIp;
			TcpConnection conn = new TcpConnection(1, host, inbox);
			m_Connection = conn;
			Thread t = new Thread(() =>
			{
				TcpClient tcp = new TcpClient(AddressFamily.InterNetwork);
				try { tcp.Connect(IPAddress.Parse(host), serverPort); }
				catch (Exception)
				{
					tcp.Close();
					inbox.Enqueue(new NetEvent { kind = NetEventKind.Disconnect, conn = conn, error = NetworkError.Timeout });
					return;
				}
				if (conn.Attach(tcp)) conn.StartReading();   // connected once the server's welcome arrives
			});
			t.IsBackground = true;
			t.Name = "UNet stand-in connect " + host + ":" + serverPort;
			t.Start();
		}

		public bool Send(short msgType, MessageBase msg)
		{
			if (m_Connection == null || !m_Connected)
			{
				Debug.LogError("NetworkClient Send when not connected to a server");
				return false;
			}
			return m_Connection.Send(msgType, msg);
		}

		// Closes the connection on purpose: the server sees a disconnect without error; no callback on this side.
		public void Disconnect()
		{
			m_Connected = false;
			m_Inbox = new ConcurrentQueue<NetEvent>();
			if (m_Connection != null)
			{
				m_Connection.Close(true);
				m_Connection = null;
			}
			if (m_IsLocal) NetworkServer.RemoveLocalClient(this);
		}

		public void Shutdown()
		{
			Disconnect();
			s_Clients.Remove(this);
		}

		// ---------------- host ----------------

		internal void SetLocal(LocalConnection toServer)
		{
			m_IsLocal = true;
			m_Connection = toServer;
			m_Connected = true;
			m_Inbox.Enqueue(new NetEvent { kind = NetEventKind.Connect, conn = toServer });
		}

		internal void LocalServerGone()
		{
			m_Connected = false;
			m_Connection = null;
			m_Inbox = new ConcurrentQueue<NetEvent>();
		}

		// ---------------- spawned objects ----------------

		internal static bool IsClientObject(NetworkIdentity id)
		{
			foreach (NetworkClient c in s_Clients)
			{
				NetworkIdentity found;
				if (id.m_NetId != 0 && c.m_Objects.TryGetValue(id.m_NetId, out found) && (object)found == id) return true;
			}
			return false;
		}

		internal static bool IsLocalPlayer(NetworkIdentity id)
		{
			foreach (NetworkClient c in s_Clients)
				if (c.m_LocalPlayers.Contains(id) && IsClientObject(id)) return true;
			return false;
		}

		internal static bool AnyConnected()
		{
			foreach (NetworkClient c in s_Clients)
				if (c.m_Connected) return true;
			return false;
		}

		internal void DestroyClientObjects()
		{
			foreach (NetworkIdentity id in m_Objects.Values)
				if (id != null) Object.Destroy(id.gameObject);
			m_Objects.Clear();
			m_LocalPlayers.Clear();
		}

		// ---------------- receiving ----------------

		internal void Pump()
		{
			ConcurrentQueue<NetEvent> inbox = m_Inbox;
			int n = inbox.Count;
			NetEvent e;
			for (int i = 0; i < n && inbox == m_Inbox && inbox.TryDequeue(out e); i++)
			{
				if (e.conn != m_Connection) continue;
				try { Handle(e); }
				catch (Exception ex) { Debug.LogException(ex); }
			}
		}

		void Handle(NetEvent e)
		{
			switch (e.kind)
			{
				case NetEventKind.Connect:
					m_Connected = true;
					if (m_Manager != null) m_Manager.OnClientConnect(m_Connection);
					break;
				case NetEventKind.Disconnect:
					m_Connected = false;
					m_Connection.lastError = e.error;
					if (m_Manager != null) m_Manager.OnClientDisconnect(m_Connection);
					break;
				case NetEventKind.Data:
					if (!m_Connected) return;
					switch (e.msgType)
					{
						case MsgType.ObjectSpawn: if (!m_IsLocal) OnSpawn(new NetworkReader(e.payload)); break;
						case MsgType.ObjectDestroy: OnDestroyObject(new NetworkReader(e.payload)); break;
						case MsgType.Owner: OnOwner(new NetworkReader(e.payload)); break;
						case MsgType.UpdateVars: OnUpdateVars(new NetworkReader(e.payload)); break;
						default:
							NetworkMessageDelegate handler;
							if (m_Handlers.TryGetValue(e.msgType, out handler)) NetworkLoop.Invoke(handler, e.msgType, m_Connection, e.payload);
							break;
					}
					break;
			}
		}

		void OnSpawn(NetworkReader r)
		{
			uint netId = r.ReadPackedUInt32();
			string prefabName = r.ReadString();
			string objectName = r.ReadString();
			Vector3 position = r.ReadVector3();
			Quaternion rotation = r.ReadQuaternion();
			int typeCount = r.ReadInt32();
			string[] types = new string[typeCount];
			for (int i = 0; i < typeCount; i++) types[i] = r.ReadString();
			int stateCount = r.ReadInt32();
			byte[][] states = new byte[stateCount][];
			for (int i = 0; i < stateCount; i++) states[i] = r.ReadBytesAndSize();

			NetworkIdentity id;
			if (!m_Objects.TryGetValue(netId, out id) || id == null)
			{
				GameObject go;
				// Prefabs are matched by name with "(Clone)" suffixes removed, where UNet matches
				// the asset id registered for the prefab; for an unknown one UNet logs an error
				// and makes nothing instead of rebuilding the object.
				GameObject prefab = FindPrefab(prefabName);
				if (prefab != null) go = (GameObject)Object.Instantiate(prefab, position, rotation);
				else
				{
					// No registered prefab of that name: rebuilt as a new object with the same components.
					go = new GameObject(objectName);
					go.transform.position = position;
					go.transform.rotation = rotation;
					foreach (string typeName in types)
					{
						Type t = Type.GetType(typeName, false);
						if (t != null && !t.IsAbstract) go.AddComponent(t);
					}
				}
				go.name = objectName;
				id = go.GetComponent<NetworkIdentity>();
				if (id == null) id = go.AddComponent<NetworkIdentity>();
				id.m_NetId = netId;
				m_Objects[netId] = id;
			}
			NetworkBehaviour[] behaviours = id.GetComponents<NetworkBehaviour>();
			for (int i = 0; i < behaviours.Length && i < states.Length; i++)
				behaviours[i].OnDeserialize(new NetworkReader(states[i]), true);
		}

		GameObject FindPrefab(string prefabName)
		{
			NetworkManager manager = m_Manager != null ? m_Manager : NetworkManager.singleton;
			if (manager == null) return null;
			if (manager.playerPrefab != null && NetworkServer.PrefabName(manager.playerPrefab.name) == prefabName) return manager.playerPrefab;
			if (manager.spawnPrefabs != null)
				foreach (GameObject p in manager.spawnPrefabs)
					if (p != null && NetworkServer.PrefabName(p.name) == prefabName) return p;
			return null;
		}

		void OnDestroyObject(NetworkReader r)
		{
			uint netId = r.ReadPackedUInt32();
			NetworkIdentity id;
			if (!m_Objects.TryGetValue(netId, out id)) return;
			m_Objects.Remove(netId);
			m_LocalPlayers.Remove(id);
			if (id != null) Object.Destroy(id.gameObject);
		}

		void OnOwner(NetworkReader r)
		{
			NetworkIdentity id;
			if (m_Objects.TryGetValue(r.ReadPackedUInt32(), out id) && id != null) m_LocalPlayers.Add(id);
		}

		void OnUpdateVars(NetworkReader r)
		{
			NetworkIdentity id;
			if (!m_Objects.TryGetValue(r.ReadPackedUInt32(), out id) || id == null) return;
			int index = r.ReadInt32();
			byte[] state = r.ReadBytesAndSize();
			NetworkBehaviour[] behaviours = id.GetComponents<NetworkBehaviour>();
			if (index < behaviours.Length) behaviours[index].OnDeserialize(new NetworkReader(state), false);
		}
	}
}
