// Stand-in for the Highlighting System's Highlighter (HighlightingSystem): keeps whether the object is highlighted, in which colour, and its occluder and see-through settings; nothing is drawn.
using UnityEngine;

namespace HighlightingSystem
{
	public class Highlighter : MonoBehaviour
	{
		public bool seeThrough = true;

		public bool highlighted { get; private set; }
		public Color highlightColor { get; private set; }
		public bool occluder { get; private set; }

		public void On(Color color)
		{
			highlighted = true;
			highlightColor = color;
		}

		public void Off()
		{
			highlighted = false;
		}

		public void OccluderOn()
		{
			occluder = true;
		}
	}
}
