/*
 * Shows and hides a prompt panel over a fading backdrop using coroutines and DOTween. Activate and
 * DeActivate share isActive and isTransitioning: a deactivation requested during activation is
 * dropped, or queued when asked and run once activation ends. Each deactivation finishes by
 * disabling the whole object, and Activate enables it again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class scr_serverListPrompt : MonoBehaviour
{

	public RectTransform prompt;
	public Image fade;

	private bool isActive = false;
	private bool deactivateQueued = false;
	private bool isTransitioning = false;
	private Vector3 startScale = Vector3.one;

	private void Start()
	{
		prompt.gameObject.SetActive(false);
		// Kept so the scale can be restored after the hide animation shrinks the prompt to zero.
		startScale = prompt.localScale;
	}

	public void Activate (float delay = 0f)
	{
		// Ignored while a hide animation is still running.
		if(isTransitioning && !isActive)
			return;

		// The object has to be active before StartCoroutine can run on it.
		gameObject.SetActive(true);

		deactivateQueued = false;
		isActive = true;
		StartCoroutine(DoActivating(delay));
	}

	private IEnumerator DoActivating (float delay)
	{
		isTransitioning = true;
		yield return new WaitForSeconds(delay);
		fade.DOFade(0.9f, 0.5f);
		yield return new WaitForSeconds(0.3f);
		prompt.gameObject.SetActive(true);

		prompt.localScale = startScale;
		prompt.anchoredPosition = new Vector3(0, 50, 0);
		// DOTween reads the default ease when a tween is created, so OutBack applies only to this
		// move; the reset affects tweens created afterwards.
		DOTween.defaultEaseType = Ease.OutBack;
		prompt.DOAnchorPosY(0, 0.5f);
		DOTween.defaultEaseType = Ease.InOutQuad;
		yield return new WaitForSeconds(0.5f);

		isTransitioning = false;
		if(deactivateQueued)
			DeActivate(false);
	}

	public void DeActivate (bool queue)
	{
		// During activation, the request is dropped unless queue is true.
		if(isTransitioning && isActive)
		{
			if(queue)
				deactivateQueued = true;
			return;
		}

		isActive = false;
		StartCoroutine(DoDeActivating());
	}

	private IEnumerator DoDeActivating ()
	{
		isTransitioning = true;
		prompt.anchoredPosition = new Vector3(0, 50, 0);
		prompt.DOScale(new Vector3(0, 0, 1f), 0.3f);
		yield return new WaitForSeconds(0.2f);
		fade.DOFade(0.9f, 0.3f);
		yield return new WaitForSeconds(0.3f);
		prompt.gameObject.SetActive(false);
		prompt.localScale = startScale;

		isTransitioning = false;
		gameObject.SetActive(false);
	}
}
