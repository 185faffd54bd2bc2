using UnityEngine;

//Where saved photos go: the game's data folder.
public static class SaveGameLocation
{
	public static string getSaveGameDirectory()
	{
		return Application.persistentDataPath;
	}
}
