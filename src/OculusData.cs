using Oculus.Platform.Models;

//The Oculus user that is logged in, kept from the start scene for the rest of the game.
public class OculusData
{
	private static OculusData instance;

	public static OculusData Instance
	{
		get
		{
			if (instance == null)
				instance = new OculusData();

			return instance;
		}
	}

	private User user;

	public void SetUserData(User theUser)
	{
		user = theUser;
	}

	public bool HaveUserData()
	{
		return user != null;
	}

	public string GetUsername()
	{
		if (user == null)
			return string.Empty;

		return user.OculusID;
	}
}
