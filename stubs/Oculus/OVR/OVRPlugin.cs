// Stand-in for Oculus Integration's OVRPlugin: the system's dominant hand (right unless a typed command sets it).
public static class OVRPlugin
{
	public enum Handedness
	{
		Unsupported = 0,
		LeftHanded = 1,
		RightHanded = 2
	}

	static Handedness dominantHand = Handedness.RightHanded;

	public static Handedness GetDominantHand()
	{
		return dominantHand;
	}

	// Stand-in only: the dominant hand the system reports.
	public static void SetDominantHand(Handedness hand)
	{
		dominantHand = hand;
	}
}
