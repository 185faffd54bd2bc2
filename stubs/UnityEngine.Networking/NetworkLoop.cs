// Stand-in for Unity's UNet update in the player loop: at the start of every frame (EngineLoop.onFrameStart)
// the server, the clients and the discoveries handle what their background threads received.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	internal static class NetworkLoop
	{
		internal static readonly List<NetworkDiscovery> s_Discoveries = new List<NetworkDiscovery>();

		internal static void Hook()
		{
			EngineLoop.onFrameStart -= Pump;
			EngineLoop.onFrameStart += Pump;
		}

		static void Pump()
		{
			NetworkServer.Pump();
			foreach (NetworkClient c in NetworkClient.s_Clients.ToArray()) c.Pump();
			NetworkServer.SyncTransforms();
			foreach (NetworkDiscovery d in s_Discoveries.ToArray()) d.Pump();
		}

		internal static void Invoke(NetworkMessageDelegate handler, short msgType, NetworkConnection conn, byte[] payload)
		{
			NetworkMessage msg = new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(payload) };
			try { handler(msg); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	// Message types used by the stand-in itself (UNet's internal numbers; the game's own types start at 1000).
	internal static class MsgType
	{
		internal const short ObjectDestroy = 1;
		internal const short ObjectSpawn = 3;
		internal const short Owner = 4;
		internal const short UpdateVars = 8;
		internal const short Welcome = 32;   // the server accepted the connection
		internal const short Goodbye = 33;   // the peer closes on purpose
		internal const short Ready = 35;
		internal const short AddPlayer = 37;
	}
}
