/*
 * Forwards each state and time update to both of its frames so the two stay in step.
 */
using UnityEngine;

public class scr_lightFrameGroup : MonoBehaviour
{
	public scr_lightFrame puppetMasterFrame;
	public scr_lightFrame outsideFrame;

	public void SetState(scr_lightFrame.State theState)
	{
		puppetMasterFrame.SetState(theState);
		outsideFrame.SetState(theState);
	}

	public void SetTime(float timePassed)
	{
		puppetMasterFrame.SetTime(timePassed);
		outsideFrame.SetTime(timePassed);
	}
}
