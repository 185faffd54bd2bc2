using UnityEngine;

// The other part of MsgStampParticle (scr_networkPuppetManager.cs writes and reads it).
public partial class MsgStampParticle
{
	/// <summary>
	/// Where the stamp particle appears, carried over the network.
	/// </summary>
	public Vector3 position;
}
