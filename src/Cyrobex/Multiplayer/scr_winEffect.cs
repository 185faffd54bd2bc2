/*
 * Starts every assigned particle system and turns the light on, a single time per component,
 * because nothing here clears isPlaying.
 */
using UnityEngine;

namespace Cyrobex.Multiplayer {
	class scr_winEffect : MonoBehaviour {
		public ParticleSystem[] particles;
		public Light light;
		private bool isPlaying = false;

		public void PlayEffect() {
			if (isPlaying) return;

			for (int i = 0; i < particles.Length; i++) {
				particles[i].Play();
			}

			light.enabled = true;
			isPlaying = true;
		}
	}
}
