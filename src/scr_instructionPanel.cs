/*
 * Tutorial panel that grows in, hides with a particle burst, and reports back after the burst
 * ends. SetUp stores the panel's id and a hide callback. Show, or ShowDelayed after a countdown in
 * Update, switches Visuals on and tweens the scale up from zero height. Hide switches the visuals
 * off, plays effect and starts a timer, and Update calls onHide once that timer expires. If a
 * scr_button sits on the same object, pressing it hides the panel and raises onPressedHide.
 */
using System;
using UnityEngine;
using Rewired;

public class scr_instructionPanel: MonoBehaviour
{
	public GameObject Visuals;
	public ParticleSystem effect;
	
	private Transform transform;	
	private scr_button button;

	/// <summary>
	/// Only stored and handed back by GetID, which lets listeners such as onPressedHide handlers
	/// tell panels apart.
	/// </summary>
	private InstructionID id;	
	private float hideEffectTimer = 0f;
	private float startDelay = 0f;

	/// <summary>
	/// Full scale captured on first Initialize; Show tweens back to it and Hide collapses only its
	/// y to zero.
	/// </summary>
	private Vector3 startScale = Vector3.one;

	private bool hidden = true;
	private bool madeHideCallback = false;
	private bool isDelayed = false;

	/// <summary>
	/// Guards Initialize so Show and ShowDelayed can run it before Start without reading the
	/// already flattened scale as the full one.
	/// </summary>
	private bool haveInitialized;
	
	private System.Action<scr_instructionPanel> onHide;
	public event System.Action<scr_instructionPanel> onPressedHide;

	public void SetUp(InstructionID instructionID, System.Action<scr_instructionPanel> onInstructionHidden)
	{		
		id = instructionID;
		onHide = onInstructionHidden;
	}
	
	private void Initialize()
	{
		if(haveInitialized)
			return;
		
		haveInitialized = true;

		transform = GetComponent<Transform>();

		startScale = transform.localScale;

		transform.localScale = new Vector3(startScale.x, 0f, startScale.z);
		
		button = GetComponent<scr_button>();
		
		if(button != null)
		{
			button.onPressed += OnPanelPressed;
		}
	}
	
	void Start()
	{
		Initialize();
	}
	
	void OnPanelPressed(scr_button button)
	{
		// Presses on a hidden or still delayed panel are ignored, so onPressedHide fires only for
		// a visible panel.
		if(!hidden)
		{
			Hide();
			
			if(onPressedHide != null)
			{
				onPressedHide(this);
			}
		}
	}
	
	void Update ()
	{
		// A pending delayed show takes priority, so the hide callback timer does not count down in
		// the same frame.
		if(isDelayed)
		{
			startDelay -= Time.deltaTime;
			if(startDelay <= 0f)
				Show();
		}
		else if(hidden && !madeHideCallback)
		{			
			hideEffectTimer -= Time.deltaTime;
			if(hideEffectTimer <= 0f)
			{
				if(onHide != null)
				{
					onHide(this);
				}
				
				madeHideCallback = true;
			}
		}
	}
	
	public void Hide()
	{	
		// A pending delayed show is cancelled even when the panel is already hidden.
		if(isDelayed)
		{
			isDelayed = false;
			startDelay = 0f;
		}

		if(hidden)
			return;
		
		hidden = true;
		Visuals.SetActive(false);
		
		// Waits for the particle effect's main duration plus 0.1 s before Update reports the hide.
		hideEffectTimer = effect.main.duration + 0.1f;
		madeHideCallback = false;
		
		effect.Play();
		transform.localScale = new Vector3(startScale.x, 0f, startScale.z);
	}

	public void Show()
	{
		if(!hidden)
			return;

		Initialize();

		isDelayed = false;
		startDelay = 0f;
		
		hidden = false;
		
		Visuals.SetActive(true);
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", startScale, "time", 0.3f, "easeType", iTween.EaseType.easeOutBack));
	}

	public void ShowDelayed(float delay)
	{
		// Visible panels are left as they are; the countdown only starts from the hidden state.
		if(!hidden)
			return;

		Initialize();

		Visuals.SetActive(false);
		isDelayed = true;
		startDelay = delay;
	}
	
	public void SetLocation(Vector3 position, Vector3 euler)
	{
		transform.position = position;
		transform.eulerAngles = euler;
	}

	public InstructionID GetID()
	{
		return id;
	}
	
	public bool IsActive()
	{
		return !hidden;
	}
}
