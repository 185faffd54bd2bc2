// Stand-in for Unity's UnityEngine.XR.XRDevice: no headset here; keeps the wearer's presence that the start program sets.
namespace UnityEngine.XR
{
	public enum TrackingSpaceType { Stationary, RoomScale }

	public enum UserPresenceState { NotPresent = 0, Present = 1, Unknown = 2 }

	public static class XRDevice
	{
		public static UserPresenceState userPresence { get; private set; } = UserPresenceState.Present;

		public static bool SetTrackingSpaceType(TrackingSpaceType type) { return true; }

		// Stand-in only: puts the headset on (Present) or takes it off (NotPresent).
		public static void SetUserPresence(UserPresenceState state) { userPresence = state; }
	}
}
