using UnityEngine;

// One attachment point of a puppet, as its PuppetData stores it: where it sits on the puppet,
// what attaches to it and, for skinned puppets, the bone it follows.
[System.Serializable]
public class AttachmentPointData
{
	public AttachmentType attachmentType;
	public Vector3 position;
	public float rotation;
	public float scale = 1f;
	public int boneIndex;
	public bool useOffset;
}
