// Stand-in for Unity's Canvas: draws no UI; keeps whether it is enabled and its sorting order.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
	}
}
