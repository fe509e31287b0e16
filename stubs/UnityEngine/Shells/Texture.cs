// Stand-in for UnityEngine textures (Texture, Texture2D, RenderTexture): working replacement for pixels and EncodeToPNG (an RGBA PNG written by StbImageWriteSharp); reading the screen gives a blank screen.
using System;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Texture2D : Texture
	{
		public readonly TextureFormat format;
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Fix(new Color(1, 1, 1, 1));
		}

		Color Fix(Color c) => format == TextureFormat.RGB24 ? new Color(c.r, c.g, c.b, 1) : c;

		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = Fix(c); }
		public void Apply() { }

		// Nothing is drawn, so the screen (or active render texture) reads as cleared.
		public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
		}

		// Unity's rows run bottom-up (GetPixel(0,0) is the bottom-left); a PNG's run top-down: the pixel index of a PNG's i-th pixel.
		static int FromTop(int i, int w, int h) => (h - 1 - i / w) * w + i % w;

		public byte[] EncodeToPNG()
		{
			var rgba = new byte[width * height * 4];
			int at = 0;
			for (int i = 0; i < pixels.Length; i++)
			{
				Color c = pixels[FromTop(i, width, height)];
				foreach (float f in new[] { c.r, c.g, c.b, c.a }) rgba[at++] = (byte)Math.Round(Mathf.Clamp01(f) * 255);
			}
			var png = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}

		internal static Texture2D Decode(byte[] bytes)
		{
			var img = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			var t = new Texture2D(img.Width, img.Height);
			for (int i = 0; i < t.pixels.Length; i++)
				t.pixels[FromTop(i, img.Width, img.Height)] = new Color32(img.Data[i * 4], img.Data[i * 4 + 1], img.Data[i * 4 + 2], img.Data[i * 4 + 3]);
			return t;
		}
	}
}
