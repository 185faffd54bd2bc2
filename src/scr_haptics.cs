/*
 * Buzzes the Touch controllers for a fixed time through one shared instance, which is found in the
 * scene or created on first use. Preempt starts the vibration and arms that hand's countdown.
 * Update runs each countdown down by frame time and sends a zero vibration once it reaches zero.
 */
using UnityEngine;

//Buzzes the Touch controllers. A new pulse on a hand replaces the one it is playing.
public class scr_haptics : MonoBehaviour
{
	private static scr_haptics instance;

	public static scr_haptics Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<scr_haptics>();

				if (instance == null)
					instance = new GameObject("Haptics").AddComponent<scr_haptics>();
			}

			return instance;
		}
	}

	//Strength 5 is a full pulse.
	public float maxStrength = 5f;
	public float pulseDuration = 0.1f;
	public float frequency = 1f;

	private float timeLeftLeft;
	private float timeLeftRight;

	public void Preempt(Hand hand, int strength)
	{
		// Strength is taken as a share of maxStrength and clamped: 3 of 5 gives amplitude 0.6, 10
		// gives 1, and a negative strength gives 0.
		float amplitude = Mathf.Clamp01(strength / maxStrength);

		if ((hand & Hand.LEFT) == Hand.LEFT)
		{
			OVRInput.SetControllerVibration(frequency, amplitude, OVRInput.Controller.LTouch);
			timeLeftLeft = pulseDuration;
		}

		if ((hand & Hand.RIGHT) == Hand.RIGHT)
		{
			OVRInput.SetControllerVibration(frequency, amplitude, OVRInput.Controller.RTouch);
			timeLeftRight = pulseDuration;
		}
	}

	void Update()
	{
		if (timeLeftLeft > 0f)
		{
			timeLeftLeft -= Time.deltaTime;
			if (timeLeftLeft <= 0f)
				OVRInput.SetControllerVibration(0f, 0f, OVRInput.Controller.LTouch);
		}

		if (timeLeftRight > 0f)
		{
			timeLeftRight -= Time.deltaTime;
			if (timeLeftRight <= 0f)
				OVRInput.SetControllerVibration(0f, 0f, OVRInput.Controller.RTouch);
		}
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}
}
