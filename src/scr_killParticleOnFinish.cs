/*
 * Destroys its GameObject once the attached ParticleSystem has stopped playing.
 */
using UnityEngine;

class scr_killParticleOnFinish : MonoBehaviour 
{
	ParticleSystem particle;

	void Start ()
	{
		particle = GetComponent<ParticleSystem>();
	}

	void Update () 
	{
		if(!particle.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
