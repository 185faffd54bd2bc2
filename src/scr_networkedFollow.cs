using UnityEngine;
using UnityEngine.Networking;

// A part of the puppet master's rig for the phones: on the host it follows its part of the rig,
// and NetworkTransform sends where it is.
public class scr_networkedFollow : NetworkTransform
{
	protected Transform follow;

	public void SetUp(Transform target)
	{
		follow = target;
	}

	protected virtual void LateUpdate()
	{
		if (follow == null)
			return;

		transform.position = follow.position;
		transform.rotation = follow.rotation;
	}
}
