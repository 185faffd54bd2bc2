/*
 * A network message holding a game's settings, with the mode and input type sent as bytes.
 */
using UnityEngine.Networking;

public class MsgGameSettings : MessageBase
{
	public bool dedicatedPuppetMaster;
	public float wordDuration;
	public byte wordsPerTurn;
	public byte numberOfRounds;
	public byte gameMode;
	public byte inputType;
	public bool timeAttackPenalty;
}
