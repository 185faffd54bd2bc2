// Stand-in for Unity's BoxCollider: a box (center, size) in the object's local space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = size;
			return true;
		}
	}
}
