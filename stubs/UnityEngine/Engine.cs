// Stand-in for Unity's engine services that the scripts call: Time, Input (state set by the host),
// Screen, Application, Debug (standard error), Resources (prefabs registered by the start),
// AssetBundle (a bundle file is a plain text list of asset names), WWW (file:// and http(s)).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static partial class Time
	{
		/// <summary>
		/// Writable fields here, unlike Unity, where time, deltaTime and frameCount are read-only
		/// properties that the engine advances.
		/// </summary>
		public static float time;
		public static float deltaTime;
		public static int frameCount;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
	}

	public partial class Gyroscope
	{
		public bool enabled;
		public Quaternion attitude = Quaternion.identity;
		public Vector3 gravity = new Vector3(0f, -1f, 0f);
	}

	/// <summary>Touch, mouse and gyro state that the host sets for the next frame(s).</summary>
	public static partial class Input
	{
		static readonly Dictionary<int, Touch> current = new Dictionary<int, Touch>();
		static Touch[] frameTouches = new Touch[0];
		static GameObject mouseDownObject;
		public static Gyroscope gyro = new Gyroscope();

		/// <summary>Host: finger state for the next frame (a Began/Ended is seen for one frame; Moved
		/// becomes Stationary after it).</summary>
		public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
		{
			Vector2 delta = current.TryGetValue(fingerId, out var old) && phase != TouchPhase.Began ? position - old.position : Vector2.zero;
			current[fingerId] = new Touch { fingerId = fingerId, phase = phase, position = position, deltaPosition = delta };
		}
		internal static void BeginFrame()
		{
			frameTouches = current.Values.OrderBy(t => t.fingerId).Select(t => { t.deltaTime = Time.deltaTime; return t; }).ToArray();
		}
		internal static void EndFrame()
		{
			foreach (var t in frameTouches)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) current.Remove(t.fingerId);
				else current[t.fingerId] = new Touch { fingerId = t.fingerId, phase = TouchPhase.Stationary, position = t.position };
			}
		}
		/// <summary>OnMouseDown/OnMouseUp on the collider under the first finger, as Unity sends them.</summary>
		internal static void SendMouseEvents()
		{
			if (frameTouches.Length == 0 || Camera.main == null) return;
			Touch t = frameTouches[0];
			if (t.phase == TouchPhase.Began)
			{
				RaycastHit hit;
				mouseDownObject = Physics.Raycast(Camera.main.ScreenPointToRay(t.position), out hit) ? hit.collider.gameObject : null;
				if (mouseDownObject != null) mouseDownObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			}
			else if (t.phase == TouchPhase.Ended && mouseDownObject != null)
			{
				mouseDownObject.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
				mouseDownObject = null;
			}
		}

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static Touch GetTouch(int i) { return frameTouches[i]; }
		public static Vector3 mousePosition { get { return frameTouches.Length > 0 ? (Vector3)frameTouches[0].position : Vector3.zero; } }
		public static float GetAxis(string axis)
		{
			if (frameTouches.Length == 0) return 0f;
			Vector2 d = frameTouches[0].deltaPosition;
			return axis == "Mouse X" ? d.x * 0.1f : axis == "Mouse Y" ? d.y * 0.1f : 0f;
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }
	public struct Resolution { public int width, height, refreshRate; }
	public static partial class Screen
	{
		/// <summary>
		/// These are writable fields that start at a fixed 720 by 1280. In Unity, width and height
		/// are read-only and report the real screen.
		/// </summary>
		public static int width = 720;
		public static int height = 1280;
		public static int sleepTimeout;
		/// <summary>
		/// The refresh rate is always 60 here, unlike Unity, which reports the display's own rate.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		/// <summary>
		/// The fullscreen argument is ignored here, unlike Unity, which applies it.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum UserAuthorization { WebCam = 1, Microphone = 2 }
	public static partial class Application
	{
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "isar-data");
		public static int targetFrameRate = -1;
		/// <summary>
		/// Completes at once without prompting anyone, unlike Unity, which asks the user.
		/// </summary>
		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation(); }
		/// <summary>
		/// Always true here, unlike Unity, which reports whether the user has granted the
		/// permission.
		/// </summary>
		public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
	}

	public static partial class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	/// <summary>Prefabs and assets registered by name (Resources.Load and AssetBundle.LoadAsset find them).</summary>
	public static partial class Resources
	{
		internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

		/// <summary>Registers an asset; a GameObject and its hierarchy leave the scene and become a prefab.</summary>
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject g)
			{
				foreach (var x in g.Hierarchy().ToList()) { x.isAsset = true; GameObject.scene.Remove(x); }
				g.SetActiveQuietly(true);
			}
			registry[path] = asset;
		}
		public static Object Load(string path) { return registry.TryGetValue(path, out var o) ? o : null; }
		public static Object Load(string path, Type type) { var o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// Frees nothing here, unlike Unity.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public partial class TextAsset : Object
	{
		public string text = "";
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset;
	}

	/// <summary>A bundle file lists one asset a line: a name, or "name=text" for a text asset.
	/// LoadAsset gives the prefab registered under the name, else a blank placeholder (missing art).</summary>
	public partial class AssetBundle : Object
	{
		readonly Dictionary<string, string> assets = new Dictionary<string, string>();
		readonly List<string> names = new List<string>();

		internal static AssetBundle FromBytes(byte[] data)
		{
			var b = new AssetBundle();
			foreach (string raw in System.Text.Encoding.UTF8.GetString(data).Split('\n'))
			{
				string line = raw.Trim('\r');
				if (line.Trim().Length == 0) continue;
				int eq = line.IndexOf('=');
				string n = eq < 0 ? line.Trim() : line.Substring(0, eq).Trim();
				b.names.Add(n);
				b.assets[n] = eq < 0 ? null : line.Substring(eq + 1);
			}
			return b;
		}

		public bool Contains(string name) { return assets.ContainsKey(name); }
		public Object mainAsset { get { return names.Count > 0 ? LoadAsset(names[0]) : null; } }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type)
		{
			if (!assets.TryGetValue(name, out string text)) return null;
			if (text != null) return new TextAsset { name = name, text = text };
			if (Resources.registry.TryGetValue(name, out var o) && type.IsInstanceOfType(o)) return o;
			return Placeholder(name, type);
		}
		static Object Placeholder(string name, Type type)
		{
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(2, 2) { name = name };
			if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			if (type == typeof(TextAsset)) return new TextAsset { name = name };
			var g = new GameObject(name);
			g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			g.AddComponent<BoxCollider>();
			Resources.Register(name, g);
			return g;
		}
		public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest { asset = LoadAsset(name) }; }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name, type) }; }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
		/// <summary>
		/// Does nothing here, unlike Unity, which unloads the bundle, and also its loaded assets
		/// when the argument is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	/// <summary>Downloads: file:// at once, http(s) through HttpClient (done when the task is).</summary>
	public partial class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<byte[]> task;
		readonly string fileError;
		byte[] fileBytes;
		public string url { get; }

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("http://") || url.StartsWith("https://")) { task = http.GetByteArrayAsync(url); return; }
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			if (File.Exists(path)) fileBytes = File.ReadAllBytes(path);
			else fileError = "Couldn't open file " + path;
		}
		/// <summary>
		/// The version is ignored and nothing is cached here, unlike Unity.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return task == null || task.IsCompleted; } }
		public string error
		{
			get
			{
				if (task == null) return fileError;
				if (!task.IsCompleted) return null;
				return task.IsFaulted ? task.Exception.InnerException.Message : task.IsCanceled ? "canceled" : null;
			}
		}
		public byte[] bytes
		{
			get
			{
				if (task == null) return fileBytes ?? new byte[0];
				return task.IsCompletedSuccessfully ? task.Result : new byte[0];
			}
		}
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		/// <summary>
		/// Returns an empty clip named after the URL and never decodes the downloaded bytes, unlike
		/// Unity, which builds the clip from the downloaded audio.
		/// </summary>
		public AudioClip audioClip { get { return new AudioClip { name = url }; } }
		public AssetBundle assetBundle { get { return error == null ? AssetBundle.FromBytes(bytes) : null; } }
		public void Dispose() { }
	}
}

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
