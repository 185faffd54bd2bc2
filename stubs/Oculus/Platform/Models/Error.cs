// Stand-in for Oculus Platform's Models.Error: what went wrong with a request.
namespace Oculus.Platform.Models
{
	public class Error
	{
		public readonly string Message;

		public Error(string message)
		{
			Message = message;
		}
	}
}
