/*
 * A network message naming a word by its category id and word id.
 */
using UnityEngine.Networking;

public class MsgWord : MessageBase
{
	public int categoryID;
	public int wordID;
}
