// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and TextureFormat (Unity engine): pixel holders that draw nothing.
using System;
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int _width;
		internal int _height;
		public virtual int width { get { return _width; } set { _width = value; } }
		public virtual int height { get { return _height; } set { _height = value; } }
	}
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public class Texture2D : Texture
	{
		byte[] _encoded;
		Color[] _pixels;
		public Texture2D(int width, int height) { _width = width; _height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		// The screen holds no pixels: reading it keeps the texture as it was.
		public void ReadPixels(Rect source, int destX, int destY) { }
		Color[] Pixels { get { return _pixels ?? (_pixels = new Color[_width * _height]); } }
		public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++) Array.Copy(Pixels, (y + row) * _width + x, block, row * blockWidth, blockWidth);
			return block;
		}
		public void Apply() { }
		public byte[] EncodeToPNG() { return _encoded ?? new byte[0]; }
		// Keeps the bytes; the size is read from a PNG header when there is one.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			_encoded = data;
			if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				_width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				_height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
				_pixels = null;
			}
			return true;
		}
	}
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { _width = width; _height = height; }
	}
}
