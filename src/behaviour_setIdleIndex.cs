using UnityEngine;

// On a puppet's idle state: picks which idle animation plays. The mirrored puppet plays the same
// idle as the puppet itself (scr_puppet.GetRandomAnimationIndex).
public class behaviour_setIdleIndex : StateMachineBehaviour
{
	public int idleCount = 1;

	private scr_puppet puppet;
	private bool isMirror;

	public void Initialize(scr_puppet owner, bool mirror = false)
	{
		puppet = owner;
		isMirror = mirror;
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (puppet == null)
			return;

		animator.SetFloat("IdleIndex", puppet.GetRandomAnimationIndex(idleCount, isMirror));
	}
}
