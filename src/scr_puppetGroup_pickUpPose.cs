using UnityEngine;

// The rest of scr_puppetGroup.
public partial class scr_puppetGroup
{
	// where the group was when a controller grabbed it; a poke puts it back there
	private Vector3 pickUpPosition;
	/// <summary>
	/// The rotation half of that pose, kept as Euler angles.
	/// </summary>
	private Vector3 pickUpEuler;
}
