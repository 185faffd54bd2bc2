/*
 * Keeps a list of child particle transforms scaled to match the owning puppet. Local setup starts
 * them at medium scale and follows the scale events of whichever group the puppet belongs to. When
 * the puppet moves to a new group, the subscription moves with it. Network setup follows the
 * network puppet's scale events, and on the server it stops and clears every listed particle
 * system.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_effectPersistentParticles : scr_baseEffect
{
	public List<Transform> childParticleSystems;

	private scr_puppetGroup currentGroup;

	public override void Initialize(scr_puppet owner)
	{
		base.Initialize(owner);

		// Starting scale until the group reports a change. z stays 1 so only the on-screen size
		// changes.
		float scale = scr_puppet.PUPPET_SCALE_MEDIUM;
		for (int i = 0; i < childParticleSystems.Count; ++i)
		{
			childParticleSystems[i].localScale = new Vector3(scale, scale, 1f);
		}

		currentGroup = owner.GetGroup();

		// A puppet without a group gets its scale subscription later, through OnAssignedNewGroup.
		if (currentGroup != null)
		{
			currentGroup.onScaleChanged += OnScaleChanged;
		}

		owner.onAssignedGroup += OnAssignedNewGroup;
	}

	public override void Initialize(scr_networkPuppetTest2 netOwner)
	{
		base.Initialize(netOwner);
		networkOwner.OnChangedScale += NetworkChangedScale;

		if (networkOwner.PuppetIsOnServer())
		{
			for (int i = 0; i < childParticleSystems.Count; ++i)
			{
				ParticleSystem particle = childParticleSystems[i].GetComponent<ParticleSystem>();
				particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			}
		}
	}

	private void NetworkChangedScale(Vector3 scale)
	{
		for (int i = 0; i < childParticleSystems.Count; ++i)
		{
			// Only the x component is used, for both x and y.
			childParticleSystems[i].localScale = new Vector3(scale.x, scale.x, 1f);
		}
	}

	void OnAssignedNewGroup(scr_puppetGroup newGroup)
	{
		// Unsubscribing from the old group stops its scale changes from reaching this effect after
		// the move.
		if (currentGroup != null)
		{
			currentGroup.onScaleChanged -= OnScaleChanged;
		}

		currentGroup = newGroup;

		newGroup.onScaleChanged += OnScaleChanged;
	}

	void OnScaleChanged(int index, float scale)
	{
		// The group's index argument is ignored. Destroyed or unassigned entries are skipped.
		for (int i = 0; i < childParticleSystems.Count; ++i)
		{
			if (childParticleSystems[i] == null)
			{
				continue;
			}

			childParticleSystems[i].localScale = new Vector3(scale, scale, 1f);
		}
	}
}
