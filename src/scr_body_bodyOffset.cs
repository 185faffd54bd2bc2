using UnityEngine;

// The rest of scr_body.
public partial class scr_body
{
	// where the body sits relative to the head it follows
	public Vector3 bodyOffset;
}
