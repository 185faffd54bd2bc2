// Stand-in for Oculus Platform's Models.PlatformInitialize and PlatformInitializeResult: the outcome of initialising.
namespace Oculus.Platform.Models
{
	public class PlatformInitialize
	{
		public readonly PlatformInitializeResult Result;

		public PlatformInitialize(PlatformInitializeResult result)
		{
			Result = result;
		}
	}
}

namespace Oculus.Platform
{
	public enum PlatformInitializeResult
	{
		Success = 0
	}
}
