// Stand-in for Unity's UNet ConnectionConfig: the transport settings the game sets; kept (TCP on the loopback needs none of them).
namespace UnityEngine.Networking
{
	public class ConnectionConfig
	{
		public uint DisconnectTimeout { get; set; } = 2000;
		public byte NetworkDropThreshold { get; set; } = 5;
		public byte OverflowDropThreshold { get; set; } = 5;
		public uint PingTimeout { get; set; } = 500;
	}
}
