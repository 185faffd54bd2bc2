using UnityEngine;

namespace Assets.Scripts.Multiplayer
{
	/// <summary>
	/// Plays one random shot sound and shows the flash mesh only until flashTime, then destroys
	/// itself at lifeTime.
	/// </summary>
	class scr_muzzleFlare : scr_baseEffect 
	{
		public AudioClip[] sndClips;
		
		private Transform transform;
		private float lifeTimer;
		public float lifeTime = 1;
		public float flashTime = 0.15f;
		
		void Start()
		{
			//Cache the transform
			transform = GetComponent<Transform>();
			
			//play a random gun sound
			AudioSource audios = GetComponent<AudioSource>();
			// sndClips must hold at least one clip, because an integer Random.Range excludes its
			// upper bound and (0,0) yields index 0.
			audios.clip = sndClips[Random.Range(0,sndClips.Length)];
			// Shifts the pitch by up to 0.111 either way around the value set on the AudioSource.
			audios.pitch += Random.Range(-0.111f,0.111f); //a little variance
			audios.Play();
			
			//Keep only the rotation around the z axis.
			Vector3 angle = transform.eulerAngles;
			angle.x = angle.y = 0;
			transform.eulerAngles = angle;
		}
		
		void Update()
		{
			//update the lifeTimer
			lifeTimer += Time.deltaTime;
			
			//check if it needs to be destroyed
			if(lifeTimer>=lifeTime) 
			{
				Destroy(this.gameObject);
			}
			
			//Only show the actual mesh for a small period of the time.
			if(lifeTimer >= flashTime)
			{
				// Hides only the renderer, so the sound keeps playing until lifeTime.
				MeshRenderer meshR = GetComponent<MeshRenderer>();
				if(meshR != null)
				{
					meshR.enabled = false;
				}
			}
		}
	}
}
