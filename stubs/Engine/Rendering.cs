// Stand-in for Unity's engine: textures, sprites, materials, renderers, colliders, particles,
// cameras and raycasts. Nothing is drawn; sizes, placeholders and geometry are kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		[NonSerialized] internal byte[] png;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		Texture2D() { }

		public bool LoadImage(byte[] data)
		{
			// Only PNG is recognised, by its signature and the IHDR width and height at bytes 16
			// and 20. JPEG data, which Unity's LoadImage decodes, falls through to the 8x8 branch
			// and returns false here.
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				width = BE(data, 16); height = BE(data, 20);
				png = data;
				return true;
			}
			width = 8; height = 8; png = null;
			return false;
		}
		internal static int BE(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
		/// <summary>
		/// No pixels are kept, so a loaded PNG only comes back while the size still matches;
		/// otherwise the result is a blank white PNG. Unity encodes the texture's real pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return png != null && BE(png, 16) == width && BE(png, 20) == height ? (byte[])png.Clone() : BlankPng(width, height); }
		/// <summary>
		/// Unity copies screen pixels into the texture. Here the stored PNG is only dropped, so a
		/// later EncodeToPNG gives a blank image.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { png = null; }
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		// A white greyscale PNG of w x h.
		public static byte[] BlankPng(int w, int h)
		{
			w = Math.Max(w, 1); h = Math.Max(h, 1);
			var ms = new MemoryStream();
			ms.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			var ihdr = new byte[13];
			Put(ihdr, 0, w); Put(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 0;
			Chunk(ms, "IHDR", ihdr);
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[w + 1];
				for (int i = 1; i <= w; i++) row[i] = 255;
				for (int y = 0; y < h; y++) z.Write(row);
			}
			Chunk(ms, "IDAT", raw.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}
		internal static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		internal static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[4]; Put(b, 0, data.Length); s.Write(b);
			var td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(td);
			Put(b, 0, (int)Crc32(td)); s.Write(b);
		}
		internal static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (var b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			return ~crc;
		}
		internal static void WriteBlankPng(string path, int w, int h)
		{
			try { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllBytes(path, BlankPng(w, h)); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
				var c = new Vector3(size.x * (0.5f - pivot.x / Math.Max(rect.width, 1e-5f)), size.y * (0.5f - pivot.y / Math.Max(rect.height, 1e-5f)), 0);
				return new Bounds(c, size);
			}
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture.name };
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here. Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		[NonSerialized] Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
		public Material() { }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public Texture GetTexture(string n) { return props.TryGetValue(n, out var v) ? v as Texture : null; }
	}

	public class Renderer : Component
	{
		[NonSerialized] internal bool visible;
		[NonSerialized] bool[] instanced = new bool[0];
		bool _enabled = true;
		Material[] mats = { new Material { name = "Default-Material" } };
		public int sortingOrder;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { SetMat(value); } }
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); instanced = new bool[mats.Length]; } }
		public Material material
		{
			get { if (mats.Length == 0) return null; Instance(0); return mats[0]; }
			set { SetMat(value); }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < mats.Length; i++) Instance(i); return (Material[])mats.Clone(); }
			set { sharedMaterials = value; }
		}
		void SetMat(Material m) { if (mats.Length == 0) mats = new Material[1]; mats = (Material[])mats.Clone(); mats[0] = m; instanced = new bool[mats.Length]; }
		void Instance(int i)
		{
			if (instanced.Length != mats.Length) instanced = new bool[mats.Length];
			if (instanced[i] || mats[i] == null) return;
			mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
			instanced[i] = true;
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual float Radius { get { var s = transform.lossyScale; return 0.5f * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override float Radius { get { return base.Radius * Math.Max(size.x, Math.Max(size.y, size.z)); } }
	}

	public struct RaycastHit
	{
		public float distance;
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		/// <summary>
		/// Each collider is tested as a sphere around its position, with a radius of half the
		/// largest scale axis (times the largest size axis for a box). Unity tests the collider's
		/// real shape and rotation.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hit = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (var c in Player.components.OfType<Collider>().ToArray())
			{
				if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var oc = ray.origin - c.transform.position;
				float r = c.Radius, b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
				if (disc < 0) continue;
				float d = -b - (float)Math.Sqrt(disc);
				if (d < 0) d = -b + (float)Math.Sqrt(disc);
				if (d < 0 || d > maxDistance || d >= best) continue;
				best = d;
				hit = new RaycastHit { distance = d, collider = c };
			}
			return hit.collider != null;
		}
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 axisOfRotation;
			public Color32 color;
		}
		[NonSerialized] Particle[] particles = new Particle[0];
		public int maxParticles = 1000;
		/// <summary>
		/// Emits nothing in this stub; particles exist only through SetParticles.
		/// </summary>
		public void Play(bool withChildren = true) { }
		public int GetParticles(Particle[] dest)
		{
			int n = Math.Min(dest.Length, particles.Length);
			Array.Copy(particles, dest, n);
			return n;
		}
		public void SetParticles(Particle[] src, int size) { particles = src.Take(Math.Min(size, maxParticles)).ToArray(); }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2 }

	// A pinhole looking down +z from its position; vertical field of view fieldOfView on the 1080x1920 screen.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		float Half { get { return (float)Math.Tan(fieldOfView * Math.PI / 360); } }

		/// <summary>
		/// The camera's rotation is ignored here, unlike Unity, which projects along the camera's
		/// orientation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = 2 * p.z * Half, H = Screen.height;
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / H * h, c.y + (p.y - H / 2f) / H * h, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var d = w - transform.position;
			float z = d.z, H = Screen.height, k = z == 0 ? 0 : H / (2 * z * Half);
			return new Vector3(Screen.width / 2f + d.x * k, H / 2f + d.y * k, z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			var o = transform.position;
			return new Ray(o, ScreenToWorldPoint(new Vector3(p.x, p.y, 1)) - o);
		}
	}
}
