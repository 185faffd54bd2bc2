// Stand-in for Unity's UNet NetworkConnection: one end of a link between a server and a client. Remote links are
// TCP sockets on the loopback address (frame: int32 payload length, int16 message type, payload); the host's own
// client is linked to its server in memory. Received frames are queued by background threads and handled on the
// main thread at the start of a frame.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public class NetworkConnection
	{
		public int connectionId { get; internal set; }
		public string address { get; internal set; }
		public bool isReady { get; internal set; }
		public NetworkError lastError { get; internal set; }

		// Player objects added for this connection (server side).
		internal readonly List<NetworkIdentity> m_PlayerObjects = new List<NetworkIdentity>();

		internal NetworkConnection(int id, string address)
		{
			connectionId = id;
			this.address = address;
		}

		public bool Send(short msgType, MessageBase msg)
		{
			NetworkWriter w = new NetworkWriter();
			msg.Serialize(w);
			return SendBytes(msgType, w.ToArray());
		}

		// Sends are written straight away; this pushes out anything still buffered.
		public void FlushChannels() { Flush(); }

		internal virtual bool SendBytes(short msgType, byte[] payload) { return false; }
		internal virtual void Flush() { }
		internal virtual void Close(bool graceful) { }

		public override string ToString() { return "connection(" + connectionId + ") " + address; }
	}

	internal enum NetEventKind { Connect, Data, Disconnect }

	internal sealed class NetEvent
	{
		public NetEventKind kind;
		public NetworkConnection conn;
		public short msgType;
		public byte[] payload;
		public NetworkError error;
	}

	internal sealed class TcpConnection : NetworkConnection
	{
		readonly object m_WriteLock = new object();
		readonly ConcurrentQueue<NetEvent> m_Inbox;
		TcpClient m_Tcp;
		NetworkStream m_Stream;
		volatile bool m_Closed;
		volatile bool m_GoodbyeReceived;

		internal TcpConnection(int id, string address, ConcurrentQueue<NetEvent> inbox) : base(id, address) { m_Inbox = inbox; }

		// Takes over a connected socket; false if the connection was closed meanwhile.
		internal bool Attach(TcpClient tcp)
		{
			lock (m_WriteLock)
			{
				if (m_Closed) { tcp.Close(); return false; }
				tcp.NoDelay = true;
				m_Tcp = tcp;
				m_Stream = tcp.GetStream();
				return true;
			}
		}

		internal void StartReading()
		{
			Thread t = new Thread(ReadLoop);
			t.IsBackground = true;
			t.Name = "UNet stand-in reader " + connectionId;
			t.Start();
		}

		void ReadLoop()
		{
			byte[] head = new byte[6];
			try
			{
				while (!m_Closed)
				{
					if (!ReadFully(head)) break;
					int length = BinaryPrimitives.ReadInt32LittleEndian(head);
					short type = BinaryPrimitives.ReadInt16LittleEndian(new ReadOnlySpan<byte>(head, 4, 2));
					byte[] payload = new byte[length];
					if (!ReadFully(payload)) break;
					if (type == MsgType.Goodbye) { m_GoodbyeReceived = true; continue; }
					if (type == MsgType.Welcome) { m_Inbox.Enqueue(new NetEvent { kind = NetEventKind.Connect, conn = this }); continue; }
					m_Inbox.Enqueue(new NetEvent { kind = NetEventKind.Data, conn = this, msgType = type, payload = payload });
				}
			}
			catch (Exception) { }
			if (!m_Closed)
			{
				m_Closed = true;
				try { m_Tcp.Close(); } catch (Exception) { }
				// Any close without a goodbye frame, a socket reset included, reports Timeout
				// here; UNet reports Timeout only when the peer stops answering.
				m_Inbox.Enqueue(new NetEvent { kind = NetEventKind.Disconnect, conn = this, error = m_GoodbyeReceived ? NetworkError.Ok : NetworkError.Timeout });
			}
		}

		bool ReadFully(byte[] buffer)
		{
			int read = 0;
			while (read < buffer.Length)
			{
				int n = m_Stream.Read(buffer, read, buffer.Length - read);
				if (n <= 0) return false;
				read += n;
			}
			return true;
		}

		internal override bool SendBytes(short msgType, byte[] payload)
		{
			lock (m_WriteLock)
			{
				if (m_Closed || m_Stream == null) return false;
				byte[] frame = new byte[6 + payload.Length];
				BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length);
				BinaryPrimitives.WriteInt16LittleEndian(new Span<byte>(frame, 4, 2), msgType);
				Buffer.BlockCopy(payload, 0, frame, 6, payload.Length);
				try { m_Stream.Write(frame, 0, frame.Length); return true; }
				catch (Exception) { return false; }
			}
		}

		internal override void Flush()
		{
			lock (m_WriteLock)
			{
				try { if (m_Stream != null && !m_Closed) m_Stream.Flush(); } catch (Exception) { }
			}
		}

		// Closing on purpose: a goodbye frame tells the peer it was not a failure; no event is raised on this side.
		internal override void Close(bool graceful)
		{
			if (graceful) SendBytes(MsgType.Goodbye, new byte[0]);
			lock (m_WriteLock)
			{
				m_Closed = true;
				if (m_Tcp == null) return;
				try { m_Tcp.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
				try { m_Tcp.Close(); } catch (Exception) { }
			}
		}
	}

	// The in-memory link between the host's server and its own client.
	internal sealed class LocalConnection : NetworkConnection
	{
		internal LocalConnection m_Peer;
		internal ConcurrentQueue<NetEvent> m_PeerInbox;
		bool m_Closed;

		internal LocalConnection(string address) : base(0, address) { }

		internal override bool SendBytes(short msgType, byte[] payload)
		{
			if (m_Closed || m_PeerInbox == null) return false;
			m_PeerInbox.Enqueue(new NetEvent { kind = NetEventKind.Data, conn = m_Peer, msgType = msgType, payload = payload });
			return true;
		}

		internal override void Close(bool graceful)
		{
			m_Closed = true;
			if (m_Peer != null) m_Peer.m_Closed = true;
		}
	}
}
