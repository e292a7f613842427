// Stand-in for Unity's Texture, Texture2D and TextureFormat: a picture's size, no pixels. LoadImage
// reads the size from PNG or JPEG bytes and keeps the bytes; EncodeToPNG gives those PNG bytes back, or
// else a PNG of the texture's size with every pixel transparent.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] png;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
		{
		}

		static int BigEndian(byte[] data, int at, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
			{
				value = (value << 8) | data[at + i];
			}
			return value;
		}

		public bool LoadImage(byte[] data)
		{
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				png = data;
				return true;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				// JPEG segments: FF marker, 2-byte length; a start-of-frame segment (C0..CF but C4, C8
				// and CC) holds precision, height and width.
				int at = 2;
				while (at + 9 <= data.Length && data[at] == 0xFF)
				{
					int marker = data[at + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = BigEndian(data, at + 5, 2);
						width = BigEndian(data, at + 7, 2);
						png = null;
						return true;
					}
					at += 2 + BigEndian(data, at + 2, 2);
				}
			}
			return false;
		}

		// Pixels live nowhere else, so there is nothing to upload.
		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			if (png != null)
			{
				return png;
			}
			MemoryStream file = new MemoryStream();
			file.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
			// 8-bit RGBA, no interlace.
			byte[] header = new byte[13];
			Put(header, 0, width);
			Put(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(file, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				// Each row: filter type 0, then 4 zero bytes a pixel.
				byte[] row = new byte[1 + 4 * width];
				for (int y = 0; y < height; y++)
				{
					z.Write(row);
				}
			}
			Chunk(file, "IDAT", pixels.ToArray());
			Chunk(file, "IEND", new byte[0]);
			return file.ToArray();
		}

		static void Put(byte[] data, int at, int value)
		{
			data[at] = (byte)(value >> 24);
			data[at + 1] = (byte)(value >> 16);
			data[at + 2] = (byte)(value >> 8);
			data[at + 3] = (byte)value;
		}

		// Length, type, data, then the CRC-32 of type and data.
		static void Chunk(Stream file, string type, byte[] data)
		{
			byte[] head = new byte[8];
			Put(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				head[4 + i] = (byte)type[i];
			}
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			byte[] tail = new byte[4];
			Put(tail, 0, (int)~crc);
			file.Write(head);
			file.Write(data);
			file.Write(tail);
		}
	}
}
