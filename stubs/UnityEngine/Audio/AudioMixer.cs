// Stand-in for Unity's UnityEngine.Audio mixer assets: AudioMixer keeps its exposed parameters, a snapshot remembers being transitioned to, a group is a routing target.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
	}

	public class AudioMixerGroup : Object
	{
	}

	public class AudioMixerSnapshot : Object
	{
		// Stand-in only: the snapshot most recently transitioned to.
		public static AudioMixerSnapshot current { get; private set; }

		public void TransitionTo(float timeToReach) { current = this; }
	}
}
