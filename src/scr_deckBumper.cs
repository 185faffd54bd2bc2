/*
 * On any collision, sets the parent Animator's bump flag and bumpHit trigger, then clears the flag
 * one second later through Invoke.
 */
using UnityEngine;

public class scr_deckBumper : MonoBehaviour {

	private Animator anim;

	void Start () 
	{
		anim = GetComponentInParent<Animator>();
	}
	
	void Update () {
		
	}

	void OnCollisionEnter(Collision collision)
	{
		if(anim != null)
		 {
			anim.SetBool("bump", true);
			anim.SetTrigger("bumpHit");
			Invoke("ResetBump", 1f);
		 }
	}

	void ResetBump()
	{
		anim.SetBool("bump", false);
	}
}
