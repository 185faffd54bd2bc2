using UnityEngine;

// The puppet master's networked rig on a phone: where the stage hand puts on the costume (mask and body).
public class scr_networkRig : MonoBehaviour
{
	public Transform mask;
	public Transform body;

	private void Start()
	{
		scr_networkStageHand stageHand = FindObjectOfType<scr_networkStageHand>();

		// With no stage hand in the scene, the rig stays unassigned.
		if (stageHand != null)
			stageHand.AssignRig(this);
	}
}
