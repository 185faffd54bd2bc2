// Stand-in for Unity's QualitySettings: the chosen quality level is kept.
namespace UnityEngine
{
	public static class QualitySettings
	{
		static int s_Level;

		public static void SetQualityLevel(int index) { s_Level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
	}
}
