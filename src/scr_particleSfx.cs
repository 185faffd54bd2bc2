using UnityEngine;

/// <summary>
/// Plays one random clip once. Without clips, or when used as a mirror, it removes only this
/// component, not the GameObject.
/// </summary>
public class scr_particleSfx : MonoBehaviour {
	public bool isMirror;
	public AudioClip[] audioClips; //The sound source, at the moment it's to be used a single audioclip for each particle particleEmitter
	private AudioSource audios;
	[Range(0,1)]
	public float volume = 1; //The volume of the sound, default on.
	[Range(0,2)]
	public float minPitch = 1;
	[Range(0,2)]
	public float maxPitch = 1;
	// Use this for initialization
	void Start () {
		
		if (audioClips != null && audioClips.Length > 0 && isMirror == false) {
			//init the sound
			//create the new AudioSource component
			audios = gameObject.AddComponent<AudioSource>();
			
			// scr_soundhandlerMP.Instance must already exist when this Start runs.
			audios.outputAudioMixerGroup = scr_soundhandlerMP.Instance.mixerSFX;
			
			//Fetch a random audio clip from the set of desired clips.
			int clipIndex;
			clipIndex = UnityEngine.Random.Range(0,audioClips.Length);
			
			audios.clip = audioClips[clipIndex];
			audios.volume = volume;
			// With minPitch equal to maxPitch the pitch is fixed; the float Random.Range includes
			// both ends.
			audios.pitch = UnityEngine.Random.Range(minPitch,maxPitch);
			audios.Play();
		} else {
			Destroy(this);
		}
	}
}
