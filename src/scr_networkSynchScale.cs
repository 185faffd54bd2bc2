using UnityEngine;
using emotitron.NST;

// The size of a controller's stick for the phones: on the host it takes the size of the controller's extension.
[RequireComponent(typeof(scr_networkedFollow_nst))]
public class scr_networkSynchScale : NSTComponent
{
	private Transform follow;

	public void SetUp(Transform target)
	{
		follow = target;
	}

	private void LateUpdate()
	{
		if (follow == null)
			return;

		transform.localScale = follow.lossyScale;
	}
}
