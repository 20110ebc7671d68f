// Stand-in for Unity's UnityEngine.ScreenCapture and ImageConversion: there is no renderer, so a capture is a blank texture of
// the screen's size, and its PNG is that size in white.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public static class ScreenCapture {
		public static Texture2D CaptureScreenshotAsTexture() => new Texture2D { name = "Screenshot", width = Screen.width, height = Screen.height };
	}

	public static class ImageConversion {
		// An 8-bit grey PNG: each row a filter byte and its white pixels, deflated in one IDAT chunk.
		public static byte[] EncodeToPNG(this Texture2D texture) {
			byte[] rows = new byte[texture.height * (texture.width + 1)];
			for (int i = 0; i < rows.Length; i++) { rows[i] = (byte)(i % (texture.width + 1) == 0 ? 0 : 255); }
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true)) { zlib.Write(rows, 0, rows.Length); }
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, texture.width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), texture.height);
			header[8] = 8;
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Length, type, data and the CRC-32 of type and data.
		static void Chunk(MemoryStream png, string type, byte[] data) {
			byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typed) {
				crc ^= b;
				for (int k = 0; k < 8; k++) { crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
			}
			byte[] number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			png.Write(number);
			png.Write(typed);
			BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			png.Write(number);
		}
	}
}
