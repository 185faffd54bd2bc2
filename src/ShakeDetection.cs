using UnityEngine;

// Tells when a held puppet group is shaken: a few quick swings back and forth within a short time.
public class ShakeDetection
{
	private const float MIN_SPEED = 0.5f;       // metres a second a swing must reach
	private const float SWING_WINDOW = 0.4f;    // seconds allowed between two swings
	private const int SWINGS_FOR_SHAKE = 3;

	private Vector3 lastPosition;
	private Vector3 lastDirection;
	private int swings;
	private float swingTimer;

	public void Initialize(Vector3 position)
	{
		lastPosition = position;
		Reset();
	}

	/// <summary>
	/// Feeds the group's position of this frame; true when this frame completes a shake.
	/// </summary>
	public bool Update(Vector3 position)
	{
		Vector3 move = position - lastPosition;
		lastPosition = position;

		if (Time.deltaTime <= 0f)
			return false;

		swingTimer += Time.deltaTime;
		if (swingTimer > SWING_WINDOW)
			swings = 0;

		if (move.magnitude / Time.deltaTime < MIN_SPEED)
			return false;

		Vector3 direction = move.normalized;

		if (Vector3.Dot(direction, lastDirection) < 0f)
		{
			swings++;
			swingTimer = 0f;
		}

		lastDirection = direction;

		if (swings >= SWINGS_FOR_SHAKE)
		{
			Reset();
			return true;
		}

		return false;
	}

	public void Reset()
	{
		swings = 0;
		swingTimer = 0f;
		lastDirection = Vector3.zero;
	}
}
