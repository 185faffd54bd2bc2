using System.Collections.Generic;
using UnityEngine;

// A puppet of a story scene as saved from the scene editor (scr_sceneData.SaveToFile): what it is,
// where it stands, its place in its layer and the puppets attached to it.
[System.Serializable]
public class ScenePuppetEntry
{
	public enum SortingLayer
	{
		Background,
		Foreground
	}

	public PuppetData data;
	public Vector3 position;
	public float rotation;
	public int scaleIndex;
	public bool flipped;
	public bool ignoreSorting;
	public SortingLayer sortingLayer;
	public int layerIndex;

	/// <summary>
	/// The attachment point of the parent this puppet hangs on, -1 when it has no parent.
	/// </summary>
	public int attachmentIndex;
	public List<ScenePuppetEntry> childs = new List<ScenePuppetEntry>();

	public ScenePuppetEntry(scr_sceneDataPuppet puppet, int layerIndex, int attachmentIndex)
	{
		data = puppet.data;
		position = puppet.transform.position;
		rotation = puppet.transform.eulerAngles.z;
		scaleIndex = puppet.scaleIndex;
		flipped = puppet.isFlipped;
		ignoreSorting = puppet.ignoreSorting;
		// Only SortingLayerTypes.SCENE saves as Foreground. Every other layer saves as Background.
		sortingLayer = puppet.currentLayer == SortingLayerTypes.SCENE ? SortingLayer.Foreground : SortingLayer.Background;
		this.layerIndex = layerIndex;
		this.attachmentIndex = attachmentIndex;

		SceneDataAttachment[] attachments = puppet.GetSceneDataAttachments();

		for (int i = 0; i < attachments.Length; i++)
		{
			if (attachments[i].attached != null)
			{
				// A child shares its parent's layerIndex and takes its slot number as
				// attachmentIndex, so IsChild holds for it. Empty slots are skipped, but the slot
				// numbers of the rest are kept. The recursion saves the whole tree.
				childs.Add(new ScenePuppetEntry(attachments[i].attached, layerIndex, i));
			}
		}
	}

	public bool IsChild()
	{
		return attachmentIndex >= 0;
	}
}
