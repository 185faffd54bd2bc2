// Stand-in for Unity's UNet method attributes [Server] and [Command]: markers only; the method runs where it is called.
using System;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Method)]
	public class ServerAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute { }
}
