// Stand-in for Unity's Sprite: an image asset; nothing here draws it.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
