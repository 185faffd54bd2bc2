/*
 * Holds the transforms of a VR player's head, hands, mask and body. PackageRig copies the current
 * world position and rotation of the head and both hands into a new MessageRig value.
 */
using UnityEngine;

public class scr_puppetMasterRig : MonoBehaviour {
	public Transform centerEye;
	public Transform mask;
	public Transform rightHand;
	public Transform leftHand;
	public Transform body;
	public OVRScreenFade screenFade;
	public AudioSource audioRemoveHeadset;

	private bool headsetOn = false;

	private bool wasPreviouslyOn = false;
	private float lastRemovedTime = 0;


	private void Start() {
		wasPreviouslyOn = headsetOn = false;
	}

	public MessageRig PackageRig() {
		return new MessageRig {
			headPosition = centerEye.position,
			headRotation = centerEye.rotation,
			leftPosition = leftHand.position,
			leftRotation = leftHand.rotation,
			rightPosition = rightHand.position,
			rightRotation = rightHand.rotation
		};
	}

	private void Update() {
	}
}
