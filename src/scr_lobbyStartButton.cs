/*
 * Controls a lobby start button that begins with its collider off. MarkEnoughPlayers shows the
 * active graphic with an intro tween and enables clicks, and MarkNotEnoughPlayers shrinks it away.
 * Hover feedback is suppressed while there are too few players, after the press and during the
 * intro. A press with too few players shakes the button; with enough players, the first press that
 * has a listener raises onPressed once. iTween calls FinishedIntroAnimation and
 * FinishedHideAnimation back by name.
 */
using System;
using UnityEngine;

public class scr_lobbyStartButton : MonoBehaviour
{
	public event Action onPressed;
	public GameObject activeBtn;
	public ParticleSystem pressEffect;

	private Collider collider;
	private scr_button button;
	private bool haveEnoughPlayers;
	private bool isHovering;

	private bool hasPressed;
	private Vector3 startScale = Vector3.one;
	private Vector3 activeBtnStartEuler = Vector3.zero;
	private Vector3 activeBtnStartScale = Vector3.one;
	private AudioSource audiosource;
	private scr_multiplayer multiplayer;
	private bool doingIntroAnimation;

	void Start ()
	{
		multiplayer = FindObjectOfType<scr_multiplayer>();

		audiosource = GetComponent<AudioSource>();
		collider = GetComponent<Collider>();
		button = GetComponent<scr_button>();
		button.onHoverEnter += OnHoverEnter;
		button.onHoverLeave += OnHoverLeave;
		button.onPressed += OnButtonPressed;
		startScale = transform.localScale;
		activeBtnStartScale = activeBtn.transform.localScale;
		activeBtnStartEuler = activeBtn.transform.eulerAngles;

		// Clicks stay off until MarkEnoughPlayers.
		collider.enabled = false;
	}

	void OnHoverEnter(scr_button button)
	{
		isHovering = true;
		if (!haveEnoughPlayers || hasPressed || doingIntroAnimation) return;

		if (!audiosource.isPlaying)
			audiosource.Play();
		scr_soundhandlerMP.Instance.sndHoverStartGame.Play();
		iTween.Stop(gameObject);
		// Grows x and y by 0.1 from the scale recorded in Start.
		iTween.ScaleTo(gameObject, iTween.Hash("scale", startScale + new Vector3(0.1f, 0.1f, 0f), "time", 0.2f));
	}

	void OnHoverLeave(scr_button button)
	{
		isHovering = false;
		if (!haveEnoughPlayers || hasPressed || doingIntroAnimation) return;

		if (audiosource.isPlaying)
			audiosource.Stop();
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", startScale, "time", 0.2f));
	}

	void OnButtonPressed(scr_button button)
	{
		if (!haveEnoughPlayers)
		{
			// The error sound plays only when no iTween is on the object, so repeated presses
			// during a shake don't stack sounds.
			if (GetComponent<iTween>() == null)
			{
				scr_soundhandlerMP.Instance.sndError[0].Play();
			}
			iTween.ShakeRotation(gameObject, iTween.Hash("z", 3, "time", 0.3f));
			return;
		}
		// hasPressed makes this fire once; with no listener the press is ignored and can be made
		// again.
		if (onPressed != null && !hasPressed)
		{
			hasPressed = true;
			scr_soundhandlerMP.Instance.sndStartGame.Play();
			activeBtn.SetActive(false);
			Instantiate(pressEffect, transform.position, Quaternion.identity);
			onPressed();
		}
	}

	public void MarkEnoughPlayers()
	{
		if (!haveEnoughPlayers)
		{
			haveEnoughPlayers = true;
			activeBtn.SetActive(true);
			collider.enabled = true;
			doingIntroAnimation = true;
			// Resetting the transform undoes any hide tween stopped part-way, so the intro starts
			// from the stored rotation and scale.
			iTween.Stop(activeBtn);
			activeBtn.transform.eulerAngles = activeBtnStartEuler;
			activeBtn.transform.localScale = activeBtnStartScale;
			iTween.RotateBy(activeBtn, iTween.Hash("x", 1, "time", 0.5f, "easetype", iTween.EaseType.easeInSine));
			// The oncomplete value must match the FinishedIntroAnimation method name, since iTween
			// calls it by name.
			iTween.ScaleFrom(activeBtn, iTween.Hash("scale", Vector3.zero, "time", 0.6f, "delay", 0f, "easetype", iTween.EaseType.easeOutBack, "oncompletetarget", gameObject, "oncomplete", "FinishedIntroAnimation"));
		}
	}

	public void MarkNotEnoughPlayers()
	{
		if (haveEnoughPlayers)
		{
			haveEnoughPlayers = false;
			collider.enabled = false;
			iTween.Stop(activeBtn);
			iTween.ScaleTo(activeBtn, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "delay", 0f, "easetype", iTween.EaseType.easeInBack, "oncompletetarget", gameObject, "oncomplete", "FinishedHideAnimation"));
		}
	}

	void FinishedIntroAnimation()
	{
		// Applies the hover growth that was skipped while the intro ran.
		doingIntroAnimation = false;
		if (isHovering)
		{
			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1f), "time", 0.2f));
		}
	}

	void FinishedHideAnimation()
	{
		activeBtn.SetActive(false);
		// Restoring the scale lets the next intro's ScaleFrom end at full size.
		activeBtn.transform.localScale = activeBtnStartScale;
	}

	public bool IsMarkedForEnoughPlayers()
	{
		return haveEnoughPlayers;
	}
}
