// Stand-in for Oculus Platform's Core (Oculus.Platform): initialising succeeds locally; there is no platform service behind it.
using Oculus.Platform.Models;
using UnityEngine;

namespace Oculus.Platform
{
	public static class Core
	{
		internal const string PlatformUninitializedError = "This function requires an initialized Oculus Platform. Run Oculus.Platform.Core.[Initialize|AsyncInitialize] and try again.";

		static bool isInitialized;

		public static bool IsInitialized()
		{
			return isInitialized;
		}

		public static Request<PlatformInitialize> AsyncInitialize(string appId = null)
		{
			isInitialized = true;
			return new Request<PlatformInitialize>(new Message<PlatformInitialize>(new PlatformInitialize(PlatformInitializeResult.Success), null), true);
		}

		// Like the SDK's calls: without initialisation a request is an error in the log and no request at all.
		internal static bool CheckInitialized()
		{
			if (isInitialized)
				return true;
			Debug.LogError(PlatformUninitializedError);
			return false;
		}
	}
}
