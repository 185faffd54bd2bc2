using UnityEngine;

// A region of a story scene as saved from the scene editor: the story variable it stands for and
// the area it covers.
[System.Serializable]
public class SceneRegionEntry
{
	public int variableID;
	public Vector3 position;
	public Vector2 size;

	public SceneRegionEntry(scr_sceneRegionData region)
	{
		variableID = region.variableID;
		position = region.transform.localPosition;
		size = region.size;
	}
}
