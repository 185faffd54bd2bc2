/*
 * Drives a puppet group sideways like a ridden horse, with a looping drive sound, a rocking tilt
 * and a horizontal wrap between wrapRight and wrapLeft. Activate subscribes once to the group's
 * pick-up, add, remove and flip events, and starts riding only when the group holds more than one
 * puppet. Update moves the group while horseIsMoving is set. A scared phase started by SpeedUp
 * eases driveSpeed back toward the slow value each frame. When it gets there, SlowDown ends that
 * phase.
 */
using UnityEngine;
using DG.Tweening;

public class scr_effectHorseDrive : scr_baseEffect
{
	public float wrapLeft;
	public float wrapRight;

	private bool horseIsMoving = false;
	private bool initialized = false;
	private bool isFlipped = false;
	private bool onGround = false;
	private bool scared = false;

	private float rotationRate;
	private float rotationMod = 1f;
	private float speed;

	private AudioSource audioDrive;

	/// <summary>
	/// Sign sets direction: SpeedUp and SlowDown store negative values, so an unflipped group moves
	/// toward negative x.
	/// </summary>
	public float driveSpeed = 10f;

	private void Start()
	{
		audioDrive = GetComponent<AudioSource>();
	}

	public override void Activate(scr_puppetGroup owner, bool fromInventory)
	{
		base.Activate(owner, fromInventory);
		Initialize();

		onGround = true;

		isFlipped = effectGroupOwner.IsFlipped();
		if (effectGroupOwner.GetPuppetCount() > 1)
		{
			StartRiding();
		}
	}

	private void StartRiding()
	{
		horseIsMoving = true;
		audioDrive.Play();
		// Resetting the wobble timer and sign makes every ride start from the same tilt phase.
		rotationRate = 0f;
		rotationMod = 1f;
		speed = 0f;
		effectGroupOwner.transform.eulerAngles = new Vector3(0f, 0f, 5f);
	}

	// Ride faster
	public void SpeedUp()
	{
		// Scared start: Update adds 0.1 per second, so -0.6 reaches -0.15 after about 4.5 seconds
		// and SlowDown runs.
		driveSpeed = -0.6f;
		audioDrive.pitch = 0.9f;
		speed = 1f;
		scared = true;
		// A group that has been picked up stays still until it is activated again, since only
		// Activate sets onGround.
		if (onGround)
			StartRiding();
	}

	// Ride slower
	public void SlowDown()
	{
		driveSpeed = -0.15f;
		audioDrive.pitch = 0.7f;
		speed = 0f;
		scared = false;
	}

	// We attempt to initialize a few times in case the puppet
	// has multiple effects
	void Initialize()
	{
		// Guards against subscribing the same handlers twice when Activate runs more than once.
		if (initialized)
		{
			return;
		}

		effectGroupOwner.onPickedUp += OnPuppetPickedUp;
		effectGroupOwner.onPuppetAdded += OnPuppetAdded;
		effectGroupOwner.onPuppetRemoved += OnPuppetRemoved;
		effectGroupOwner.onFlipped += OnFlipped;

		initialized = true;
	}

	private void OnDestroy()
	{
		// Skips unsubscribing when the effect is destroyed before any Activate set the owner.
		if (effectGroupOwner != null)
		{
			effectGroupOwner.onPickedUp -= OnPuppetPickedUp;
			effectGroupOwner.onPuppetAdded -= OnPuppetAdded;
			effectGroupOwner.onPuppetRemoved -= OnPuppetRemoved;
			effectGroupOwner.onFlipped -= OnFlipped;
		}
	}

	private void OnFlipped(bool flipped)
	{
		isFlipped = flipped;
	}

	private void OnPuppetPickedUp(scr_puppetGroup group, bool fromInventory)
	{
		horseIsMoving = false;
		// Clearing onGround keeps OnPuppetAdded and SpeedUp from restarting the ride while the
		// group is held.
		onGround = false;
		SlowDown();
		audioDrive.Stop();
	}

	private void OnPuppetRemoved(scr_puppet puppet)
	{
		PuppetType type = puppet.GetPuppetType();
		// Removing a puppet of any other type leaves the horse moving.
		if (type == PuppetType.CLOTHING || type == PuppetType.CHARACTERS)
		{
			horseIsMoving = false;
		}
	}

	private void OnPuppetAdded(scr_puppet puppet)
	{
		if (onGround)
		{
			horseIsMoving = true;
			GetComponent<AudioSource>().Play();
		}
	}

	private void Update()
	{
		if (horseIsMoving)
		{
			UpdateDrive();
		}

		if (scared)
		{
			driveSpeed += 0.1f * Time.deltaTime;
			// Pitch falls 0.05 per second and is clamped at 0.7 once it drops below.
			if (audioDrive.pitch >= 0.7f)
			{
				audioDrive.pitch -= 0.05f * Time.deltaTime;
			}
			else
			{
				audioDrive.pitch = 0.7f;
			}

			if (driveSpeed >= -0.15f)
			{
				SlowDown();
			}
		}
	}

	private void UpdateDrive()
	{
		Transform groupTransform = effectGroupOwner.GetTransform();

		if (isFlipped)
		{
			groupTransform.Translate(-driveSpeed * Time.deltaTime, 0f, 0f);
		}
		else
		{
			groupTransform.Translate(driveSpeed * Time.deltaTime, 0f, 0f);
		}

		float checkX = groupTransform.position.x;
		float checkOffset = 0f;

		int scaleIndex = effectGroupOwner.GetBasePuppet().GetScaleIndex();

		// Larger scales widen the wrap margin by 0.1 on each side.
		if (scaleIndex > 1)
		{
			checkOffset = 0.1f;
		}

		// wrapLeft acts as the maximum x and wrapRight as the minimum. Example with wrapLeft 5,
		// wrapRight -5 and offset 0.1: x 5.2 passes 5.1 and lands at -5.09. The 0.01 nudge keeps
		// it inside the far bound, so it does not bounce back on the next frame.
		if (checkX > wrapLeft + checkOffset)
		{
			Vector3 newPos = groupTransform.position;
			newPos.x = wrapRight - checkOffset + 0.01f;
			groupTransform.position = newPos;
		}
		else if (checkX < wrapRight - checkOffset)
		{
			Vector3 newPos = groupTransform.position;
			newPos.x = wrapLeft + checkOffset - 0.01f;
			groupTransform.position = newPos;
		}

		rotationRate += Time.deltaTime;

		// The tilt flips every 0.25 s at speed 0 and every 0.15 s at speed 1, swinging between +2
		// and -2 degrees.
		if (rotationRate >= 0.25f - (0.1f * speed))
		{
			rotationMod *= -1f;
			groupTransform.eulerAngles = new Vector3(0f, 0f, 2f * rotationMod);
			rotationRate = 0f;
		}
	}
}
