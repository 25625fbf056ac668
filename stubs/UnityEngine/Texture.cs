// Stand-in for the Unity engine (UnityEngine): textures held as pixel arrays in memory — Texture, Texture2D
// (ReadPixels, Apply, a real PNG encoder), RenderTexture and Sprite. Nothing reaches a GPU.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine {
	public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

	public abstract class Texture : Object {
		internal int m_Width, m_Height;
		internal Color[] m_Pixels;

		public virtual int width => m_Width;
		public virtual int height => m_Height;

		internal void Allocate(int w, int h) { m_Width = w; m_Height = h; m_Pixels = new Color[w * h]; }
	}

	public class RenderTexture : Texture {
		/// <summary>
		/// depth is ignored and no depth buffer is created, unlike Unity, which creates one with
		/// that many bits.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { Allocate(width, height); }
		/// <summary>The render texture that ReadPixels reads (null: the screen).</summary>
		public static RenderTexture active { get; set; }

		internal void Fill(Color c) => Array.Fill(m_Pixels, c);
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// mipChain is ignored, so no mipmap levels exist, unlike Unity, which allocates a mip
		/// chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Allocate(width, height); format = textureFormat; }

		public TextureFormat format { get; }

		/// <summary>
		/// Coordinates outside the texture are dropped here, unlike Unity, which clamps or repeats
		/// them by the wrap mode.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color; }

		/// <summary>Copies the source rect of RenderTexture.active (the black screen when none) to (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY) {
			RenderTexture rt = RenderTexture.active;
			int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
			int sx0 = (int)source.x, sy0 = (int)source.y;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) {
					int sx = sx0 + x, sy = sy0 + y;
					if (sx < 0 || sy < 0 || sx >= sw || sy >= sh) continue;
					SetPixel(destX + x, destY + y, rt != null ? rt.m_Pixels[sy * sw + sx] : Color.black);
				}
		}

		/// <summary>Uploads the pixels to the GPU in Unity; nothing to do here.</summary>
		public void Apply() { }

		/// <summary>A PNG file of the pixels (RGB for RGB24, RGBA otherwise), top row first.</summary>
		public byte[] EncodeToPNG() {
			bool alpha = format != TextureFormat.RGB24;
			int bpp = alpha ? 4 : 3;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				var row = new byte[1 + m_Width * bpp];
				for (int y = m_Height - 1; y >= 0; y--) {
					for (int x = 0; x < m_Width; x++) {
						Color c = m_Pixels[y * m_Width + x];
						int o = 1 + x * bpp;
						row[o] = Byte(c.r); row[o + 1] = Byte(c.g); row[o + 2] = Byte(c.b);
						if (alpha) row[o + 3] = Byte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, m_Width);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), m_Height);
			ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte Byte(float v) => (byte)(Math.Clamp(v, 0f, 1f) * 255f + 0.5f);

		static void Chunk(Stream s, string type, byte[] data) {
			var buf = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
			s.Write(buf);
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			s.Write(body);
			BinaryPrimitives.WriteUInt32BigEndian(buf, Crc32(body));
			s.Write(buf);
		}

		static uint[] s_CrcTable;
		static uint Crc32(byte[] data) {
			if (s_CrcTable == null) {
				var t = new uint[256];
				for (uint n = 0; n < 256; n++) {
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				s_CrcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data) crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public sealed class Sprite : Object {
		Sprite() { }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture != null ? texture.name : "" };
	}
}
