/*
 * Applies melee impacts during a short swing window, hitting each puppet at most once per
 * activation. A held item plays the holder's swing animation and opens a 0.2 s window. During that
 * window Update runs a box cast every 0.05 s. An item that is not held does a single check right
 * away. hitObjects records the instance IDs already struck and is cleared on each activation.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_effectMeleeImpact : scr_baseEffect
{
	public PuppetData impactPuppet;

	private Transform transform;
	private List<int> hitObjects;
	private bool isSwinging = false;
	private float swingLifeTime;
	private float swingActiveTime;
	private float checkInterval;
	private float checkTime;

	public scr_effectMeleeImpact()
	{
		// Default cast box of one unit on each axis. Swing length and check interval are fixed
		// here.
		hitSize = Vector3.one;
		hitObjects = new List<int>();
		swingLifeTime = 0.2f;
		checkInterval = 0.05f;
	}

	// Use this for initialization
	void Start()
	{
		transform = GetComponent<Transform>();
	}

	public override void Activate(scr_puppetGroup groupCaller, bool fromInventory)
	{
		base.Activate(groupCaller, fromInventory);

		if (isSwinging)
		{
			return;
		}

		if (puppetOwner.IsParented())
		{
			scr_puppet parent = puppetOwner.GetParent();
			parent.PlayAnimation("Swing Items Both Hands", 1);
			swingActiveTime = 0f;
			isSwinging = true;
			hitObjects.Clear();
		}
		else
		{
			hitObjects.Clear();
			DoHitCheck();
		}
	}

	private void Update()
	{
		if (!isSwinging)
		{
			return;
		}

		// checkTime starts at 0, so the first check runs on the first frame. A 0.2 s swing gives
		// about four or five checks.
		if (Time.time >= checkTime)
		{
			DoHitCheck();
			checkTime = Time.time + checkInterval;
		}

		swingActiveTime += Time.deltaTime;
		if (swingActiveTime >= swingLifeTime)
		{
			isSwinging = false;
		}
	}

	void DoHitCheck()
	{
		Vector3 checkPos = transform.position;
		checkPos.z = 4.5f;
		// Half extents are hitSize * 0.5, and the box follows the item's rotation while sweeping 1
		// unit toward negative z from z 4.5.
		RaycastHit[] hits = Physics.BoxCastAll(checkPos, hitSize * 0.5f, -Vector3.forward, transform.rotation, 1f, 256);

		for (int i = 0; i < hits.Length; i++)
		{
			scr_puppet puppet = hits[i].collider.GetComponent<scr_puppet>();
			if (puppet != null && puppet.GetGroup() != effectGroupOwner)
			{
				// Confirm we have not already hit this puppet
				int objId = puppet.gameObject.GetInstanceID();
				// Several colliders or repeated checks can report the same puppet. The ID list
				// keeps it to one impact per swing.
				if (hitObjects.Contains(objId))
				{
					continue;
				}

				hitObjects.Add(objId);

				scr_inventory.Instance.CreateImpact(impactPuppet.GetID(), hits[i].point, Vector3.zero, puppetOwner.GetScaleIndex(), puppetOwner);
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position, hitSize);

		Gizmos.color = Color.white;
	}
}
