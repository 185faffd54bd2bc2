using System.IO;
using UnityEngine;

//Where saved photos go: the game's data folder. It ends with a separator, so what the callers add after it stays inside the folder.
public static class SaveGameLocation
{
	public static string getSaveGameDirectory()
	{
		return Application.persistentDataPath + Path.DirectorySeparatorChar;
	}
}
