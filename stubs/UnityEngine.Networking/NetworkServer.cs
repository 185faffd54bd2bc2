// Stand-in for Unity's UNet NetworkServer: listens on the loopback address, keeps the connections (the host's own
// client first, id 0), dispatches received messages to the registered handlers, sends to one or all connections,
// and spawns / destroys objects on the clients (by prefab name, with the same net id).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	/// <summary>
	/// Unlike UNet, which sends to each object's observers, spawn, destroy and transform messages
	/// here go to every ready remote connection and none to the host's own client.
	/// </summary>
	public static class NetworkServer
	{
		static TcpListener s_Listener;
		static ConcurrentQueue<NetEvent> s_Inbox = new ConcurrentQueue<NetEvent>();
		static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
		static readonly ReadOnlyCollection<NetworkConnection> s_ReadOnlyConnections = new ReadOnlyCollection<NetworkConnection>(s_Connections);
		static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
		static readonly Dictionary<uint, NetworkIdentity> s_Spawned = new Dictionary<uint, NetworkIdentity>();
		static uint s_NextNetId = 1;
		static int s_NextConnectionId;
		static bool s_Active;

		internal static int s_MaxConnections = int.MaxValue;   // remote connections allowed
		internal static NetworkManager s_Manager;               // gets the connect / disconnect / add player callbacks
		internal static LocalConnection s_LocalConnection;     // server side of the host's own client
		internal static NetworkClient s_LocalClient;

		public static bool active { get { return s_Active; } }

		public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ReadOnlyConnections; } }

		public static bool Listen(int serverPort)
		{
			if (s_Active) return true;
			TcpListener listener = new TcpListener(IPAddress.Loopback, serverPort);
			try
			{
				listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				listener.Start();
			}
			catch (SocketException e)
			{
				Debug.LogError("NetworkServer could not listen on port " + serverPort + ": " + e.Message);
				return false;
			}
			s_Listener = listener;
			s_Inbox = new ConcurrentQueue<NetEvent>();
			s_Active = true;
			ConcurrentQueue<NetEvent> inbox = s_Inbox;
			Thread t = new Thread(() => AcceptLoop(listener, inbox));
			t.IsBackground = true;
			t.Name = "UNet stand-in listener " + serverPort;
			t.Start();
			NetworkLoop.Hook();
			return true;
		}

		static void AcceptLoop(TcpListener listener, ConcurrentQueue<NetEvent> inbox)
		{
			while (true)
			{
				TcpClient tcp;
				try { tcp = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				string address = ((IPEndPoint)tcp.Client.RemoteEndPoint).Address.ToString();
				TcpConnection conn = new TcpConnection(Interlocked.Increment(ref s_NextConnectionId), address, inbox);
				conn.Attach(tcp);
				inbox.Enqueue(new NetEvent { kind = NetEventKind.Connect, conn = conn });
				conn.StartReading();
			}
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { s_Handlers[msgType] = handler; }
		public static void UnregisterHandler(short msgType) { s_Handlers.Remove(msgType); }

		public static bool SendToAll(short msgType, MessageBase msg)
		{
			byte[] payload = Serialize(msg);
			bool ok = true;
			foreach (NetworkConnection conn in s_Connections.ToArray()) ok &= conn.SendBytes(msgType, payload);
			return ok;
		}

		public static void SendToClient(int connectionId, short msgType, MessageBase msg)
		{
			NetworkConnection conn = FindConnection(connectionId);
			if (conn == null)
			{
				Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
				return;
			}
			conn.SendBytes(msgType, Serialize(msg));
		}

		// Closes every connection (the host's own client too); no disconnect callbacks on this side.
		public static void DisconnectAll()
		{
			foreach (NetworkConnection conn in s_Connections.ToArray()) conn.Close(true);
			s_Connections.Clear();
			DropLocalClient();
		}

		public static void Shutdown()
		{
			if (s_Listener != null)
			{
				try { s_Listener.Stop(); } catch (Exception) { }
				s_Listener = null;
			}
			DisconnectAll();
			s_Handlers.Clear();
			s_Spawned.Clear();
			s_Inbox = new ConcurrentQueue<NetEvent>();
			s_Active = false;
			s_Manager = null;
			s_MaxConnections = int.MaxValue;
		}

		// ---------------- spawning ----------------

		public static void Spawn(GameObject obj)
		{
			if (!s_Active)
			{
				Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return;
			}
			if (obj == null)
			{
				Debug.LogError("SpawnObject: object is null");
				return;
			}
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
			// A missing NetworkIdentity is added here, whereas UNet logs an error and spawns
			// nothing.
			if (id == null) id = obj.AddComponent<NetworkIdentity>();
			if (IsSpawned(id)) return;
			id.m_NetId = s_NextNetId++;
			s_Spawned[id.m_NetId] = id;
			byte[] spawn = SpawnPayload(id);
			foreach (NetworkConnection conn in s_Connections.ToArray())
				if (conn != s_LocalConnection && conn.isReady) conn.SendBytes(MsgType.ObjectSpawn, spawn);
		}

		public static void Destroy(GameObject obj)
		{
			if ((object)obj == null) return;
			NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
			if (id != null && IsSpawned(id))
			{
				s_Spawned.Remove(id.m_NetId);
				NetworkWriter w = new NetworkWriter();
				w.WritePackedUInt32(id.m_NetId);
				byte[] payload = w.ToArray();
				foreach (NetworkConnection conn in s_Connections.ToArray())
					if (conn != s_LocalConnection && conn.isReady) conn.SendBytes(MsgType.ObjectDestroy, payload);
			}
			Object.Destroy(obj);
		}

		internal static bool IsSpawned(NetworkIdentity id)
		{
			NetworkIdentity found;
			return id.m_NetId != 0 && s_Spawned.TryGetValue(id.m_NetId, out found) && (object)found == id;
		}

		internal static bool IsLocalPlayer(NetworkIdentity id)
		{
			return s_LocalConnection != null && s_LocalConnection.m_PlayerObjects.Contains(id) && IsSpawned(id);
		}

		internal static void AddPlayerForConnection(NetworkConnection conn, GameObject player)
		{
			NetworkIdentity id = player.GetComponent<NetworkIdentity>();
			// As in Spawn, an object without a NetworkIdentity gets one here, where UNet logs an
			// error and adds no player.
			if (id == null) id = player.AddComponent<NetworkIdentity>();
			conn.m_PlayerObjects.Add(id);
			Spawn(player);
			if (conn != s_LocalConnection && conn.isReady) SendOwner(conn, id);
		}

		internal static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (NetworkIdentity id in conn.m_PlayerObjects.ToArray())
				if (id != null) Destroy(id.gameObject);
			conn.m_PlayerObjects.Clear();
		}

		static void SendOwner(NetworkConnection conn, NetworkIdentity id)
		{
			NetworkWriter w = new NetworkWriter();
			w.WritePackedUInt32(id.m_NetId);
			conn.SendBytes(MsgType.Owner, w.ToArray());
		}

		// Net id, prefab name, object name, position, rotation, the component types (to rebuild an unknown prefab),
		// then each NetworkBehaviour's initial state (OnSerialize with initialState true).
		static byte[] SpawnPayload(NetworkIdentity id)
		{
			GameObject go = id.gameObject;
			NetworkWriter w = new NetworkWriter();
			w.WritePackedUInt32(id.m_NetId);
			// The object's name, with "(Clone)" suffixes removed, stands for the prefab on the
			// clients, where UNet sends the prefab's asset id.
			w.Write(PrefabName(go.name));
			w.Write(go.name);
			w.Write(go.transform.position);
			w.Write(go.transform.rotation);
			List<string> types = new List<string>();
			foreach (Component c in go.GetComponents<Component>())
				if (!(c is Transform) && !(c is NetworkIdentity)) types.Add(c.GetType().AssemblyQualifiedName);
			w.Write(types.Count);
			foreach (string t in types) w.Write(t);
			NetworkBehaviour[] behaviours = go.GetComponents<NetworkBehaviour>();
			w.Write(behaviours.Length);
			foreach (NetworkBehaviour b in behaviours)
			{
				NetworkWriter state = new NetworkWriter();
				b.OnSerialize(state, true);
				w.WriteBytesFull(state.ToArray());
			}
			return w.ToArray();
		}

		internal static string PrefabName(string name)
		{
			while (name.EndsWith("(Clone)")) name = name.Substring(0, name.Length - "(Clone)".Length).TrimEnd();
			return name;
		}

		// Sends the moved NetworkTransforms' state to the ready clients, at most every sendInterval of game time.
		internal static void SyncTransforms()
		{
			if (!s_Active || s_Spawned.Count == 0) return;
			foreach (KeyValuePair<uint, NetworkIdentity> pair in new List<KeyValuePair<uint, NetworkIdentity>>(s_Spawned))
			{
				NetworkIdentity id = pair.Value;
				if (id == null) { s_Spawned.Remove(pair.Key); continue; }
				NetworkBehaviour[] behaviours = id.GetComponents<NetworkBehaviour>();
				for (int i = 0; i < behaviours.Length; i++)
				{
					// Only NetworkTransform state is sent after spawning; UNet also re-sends any
					// NetworkBehaviour whose SyncVar dirty bits are set, so other components here
					// keep their spawn-time state on the clients.
					NetworkTransform nt = behaviours[i] as NetworkTransform;
					if (nt == null || !nt.ShouldSend()) continue;
					NetworkWriter state = new NetworkWriter();
					nt.OnSerialize(state, false);
					nt.MarkSent();
					NetworkWriter w = new NetworkWriter();
					w.WritePackedUInt32(id.m_NetId);
					w.Write(i);
					w.WriteBytesFull(state.ToArray());
					byte[] payload = w.ToArray();
					foreach (NetworkConnection conn in s_Connections.ToArray())
						if (conn != s_LocalConnection && conn.isReady) conn.SendBytes(MsgType.UpdateVars, payload);
				}
			}
		}

		// ---------------- the host's own client ----------------

		internal static NetworkClient ConnectLocalClient()
		{
			NetworkClient client = new NetworkClient();
			LocalConnection toClient = new LocalConnection("localClient");
			LocalConnection toServer = new LocalConnection("localServer");
			toClient.m_Peer = toServer;
			toServer.m_Peer = toClient;
			toClient.m_PeerInbox = client.m_Inbox;
			toServer.m_PeerInbox = s_Inbox;
			client.SetLocal(toServer);
			s_LocalConnection = toClient;
			s_LocalClient = client;
			s_Connections.Insert(0, toClient);
			if (s_Manager != null) s_Manager.OnServerConnect(toClient);
			return client;
		}

		internal static void RemoveLocalClient(NetworkClient client)
		{
			if (client != s_LocalClient) return;
			s_Connections.Remove(s_LocalConnection);
			DropLocalClient();
		}

		static void DropLocalClient()
		{
			if (s_LocalConnection != null) s_LocalConnection.Close(false);
			NetworkClient client = s_LocalClient;
			s_LocalConnection = null;
			s_LocalClient = null;
			if (client != null) client.LocalServerGone();
		}

		internal static bool LocalClientConnected { get { return s_LocalClient != null && s_LocalClient.isConnected; } }

		// ---------------- receiving ----------------

		internal static void Pump()
		{
			ConcurrentQueue<NetEvent> inbox = s_Inbox;
			int n = inbox.Count;
			NetEvent e;
			for (int i = 0; i < n && inbox == s_Inbox && inbox.TryDequeue(out e); i++)
			{
				try { Handle(e); }
				catch (Exception ex) { Debug.LogException(ex); }
			}
		}

		static void Handle(NetEvent e)
		{
			NetworkConnection conn = e.conn;
			switch (e.kind)
			{
				case NetEventKind.Connect:
					if (s_Connections.Count - (s_LocalConnection != null ? 1 : 0) >= s_MaxConnections)
					{
						conn.Close(false);
						return;
					}
					s_Connections.Add(conn);
					conn.SendBytes(MsgType.Welcome, new byte[0]);
					if (s_Manager != null) s_Manager.OnServerConnect(conn);
					break;
				case NetEventKind.Disconnect:
					if (!s_Connections.Remove(conn)) return;
					conn.lastError = e.error;
					conn.isReady = false;
					if (s_Manager != null) s_Manager.OnServerDisconnect(conn);
					break;
				case NetEventKind.Data:
					if (!s_Connections.Contains(conn)) return;
					if (e.msgType == MsgType.Ready) SetClientReady(conn);
					else if (e.msgType == MsgType.AddPlayer)
					{
						short playerControllerId = new NetworkReader(e.payload).ReadInt16();
						if (s_Manager != null) s_Manager.OnServerAddPlayer(conn, playerControllerId);
					}
					else
					{
						NetworkMessageDelegate handler;
						if (s_Handlers.TryGetValue(e.msgType, out handler)) NetworkLoop.Invoke(handler, e.msgType, conn, e.payload);
					}
					break;
			}
		}

		// A client that became ready gets every object spawned so far.
		static void SetClientReady(NetworkConnection conn)
		{
			if (conn.isReady) return;
			conn.isReady = true;
			if (conn == s_LocalConnection) return;
			foreach (NetworkIdentity id in new List<NetworkIdentity>(s_Spawned.Values))
			{
				if (id == null) continue;
				conn.SendBytes(MsgType.ObjectSpawn, SpawnPayload(id));
				if (conn.m_PlayerObjects.Contains(id)) SendOwner(conn, id);
			}
		}

		static NetworkConnection FindConnection(int connectionId)
		{
			foreach (NetworkConnection conn in s_Connections)
				if (conn.connectionId == connectionId) return conn;
			return null;
		}

		static byte[] Serialize(MessageBase msg)
		{
			NetworkWriter w = new NetworkWriter();
			msg.Serialize(w);
			return w.ToArray();
		}
	}
}
