// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// only the members the scripts in src/ call, with the behaviour they rely on. No engine here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Only None and HideAndDontSave exist in this stub; Unity defines more flags that combine into
	/// these values.
	/// </summary>
	public enum HideFlags { None = 0, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public partial class Object
	{
		internal bool destroyed;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }
		public HideFlags hideFlags;

		public static implicit operator bool(Object o) { return !IsNull(o); }
		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (!IsNull(o)) Player.ScheduleDestroy(o, t); }
		public static void DestroyObject(Object o) { Destroy(o, 0f); }
		public static void DestroyObject(Object o, float t) { Destroy(o, t); }
		public static void DestroyImmediate(Object o) { if (!IsNull(o)) Player.DestroyNow(o); }
		/// <summary>
		/// Does nothing in this stub; in Unity it keeps the object alive when a new scene is
		/// loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { }

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Cloner.Clone(original);
			Transform t = o is GameObject g ? g.transform : (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			return GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => type.IsInstanceOfType(c)).Cast<Object>().ToArray();
		}
		public static Object[] FindSceneObjectsOfType(Type type)
		{
			return GameObject.scene.ToArray().SelectMany(g => g.components)
				.Where(c => type.IsInstanceOfType(c)).Cast<Object>().ToArray();
		}
	}

	public partial class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		bool selfActive = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			scene.Add(this);
			if (withTransform) { transform = new Transform(); Attach(transform); }
		}
		internal void Attach(Component c)
		{
			c.gameObject = this;
			if (c is Transform t) transform = t;
			components.Add(c);
		}
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get { return selfActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		internal bool live { get { return !isAsset && !destroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			var before = Hierarchy().ToDictionary(g => g, g => g.activeInHierarchy);
			selfActive = value;
			if (isAsset) return;
			foreach (var g in before.Keys)
			{
				bool now = g.activeInHierarchy;
				if (now == before[g]) continue;
				foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (now) b.Activate();
					else if (b.enabled) b.Message("OnDisable");
				}
			}
		}
		internal IEnumerable<GameObject> Hierarchy()
		{
			yield return this;
			foreach (Transform c in transform.children.ToList())
				foreach (var g in c.gameObject.Hierarchy()) yield return g;
		}

		/// <summary>
		/// A tag that is not defined simply compares false in this stub; Unity reports an error for
		/// a tag missing from its tag list.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour b) { Player.Register(b); if (live) b.Activate(); }
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return Hierarchy().Where(g => includeInactive || g.activeInHierarchy)
				.SelectMany(g => g.GetComponents(type)).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (var g in scene.ToList())
			{
				if (!g.activeInHierarchy || g.name != path[0]) continue;
				if (path.Length == 1 && (g.transform.parent == null || !name.StartsWith("/"))) return g;
				Transform t = g.transform.Find(string.Join("/", path.Skip(1)));
				if (path.Length > 1 && t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return scene.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (var b in components.OfType<MonoBehaviour>().ToList())
				received |= !b.destroyed && b.Message(method, value, value != null);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver on " + name);
		}
	}

	public partial class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public bool CompareTag(string t) { return gameObject.CompareTag(t); }
		public void SendMessage(string method) { gameObject.SendMessage(method); }
		public void SendMessage(string method, object value) { gameObject.SendMessage(method, value); }
		public void SendMessage(string method, object value, SendMessageOptions options) { gameObject.SendMessage(method, value, options); }
	}

	public partial class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour b && gameObject.live && b.awoken) b.Message(value ? "OnEnable" : "OnDisable");
			}
		}
	}

	/// <summary>Scripts: lifecycle and named messages reached by reflection (private ones too), coroutines, Invoke.</summary>
	public partial class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal void Activate()
		{
			if (!awoken) { awoken = true; Message("Awake"); }
			if (enabled && gameObject.live) Message("OnEnable");
		}

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		/// <summary>The overloads of a message on the most-derived class that declares it.</summary>
		internal static MethodInfo[] Methods(Type type, string name)
		{
			lock (methodCache)
			{
				if (methodCache.TryGetValue((type, name), out var found)) return found;
				MethodInfo[] ms = new MethodInfo[0];
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && ms.Length == 0; t = t.BaseType)
					ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
				return methodCache[(type, name)] = ms;
			}
		}

		/// <summary>Calls the named method: the one-argument overload that takes the value when one is given, else the parameterless one.</summary>
		internal bool Message(string method, object value = null, bool hasValue = false)
		{
			var ms = Methods(GetType(), method);
			if (ms.Length == 0) return false;
			MethodInfo m = null;
			if (hasValue)
				m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			m = m ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { hasValue ? value : DefaultOf(m.GetParameters()[0].ParameterType) };
			object result;
			try { result = m.Invoke(this, args); }
			catch (TargetInvocationException e) { Player.Report(e.InnerException, GetType().Name + "." + method); return true; }
			if (result is IEnumerator e2) StartCoroutine(e2);
			return true;
		}
		static object DefaultOf(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Methods(GetType(), methodName).FirstOrDefault();
			if (m == null) { Debug.LogError("Coroutine " + methodName + " not found"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Player.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { Player.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Player.StopCoroutines(this, c => c.root == routine); }
		public void StopCoroutine(Coroutine routine) { Player.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { Player.StopCoroutines(this, c => true); }

		public void Invoke(string method, float time) { Player.AddInvoke(this, method, time, -1f); }
		public void InvokeRepeating(string method, float time, float rate) { Player.AddInvoke(this, method, time, rate); }
		public void CancelInvoke() { Player.CancelInvoke(this, null); }
		public void CancelInvoke(string method) { Player.CancelInvoke(this, method); }
		public bool IsInvoking(string method) { return Player.IsInvoking(this, method); }

	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		internal object waitFor;
		internal int frame; // the frame it yielded in (a message between frames is in the next one)
		internal long since; // when it began its wait
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// Progress jumps straight from 0 to 1 with isDone in this stub; Unity reports partial
		/// values while the operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
