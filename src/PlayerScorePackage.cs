// One player's score in MsgIntermissionInit: the player's index and a point (true) or miss per act.
public class PlayerScorePackage
{
	public byte playerIndex;
	public bool[] score;
}
