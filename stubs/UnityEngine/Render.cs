// Stand-in for the engine API (UnityEngine): renderers, meshes, materials, textures, text, lights, sound and particles, as data only.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared, own;

		public Material sharedMaterial
		{
			get { return own ?? shared; }
			set { shared = value; own = null; }
		}

		public Material material
		{
			get
			{
				if (own == null)
				{
					own = shared == null ? new Material() : new Material(shared);
					own.name = shared?.name + " (Instance)";
				}
				return own;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public int[] triangles = new int[0];
		public Bounds bounds { get; private set; }

		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set
			{
				verts = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		void RecalculateBounds()
		{
			Bounds b = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in verts)
				b.Encapsulate(v);
			bounds = b;
		}

		public void CombineMeshes(CombineInstance[] combine)
		{
			var vs = new System.Collections.Generic.List<Vector3>();
			var ts = new System.Collections.Generic.List<int>();
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null)
					continue;
				foreach (int t in c.mesh.triangles)
					ts.Add(t + vs.Count);
				foreach (Vector3 v in c.mesh.verts)
					vs.Add(c.transform.MultiplyPoint(v));
			}
			vertices = vs.ToArray();
			triangles = ts.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		Mesh shared, own;

		public Mesh sharedMesh
		{
			get { return own ?? shared; }
			set { shared = value; own = null; }
		}

		public Mesh mesh
		{
			get
			{
				if (own == null && shared != null)
				{
					own = new Mesh { name = shared.name + " Instance", triangles = (int[])shared.triangles.Clone() };
					own.vertices = shared.vertices;
				}
				return own;
			}
			set { shared = own = value; }
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public enum TextureFormat
	{
		RGB24 = 3
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		TextureFormat format;

		/// <summary>
		/// The mipmap argument is ignored in this stub, while Unity builds mip levels for the
		/// texture when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = c;
		}

		Color GetPixel(int x, int y)
		{
			x = ((x % width) + width) % width;
			y = ((y % height) + height) % height;
			return pixels[y * width + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * width - 0.5f, fy = v * height - 0.5f;
			int x = Mathf.FloorToInt(fx), y = Mathf.FloorToInt(fy);
			float tx = fx - x, ty = fy - y;
			Color bottom = Color.Lerp(GetPixel(x, y), GetPixel(x + 1, y), tx);
			Color top = Color.Lerp(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		/// <summary>
		/// Fills the area with black in this stub, where Unity copies the pixels from the active
		/// render target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		/// <summary>
		/// Does nothing in this stub, whereas in Unity Apply uploads the changed pixels to the
		/// graphics card.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int channels = alpha ? 4 : 3;
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte(ToByte(c.r));
					raw.WriteByte(ToByte(c.g));
					raw.WriteByte(ToByte(c.b));
					if (alpha)
						raw.WriteByte(ToByte(c.a));
				}
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				raw.WriteTo(z);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var head = new MemoryStream();
			WriteInt(head, width);
			WriteInt(head, height);
			head.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 });
			WriteChunk(png, "IHDR", head.ToArray());
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

		static void WriteInt(Stream s, int v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
				body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			WriteInt(s, data.Length);
			s.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}
	}

	public class Font : Object { }

	public enum TextAnchor
	{
		UpperCenter = 1
	}

	public enum TextAlignment
	{
		Center = 1
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public float characterSize = 1;
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class AudioClip : Object
	{
		float len;

		AudioClip() { }

		public float length { get { return len; } }

		public static AudioClip Create(string name, float length)
		{
			return new AudioClip { name = name, len = length };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		bool playing;
		float start;

		public bool isPlaying
		{
			get
			{
				// Play ends after exactly clip.length seconds of Time.time, so pitch is ignored,
				// while in Unity a changed pitch changes how long the clip takes to play.
				if (playing && (clip == null || Time.time - start >= clip.length))
					playing = false;
				return playing;
			}
		}

		public float time
		{
			get { return isPlaying ? Time.time - start : 0; }
			set { start = Time.time - value; }
		}

		public void Play()
		{
			if (clip == null)
				return;
			playing = true;
			start = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public class AudioListener : Behaviour { }

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;

		/// <summary>
		/// Emits nothing in this stub, unlike Unity, which spawns count particles.
		/// </summary>
		public void Emit(int count) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		/// <summary>
		/// These draw nothing in this stub, whereas Unity draws them as gizmos in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class TouchScreenKeyboard
	{
		public string text = "";
		public bool active;
		public bool done;

		public static TouchScreenKeyboard Open(string text) { return null; }
	}
}
