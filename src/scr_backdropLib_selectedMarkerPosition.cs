using UnityEngine;

// The rest of scr_backdropLib.
public partial class scr_backdropLib
{
	// the selection marker's local position on a backdrop button
	private Vector3 selectedMarkerPosition;
}
