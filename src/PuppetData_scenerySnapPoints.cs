using System.Collections.Generic;
using UnityEngine;

// The rest of PuppetData.
public partial class PuppetData
{
	// the points a scenery puppet snaps to
	public List<Vector3> scenerySnapPoints;
}
