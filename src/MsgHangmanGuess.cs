/*
 * A network message that carries a guess as an array of characters.
 */
using UnityEngine.Networking;

public class MsgHangmanGuess : MessageBase
{
	public char[] guess;
}
