// Stand-in for Unity's Texture and Texture2D: pixels kept in memory, PNG written, PNG/JPEG sizes read.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;
		public Texture2D(int width, int height) { w = Math.Max(0, width); h = Math.Max(0, height); pixels = new Color[w * h]; }
		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
		/// <summary>
		/// Does nothing, as the pixels already sit in the array that EncodeToPNG reads; Unity's
		/// Apply uploads them to the GPU.
		/// </summary>
		public void Apply() { }

		/// Reads the size of a PNG or JPEG; the pixels stay blank. An image it cannot read leaves an 8x8 texture, as Unity's.
		public bool LoadImage(byte[] data)
		{
			int nw = 0, nh = 0;
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				nw = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				nh = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			else if (data != null && data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					int marker = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{ nh = data[i + 5] << 8 | data[i + 6]; nw = data[i + 7] << 8 | data[i + 8]; break; }
					i += 2 + len;
				}
			}
			bool ok = nw > 0 && nh > 0;
			w = ok ? nw : 8; h = ok ? nh : 8; pixels = new Color[w * h];
			return ok;
		}

		/// A PNG (RGBA, 8 bits) of the pixels.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = h - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					foreach (var c in new ArraySegment<Color>(pixels, y * w, w))
						foreach (var f in new[] { c.r, c.g, c.b, c.a }) z.WriteByte((byte)Math.Round(Mathf.Clamp(f, 0f, 1f) * 255f));
				}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			Be(ihdr, 0, (uint)w); Be(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Be(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			Be(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) { crc ^= b[i]; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
			Be(b, 8 + data.Length, ~crc);
			s.Write(b, 0, b.Length);
		}
	}
}
