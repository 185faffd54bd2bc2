// Stand-in for Oculus Integration's OVRManager: the headset manager of the camera rig (created on first use if the scene has none), its settings and its display.
using UnityEngine;

public class OVRManager : MonoBehaviour
{
	static OVRManager s_instance;
	static OVRDisplay s_display;

	public static OVRManager instance
	{
		get
		{
			// Oculus gives null; this stub creates one.
			if (s_instance == null)
				s_instance = new GameObject("OVRManager").AddComponent<OVRManager>();
			return s_instance;
		}
	}

	public static OVRDisplay display
	{
		get
		{
			if (s_display == null)
				s_display = new OVRDisplay();
			return s_display;
		}
	}

	public static int cpuLevel { get; set; }
	public static int gpuLevel { get; set; }

	public bool chromatic { get; set; }

	void Awake()
	{
		if (s_instance == null)
			s_instance = this;
	}
}
