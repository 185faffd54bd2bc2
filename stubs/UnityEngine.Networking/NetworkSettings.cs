// Stand-in for Unity's UNet inspector defaults: the ports are settings of this machine (environment
// PUPPETFEVER_PORT and PUPPETFEVER_DISCOVERY_PORT), so that several games can run side by side.
using System;

namespace UnityEngine.Networking
{
	internal static class NetworkSettings
	{
		internal static int Port(string variable, int fallback)
		{
			int port;
			return int.TryParse(Environment.GetEnvironmentVariable(variable), out port) ? port : fallback;
		}
	}
}
