// Stand-in for Unity's UNet NetworkDiscovery: a server sends broadcastData by UDP every broadcastInterval ms of real
// time to broadcastAddress:broadcastPort; a listening client reports each packet it hears through
// OnReceivedBroadcast(fromAddress, data) on the main thread at the start of a frame. The default address is the
// loopback network's broadcast address, so every client process on this machine hears the rooms.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkDiscovery : MonoBehaviour
	{
		public int broadcastPort = NetworkSettings.Port("PUPPETFEVER_DISCOVERY_PORT", 47777);
		public int broadcastKey = 2222;
		public int broadcastInterval = 1000;
		public string broadcastData = "HELLO";
		// Stand-in setting: where broadcasts go and where clients listen (loopback only).
		public string broadcastAddress = "127.255.255.255";

		bool m_Running;
		bool m_IsServer;
		bool m_IsClient;
		Socket m_Socket;
		ManualResetEvent m_Stop;
		readonly ConcurrentQueue<string[]> m_Heard = new ConcurrentQueue<string[]>();

		public bool running { get { return m_Running; } }
		public bool isServer { get { return m_IsServer; } }
		public bool isClient { get { return m_IsClient; } }

		public bool Initialize()
		{
			if (broadcastData != null && broadcastData.Length >= 1024)
			{
				Debug.LogError("NetworkDiscovery Initialize - data too large. max is 1024");
				return false;
			}
			return true;
		}

		public bool StartAsServer()
		{
			if (m_Running)
			{
				Debug.LogWarning("NetworkDiscovery StartAsServer already started");
				return false;
			}
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			IPEndPoint target;
			try
			{
				socket.EnableBroadcast = true;
				// The socket is bound to loopback and, by default, sends to a loopback broadcast
				// address, so rooms reach only this machine; Unity's NetworkDiscovery broadcasts
				// to the local network.
				socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
				target = new IPEndPoint(IPAddress.Parse(broadcastAddress), broadcastPort);
			}
			catch (Exception e)
			{
				socket.Close();
				Debug.LogError("NetworkDiscovery StartAsServer failed: " + e.Message);
				return false;
			}
			NetworkWriter w = new NetworkWriter();
			// Only the key and the data go into the packet, and a client checks only the key;
			// Unity's broadcast credentials also carry broadcastVersion and broadcastSubVersion.
			w.Write(broadcastKey);
			w.Write(broadcastData);
			byte[] packet = w.ToArray();
			int interval = Math.Max(1, broadcastInterval);
			ManualResetEvent stop = new ManualResetEvent(false);
			Thread t = new Thread(() =>
			{
				do
				{
					try { socket.SendTo(packet, target); }
					catch (Exception) { }
				}
				while (!stop.WaitOne(interval));
			});
			t.IsBackground = true;
			t.Name = "UNet stand-in discovery server";
			Begin(socket, stop, true);
			t.Start();
			return true;
		}

		public bool StartAsClient()
		{
			if (m_Running)
			{
				Debug.LogWarning("NetworkDiscovery StartAsClient already started");
				return false;
			}
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				socket.Bind(new IPEndPoint(IPAddress.Parse(broadcastAddress), broadcastPort));
			}
			catch (Exception e)
			{
				socket.Close();
				Debug.LogError("NetworkDiscovery StartAsClient failed: " + e.Message);
				return false;
			}
			int key = broadcastKey;
			ConcurrentQueue<string[]> heard = m_Heard;
			Thread t = new Thread(() =>
			{
				byte[] buffer = new byte[2048];
				while (true)
				{
					EndPoint from = new IPEndPoint(IPAddress.Any, 0);
					int n;
					try { n = socket.ReceiveFrom(buffer, ref from); }
					catch (Exception) { return; }
					try
					{
						byte[] packet = new byte[n];
						Buffer.BlockCopy(buffer, 0, packet, 0, n);
						NetworkReader r = new NetworkReader(packet);
						if (r.ReadInt32() != key) continue;
						heard.Enqueue(new string[] { ((IPEndPoint)from).Address.ToString(), r.ReadString() });
					}
					catch (Exception) { }
				}
			});
			t.IsBackground = true;
			t.Name = "UNet stand-in discovery client";
			Begin(socket, new ManualResetEvent(false), false);
			t.Start();
			return true;
		}

		void Begin(Socket socket, ManualResetEvent stop, bool asServer)
		{
			m_Socket = socket;
			m_Stop = stop;
			m_Running = true;
			m_IsServer = asServer;
			m_IsClient = !asServer;
			NetworkLoop.s_Discoveries.Add(this);
			NetworkLoop.Hook();
		}

		public void StopBroadcast()
		{
			if (!m_Running)
			{
				Debug.LogWarning("NetworkDiscovery StopBroadcast not started");
				return;
			}
			Stop();
		}

		void Stop()
		{
			if (m_Stop != null) m_Stop.Set();
			if (m_Socket != null) m_Socket.Close();
			m_Socket = null;
			m_Stop = null;
			m_Running = false;
			m_IsServer = false;
			m_IsClient = false;
			NetworkLoop.s_Discoveries.Remove(this);
			string[] dropped;
			while (m_Heard.TryDequeue(out dropped)) { }
		}

		public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

		internal void Pump()
		{
			if (this == null) { Stop(); return; }
			if (!isActiveAndEnabled) return;
			string[] heard;
			while (m_Running && m_Heard.TryDequeue(out heard))
			{
				try { OnReceivedBroadcast(heard[0], heard[1]); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		private void OnDestroy()
		{
			if (m_Running) Stop();
		}
	}
}
