/*
 * Fires an instant hitscan shot from a held or free item. When the item is parented, Activate
 * plays the holder's shooting animation and sends a use event with no target. It then always calls
 * DoFireCheck. That method sweeps a thin box in the firing direction and creates one impact at the
 * hit nearest the shooter in x.
 */
using UnityEngine;

public class scr_effectProjectileImpact : scr_baseEffect
{
	public PuppetData impactPuppet;

	private Transform transform;

	// Use this for initialization
	void Start()
	{
		transform = GetComponent<Transform>();
	}

	public override void Activate(scr_puppetGroup owner, bool fromInventory)
	{
		base.Activate(owner, fromInventory);

		// Parent animation
		if (puppetOwner.IsParented())
		{
			scr_puppet parent = puppetOwner.GetParent();
			parent.PlayAnimation("Shoot Both Hands", 1);

			if (parent.HaveNetworkPuppet())
			{
				// Sends 0 as the item ID with SpecialUseType.NONE, unlike the melee swing, which
				// sends the item's ID and SWING.
				scr_networkPuppetManager.Instance.SendPuppetUseEvent(parent.GetNetworkPuppet().GetObjectID(), 0u, SpecialUseType.NONE);
			}
		}

		// Check if we fire anything
		DoFireCheck();
	}

	void DoFireCheck()
	{
		Transform parentTransform = puppetOwner.GetTransform();
		Vector3 dir = parentTransform.right.normalized;

		// A negative world x scale means the item is mirrored, so the firing direction is
		// reversed.
		if (puppetOwner.transform.lossyScale.x < 0)
		{
			dir = -dir;
		}

		Vector3 boxCastSize = new Vector3(1.5f, 0.01f, 0.01f);
		// The box is 1.5 units long and centred half its length ahead, so it spans from the muzzle
		// to 1.5 units out.
		Vector3 checkPos = transform.position + (dir * (boxCastSize.x * 0.5f));
		Vector3 checkRotation = transform.eulerAngles;
		checkRotation.y = 10f;
		// The 10 degree y tilt takes the opposite sign when firing toward positive x.
		if (dir.x > 0f)
		{
			checkRotation.y = -checkRotation.y;
		}

		checkPos.z = 4.5f;
		RaycastHit[] hits = Physics.BoxCastAll(checkPos, boxCastSize * 0.5f, -Vector3.forward, Quaternion.Euler(checkRotation), 1f, 256);
		if (hits.Length > 0)
		{
			bool didHit = false;
			int best = 0;
			// Sentinel larger than any expected distance, so the first valid hit always becomes
			// best.
			float distanceX = 999999f;
			for (int i = 0; i < hits.Length; i++)
			{
				// Skips the item itself and anything under the shooter's own group.
				if (hits[i].collider.gameObject != puppetOwner.gameObject && hits[i].collider.GetComponentInParent<scr_puppetGroup>() != effectGroupOwner)
				{
					didHit = true;
					// Picks the hit closest in x to the item. Example: with the item at x 1.0 and
					// hits at 2.0 and 1.2, the distances are 1.0 and 0.2, so the second hit wins.
					float testX = Mathf.Abs(parentTransform.position.x - hits[i].point.x);
					if (testX < distanceX)
					{
						best = i;
						distanceX = testX;
					}
				}
			}

			if (didHit)
			{
				// Create impact
				scr_inventory.Instance.CreateImpact(impactPuppet.GetID(), hits[best].point, Vector3.zero, puppetOwner.GetScaleIndex(), puppetOwner);
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Transform parentTransform = puppetOwner.GetTransform();
		Vector3 dir = -parentTransform.right.normalized;

		if (puppetOwner.IsFlipped())
		{
			dir = -dir;
		}

		Vector3 boxCastSize = new Vector3(1.5f, 0.01f, 0.01f);
		Vector3 checkPos = transform.position + (dir * (boxCastSize.x * 0.5f));
		// Draws an unrotated box of the same size for the editor.
		Gizmos.DrawWireCube(checkPos, boxCastSize);

		Gizmos.color = Color.white;
	}
}
