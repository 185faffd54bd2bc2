// Stand-in for Unity's Camera: draws nothing; keeps its settings, and rendering fills its target texture with its background colour.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public RenderTexture targetTexture { get; set; }

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
					if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
						return camera;
				return null;
			}
		}

		public void Render()
		{
			if ((object)targetTexture != null)
				targetTexture.Fill(backgroundColor);
		}
	}

	public static class Graphics
	{
		// Copies the source picture into the destination (scaled to fit); the material's shader is not run. A null destination is the screen.
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			if ((object)dest != null)
				dest.CopyScaled(source);
		}
	}

	public static class ScreenCapture
	{
		// Writes a real PNG file of the screen (Screen.width x Screen.height times superSize), which shows the main camera's background.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			Texture picture = Screenshot(superSize);
			System.IO.File.WriteAllBytes(filename, ImageCodecs.EncodePng(picture.pixels, picture.width, picture.height));
		}

		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }

		internal static Texture Screenshot(int superSize)
		{
			superSize = System.Math.Max(superSize, 1);
			Texture2D picture = new Texture2D(Screen.width * superSize, Screen.height * superSize);
			Camera camera = Camera.main;
			picture.Fill((object)camera != null ? camera.backgroundColor : Color.black);
			return picture;
		}
	}
}
