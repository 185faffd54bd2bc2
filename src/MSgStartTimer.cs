/*
 * A network message that carries a timer's start value as one byte, 0 to 255.
 */
using UnityEngine.Networking;

public class MSgStartTimer : MessageBase
{
	public byte time;
}
