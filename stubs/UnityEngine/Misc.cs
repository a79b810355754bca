// Stand-in for Unity's audio, legacy animation, lights, particles, UI and event-system types:
// plain data holders (no sound, no drawing) that keep the state the scripts set and read.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class AudioClip : Object { public float length; }
	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, even once a non-looping clip would have ended; in Unity
		/// it turns false when the clip finishes.
		/// </summary>
		public void Play() { isPlaying = clip != null && enabled; }
		public void Stop() { isPlaying = false; }
	}
	public static partial class AudioListener
	{
		public static bool pause;
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public partial class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}
	public partial class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		public float time;
		public WrapMode wrapMode;
	}
	/// <summary>Legacy animation: named clips; Play records which one plays.</summary>
	public partial class Animation : Behaviour, IEnumerable
	{
		public List<AnimationState> states = new List<AnimationState>();
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationClip clip;
		public string playing;
		public bool isPlaying { get { return playing != null; } }
		public void AddClip(AnimationClip c, string name) { states.Add(new AnimationState { clip = c, name = name }); c.name = name; if (clip == null) clip = c; }
		public int GetClipCount() { return states.Count; }
		public AnimationClip GetClip(string name) { return states.FirstOrDefault(s => s.name == name)?.clip; }
		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { if (GetClip(name) == null) return false; playing = name; return true; }
		public void Stop() { playing = null; }
		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public partial class Light : Behaviour
	{
		public Color color = Color.white;
		public LightType type = LightType.Directional;
		public Texture cookie;
		public float intensity = 1f;
	}

	public partial class ParticleSystem : Component
	{
		public float startSize = 1f;
		public float startSpeed = 5f;
		public bool isPlaying { get; private set; } = true;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public partial class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}

namespace UnityEngine.UI
{
	public partial class Graphic : Behaviour { public Color color = Color.white; }
	public partial class Text : Graphic { public string text = ""; }
	public partial class Image : Graphic { }
	public partial class Button : Behaviour { }
	public partial class RawImage : Graphic { public Texture texture; }
	public partial class GraphicRaycaster : Behaviour
	{
		/// <summary>
		/// Adds nothing to results, so no UI graphic is ever hit; Unity fills the list with the
		/// graphics under the pointer.
		/// </summary>
		public void Raycast(EventSystems.PointerEventData data, System.Collections.Generic.List<EventSystems.RaycastResult> results) { }
	}
}

namespace UnityEngine
{
	public partial class Sprite : Object { public Texture2D texture; }
	public partial class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
	public partial class EventSystem : Behaviour
	{
		public static EventSystem current;
		/// <summary>
		/// Leaves results unchanged, unlike Unity, which fills it with the hits from every
		/// raycaster in the scene.
		/// </summary>
		public void RaycastAll(PointerEventData data, System.Collections.Generic.List<RaycastResult> results) { }
	}
	public partial class PointerEventData
	{
		public PointerEventData(EventSystem system) { }
		public Vector2 position;
	}
	public struct RaycastResult { public GameObject gameObject; }
}
