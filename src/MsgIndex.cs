/*
 * A network message that carries one index as a byte, 0 to 255.
 */
using UnityEngine.Networking;

public class MsgIndex : MessageBase
{
	public byte index;
}
