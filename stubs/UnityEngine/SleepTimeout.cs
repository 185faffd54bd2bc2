// Stand-in for Unity's SleepTimeout: values for Screen.sleepTimeout.
namespace UnityEngine
{
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
