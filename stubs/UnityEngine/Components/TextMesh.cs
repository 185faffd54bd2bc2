// Stand-in for Unity's TextMesh: shows nothing; keeps its text.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
