/*
 * A network message that carries a single true-or-false value.
 */
using UnityEngine.Networking;

public class MsgFlag : MessageBase
{
	public bool flag;
}
