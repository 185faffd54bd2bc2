// Stand-in for Unity's ParticleSystem: no particles; plays in game time (from Play, or from first being looked at if it plays on awake) until main.duration has passed unless it loops, or until Stop.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public class ParticleSystem : Component
	{
		private float duration = 1f;
		private bool loop, playOnAwake = true;
		private bool playing;
		private int startedFor;   // instance id of the system whose state this is (a copy starts afresh)
		private float startTime;

		public struct MainModule
		{
			private ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }

			public float duration { get { return system.duration; } set { system.duration = value; } }
			public bool loop { get { return system.loop; } set { system.loop = value; } }
			public bool playOnAwake { get { return system.playOnAwake; } set { system.playOnAwake = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }

		public bool isPlaying
		{
			get
			{
				WakeUp();
				if (playing && !loop && Time.time >= startTime + duration)
					playing = false;
				return playing;
			}
		}

		private void WakeUp()
		{
			if (startedFor == GetInstanceID())
				return;
			startedFor = GetInstanceID();
			playing = playOnAwake && gameObject.activeInHierarchy;
			startTime = Time.time;
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.WakeUp();
				if (!system.isPlaying)
				{
					system.playing = true;
					system.startTime = Time.time;
				}
			}
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.WakeUp();
				system.playing = false;
			}
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
