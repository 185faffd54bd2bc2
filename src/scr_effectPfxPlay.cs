/*
 * Plays a pair of particle systems for a puppet group. One sits at the puppet's depth and one at
 * the mirror's depth. Activate places both, plays them, sets their facing from the group's flip
 * state and subscribes to later flips. Deactivate stops both systems and removes that
 * subscription, so the two calls are meant to come in pairs.
 */
using UnityEngine;
using DG.Tweening;

public class scr_effectPfxPlay : scr_baseEffect
{
	public ParticleSystem particleOutside;
	public ParticleSystem particleInside;

	private Transform transformOutside;
	private Transform transformInside;
	private scr_puppetGroup theOwner;

	// Use this for initialization
	void Start()
	{
		transformOutside = particleOutside.GetComponent<Transform>();
		transformInside = particleInside.GetComponent<Transform>();
	}

	public override void Activate(scr_puppetGroup owner, bool fromInventory)
	{
		base.Activate(owner, fromInventory);
		theOwner = owner;
		Transform puppetTransform = owner.GetPuppetTransform();
		Transform mirrorTransform = owner.GetMirrorTransform();

		// The mirrored fx should spawn at the position of the outside version
		Vector3 pos = transformOutside.position;
		// Only z is changed, so both systems keep the x and y they already have in the prefab.
		pos.z = mirrorTransform.position.z;
		transformOutside.position = pos;

		// The actual particle should spawn at the position of the inside version
		pos = transformInside.position;
		pos.z = puppetTransform.position.z;
		transformInside.position = pos;

		particleOutside.Play();
		particleInside.Play();

		// x scale is forced to exactly -1 or 1, so any other x scale set on these transforms is
		// replaced.
		if (owner.IsFlipped())
		{
			Vector3 newScale = transformOutside.localScale;
			newScale.x = -1f;
			transformOutside.localScale = newScale;

			newScale = transformInside.localScale;
			newScale.x = -1f;
			transformInside.localScale = newScale;
		}
		else
		{
			Vector3 newScale = transformOutside.localScale;
			newScale.x = 1f;
			transformOutside.localScale = newScale;

			newScale = transformInside.localScale;
			newScale.x = 1f;
			transformInside.localScale = newScale;
		}
		// theOwner is stored because Deactivate has no group argument and needs it to unsubscribe.
		theOwner.onFlipped += OnOwnerFlipped;
	}

	private void OnOwnerFlipped(bool isFlipped)
	{
		// Same mapping as in Activate: flipped gives x scale -1, unflipped gives 1.
		if (isFlipped)
		{
			Vector3 newScale = transformOutside.localScale;
			newScale.x = -1f;
			transformOutside.localScale = newScale;

			newScale = transformInside.localScale;
			newScale.x = -1f;
			transformInside.localScale = newScale;
		}
		else
		{
			Vector3 newScale = transformOutside.localScale;
			newScale.x = 1f;
			transformOutside.localScale = newScale;

			newScale = transformInside.localScale;
			newScale.x = 1f;
			transformInside.localScale = newScale;
		}
	}

	public override void Deactivate(bool fromInventory)
	{
		base.Deactivate(fromInventory);

		particleOutside.Stop();
		particleInside.Stop();

		theOwner.onFlipped -= OnOwnerFlipped;
	}
}
