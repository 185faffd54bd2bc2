// Stand-in for Unity's Light: lights nothing; can be switched on and off.
namespace UnityEngine
{
	public class Light : Behaviour
	{
	}
}
