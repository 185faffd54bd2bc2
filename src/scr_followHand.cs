using UnityEngine;

// Keeps an object by a hand: follows it smoothly, and SetPosition puts it there at once.
public class scr_followHand : MonoBehaviour {
	public Transform hand;
	public Vector3 offset;
	public float followSpeed = 10f;

	private void LateUpdate() {
		transform.position = Vector3.Lerp(transform.position, HandPosition(), followSpeed * Time.deltaTime);
	}

	public void SetPosition() {
		transform.position = HandPosition();
	}

	private Vector3 HandPosition() {
		return hand.position + hand.rotation * offset;
	}
}
