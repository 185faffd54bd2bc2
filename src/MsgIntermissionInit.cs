/*
 * A network message carrying one PlayerScorePackage per player for an intermission.
 */
using UnityEngine.Networking;

public class MsgIntermissionInit : MessageBase
{
	public PlayerScorePackage[] scores;
}
