using System.Collections.Generic;

// The rest of scr_sceneDataPuppet.
public partial class scr_sceneDataPuppet
{
	// the puppet's attachment points in editor mode
	public List<SceneDataAttachment> attachments;
}
