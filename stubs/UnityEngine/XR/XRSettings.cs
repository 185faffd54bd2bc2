// Stand-in for Unity's UnityEngine.XR.XRSettings: keeps the settings the game sets.
namespace UnityEngine.XR
{
	public static class XRSettings
	{
		public static float eyeTextureResolutionScale { get; set; } = 1f;
		public static bool showDeviceView { get; set; } = true;
	}
}
