/*
 * Runs a staged effect: ActivateEffect restarts the music, calls TimeRunningOut and starts the
 * first smoke, and GoToSecondGear adds the kettle sound and the second smoke. Pause, Resume and
 * Stop act on that state. isActive gates every step except PlayExplode, so these calls do nothing
 * before activation or after StopEffect.
 */
using UnityEngine;

public class scr_fever_effect : MonoBehaviour
{
	public ParticleSystem[] firstStepSmoke;
	public ParticleSystem[] secondStepSmoke;
	public ParticleSystem[] cardBurnUpParticles;

	public AudioSource sourceMusic;
	public AudioSource sourceKettle;
	public AudioSource sourceExplode;

	private bool isActive;

	public void ActivateEffect()
	{
		if (isActive) return;

		isActive = true;

		// Stop before Play restarts the clip from its start.
		sourceMusic.Stop();
		sourceMusic.Play();
		scr_soundhandlerMP.Instance.TimeRunningOut();

		for (int i = 0; i < firstStepSmoke.Length; i++)
		{
			firstStepSmoke[i].Play();
		}
	}

	public void GoToSecondGear()
	{
		if (!isActive) return;

		sourceKettle.Stop();
		sourceKettle.Play();

		for (int i = 0; i < secondStepSmoke.Length; i++)
		{
			secondStepSmoke[i].Play();
		}
	}

	public void PauseEffect()
	{
		if (!isActive) return;

		sourceMusic.Pause();
		sourceKettle.Pause();
	}

	public void ResumeEffect()
	{
		if (!isActive) return;

		sourceMusic.UnPause();
		sourceKettle.UnPause();
	}

	public void StopEffect()
	{
		if (!isActive) return;

		// Only the smoke is stopped; the audio sources keep their state.
		isActive = false;

		for (int i = 0; i < firstStepSmoke.Length; i++)
		{
			firstStepSmoke[i].Stop();
		}

		for (int i = 0; i < secondStepSmoke.Length; i++)
		{
			secondStepSmoke[i].Stop();
		}
	}

	//The exploding sound in the machine
	public void PlayExplode()
	{
		sourceExplode.Play();
		for (int i = 0; i < cardBurnUpParticles.Length; i++)
		{
			cardBurnUpParticles[i].Play();
		}
	}
}
