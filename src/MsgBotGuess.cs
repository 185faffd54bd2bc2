/*
 * A network message giving a player index, a guess index and whether that guess was correct.
 */
using UnityEngine.Networking;

public class MsgBotGuess : MessageBase
{
	public byte playerIndex;
	public ushort guessIndex;
	public bool guessCorrect;
}
