// Stands in for the iTween tweening component. Own code, written from the calls in src: each
// static call adds one iTween to the target GameObject, which runs its tween in Update with
// Time.deltaTime and sends the start/update/complete callbacks by name (SendMessage).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	// The order matters: theme JSON gives the ease as an int cast to this enum.
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	public bool isRunning;
	public int repeatCount;   // runs before the tween ends; 0 = endless (only with a loop type)
	public LoopType loopType;

	static readonly List<iTween> live = new List<iTween>();

	string type;   // move, rotate, scale, punch, color, value
	bool by;       // amounts relative to the start (RotateBy, ScaleBy, PunchScale)
	Hashtable args;
	string tweenName;
	EaseType easeType;
	float time, delay, elapsed;
	bool isLocal, begun, paused, stopped, backwards;
	int runs;
	Vector3 from, to, current;
	Vector3[] path;
	Quaternion fromRotation, toRotation;
	Color fromColor, toColor;
	Renderer colorRenderer;

	// ---- entry points ----

	public static Hashtable Hash(params object[] pairs)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < pairs.Length; i += 2)
			hash[pairs[i]] = pairs[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", false); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", false); }
	// amount is in full turns: 1 = 360 degrees
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", true); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", false); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, "scale", true); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color", false); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", false); }

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), "punch", true);
	}

	public static void Stop(GameObject target) { Stop(target, false); }

	public static void Stop(GameObject target, bool includeChildren)
	{
		foreach (iTween t in Tweens(target, includeChildren))
			t.Kill();
	}

	public static void Stop(GameObject target, string type)
	{
		foreach (iTween t in Tweens(target, false))
			if (string.Equals(t.type, type, StringComparison.OrdinalIgnoreCase))
				t.Kill();
	}

	public static void StopByName(string name)
	{
		foreach (iTween t in Live())
			if (t.tweenName != null && t.tweenName == name)
				t.Kill();
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween t in Tweens(target, false))
		{
			t.paused = true;
			t.isRunning = false;
		}
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween t in Tweens(target, false))
		{
			t.paused = false;
			t.isRunning = t.begun;
		}
	}

	public static bool HasTweens(GameObject target)
	{
		return Tweens(target, false).Count > 0;
	}

	static void Launch(GameObject target, Hashtable hash, string type, bool by)
	{
		// keys are matched without regard to case ("easeType" and "easetype" both occur)
		Hashtable a = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in hash)
			a[e.Key.ToString()] = e.Value;

		iTween t = target.AddComponent<iTween>();
		t.type = type;
		t.by = by;
		t.args = a;
		t.tweenName = a["name"] as string;
		t.time = t.Number("time", 1f);
		t.delay = t.Number("delay", 0f);
		t.isLocal = a["islocal"] is bool local && local;
		t.easeType = type == "punch" ? EaseType.punch : a.Contains("easetype") ? ToEnum<EaseType>(a["easetype"]) : EaseType.easeOutExpo;
		t.loopType = a.Contains("looptype") ? ToEnum<LoopType>(a["looptype"]) : LoopType.none;
		t.repeatCount = (int)t.Number("repeatcount", 0f);
	}

	static T ToEnum<T>(object value) where T : struct
	{
		if (value is T e)
			return e;
		if (value is string s)
			return (T)Enum.Parse(typeof(T), s, true);
		return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value));
	}

	static iTween[] Live()
	{
		live.RemoveAll(t => t == null);
		return live.FindAll(t => !t.stopped).ToArray();
	}

	static List<iTween> Tweens(GameObject target, bool includeChildren)
	{
		List<iTween> found = new List<iTween>();
		foreach (iTween t in Live())
			for (Transform p = t.transform; p != null; p = includeChildren ? p.parent : null)
				if (p == target.transform)
				{
					found.Add(t);
					break;
				}
		return found;
	}

	// ---- the component ----

	void Awake() { live.Add(this); }

	void OnDestroy() { live.Remove(this); }

	void Kill()
	{
		stopped = true;
		isRunning = false;
		Destroy(this);
	}

	void Update()
	{
		if (stopped || paused || args == null)
			return;
		if (!begun)
		{
			if (delay > 0f)
			{
				delay -= Time.deltaTime;
				return;
			}
			Begin();
			if (stopped)
				return;
		}

		elapsed += Time.deltaTime;
		float done = time > 0f ? Math.Min(elapsed / time, 1f) : 1f;
		Apply(Ease(easeType, backwards ? 1f - done : done));
		Send("onupdate", type == "value" ? Value() : args["onupdateparams"]);
		if (done < 1f || stopped)
			return;

		runs++;
		if (loopType == LoopType.none || (repeatCount > 0 && runs >= repeatCount))
		{
			Kill();
			Send("oncomplete", args["oncompleteparams"]);
			return;
		}
		elapsed = Math.Max(elapsed - time, 0f);   // the overshoot carries into the next run
		if (loopType == LoopType.pingPong)
			backwards = !backwards;
	}

	// Runs when the delay is over: onstart first (it may set the start pose), then the start
	// values are read. A newer tween of the same kind replaces one already running on the object.
	void Begin()
	{
		begun = true;
		isRunning = true;
		Send("onstart", args["onstartparams"]);
		foreach (iTween t in Tweens(gameObject, false))
			if (t != this && t.begun && t.type == type && type != "value")
				t.Kill();

		Transform tr = transform;
		if (type == "value")
		{
			from = ToVector(args["from"]);
			to = ToVector(args["to"]);
			return;
		}
		if (type == "color")
		{
			colorRenderer = GetComponent<Renderer>();
			if (colorRenderer != null)
				fromColor = colorRenderer.material.color;
			toColor = args["color"] is Color c ? c : fromColor;
			return;
		}

		if (type == "move")
			from = isLocal ? tr.localPosition : tr.position;
		else if (type == "rotate")
		{
			from = isLocal ? tr.localEulerAngles : tr.eulerAngles;
			fromRotation = isLocal ? tr.localRotation : tr.rotation;
		}
		else
			from = tr.localScale;

		// "to" tweens start from the current value; a missing axis keeps its current value
		Vector3 v = !by ? from : type == "scale" ? Vector3.one : Vector3.zero;
		string key = by ? "amount" : type == "move" ? "position" : type == "rotate" ? "rotation" : "scale";
		if (args[key] is Vector3 given)
			v = given;
		v = new Vector3(Number("x", v.x), Number("y", v.y), Number("z", v.z));

		if (!by)
			to = v;
		else if (type == "rotate")
			to = from + v * 360f;
		else if (type == "scale")
			to = Vector3.Scale(from, v);
		else
			to = from + v;
		toRotation = Quaternion.Euler(to);

		if (type == "move" && args["path"] is Vector3[] points)
		{
			path = new Vector3[points.Length + 1];
			path[0] = from;
			points.CopyTo(path, 1);
		}
	}

	void Apply(float e)
	{
		Transform tr = transform;
		current = from + (to - from) * e;
		if (type == "move")
		{
			Vector3 p = path != null ? PathPoint(e) : current;
			if (isLocal) tr.localPosition = p; else tr.position = p;
		}
		else if (type == "rotate" && by)
		{
			if (isLocal) tr.localEulerAngles = current; else tr.eulerAngles = current;
		}
		else if (type == "rotate")
		{
			Quaternion q = Quaternion.Slerp(fromRotation, toRotation, e);
			if (isLocal) tr.localRotation = q; else tr.rotation = q;
		}
		else if (type == "color")
		{
			if (colorRenderer != null)
				colorRenderer.material.color = fromColor + (toColor - fromColor) * e;
		}
		else if (type != "value")
			tr.localScale = current;
	}

	// piecewise-linear along the path, at even speed
	Vector3 PathPoint(float e)
	{
		float total = 0f;
		for (int i = 1; i < path.Length; i++)
			total += Vector3.Distance(path[i - 1], path[i]);
		float d = e * total;
		for (int i = 1; i < path.Length; i++)
		{
			float length = Vector3.Distance(path[i - 1], path[i]);
			if (d <= length || i == path.Length - 1)
				return length > 0f ? path[i - 1] + (path[i] - path[i - 1]) * (d / length) : path[i];
			d -= length;
		}
		return path[0];
	}

	object Value()
	{
		if (args["to"] is Vector2)
			return new Vector2(current.x, current.y);
		if (args["to"] is Vector3)
			return current;
		return current.x;
	}

	static Vector3 ToVector(object o)
	{
		if (o is Vector2 v2) return new Vector3(v2.x, v2.y, 0f);
		if (o is Vector3 v3) return v3;
		return new Vector3(Convert.ToSingle(o), 0f, 0f);
	}

	float Number(string key, float otherwise)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : otherwise;
	}

	// Sends the callback named by args[key] to args[key + "target"] (else this object), with
	// param when there is one. A target that has been destroyed gets nothing.
	void Send(string key, object param)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method))
			return;
		object named = args[key + "target"];
		GameObject target = named == null ? gameObject : named as GameObject;
		if (target == null)
			return;
		if (param == null)
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	// ---- easing: t in 0..1 gives the share of the way done ----

	static float Ease(EaseType ease, float t)
	{
		if (ease == EaseType.linear)
			return t;
		if (ease == EaseType.spring)
			return 1f - MathF.Cos(t * MathF.PI * 2.5f) * MathF.Exp(-6f * t);
		if (ease == EaseType.punch)   // swings around the start and comes back to it
			return t <= 0f || t >= 1f ? 0f : MathF.Sin(t * MathF.PI * 6f) * (1f - t);

		int i = (int)ease;
		int family = i < 21 ? i / 3 : 7 + (i - 23) / 3;
		int mode = i < 21 ? i % 3 : (i - 23) % 3;   // 0 in, 1 out, 2 in-out
		if (mode == 0)
			return EaseIn(family, t);
		if (mode == 1)
			return 1f - EaseIn(family, 1f - t);
		return t < 0.5f ? EaseIn(family, 2f * t) / 2f : 1f - EaseIn(family, 2f - 2f * t) / 2f;
	}

	// quad, cubic, quart, quint, sine, expo, circ, bounce, back, elastic
	static float EaseIn(int family, float t)
	{
		switch (family)
		{
			case 0: return t * t;
			case 1: return t * t * t;
			case 2: return t * t * t * t;
			case 3: return t * t * t * t * t;
			case 4: return 1f - MathF.Cos(t * MathF.PI / 2f);
			case 5: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
			case 6: return 1f - MathF.Sqrt(Math.Max(0f, 1f - t * t));
			case 7: return 1f - BounceOut(1f - t);
			case 8: return t * t * (2.70158f * t - 1.70158f);
			default: return t <= 0f || t >= 1f ? t : -MathF.Pow(2f, 10f * (t - 1f)) * MathF.Sin((t - 1.075f) * 2f * MathF.PI / 0.3f);
		}
	}

	static float BounceOut(float t)
	{
		const float k = 7.5625f, w = 2.75f;
		if (t < 1f / w) return k * t * t;
		if (t < 2f / w) { t -= 1.5f / w; return k * t * t + 0.75f; }
		if (t < 2.5f / w) { t -= 2.25f / w; return k * t * t + 0.9375f; }
		t -= 2.625f / w;
		return k * t * t + 0.984375f;
	}
}
