// Stand-in for Unity's Rigidbody: no simulation; MovePosition moves the object, isKinematic is kept.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }

		public void MovePosition(Vector3 position) { transform.position = position; }
	}
}
