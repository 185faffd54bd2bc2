// Stand-in for Oculus Integration's OVRPlugin: the system's dominant hand (right).
public static class OVRPlugin
{
	public enum Handedness
	{
		LeftHanded = 1,
		RightHanded = 2
	}

	public static Handedness GetDominantHand()
	{
		return Handedness.RightHanded;
	}
}
