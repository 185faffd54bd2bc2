// Stand-in for Oculus Integration's OVRScreenFade (the game's version with StartFadeIn/StartFadeOut and a finished callback): fades its alpha (0 clear, 1 black) over fadeTime seconds of game time, then calls back.
using System;
using System.Collections;
using UnityEngine;

public class OVRScreenFade : MonoBehaviour
{
	public float fadeTime = 2.0f;

	// 0 = clear, 1 = fully faded
	public float currentAlpha { get; private set; }

	// from fully faded to clear
	public void StartFadeIn(Action onFinished = null)
	{
		StartCoroutine(Fade(1f, 0f, onFinished));
	}

	// from clear to fully faded
	public void StartFadeOut(Action onFinished = null)
	{
		StartCoroutine(Fade(0f, 1f, onFinished));
	}

	IEnumerator Fade(float startAlpha, float endAlpha, Action onFinished)
	{
		float elapsedTime = 0f;
		currentAlpha = startAlpha;
		while (elapsedTime < fadeTime)
		{
			yield return null;
			elapsedTime += Time.deltaTime;
			currentAlpha = Mathf.Lerp(startAlpha, endAlpha, Mathf.Clamp01(elapsedTime / fadeTime));
		}
		currentAlpha = endAlpha;
		if (onFinished != null)
			onFinished();
	}
}
