using UnityEngine;

// The rest of scr_attachmentPoint.
public partial class scr_attachmentPoint
{
	// offset from the followed bone and the scale the point had when it started following it
	private Vector3 positionOffset;
	private Vector3 scaleOffset;
}
