// Stand-in for Unity's Texture, Texture2D and RenderTexture: pixels in memory (row 0 at the bottom); Texture2D encodes real JPEG files.
using System;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		internal int w, h;
		internal Color[] pixels = new Color[0];

		public int width { get { return w; } }
		public int height { get { return h; } }

		internal void Resize(int width, int height)
		{
			w = Math.Max(width, 0);
			h = Math.Max(height, 0);
			pixels = new Color[w * h];
		}

		internal Color Pixel(int x, int y)
		{
			if (w == 0 || h == 0)
				return Color.clear;
			return pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];
		}

		// Copies another picture over this one, scaled to fit (nearest pixel).
		internal void CopyScaled(Texture source)
		{
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					pixels[y * w + x] = source.Pixel(x * source.w / Math.Max(w, 1), y * source.h / Math.Max(h, 1));
		}

		internal void Fill(Color color)
		{
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = color;
		}
	}

	public class Texture2D : Texture
	{
		private Texture2D() { }   // a blank placeholder (Resources): no pixels

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			Resize(width, height);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h)
				pixels[y * w + x] = color;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		public void Apply() { }

		// Copies the rectangle of the active render texture (RenderTexture.active) into this picture at destX, destY.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Texture from = RenderTexture.active;
			if ((object)from == null) return;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, from.Pixel((int)source.x + x, (int)source.y + y));
		}

		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality) { return ImageCodecs.EncodeJpg(pixels, w, h, quality); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public int depth { get; set; }

		private RenderTexture() { }   // a blank placeholder (Resources): no pixels

		public RenderTexture(int width, int height, int depth)
		{
			this.depth = depth;
			Resize(width, height);
		}

		public bool Create() { return true; }
	}
}
