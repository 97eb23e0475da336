// Stand-in for Unity's UnityEngine.Texture2D (engine not available): a real pixel array (row 0 at the bottom, as
// in Unity) that can be read, written, reinitialised to a new size and encoded to PNG. LoadImage keeps the file's
// bytes and takes the size from a PNG header (2x2 for other data) without decoding the pixels; EncodeToPNG gives
// those bytes back until pixels are written.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;
		byte[] loadedBytes;

		/// <summary>For Resources.Load's blank placeholder.</summary>
		public Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height)
		{
			Reinitialize(width, height);
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public bool Reinitialize(int width, int height)
		{
			w = Math.Max(width, 0);
			h = Math.Max(height, 0);
			pixels = new Color[w * h];
			loadedBytes = null;
			return true;
		}

		/// <summary>Coordinates outside the texture are clamped to the edge.</summary>
		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0) return Color.clear;
			return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			pixels[y * w + x] = color;
			loadedBytes = null;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
			loadedBytes = null;
		}

		/// <summary>The pixels live in this array only; there is no GPU copy to upload.</summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
		}

		/// <summary>Nothing is rendered, so RenderTexture.active holds no pixels to copy: the texture is left as it
		/// is.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			if (png) Reinitialize(ReadInt(data, 16), ReadInt(data, 20));
			else Reinitialize(2, 2);
			loadedBytes = (byte[])data.Clone();
			return true;
		}

		public byte[] EncodeToPNG()
		{
			if (loadedBytes != null) return (byte[])loadedBytes.Clone();
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				// PNG rows run top to bottom, each led by filter type 0.
				for (int y = h - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < w; x++)
					{
						Color32 c = pixels[y * w + x];
						z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b); z.WriteByte(c.a);
					}
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			WriteInt(header, 0, w);
			WriteInt(header, 4, h);
			header[8] = 8; // bits per channel
			header[9] = 6; // RGBA
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int ReadInt(byte[] b, int i)
		{
			return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
		}

		static void WriteInt(byte[] b, int i, int v)
		{
			b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var chunk = new byte[8 + data.Length];
			WriteInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			s.Write(chunk, 0, chunk.Length);
			// The CRC covers the type and the data.
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < chunk.Length; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var end = new byte[4];
			WriteInt(end, 0, (int)~crc);
			s.Write(end, 0, 4);
		}
	}
}
