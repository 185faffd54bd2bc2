using System.Collections.Generic;
using UnityEngine;

//Takes a photo of the stage at the end of each word: the intermission shows the photos of the round, the gallery all of them.
//The photo is what its camera sees.
[RequireComponent(typeof(Camera))]
public class scr_screenshotHandler : MonoBehaviour
{
	public class Photo
	{
		public string word;
		public Texture2D texture;
		public bool wasCorrect;
		public bool wasDifficult;
		public int master;
		public int guesser;
	}

	public int photoWidth = 512;
	public int photoHeight = 512;

	private List<Photo> allPhotos = new List<Photo>();
	private List<Photo> intermissionPhotos = new List<Photo>();

	public void TakePhoto(string word, int masterIndex, int guesserIndex, bool correct, bool difficult)
	{
		Photo photo = new Photo();
		photo.word = word;
		photo.texture = scr_shareScreenshotHandler.Render(GetComponent<Camera>(), photoWidth, photoHeight);
		photo.wasCorrect = correct;
		photo.wasDifficult = difficult;
		photo.master = masterIndex;
		photo.guesser = guesserIndex;

		allPhotos.Add(photo);
		intermissionPhotos.Add(photo);
	}

	public Photo[] GetAllPhotos()
	{
		return allPhotos.ToArray();
	}

	public Photo[] GetIntermissionPhotos()
	{
		return intermissionPhotos.ToArray();
	}

	public void ClearIntermissionPhotos()
	{
		intermissionPhotos.Clear();
	}
}
