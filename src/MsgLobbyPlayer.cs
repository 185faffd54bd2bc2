using UnityEngine.Networking;

//A seat of the lobby, or the name being typed on the puppet master's keyboard, for the phones.
public class MsgLobbyPlayer : MessageBase
{
    public byte index;
    public string playerName = string.Empty;
    public byte maskIndex;
    public bool isBot;
}
