using UnityEngine;
using emotitron.NST;

// A rig part or word card for the phones, sent by its NetworkSyncTransform: on the host it follows its source;
// a phone can hide it.
public class scr_networkedFollow_nst : NSTComponent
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

		transform.position = follow.position;
		transform.rotation = follow.rotation;
	}

	public void Hide()
	{
		SetVisible(false);
	}

	public void Show()
	{
		SetVisible(true);
	}

	private void SetVisible(bool visible)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();

		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = visible;
		}
	}
}
