// Stand-in for Unity's camera, renderers, materials, textures, colliders and physics raycasts.
// No rendering: renderers, materials and textures hold data; the camera computes its rays and
// screen points from its matrices; colliders are boxes that rays hit in world space.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{

	public partial class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		Matrix4x4? projection;

		public static Camera main
		{
			// Uses the first object tagged MainCamera even when its Camera is disabled. Unity's
			// Camera.main picks only an enabled camera with that tag.
			get { var g = GameObject.FindWithTag("MainCamera"); return g == null ? null : g.GetComponent<Camera>(); }
		}
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Matrix4x4 projectionMatrix
		{
			get { return projection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
			set { projection = value; }
		}
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; }
		}
		Matrix4x4 ViewProjection { get { return projectionMatrix * worldToCameraMatrix; } }

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 a = ScreenToWorld(p, -1f), b = ScreenToWorld(p, 1f);
			return new Ray(a, b - a);
		}
		Vector3 ScreenToWorld(Vector3 p, float ndcZ)
		{
			var ndc = new Vector3(2f * p.x / Screen.width - 1f, 2f * p.y / Screen.height - 1f, ndcZ);
			return ViewProjection.inverse.MultiplyPoint(ndc);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Ray r = ScreenPointToRay(p);
			float along = Vector3.Dot(r.direction, transform.forward);
			float dist = Mathf.Abs(along) < 1e-6f ? p.z : p.z / along;
			return r.GetPoint(dist);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 ndc = ViewProjection.MultiplyPoint(p);
			float z = -worldToCameraMatrix.MultiplyPoint3x4(p).z;
			return new Vector3((ndc.x + 1f) / 2f, (ndc.y + 1f) / 2f, z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public static partial class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
		}
	}

	public partial class Shader : Object
	{
		public bool isSupported = true;
		/// <summary>
		/// Any name gives a new Shader, so Find never returns null here. Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		T Get<T>(string key, T fallback) { return props.TryGetValue(key, out var v) && v is T t ? t : fallback; }
		public void SetFloat(string name, float v) { props[name] = v; }
		public void SetColor(string name, Color v) { props[name] = v; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetTexture(string name, Texture t) { props[name] = t; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 v) { props[name + "_ST_offset"] = v; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST_offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 v) { props[name + "_ST_scale"] = v; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST_scale", Vector2.one); }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14 }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	public partial class Texture : Object
	{
		static int nextId = 1;
		readonly int nativeId = nextId++;
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int GetNativeTextureID() { return nativeId; }
	}

	/// <summary>Size and RGBA pixels; LoadImage decodes with StbImageSharp, EncodeTo* encode with StbImageWriteSharp.</summary>
	public partial class Texture2D : Texture
	{
		byte[] pixels;
		public TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new byte[width * height * 4];
		}
		public IntPtr externalTexture { get; private set; }
		public void UpdateExternalTexture(IntPtr native) { externalTexture = native; }

		public bool LoadImage(byte[] data)
		{
			try
			{
				var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				width = img.Width; height = img.Height; pixels = img.Data;
				return true;
			}
			catch (Exception) { width = 8; height = 8; pixels = new byte[8 * 8 * 4]; return false; }
		}
		public byte[] EncodeToPNG()
		{
			using (var s = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
				return s.ToArray();
			}
		}
		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality)
		{
			using (var s = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, quality);
				return s.ToArray();
			}
		}
		public Color GetPixel(int x, int y)
		{
			// x and y are not clamped or repeated by wrapMode here. Coordinates outside the
			// texture read the wrong row or throw, unlike Unity's GetPixel.
			int i = (y * width + x) * 4;
			return new Color(pixels[i] / 255f, pixels[i + 1] / 255f, pixels[i + 2] / 255f, pixels[i + 3] / 255f);
		}
		public void SetPixel(int x, int y, Color c)
		{
			int i = (y * width + x) * 4;
			pixels[i] = (byte)(c.r * 255); pixels[i + 1] = (byte)(c.g * 255); pixels[i + 2] = (byte)(c.b * 255); pixels[i + 3] = (byte)(c.a * 255);
		}
		/// <summary>No frame buffer here: the read pixels are blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = false) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public partial class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int w, int h, int depth) { width = w; height = h; }
		public static RenderTexture GetTemporary(int w, int h) { return new RenderTexture(w, h, 0); }
		public static RenderTexture GetTemporary(int w, int h, int depth) { return new RenderTexture(w, h, depth); }
		public static RenderTexture GetTemporary(int w, int h, int depth, RenderTextureFormat f) { return new RenderTexture(w, h, depth); }
		public static void ReleaseTemporary(RenderTexture t) { }
	}
	public static partial class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
	public static partial class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void InvalidateState() { }
	}
	public static partial class GUI
	{
		public static void DrawTexture(Rect position, Texture image) { }
	}
	public static partial class SystemInfo
	{
		public static bool supportsImageEffects = true;
	}

	public partial class Mesh : Object
	{
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
	}
	public partial class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	/// <summary>A renderer's bounds are its mesh's bounds (a unit box) in world space.</summary>
	public partial class Renderer : Component
	{
		bool isEnabled = true;
		Material[] shared = new Material[0];
		bool instanced;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool receiveShadows = true;
		public bool useLightProbes = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { shared = new[] { value }; instanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instanced = false; } }
		/// <summary>Unity gives each renderer its own copy of its materials on first use.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced) { shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; }
				return (Material[])shared.Clone();
			}
			set { shared = (Material[])value.Clone(); instanced = true; }
		}
		public Material material
		{
			get { if (shared.Length == 0) { shared = new[] { new Material(Shader.Find("Standard")) }; instanced = true; } return materials[0]; }
			set { shared = new[] { value }; instanced = true; }
		}
		public Bounds bounds
		{
			get
			{
				var mf = GetComponent<MeshFilter>();
				Bounds local = mf != null ? mf.mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				return Physics.WorldBounds(transform, local.center, local.size);
			}
		}
		public bool isVisible
		{
			get
			{
				Camera c = Camera.main;
				// Only the main camera's frustum against the world bounds is tested. Unity reports
				// whether any camera rendered the renderer.
				return enabled && gameObject.activeInHierarchy && c != null && GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(c), bounds);
			}
		}
	}
	public partial class MeshRenderer : Renderer { }
	public partial class SkinnedMeshRenderer : Renderer { }
	public partial class SpriteRenderer : Renderer { public Color color = Color.white; }
	public partial class ParticleSystemRenderer : Renderer { }

	public partial class Collider : Component
	{
		public bool enabled = true;
		/// <summary>
		/// A MeshCollider, having no override, is tested as this unit box whatever its mesh. Unity
		/// uses the mesh's shape.
		/// </summary>
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		public Bounds bounds { get { return Physics.WorldBounds(transform, LocalCenter, LocalSize); } }

		/// <summary>The ray against this collider's box, in the box's own space.</summary>
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Vector3 min = LocalCenter - LocalSize * 0.5f, max = LocalCenter + LocalSize * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] - 1e-6f || o[i] > max[i] + 1e-6f) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			if (tmax < tmin || tmax < 0f) return false;
			// A ray starting inside the box hits it at its own origin, at distance 0. Unity's
			// raycasts do not detect a collider the ray starts inside.
			Vector3 local = o + d * Mathf.Max(tmin, 0f);
			Vector3 point = transform.TransformPoint(local);
			float dist = Vector3.Distance(ray.origin, point);
			if (dist > maxDistance) return false;
			// The normal stays zero here. Unity gives the surface normal at the hit point.
			hit = new RaycastHit { point = point, distance = dist, collider = this };
			return true;
		}
	}
	public partial class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}
	public partial class MeshCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static partial class Physics
	{
		/// <summary>
		/// A mask of -1 includes the Ignore Raycast layer. Unity's default mask for these overloads
		/// leaves that layer out.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			var hits = RaycastAll(ray, maxDistance, layerMask);
			hit = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(corner, size)));
			}
			return b;
		}
	}

	public static partial class LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string name)
		{
			// An unknown name is padded to index 8 and added, so the first one returns 8. Unity
			// returns -1 for an undefined layer name.
			if (!names.Contains(name)) { while (names.Count < 8) names.Add(""); names.Add(name); }
			return names.IndexOf(name);
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
