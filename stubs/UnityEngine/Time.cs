// Stand-in for Unity's Time: game time advanced by EngineLoop, one fixed 1/60 s step a frame scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameStep = 1f / 60f;
		internal static float s_Time;
		internal static double s_TimeExact;     // summed in double so long runs do not drift
		internal static double s_UnscaledExact;
		internal static float s_DeltaTime;
		internal static float s_UnscaledTime;
		internal static int s_FrameCount;
		internal static float s_TimeScale = 1f;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}
	}
}
