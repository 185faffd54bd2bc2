/*
 * A network message with no fields, for signals where the message type alone says enough.
 */
using UnityEngine.Networking;

public class MsgEmpty : MessageBase
{
}
