using System;
using UnityEngine;

// On the puppet box's Expand state: tells the inventory panel the box has opened.
public class behaviour_puppetbox_expand : StateMachineBehaviour
{
	public event Action<behaviour_puppetbox_expand> OnPuppetBoxOpen;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!stateInfo.IsName("Expand"))
			return;

		if (OnPuppetBoxOpen != null)
			OnPuppetBoxOpen(this);
	}
}
