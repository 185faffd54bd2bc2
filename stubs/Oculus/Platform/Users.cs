// Stand-in for Oculus Platform's Users (Oculus.Platform): the logged-in user is the local account.
using System;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
	public static class Users
	{
		public static Request<User> GetLoggedInUser()
		{
			if (!Core.CheckInitialized())
				return null;
			return new Request<User>(new Message<User>(new User(Environment.UserName), null));
		}
	}
}
