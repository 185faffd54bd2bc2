/*
 * Fires three cannon particle systems in sequence, 0.15 s apart. isActive blocks a new volley
 * until 0.5 s after the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_effectShipCanons : scr_baseEffect
{
	public ParticleSystem canonOne;
	public ParticleSystem canonTwo;
	public ParticleSystem canonThree;

	private bool isActive;

	public override void Activate(scr_puppetGroup groupCaller, bool fromInventory)
	{
		base.Activate(groupCaller, fromInventory);

		if (isActive)
		{
			return;
		}

		StartCoroutine(DoCanonFire());
	}

	IEnumerator DoCanonFire()
	{
		isActive = true;

		canonOne.Play();
		yield return new WaitForSeconds(0.15f);

		canonTwo.Play();
		yield return new WaitForSeconds(0.15f);

		canonThree.Play();
		yield return new WaitForSeconds(0.2f);

		isActive = false;
	}
}
