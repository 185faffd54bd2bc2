// Stand-in for Unity's Mesh and MeshFilter: a mesh is its bounds and number of sub-meshes; the filter holds the mesh it shows.
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
		public int subMeshCount { get; set; } = 1;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
}
