// Stand-in for Unity's Collision: the argument of OnCollisionEnter (never raised: there is no physics simulation).
namespace UnityEngine
{
	public class Collision
	{
	}
}
