/*
 * Registers itself with ServiceProvider and gathers the child Animators; Open and Close trigger
 * all of them, with isOpen dropping repeated calls. OnDestroy calls ServiceProvider.Reset.
 */
using UnityEngine;

public class scr_curtains : MonoBehaviour 
{
	Animator[] curtainAnimator;
	private bool isOpen;

	void Start () 
	{
		ServiceProvider.Instance.RegisterService<scr_curtains>(this);
		curtainAnimator = GetComponentsInChildren<Animator>();
	}

	void OnDestroy()
	{
		ServiceProvider.Reset();
	}

	public void Open()
	{
		if (isOpen)
		{
			return;
		}
		for (int i = 0; i < curtainAnimator.Length; i++)
		{
			curtainAnimator[i].SetTrigger("open");
		}
		isOpen = true;
	}

	public void Close()
	{
		if (!isOpen)
		{
			return;
		}
		for (int i = 0; i < curtainAnimator.Length; i++)
		{
			curtainAnimator[i].SetTrigger("close");
		}
		isOpen = false;
	}
}
