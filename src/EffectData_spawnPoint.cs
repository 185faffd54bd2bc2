using UnityEngine;

// The rest of EffectData (PuppetData.cs).
public partial class EffectData
{
	// where, on the puppet, the effect's objects and created puppets appear
	public Vector3 spawnPoint;
}
