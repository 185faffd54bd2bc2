using System.Collections.Generic;
using UnityEngine;

// A scene of a story: the puppets set on it and its regions (scr_sceneData edits it,
// scr_storyTheaterScene plays it).
public class StorySceneData : ScriptableObject
{
	public List<ScenePuppetEntry> scenePuppets;
	public List<SceneRegionEntry> sceneRegions;
}
