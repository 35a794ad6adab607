// Stand-in for Unity's textures and sprites (UnityEngine.Texture, Texture2D, Sprite): nothing is drawn.
// A Texture2D keeps its size and the image bytes loaded into it: LoadImage reads the size of PNG and JPEG
// data, and EncodeToPNG gives back the loaded PNG, or a blank (transparent) PNG of the texture's size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		private byte[] m_Png;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Takes PNG or JPEG data: the texture gets its size. Other data is refused.
		public bool LoadImage(byte[] data, bool markNonReadable = false)
		{
			int w, h;
			if (data == null || !ReadSize(data, out w, out h))
				return false;
			width = w;
			height = h;
			m_Png = data[0] == 0x89 ? (byte[])data.Clone() : null;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return m_Png != null ? (byte[])m_Png.Clone() : BlankPng(Math.Max(1, width), Math.Max(1, height));
		}

		private static bool ReadSize(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return w > 0 && h > 0;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				// JPEG: walk the segments to the first start-of-frame marker.
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					byte marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (data[i + 5] << 8) | data[i + 6];
						w = (data[i + 7] << 8) | data[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}

		private static byte[] BlankPng(int w, int h)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, w);
			WriteInt(header, 4, h);
			header[8] = 8;   // bit depth
			header[9] = 6;   // RGBA
			WriteChunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int y = 0; y < h; y++)
					zlib.Write(row, 0, row.Length);
			}
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] chunk = new byte[12 + data.Length];
			WriteInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteInt(chunk, 8 + data.Length, (int)~crc);
			stream.Write(chunk, 0, chunk.Length);
		}

		private static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; set; }
		public Texture2D texture { get; set; }
	}
}
