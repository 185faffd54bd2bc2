using UnityEngine;

// An attachment point of a story scene puppet in editor mode and the puppet attached to it.
public struct SceneDataAttachment
{
	public Vector3 position;
	public AttachmentType type;
	public scr_sceneDataPuppet attached;
	public Transform transform;
}
