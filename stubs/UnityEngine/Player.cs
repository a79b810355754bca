// Stand-in for the Unity player loop: the host calls Player.Frame(deltaTime) to run one frame
// (Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, OnRenderObject, OnGUI, end of
// frame, destroys), Player.SendMessage for what the Android app's UnitySendMessage does, and
// Player.ApplicationPause for OnApplicationPause. Script exceptions are logged, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Player
	{
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		class Invocation { public MonoBehaviour owner; public string method; public float time, rate; }
		static readonly List<Invocation> invokes = new List<Invocation>();

		/// <summary>Unhandled script exceptions seen so far (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		internal static void Report(Exception e, string where)
		{
			Errors.Add(e);
			Debug.LogError("Exception in " + where + ": " + e);
		}

		internal static void Register(MonoBehaviour b) { behaviours.Add(b); }

		static IEnumerable<MonoBehaviour> Running()
		{
			return behaviours.ToList().Where(b => !b.destroyed && b.enabled && b.awoken && b.gameObject.live);
		}

		/// <summary>Runs one frame of deltaTime seconds.</summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			inFrame = true;
			Input.BeginFrame();
			foreach (var b in Running().Where(b => !b.started)) { b.started = true; b.Message("Start"); }
			Input.SendMouseEvents();
			// FixedUpdate runs exactly once per frame here, whatever deltaTime is. Unity runs it
			// zero or more times a frame to keep pace with its fixed timestep.
			foreach (var b in Running()) b.Message("FixedUpdate");
			foreach (var b in Running()) b.Message("Update");
			RunInvokes();
			StepCoroutines(false);
			foreach (var b in Running()) b.Message("LateUpdate");
			foreach (var b in Running()) b.Message("OnRenderObject");
			foreach (var b in Running()) b.Message("OnGUI");
			StepCoroutines(true);
			RunDestroys();
			Input.EndFrame();
			inFrame = false;
		}
		static bool inFrame;

		/// <summary>What UnitySendMessage does: the named object's method, with one string argument or none.</summary>
		public static void SendMessage(string objectName, string method, string argument)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null) { Debug.LogError("SendMessage: no object " + objectName); return; }
			var before = coroutines.ToList();
			go.SendMessage(method, argument, SendMessageOptions.RequireReceiver);
			// The message comes within a frame: what it started to wait for the end of the frame goes on at that end.
			foreach (var c in coroutines.Except(before).Where(c => c.waitFor is WaitForEndOfFrame).ToList()) Advance(c);
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (var b in behaviours.ToList().Where(b => !b.destroyed && b.awoken && b.gameObject.live))
				b.Message("OnApplicationPause", paused, true);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, root = routine, methodName = name };
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
		}

		static bool Ready(Coroutine c, bool endFrame)
		{
			object w = c.waitFor;
			if (endFrame) return w is WaitForEndOfFrame;
			switch (w)
			{
				case WaitForEndOfFrame _: return false;
				case float until: return Time.time >= until - 1e-5f;
				case Coroutine other: return other.done;
				case WWW www: return www.isDone;
				case AsyncOperation op: return op.isDone;
				// A yielded object of any type not listed above resumes at the next frame's step
				// after Update. So an instruction such as WaitForFixedUpdate does not wait for its
				// own point in the frame, as it does in Unity.
				default: return Time.frameCount > c.frame; // null or an object: the next frame
			}
		}

		static void StepCoroutines(bool endFrame)
		{
			// waits that end in the same frame resume in the order they began
			foreach (var c in coroutines.OrderBy(c => c.since).ToList())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.live && !c.owner.gameObject.isAsset) { c.done = true; coroutines.Remove(c); continue; }
				if (Ready(c, endFrame)) Advance(c);
			}
		}

		static long waits;
		static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Report(ex, c.owner.GetType().Name + " coroutine"); more = false; c.stack.Clear(); break; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitFor = y is WaitForSeconds w ? (object)(Time.time + w.seconds) : y;
				c.frame = Time.frameCount + (inFrame ? 0 : 1);
				c.since = ++waits;
				return;
			}
			c.done = true;
			coroutines.Remove(c);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(i => i.owner == (object)owner && i.method == method);
		}
		static void RunInvokes()
		{
			foreach (var i in invokes.ToList())
			{
				if (!invokes.Contains(i) || Time.time < i.time - 1e-5f) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.rate >= 0f) i.time += Math.Max(i.rate, 1e-4f); else invokes.Remove(i);
				// A disabled behaviour's invocation is skipped here while its schedule still
				// advances. In Unity, Invoke and InvokeRepeating keep calling a disabled
				// MonoBehaviour.
				if (i.owner.gameObject.live && i.owner.enabled) i.owner.Message(i.method);
			}
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float t) { destroys.Add((o, Time.time + t)); }
		static void RunDestroys()
		{
			foreach (var d in destroys.ToList())
			{
				if (Time.time < d.time - 1e-5f) continue;
				destroys.Remove(d);
				if (!d.obj.destroyed) DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o is Transform t) o = t.gameObject;
			if ((o as GameObject ?? (o as Component)?.gameObject)?.isAsset == true) { Debug.LogError("Destroying assets is not permitted: " + o.name); return; }
			if (o is GameObject g)
			{
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				// every OnDestroy runs while the hierarchy's components can still be reached
				var all = g.Hierarchy().ToList();
				foreach (var c in all.SelectMany(x => x.components).ToList()) EndComponent(c);
				foreach (var x in all)
				{
					foreach (var c in x.components) c.destroyed = true;
					x.destroyed = true;
					GameObject.scene.Remove(x);
				}
			}
			else if (o is Component c)
			{
				EndComponent(c);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}
		static void EndComponent(Component c)
		{
			if (c is MonoBehaviour b && behaviours.Remove(b))
			{
				if (b.awoken && b.enabled && b.gameObject.live) b.Message("OnDisable");
				if (b.awoken) b.Message("OnDestroy");
				StopCoroutines(b, x => true);
				CancelInvoke(b, null);
			}
		}
	}

	/// <summary>Instantiate: a deep copy of a GameObject's hierarchy and components, with references
	/// inside the copied hierarchy pointing at the copies (Unity's serialized fields only).</summary>
	static class Cloner
	{
		public static Object Clone(Object original)
		{
			if (original is Component oc)
			{
				var copy = (GameObject)Clone(oc.gameObject);
				int i = oc.gameObject.components.IndexOf(oc);
				return copy.components[i];
			}
			if (!(original is GameObject og))
			{
				// Other objects are copied with MemberwiseClone, so reference fields such as a
				// Material's property dictionary stay shared with the original. The name also gets
				// no "(Clone)" suffix, unlike Unity's independent copy.
				var o = (Object)Copy(original);
				o.name = original.name;
				return o;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(og, null, map);
			root.name = og.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			foreach (var g in root.Hierarchy().ToList())
				foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
				{
					Player.Register(b);
					if (g.live) b.Activate();
				}
			return root;
		}

		static object Copy(object o)
		{
			return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
			g.SetActiveQuietly(src.activeSelf);
			map[src] = g;
			foreach (var c in src.components)
			{
				if (c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(nc);
				map[c] = nc;
			}
			if (parent != null) { g.transform.SetParent(parent, false); }
			foreach (var child in src.transform.children) if (!child.destroyed) CopyTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
			if (from is Transform ft)
			{
				var tt = (Transform)to;
				tt.localPosition = ft.localPosition; tt.localRotation = ft.localRotation; tt.localScale = ft.localScale;
				// Only position, rotation, scale and, for a RectTransform, sizeDelta carry over
				// here. Unity copies the rest of a RectTransform's layout, such as anchors and
				// pivot.
				if (ft is RectTransform fr) ((RectTransform)to).sizeDelta = fr.sizeDelta;
				return;
			}
			bool script = from is MonoBehaviour;
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (script && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.IsNotSerialized || f.IsInitOnly && script) continue;
					object v = f.GetValue(from);
					if (script && !Serializable(f.FieldType)) continue;
					f.SetValue(to, Remap(v, map, script));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.Namespace == "UnityEngine" && t.IsValueType || t.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(t);
		}

		static object Remap(object v, Dictionary<Object, Object> map, bool script)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map, script), i);
				return na;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) nl.Add(Remap(x, map, script));
				return nl;
			}
			return v;
		}
	}

	public partial class GameObject
	{
		internal void SetActiveQuietly(bool value) { selfActive = value; }
	}
}
