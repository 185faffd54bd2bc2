// Stand-in for Unity's image encoding (ImageConversion): writes real PNG (zlib + CRC-32) and baseline JPEG files.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class ImageCodecs
	{
		// ---- PNG ----
		private static readonly uint[] crcTable = MakeCrcTable();

		private static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		private static uint Crc(byte[] data, int start, int count)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = start; i < start + count; i++)
				c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		private static void WriteBigEndian(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 0);
			Buffer.BlockCopy(data, 0, chunk, 4, data.Length);
			WriteBigEndian(s, (uint)data.Length);
			s.Write(chunk, 0, chunk.Length);
			WriteBigEndian(s, Crc(chunk, 0, chunk.Length));
		}

		private static byte To8(float v) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f); }

		// Pixels are Unity's order: row 0 is the bottom of the picture; PNG rows go top down.
		public static byte[] EncodePng(Color[] pixels, int width, int height)
		{
			MemoryStream file = new MemoryStream();
			file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteBigEndian(header, (uint)width);
			WriteBigEndian(header, (uint)height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);   // 8 bits, RGBA, deflate, no filter method, no interlace
			WriteChunk(file, "IHDR", header.ToArray());
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color c = pixels[y * width + x];
						row[1 + x * 4] = To8(c.r); row[2 + x * 4] = To8(c.g); row[3 + x * 4] = To8(c.b); row[4 + x * 4] = To8(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			WriteChunk(file, "IDAT", packed.ToArray());
			WriteChunk(file, "IEND", new byte[0]);
			return file.ToArray();
		}

		// ---- baseline JPEG (YCbCr 4:4:4, the standard tables of the JPEG specification, annex K) ----
		private static readonly byte[] zigzag = {
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
		private static readonly byte[] lumaQ = {
			16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
		private static readonly byte[] chromaQ = {
			17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
		private static readonly byte[] dcLumaBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
		private static readonly byte[] dcChromaBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		private static readonly byte[] dcValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		private static readonly byte[] acLumaBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
		private static readonly byte[] acLumaValues = {
			0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
			0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
			0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
			0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
			0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
			0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
			0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };
		private static readonly byte[] acChromaBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		private static readonly byte[] acChromaValues = {
			0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
			0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
			0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
			0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
			0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
			0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
			0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };

		// dctBasis[x * 8 + u] = c(u) / 2 * cos((2x + 1) u pi / 16), c(0) = 1/sqrt(2), else 1.
		private static readonly float[] dctBasis = MakeDctBasis();

		private static float[] MakeDctBasis()
		{
			float[] basis = new float[64];
			for (int x = 0; x < 8; x++)
				for (int u = 0; u < 8; u++)
					basis[x * 8 + u] = (float)((u == 0 ? Math.Sqrt(0.5) : 1.0) * 0.5 * Math.Cos((2 * x + 1) * u * Math.PI / 16));
			return basis;
		}

		private class BitWriter
		{
			public MemoryStream s = new MemoryStream();
			private int acc, count;

			public void Write(int code, int length)
			{
				for (int i = length - 1; i >= 0; i--)
				{
					acc = (acc << 1) | ((code >> i) & 1);
					if (++count == 8)
					{
						s.WriteByte((byte)acc);
						if (acc == 0xFF) s.WriteByte(0);
						acc = count = 0;
					}
				}
			}

			public void Flush() { while (count != 0) Write(1, 1); }
		}

		// Canonical Huffman codes from the counts per length: code[value], length[value].
		private static void MakeCodes(byte[] bits, byte[] values, out int[] code, out int[] length)
		{
			code = new int[256]; length = new int[256];
			int next = 0, k = 0;
			for (int len = 1; len <= 16; len++)
			{
				for (int i = 0; i < bits[len - 1]; i++, k++)
				{
					code[values[k]] = next++;
					length[values[k]] = len;
				}
				next <<= 1;
			}
		}

		private static void Marker(Stream s, int marker, byte[] body)
		{
			s.WriteByte(0xFF); s.WriteByte((byte)marker);
			s.WriteByte((byte)((body.Length + 2) >> 8)); s.WriteByte((byte)(body.Length + 2));
			s.Write(body, 0, body.Length);
		}

		private static byte[] Concat(params byte[][] parts)
		{
			MemoryStream m = new MemoryStream();
			foreach (byte[] p in parts) m.Write(p, 0, p.Length);
			return m.ToArray();
		}

		public static byte[] EncodeJpg(Color[] pixels, int width, int height, int quality)
		{
			quality = Math.Clamp(quality, 1, 100);
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			int[][] q = new int[2][];
			byte[][] qZig = new byte[2][];
			for (int t = 0; t < 2; t++)
			{
				byte[] baseQ = t == 0 ? lumaQ : chromaQ;
				q[t] = new int[64]; qZig[t] = new byte[64];
				for (int i = 0; i < 64; i++)
					q[t][i] = Math.Clamp((baseQ[i] * scale + 50) / 100, 1, 255);
				for (int i = 0; i < 64; i++)
					qZig[t][i] = (byte)q[t][zigzag[i]];
			}
			MemoryStream file = new MemoryStream();
			file.WriteByte(0xFF); file.WriteByte(0xD8);
			Marker(file, 0xE0, new byte[] { 0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
			Marker(file, 0xDB, Concat(new byte[] { 0 }, qZig[0], new byte[] { 1 }, qZig[1]));
			Marker(file, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3,
				1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
			Marker(file, 0xC4, Concat(new byte[] { 0x00 }, dcLumaBits, dcValues, new byte[] { 0x10 }, acLumaBits, acLumaValues,
				new byte[] { 0x01 }, dcChromaBits, dcValues, new byte[] { 0x11 }, acChromaBits, acChromaValues));
			Marker(file, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });
			int[][] dcCode = new int[2][], dcLen = new int[2][], acCode = new int[2][], acLen = new int[2][];
			MakeCodes(dcLumaBits, dcValues, out dcCode[0], out dcLen[0]);
			MakeCodes(dcChromaBits, dcValues, out dcCode[1], out dcLen[1]);
			MakeCodes(acLumaBits, acLumaValues, out acCode[0], out acLen[0]);
			MakeCodes(acChromaBits, acChromaValues, out acCode[1], out acLen[1]);
			BitWriter bw = new BitWriter();
			int[] prevDc = new int[3];
			float[] block = new float[64], rows = new float[64];
			int[] coef = new int[64];
			for (int by = 0; by < height; by += 8)
				for (int bx = 0; bx < width; bx += 8)
					for (int comp = 0; comp < 3; comp++)
					{
						for (int y = 0; y < 8; y++)
							for (int x = 0; x < 8; x++)
							{
								// JPEG rows go top down; Unity's row 0 is the bottom. Edge blocks repeat the last pixel.
								int px = Math.Min(bx + x, width - 1), py = height - 1 - Math.Min(by + y, height - 1);
								Color c = pixels[py * width + px];
								float r = Mathf.Clamp01(c.r) * 255f, g = Mathf.Clamp01(c.g) * 255f, b = Mathf.Clamp01(c.b) * 255f;
								block[y * 8 + x] = comp == 0 ? 0.299f * r + 0.587f * g + 0.114f * b - 128f
									: comp == 1 ? -0.168736f * r - 0.331264f * g + 0.5f * b
									: 0.5f * r - 0.418688f * g - 0.081312f * b;
							}
						int t = comp == 0 ? 0 : 1;
						// Separable 2-D DCT: rows, then columns.
						for (int y = 0; y < 8; y++)
							for (int u = 0; u < 8; u++)
							{
								float sum = 0f;
								for (int x = 0; x < 8; x++) sum += block[y * 8 + x] * dctBasis[x * 8 + u];
								rows[y * 8 + u] = sum;
							}
						for (int u = 0; u < 8; u++)
							for (int v = 0; v < 8; v++)
							{
								float sum = 0f;
								for (int y = 0; y < 8; y++) sum += rows[y * 8 + u] * dctBasis[y * 8 + v];
								coef[v * 8 + u] = (int)Math.Round(sum / q[t][v * 8 + u]);
							}
						int diff = coef[0] - prevDc[comp];
						prevDc[comp] = coef[0];
						int size = BitSize(diff);
						bw.Write(dcCode[t][size], dcLen[t][size]);
						bw.Write(Amplitude(diff, size), size);
						int run = 0;
						for (int i = 1; i < 64; i++)
						{
							int value = coef[zigzag[i]];
							if (value == 0) { run++; continue; }
							while (run > 15) { bw.Write(acCode[t][0xF0], acLen[t][0xF0]); run -= 16; }
							size = BitSize(value);
							int symbol = (run << 4) | size;
							bw.Write(acCode[t][symbol], acLen[t][symbol]);
							bw.Write(Amplitude(value, size), size);
							run = 0;
						}
						if (run > 0)
							bw.Write(acCode[t][0], acLen[t][0]);
					}
			bw.Flush();
			byte[] scan = bw.s.ToArray();
			file.Write(scan, 0, scan.Length);
			file.WriteByte(0xFF); file.WriteByte(0xD9);
			return file.ToArray();
		}

		private static int BitSize(int v) { v = Math.Abs(v); int n = 0; while (v > 0) { n++; v >>= 1; } return n; }
		private static int Amplitude(int v, int size) { return v >= 0 ? v : v + (1 << size) - 1; }
	}
}
