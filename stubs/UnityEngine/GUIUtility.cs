// Stand-in for Unity's GUIUtility: the system copy buffer (the clipboard) kept in memory.
namespace UnityEngine
{
	public class GUIUtility
	{
		static string s_CopyBuffer = string.Empty;

		public static string systemCopyBuffer { get { return s_CopyBuffer; } set { s_CopyBuffer = value ?? string.Empty; } }
	}
}
