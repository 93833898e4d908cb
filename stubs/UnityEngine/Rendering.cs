// Stands in for Unity's rendering, sprite, animation, collider and Resources parts of UnityEngine.
// Nothing is drawn: a camera render leaves a blank image in its target texture, and the screen
// reads as a blank image of Screen.width x Screen.height. Assets load as blank placeholders.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3 }

	/// <summary>An RGBA8 image, rows bottom-up as in Unity.</summary>
	public class Texture : Object
	{
		public int width { get; }
		public int height { get; }
		internal byte[] pixels;

		internal Texture(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		/// <summary>Fills the image with the blank render: opaque black.</summary>
		internal void Clear()
		{
			for (int i = 3; i < pixels.Length; i += 4) { pixels[i - 3] = pixels[i - 2] = pixels[i - 1] = 0; pixels[i] = 255; }
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) : base(width, height) { }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

		/// <summary>Copies the source rect of the active render texture to destX/destY; the part outside
		/// either image is left out.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Texture from = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int fx = sx + x, fy = sy + y, tx = destX + x, ty = destY + y;
					if (fx < 0 || fy < 0 || fx >= from.width || fy >= from.height || tx < 0 || ty < 0 || tx >= width || ty >= height)
						continue;
					Array.Copy(from.pixels, (fy * from.width + fx) * 4, pixels, (ty * width + tx) * 4, 4);
				}
		}

		/// <summary>A PNG file (8-bit RGBA, no interlace) of the image.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				raw.Write(pixels, y * width * 4, width * 4);
			}
			var idat = new MemoryStream();
			using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
				raw.WriteTo(z);
			var ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", idat.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Chunk(Stream png, string type, byte[] data)
		{
			var b = new byte[data.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < b.Length - 4; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
			}
			BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(b.Length - 4), ~crc);
			png.Write(b);
		}
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;

		/// <summary>Draws nothing: the target texture becomes a blank image.</summary>
		public void Render()
		{
			targetTexture?.Clear();
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public class SpriteRenderer : Component
	{
		public Color color = Color.white;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Animator : Behaviour
	{
		/// <summary>Triggers set and not reset; no controller consumes them, so the host side reads them here.</summary>
		[NonSerialized]
		public readonly HashSet<string> Triggers = new HashSet<string>();

		/// <summary>An animator is set up while it is enabled on an active object.</summary>
		public bool isInitialized { get { return isActiveAndEnabled; } }

		public void SetTrigger(string name) { Triggers.Add(name); }

		public void ResetTrigger(string name) { Triggers.Remove(name); }
	}

	public class Resources
	{
		/// <summary>The game's art is not here: a load gives a blank placeholder asset of the asked
		/// type, named after the path.</summary>
		public static T Load<T>(string path) where T : Object
		{
			var asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = path;
			return asset;
		}

		public static Object Load(string path) { return Load<Object>(path); }
	}
}
