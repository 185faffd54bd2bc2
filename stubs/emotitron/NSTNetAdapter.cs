// Stand-in for emotitron's UNet adapter (NSTNetAdapter, emotitron.NST): tells whether this process is the server, and
// carries its NetworkSyncTransform's sync: the server sends the object's position and rotation, the clients take them.
using UnityEngine.Networking;

namespace emotitron.NST
{
	public class NSTNetAdapter : NetworkTransform
	{
		public bool IsServer { get { return isServer; } }
	}
}
