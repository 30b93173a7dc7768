// A plain stand-in for the Unity engine's audio, rendering and animation components (not the
// engine): they draw and play nothing, and keep what they were told (clips played, sprites,
// colours, animator parameters and states) for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>
		/// Settable, and 1 by default, in this stub. In Unity a clip's length is read-only and
		/// follows from its audio data.
		/// </summary>
		public float length { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool mute;
		[System.NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();
		public void PlayOneShot(AudioClip c) => played.Add(c);
		/// <summary>
		/// volumeScale is ignored here: the clip is only recorded, the same as in the other
		/// overload.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) => played.Add(c);
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shown;
		[System.NonSerialized] bool own;
		// The first read after a material is set gives this renderer its own copy.
		public Material material
		{
			get { if (!own && shown != null) { shown = new Material(shown); own = true; } return shown; }
			set { shown = value; own = false; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class TrailRenderer : Renderer
	{
		[System.NonSerialized] public readonly List<Vector3> positions = new List<Vector3>();
		public void AddPosition(Vector3 position) => positions.Add(position);
	}
	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[0];
		public int positionCount { get => points.Length; set => System.Array.Resize(ref points, value); }
		public void SetPosition(int index, Vector3 position) => points[index] = position;
		public Vector3 GetPosition(int index) => points[index];
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
			is var tagged && tagged.Length > 0 ? System.Array.Find(tagged, g => g.GetComponent<Camera>() != null)?.GetComponent<Camera>() : null;
	}

	public class Animator : Behaviour
	{
		[System.NonSerialized] public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		[System.NonSerialized] public readonly List<string> triggers = new List<string>();
		public float speed = 1f;
		public string state { get; private set; } = "";
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
		/// <summary>
		/// The trigger stays true in parameters for good in this stub, while in Unity a trigger
		/// resets once a transition consumes it.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); }
		public void Play(string stateName) => state = stateName;
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => state = stateName;
	}

	public class Animation : Behaviour { }

	[System.Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[System.Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
		// Linear between keys, held flat outside them.
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
			return keys[keys.Length - 1].value;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GUILayout
	{
		/// <summary>The labels drawn so far; the host sets clicked to the label of the button to press.</summary>
		public static readonly List<string> labels = new List<string>();
		public static string clicked;
		public static void Label(string text) => labels.Add(text);
		public static bool Button(string text)
		{
			labels.Add(text);
			if (clicked != text) return false;
			clicked = null;
			return true;
		}
		public static void BeginVertical() { }
		public static void EndVertical() { }
	}
}
