using UnityEngine;

//The camera that makes the pictures to share: a picture of what it sees, and a photo framed as a polaroid
//(white for a word guessed, gold for a gold word, grey for a word not guessed) to save or tweet.
[RequireComponent(typeof(Camera))]
public class scr_shareScreenshotHandler : MonoBehaviour
{
	public Color frameEasy = Color.white;
	public Color frameHard = new Color(1f, 0.8f, 0.2f);
	public Color frameFail = new Color(0.5f, 0.5f, 0.5f);

	//Frame around the photo, in parts of the photo's width. The bottom is wider, where the word is written.
	public float border = 0.06f;
	public float borderBottom = 0.25f;

	public Texture2D GetPhoto(int width, int height)
	{
		return Render(GetComponent<Camera>(), width, height);
	}

	//Renders the camera into a render texture and reads it back.
	public static Texture2D Render(Camera photoCamera, int width, int height)
	{
		RenderTexture renderTexture = new RenderTexture(width, height, 24);
		photoCamera.targetTexture = renderTexture;
		photoCamera.Render();

		RenderTexture.active = renderTexture;
		Texture2D photo = new Texture2D(width, height, TextureFormat.RGB24, false);
		photo.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		photo.Apply();

		photoCamera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(renderTexture);

		return photo;
	}

	public Texture2D GetSavePhoto(string word, Texture2D photo, bool correct, bool difficult)
	{
		return FramePhoto(photo, correct, difficult);
	}

	public Texture2D GetTweetPhoto(string word, Texture2D photo, bool correct, bool difficult)
	{
		return FramePhoto(photo, correct, difficult);
	}

	Texture2D FramePhoto(Texture2D photo, bool correct, bool difficult)
	{
		Color frame = frameEasy;
		if (!correct)
			frame = frameFail;
		else if (difficult)
			frame = frameHard;

		int side = Mathf.RoundToInt(photo.width * border);
		int bottom = Mathf.RoundToInt(photo.width * borderBottom);
		int width = photo.width + side * 2;
		int height = photo.height + side + bottom;

		Color[] source = photo.GetPixels();
		Color[] pixels = new Color[width * height];

		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				int px = x - side;
				int py = y - bottom;

				if (px >= 0 && px < photo.width && py >= 0 && py < photo.height)
					pixels[y * width + x] = source[py * photo.width + px];
				else
					pixels[y * width + x] = frame;
			}
		}

		Texture2D framed = new Texture2D(width, height);
		framed.SetPixels(pixels);
		framed.Apply();

		return framed;
	}
}
