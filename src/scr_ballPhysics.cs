using UnityEngine;

// A puppet that rolls and bounces as a physics body (PuppetData.isPhsyics): the body takes part in
// the physics only while active; held or just made, it is kinematic.
public class scr_ballPhysics : MonoBehaviour
{
	private Rigidbody body;

	void Awake()
	{
		body = GetComponent<Rigidbody>();

		// Adds a body when the object has none, so Activate and Deactivate always have one to
		// switch.
		if (body == null)
			body = gameObject.AddComponent<Rigidbody>();
	}

	public void Activate()
	{
		body.isKinematic = false;
	}

	public void Deactivate()
	{
		body.isKinematic = true;
	}
}
