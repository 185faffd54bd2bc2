/*
 * Shows two copies of theObject for a fixed lifetime, one normal and one mirrored along z. While
 * active, the effect is registered with scr_sorting. SetOffset pushes the two copies to opposite
 * sides in z. Update destroys both copies and unregisters once lifeTime passes.
 */
using UnityEngine;

public class scr_effectMirroredObject : scr_baseEffect, scr_ISceneSortable
{
	public float Thickness { get; set; }
	public Transform theObject;

	private Transform currentInside;
	private Transform currentOutside;
	private bool isActive;
	public float lifeTime = 0.2f;
	private float lifeTimer;

	public override void Activate(scr_puppetGroup owner, bool fromInventory)
	{
		base.Activate(owner, fromInventory);

		// A repeat Activate while the copies exist does not spawn more of them or restart the
		// timer.
		if (!isActive)
		{
			currentInside = Instantiate(theObject, transform, false);
			currentOutside = Instantiate(theObject, transform, false);

			currentInside.transform.localPosition = Vector3.zero;
			currentOutside.transform.localPosition = Vector3.zero;

			Vector3 outScale = currentOutside.localScale;
			// Negating z scale mirrors the outside copy through the object's plane.
			outScale.z = -outScale.z;
			currentOutside.localScale = outScale;

			lifeTimer = 0f;
			isActive = true;
			scr_sorting.Instance.AddObject(this);
		}
	}

	public override void Deactivate(bool fromInventory)
	{
		base.Deactivate(fromInventory);
	}

	private void OnDestroy()
	{
		if (isActive)
		{
			// Unregisters only while active, since Update already unregisters when the lifetime
			// ends.
			scr_sorting.Instance.RemoveObject(this);
		}
	}

	void Update()
	{
		if (isActive)
		{
			lifeTimer += Time.deltaTime;

			if (lifeTimer >= lifeTime)
			{
				Destroy(currentOutside.gameObject);
				Destroy(currentInside.gameObject);
				scr_sorting.Instance.RemoveObject(this);
				isActive = false;
			}
		}
	}

	public void SetOffset(float offset)
	{
		if (!isActive)
		{
			return;
		}

		Vector3 newPos = currentInside.localPosition;

		Vector3 outside = currentOutside.localPosition;

		// Symmetric split: an offset of 0.3 puts the inside copy at local z -0.3 and the outside
		// copy at 0.3.
		newPos.z = -offset;
		outside.z = offset;

		currentInside.localPosition = newPos;
		currentOutside.localPosition = outside;
	}
}
