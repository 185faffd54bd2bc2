// Stand-in for Unity's MeshCollider: the box around its mesh's bounds.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override bool LocalBox(out Vector3 c, out Vector3 s)
		{
			c = Vector3.zero;
			s = Vector3.zero;
			if (sharedMesh == null) return false;
			Bounds b = sharedMesh.bounds;
			c = b.center;
			s = b.size;
			return true;
		}
	}
}
