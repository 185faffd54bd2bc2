/*
 * Makes a puppet group pace back and forth near where it was activated, with a small rocking tilt.
 * A hit from HitByImpact switches it into a faster run. The run wraps around the wrapRight and
 * wrapLeft bounds and ends after the group passes its starting x again. Picking the group up stops
 * both modes. Update runs the run in preference to roaming.
 */
using UnityEngine;
using DG.Tweening;

public class scr_effectRoaming : scr_baseEffect
{
	public bool defaultFacingRight = true;
	public float roamSpeed = 10f;
	public float runSpeed = 10f;
	public float wrapLeft;
	public float wrapRight;

	private bool initialized = false;
	private bool isRoaming = false;
	private bool isRunning = false;
	private bool haveWrapped = false;
	private float startX;
	private float runStartX;
	private float rotationRate;
	private float rotationMod = 1f;
	private float turnCooldown;
	private int currentDirection = 0;

	public override void Activate(scr_puppetGroup groupCaller, bool fromInventory)
	{
		base.Activate(groupCaller, fromInventory);
		Initialize();

		isRoaming = true;
		startX = effectGroupOwner.GetTransform().position.x;
		turnCooldown = 0f;
		// Initial direction depends on the flip state and defaultFacingRight. For example,
		// unflipped with defaultFacingRight true gives -1.
		if (puppetOwner.IsFlipped())
		{
			if (defaultFacingRight)
				currentDirection = 1;
			else
				currentDirection = -1;
		}
		else
		{
			if (defaultFacingRight)
				currentDirection = -1;
			else
				currentDirection = 1;
		}
	}

	void Initialize()
	{
		if (initialized)
		{
			return;
		}

		effectGroupOwner.onPickedUp += OnPuppetPickedUp;

		initialized = true;
	}

	private void OnPuppetPickedUp(scr_puppetGroup group, bool fromInventory)
	{
		isRoaming = false;
		isRunning = false;
	}

	public void HitByImpact()
	{
		// Ignored while already running or when not roaming, for example after a pick-up.
		if (isRunning || !isRoaming)
			return;

		isRunning = true;
		haveWrapped = false;
		runStartX = effectGroupOwner.GetTransform().position.x;
	}

	private void Update()
	{
		if (isRunning)
		{
			UpdateRunning();
		}
		else if (isRoaming)
		{
			UpdateRoaming();
		}
	}

	private void UpdateRoaming()
	{
		Transform groupTransform = effectGroupOwner.GetTransform();

		groupTransform.Translate(roamSpeed * currentDirection * Time.deltaTime, 0f, 0f);

		if (turnCooldown > 0f)
		{
			turnCooldown -= Time.deltaTime;
		}

		// Pacing example with roamSpeed 0.5: the group reaches 0.1 from startX after 0.2 s and
		// turns. The 0.2 s cooldown carries it back to startX before another turn can happen, so
		// it moves between about startX - 0.1 and startX + 0.1.
		if (turnCooldown <= 0f)
		{
			if (Mathf.Abs(groupTransform.position.x - startX) >= 0.1f)
			{
				effectGroupOwner.DoFlip();
				currentDirection = -currentDirection;
				turnCooldown = 0.2f;
			}
		}

		rotationRate += Time.deltaTime;

		// Roaming tilt alternates between ±1.5 degrees every 0.25 s.
		if (rotationRate >= 0.25f)
		{
			rotationMod = -rotationMod;
			groupTransform.eulerAngles = new Vector3(0f, 0f, 1.5f * rotationMod);
			rotationRate = 0f;
		}
	}

	private void UpdateRunning()
	{
		Transform groupTransform = effectGroupOwner.GetTransform();

		groupTransform.Translate(runSpeed * currentDirection * Time.deltaTime, 0f, 0f);

		float checkX = groupTransform.position.x;

		// Wraps with the same bounds as the horse drive, with no scale margin: above wrapLeft goes
		// to wrapRight + 0.01, and below wrapRight goes to wrapLeft - 0.01.
		if (checkX > wrapLeft)
		{
			Vector3 newPos = groupTransform.position;
			newPos.x = wrapRight + 0.01f;
			groupTransform.position = newPos;
			haveWrapped = true;
		}
		else if (checkX < wrapRight)
		{
			Vector3 newPos = groupTransform.position;
			newPos.x = wrapLeft - 0.01f;
			groupTransform.position = newPos;
			haveWrapped = true;
		}

		// The stop check only starts after a wrap, so the run covers a full lap before ending at
		// runStartX.
		if (haveWrapped)
		{
			if (currentDirection > 0)
			{
				if (groupTransform.position.x >= runStartX)
				{
					isRunning = false;
				}
			}
			else
			{
				if (groupTransform.position.x <= runStartX)
				{
					// isRoaming is still set, so normal pacing resumes around the original startX.
					isRunning = false;
				}
			}
		}

		rotationRate += Time.deltaTime;

		// Running rocks faster and wider than roaming: ±2 degrees every 0.15 s.
		if (rotationRate >= 0.15f)
		{
			rotationMod *= -1f;
			groupTransform.eulerAngles = new Vector3(0f, 0f, 2f * rotationMod);
			rotationRate = 0f;
		}
	}
}
