// Stand-in for emotitron's UNet adapter (NSTNetAdapter, emotitron.NST): tells whether this process is the server.
using UnityEngine.Networking;

namespace emotitron.NST
{
	public class NSTNetAdapter : NetworkBehaviour
	{
		public bool IsServer { get { return isServer; } }
	}
}
