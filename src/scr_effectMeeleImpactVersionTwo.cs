/*
 * Swings a held melee item in a timed sequence and applies one impact to the first foreign puppet
 * found. Activate only acts when the item is parented and no swing is running. It plays the
 * holder's swing animation, starts the DoHit coroutine and mirrors the use to the network. DoHit
 * raises and drops the item, spawns a swipe effect and calls DoHitCheck at the moment of the
 * downswing. isHitting blocks a new swing until the whole sequence ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_effectMeeleImpactVersionTwo : scr_baseEffect
{
	public float hitRadius;
	public PuppetData impactPuppet;
	public GameObject swipe;

	private Transform transform;
	private bool isHitting = false;
	private float startRotation;

	// Use this for initialization
	void Start()
	{
		transform = GetComponent<Transform>();
	}

	public override void Activate(scr_puppetGroup groupCaller, bool fromInventory)
	{
		base.Activate(groupCaller, fromInventory);

		// base.Activate still runs on every call. Only the swing is skipped while one is in
		// progress.
		if (isHitting)
		{
			return;
		}

		if (puppetOwner.IsParented())
		{
			scr_puppet parent = puppetOwner.GetParent();
			parent.PlayAnimation("Swing Items Both Hands", 1);
		
			StartCoroutine(DoHit());

			if (parent.HaveNetworkPuppet())
			{
				scr_networkPuppetManager.Instance.SendPuppetUseEvent(parent.GetNetworkPuppet().GetObjectID(), puppetOwner.GetNetworkPuppet().GetObjectID(), SpecialUseType.SWING);
			}
		}
	}

	IEnumerator DoHit()
	{
		isHitting = true;

		Transform parentTransform = puppetOwner.GetTransform();
		startRotation = parentTransform.localEulerAngles.z;

		float dir = 1f;
		// Left-hand items swing the opposite way, so every angle below is multiplied by dir.
		if (puppetOwner.IsAttachedToLeftHand())
		{
			dir = -1f;
		}
		
		parentTransform.localEulerAngles = new Vector3(0f, 0f, -45f * dir);

		// Wind-up pause before the strike lands.
		yield return new WaitForSeconds(0.15f);

		GameObject newFarFxObject = GameObject.Instantiate(swipe, transform);
		Vector3 newObjPos = newFarFxObject.transform.localPosition;
		newObjPos.x = -0.01f;
		newObjPos.y = -0.07f;
		newObjPos.z = 0f;
		newFarFxObject.transform.localPosition = newObjPos;
		Vector3 newObjectRotation = newFarFxObject.transform.localEulerAngles;
		
		// The swipe is rotated to ±130 degrees. For the right hand its x scale is also negated, so
		// the arc mirrors the left-hand one.
		if (puppetOwner.IsAttachedToLeftHand())
		{
			newObjectRotation.z = -130f;
		}
		else
		{
			newObjectRotation.z = 130f;
			Vector3 newObjectScale = newFarFxObject.transform.localScale;
			newObjectScale.x = -newObjectScale.x;
			newFarFxObject.transform.localScale = newObjectScale;
		}
		newFarFxObject.transform.localEulerAngles = newObjectRotation;
		// The swipe object removes itself after one second, independent of the swing timing.
		GameObject.Destroy(newFarFxObject, 1f);

		// Hit detection happens once, right as the item reaches the -160 degree downswing.
		DoHitCheck();

		parentTransform.localEulerAngles = new Vector3(0f, 0f, -160f * dir);

		yield return new WaitForSeconds(0.5f);

		parentTransform.localEulerAngles = new Vector3(0f, 0f, startRotation);

		// Cooldown: with 0.15 + 0.5 + 0.4 seconds, a new swing can start about 1.05 s after the
		// last one.
		yield return new WaitForSeconds(0.4f);

		isHitting = false;
	}

	void DoHitCheck()
	{
		Vector3 checkPos = transform.position;
		checkPos.z = 4.5f;
		// The sphere starts at z 4.5 and sweeps 1 unit toward negative z, using layer mask 256.
		RaycastHit[] hits = Physics.SphereCastAll(checkPos, hitRadius, -Vector3.forward, 1f, 256);
		
		for (int i = 0; i < hits.Length; i++)
		{
			scr_puppet puppet = hits[i].collider.GetComponent<scr_puppet>();
			// Puppets in the wielder's own group are ignored. The loop stops at the first other
			// puppet in the returned array, so at most one impact is created.
			if (puppet != null && puppet.GetGroup() != effectGroupOwner)
			{
				scr_inventory.Instance.CreateImpact(impactPuppet.GetID(), hits[i].point, Vector3.zero, puppetOwner.GetScaleIndex(), puppetOwner);
				break;
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, hitRadius);

		Gizmos.color = Color.white;
	}
}
