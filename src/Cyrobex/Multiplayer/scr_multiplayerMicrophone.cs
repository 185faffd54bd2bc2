/*
 * Moves the object to a given height and back with iTween, tilting the head and opening or closing
 * the optional hatch Animator in step; MoveIn sets the pose and MoveOut undoes it.
 */
using UnityEngine;


namespace Cyrobex.Multiplayer
{
	public class scr_multiplayerMicrophone : MonoBehaviour 
	{
		public Transform head;
		public float outPosition;
		public float maxUpPosition;
		public Animator hatch;
		
		private Transform transform;
		
		void Start()
		{
			//Get the transform component
			transform = GetComponent<Transform>();
		}
		
		
		public void MoveIn(float to)
		{
			// Only the upper limit is enforced; a lower target passes unchanged.
			if(to > maxUpPosition)
			{
				to = maxUpPosition;
			}
			
			//Move the microphone
			iTween.MoveTo(this.gameObject,iTween.Hash("y",to,"time",0.5f,"easetype",iTween.EaseType.easeOutBack));
			
			//Rotate the head
			iTween.RotateTo(head.gameObject,iTween.Hash("x",-20,"time",0.5f,"delay",0.7f,"easetype",iTween.EaseType.easeInSine));
			
			if(hatch != null)
			{
				hatch.Play("Open");
			}
		}
		
		
		
		public void MoveOut()
		{
			// There are no delays here, so the drop and the head reset run together.
			iTween.MoveTo(this.gameObject,iTween.Hash("y",outPosition,"time",0.5f,"easetype",iTween.EaseType.easeInSine));
			iTween.RotateTo(head.gameObject,iTween.Hash("x",0,"time",0.3f,"easetype",iTween.EaseType.easeInSine));
			
			if(hatch != null)
			{
				hatch.Play("Close");
			}
		}
	}
}
