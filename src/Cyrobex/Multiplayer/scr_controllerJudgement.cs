/*
 * Lets one hand's controller give a single judgement. EnableController arms it, and Update then
 * ignores input for activationTime seconds. After that, the first action, use or brush button
 * press on handIndex raises onPressed with isCorrect and locks input through DisablePressing until
 * EnableController runs again. Arming, disarming and pressing each send a haptic pulse with its
 * own number.
 */
using System;
using UnityEngine;

namespace Cyrobex.Multiplayer
{
	public class scr_controllerJudgement : MonoBehaviour
	{
		public Hand handIndex = Hand.LEFT;
		public float lerpSpeed = 30f;
		public event Action<bool> onPressed;

		public bool isCorrect;
		public Transform controllerParent;

		private float activateTimer;
		public float activationTime = 1f;
		private bool isActive;
		private bool pressingDisabled;

		void Start ()
		{
			isActive = false;
		}

		public void EnableController()
		{
			activateTimer = 0;
			isActive = true;
			pressingDisabled = false;
			scr_haptics.Instance.Preempt(handIndex, 5);
		}

		public void DisableController()
		{
			isActive = false;
			scr_haptics.Instance.Preempt(handIndex, 3);
		}

		void Update ()
		{
			if (!isActive || pressingDisabled) return;

			activateTimer += Time.deltaTime;

			// Presses made within activationTime seconds of enabling are ignored.
			if (activateTimer >= activationTime)
			{
				if (scr_input.GetActionButtonDown(handIndex) || scr_input.GetUseButtonDown(handIndex) || scr_input.GetBrushButtonDown(handIndex))
				{
					scr_haptics.Instance.Preempt(handIndex, 2);
					if (onPressed != null)
					{
						onPressed(isCorrect);
					}
					DisablePressing();
				}
			}
		}

		public void DisablePressing()
		{
			pressingDisabled = true;
		}
	}
}
