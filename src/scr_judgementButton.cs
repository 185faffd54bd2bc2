/*
 * Pointer-selected button that reports a single press. After a 0.35 s start delay, each Update
 * asks scr_controlHandler which controllers point at this object and records which hands they are.
 * It fires the Select or Deselect animator trigger when that changes, and the hover sound plays
 * once per hover. A pointing hand's action button then triggers Press, raises onPressed and
 * destroys the object after 4.5 s. Deactivate and DisableButton stop any further input.
 */
using System;
using UnityEngine;

public class scr_judgementButton : MonoBehaviour 
{
	const float startTime = 0.35f;

	scr_controlHandler controlHandler;
	Animator animator;
	bool selectedLeft = false;
	bool selectedRight = false;

	bool haveStarted = false;
	/// <summary>
	/// Latches after a press or a Deactivate, so UpdateButton returns early and onPressed fires at
	/// most once.
	/// </summary>
	bool isPressed = false;

	float timer = 0f;

	bool sfxHasPlayed = false;
	bool disabledButton = false;

	public AudioSource sfxHover;

	public event Action onPressed;
	
	void Start()
	{
		controlHandler = FindObjectOfType<scr_controlHandler>();
		animator = GetComponentInChildren<Animator>();
	}
	
	void Update () 
	{
		if(!haveStarted)
		{
			timer += Time.deltaTime;
			
			if(timer >= startTime)
			{
				haveStarted = true;
			}
		}
		else
		{
			UpdateButton();
		}
	}

	void UpdateButton()
	{
		if(isPressed || disabledButton) return;

		scr_controller[] controllers;
		
		if(this.controlHandler.IsControllersPointingAt(gameObject, out controllers))
		{
			bool rightIsPointing = false;
			bool leftIsPointing = false;
			
			for(int i = 0; i < controllers.Length; i++)
			{
				if(controllers[i].handIndex == Hand.LEFT) leftIsPointing = true;
				else if(controllers[i].handIndex == Hand.RIGHT) rightIsPointing = true;
			}
			
			bool previous = IsSelected();
			bool current = leftIsPointing || rightIsPointing;
			
			selectedLeft = leftIsPointing;
			selectedRight = rightIsPointing;
			
			// Select fires only on the change from no pointing hand to some, not on every frame of
			// a hover.
			if(!previous && current)
			{
				animator.SetTrigger("Select");

				if(!sfxHasPlayed)
				{
					sfxHover.Play();
					sfxHasPlayed = true;
				}
			}
		}
		else if(IsSelected())
		{
			animator.SetTrigger("Deselect");
			selectedLeft = false;
			selectedRight = false;

			sfxHasPlayed = false;
		}

		if(IsSelected())
		{
			// Hand is combined as flags, so both hands end up in the mask when both point, and the
			// press is read from either.
			Hand hand = 0;

			if(selectedRight) hand = hand|Hand.RIGHT;

			// Marks the hover sound as played while selected; it is cleared again on Deselect or
			// Deactivate.
			sfxHasPlayed = true;

			if(selectedLeft) hand = hand|Hand.LEFT;
			
			if(scr_input.GetActionButtonDown(hand))
			{
				animator.SetTrigger("Press");
				
				isPressed = true;

				if(onPressed != null)
				{
					onPressed();
				}

				Destroy(gameObject, 4.5f);
			}
		}
	}

	bool IsSelected()
	{
		return (selectedLeft || selectedRight);
	}

	public void Deactivate()
	{
		animator.SetTrigger("Kill");
		Destroy(gameObject, 1f);

		isPressed = true;

		sfxHasPlayed = false;
	}

	public void DisableButton()
	{
		disabledButton = true;
	}
}
