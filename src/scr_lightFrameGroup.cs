using UnityEngine;

public class scr_lightFrameGroup : MonoBehaviour
{
	public scr_lightFrame puppetMasterFrame;
	public scr_lightFrame outisdeFrame;

	public void SetState(scr_lightFrame.State theState)
	{
		puppetMasterFrame.SetState(theState);
		outisdeFrame.SetState(theState);
	}

	public void SetTime(float timePassed)
	{
		puppetMasterFrame.SetTime(timePassed);
		outisdeFrame.SetTime(timePassed);
	}
}
