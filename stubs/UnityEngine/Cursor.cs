// Stand-in for Unity's Cursor: the mouse cursor's visibility is kept.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
