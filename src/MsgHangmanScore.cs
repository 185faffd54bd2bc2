/*
 * A network message with a score, the average, fastest and slowest times, and two words.
 */
using UnityEngine.Networking;

public class MsgHangmanScore : MessageBase
{
	public byte score;
	public float avgTime;
	public float fastestTime;
	public float slowestTime;
	public string fastWord;
	public string slowWord;
}
