// Stand-in for Oculus Platform's Models.User: a user's Oculus name.
namespace Oculus.Platform.Models
{
	public class User
	{
		public readonly string OculusID;

		public User(string oculusID)
		{
			OculusID = oculusID;
		}
	}
}
