/*
 * Drops the owning group to a fixed ground height and clears its rotation, keeping x and z.
 */
using UnityEngine;

public class scr_effectSnapToGround : scr_baseEffect
{
	public float groundPosition = -0.89f;

	public override void Activate(scr_puppetGroup owner, bool fromInventory)
	{
		base.Activate(owner, fromInventory);

		Vector3 newPosition = owner.GetTransform().position;
		newPosition.y = groundPosition;

		owner.GetTransform().position = newPosition;
		owner.GetTransform().eulerAngles = Vector3.zero;
	}
}
