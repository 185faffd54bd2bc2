// Stand-in for Unity's UNet NetworkError: why a connection ended (Ok: closed on purpose; Timeout: the peer vanished or never answered).
namespace UnityEngine.Networking
{
	public enum NetworkError
	{
		Ok = 0,
		Timeout = 6,
	}
}
