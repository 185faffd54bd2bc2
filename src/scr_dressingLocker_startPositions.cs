using System.Collections.Generic;
using UnityEngine;

// The rest of scr_dressingLocker.
public partial class scr_dressingLocker
{
	// the fronts' own local positions, and the default front's
	private List<Vector3> startPosition;
	private Vector3 defaultStartPosition;
}
