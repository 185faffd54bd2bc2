// Stand-in for Oculus Integration's OVRDisplay: the headset display; with no tracked headset, recentring counts how often the pose was reset.
public class OVRDisplay
{
	public int recenterCount { get; private set; }

	public void RecenterPose()
	{
		recenterCount++;
	}
}
