// Stand-in for Oculus Platform's Entitlements (Oculus.Platform): there is no licence server, so the entitlement check always answers an error.
using Oculus.Platform.Models;

namespace Oculus.Platform
{
	public static class Entitlements
	{
		public static Request IsUserEntitledToApplication()
		{
			if (!Core.CheckInitialized())
				return null;
			return new Request(new Message(new Error("The user's entitlement to this application cannot be verified: no Oculus licence server is reachable.")));
		}
	}
}
