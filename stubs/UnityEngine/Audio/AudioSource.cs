// Stand-in for Unity's AudioSource: silent; keeps its settings, and isPlaying is true from Play/PlayDelayed/PlayOneShot until the clip's length has passed (unscaled time) unless it loops, is paused or stopped.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private float _volume = 1f, _pitch = 1f;
		private bool playing, paused;
		private float startTime, pausedElapsed, oneShotsEnd = -1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
		public float pitch { get { return _pitch; } set { _pitch = Mathf.Clamp(value, -3f, 3f); } }

		private bool Audible { get { return enabled && gameObject.activeInHierarchy; } }

		public bool isPlaying
		{
			get
			{
				if (!Audible)
					return false;
				if (Time.unscaledTime < oneShotsEnd)
					return true;
				if (!playing || paused)
					return false;
				// The end time ignores pitch, whereas in Unity a pitch of 2 ends a clip in half
				// its length.
				if (!loop && (clip == null || Time.unscaledTime >= startTime + clip.length))
					playing = false;
				return playing;
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			// This returns without a message, whereas Unity warns when asked to play a disabled
			// audio source.
			if (clip == null || !Audible)
				return;
			playing = true;
			paused = false;
			startTime = Time.unscaledTime + delay;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !Audible)
				return;
			oneShotsEnd = Mathf.Max(oneShotsEnd, Time.unscaledTime + clip.length);
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			oneShotsEnd = -1f;
		}

		public void Pause()
		{
			if (!playing || paused)
				return;
			paused = true;
			pausedElapsed = Time.unscaledTime - startTime;
		}

		public void UnPause()
		{
			if (!paused)
				return;
			paused = false;
			startTime = Time.unscaledTime - pausedElapsed;
		}
	}

	public class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
