// A plain stand-in for the Unity engine's object model (not the engine): Object, GameObject,
// Component, Behaviour, MonoBehaviour, ScriptableObject, coroutines and Invoke, run by Host's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] private string objectName = "";
		[NonSerialized] private static int nextId = 1;
		[NonSerialized] private readonly int id = nextId++;

		public virtual string name { get => objectName; set => objectName = value; }
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static implicit operator bool(Object o) => !IsNull(o);
		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => id;

		public static T Instantiate<T>(T original) where T : Object => (T)Scene.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Scene.Clone(original, null, null, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
			=> (T)Scene.Clone(original, null, null, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Scene.Clone(original, position, rotation, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
			=> (T)Scene.Clone(original, position, rotation, parent);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) Scene.pendingDestroy.Add((obj, Time.time + t));
		}
		/// <summary>
		/// This does nothing in this stub, while Unity keeps the object through scene loads; here
		/// Host.Reset destroys it with the rest of the scene.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			if (typeof(GameObject).IsAssignableFrom(typeof(T)))
				return Scene.objects.Where(g => g.activeInHierarchy).Cast<T>().ToArray();
			return Scene.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool inScene;
		[NonSerialized] private bool active = true;
		[NonSerialized] private Transform ownTransform;

		/// <summary>
		/// Any string is accepted here, while Unity throws when a tag that is not defined in the
		/// project is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			inScene = !Scene.buildingPrefab;
			ownTransform = new Transform();
			ownTransform.Attach(this);
			this.components.Add(ownTransform);
			if (inScene) Scene.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => ownTransform;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool live => inScene && !destroyed && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (active == value) return;
			var before = Scene.Hierarchy(this).Where(g => g.live).ToList();
			if (!value)
			{
				foreach (var g in before) Scene.Deactivate(g);
				active = false;
			}
			else
			{
				active = true;
				foreach (var g in Scene.Hierarchy(this).ToList()) Scene.Activate(g);
			}
		}

		internal void SetActiveRaw(bool value) => active = value;
		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			Serialization.FillDefaults(c);
			components.Add(c);
			if (live) Scene.Wake(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
			=> Scene.Hierarchy(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
		/// <summary>
		/// includeInactive is ignored here, so components on inactive parents are gathered too;
		/// Unity skips them unless includeInactive is true.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
				list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null);
		/// <summary>
		/// A method name that no component has is ignored here without a word, while Unity by
		/// default logs an error that the message has no receiver.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (var c in components.OfType<MonoBehaviour>().ToList())
				if (!c.destroyed) Messages.Call(c, methodName, value);
		}

		/// <summary>
		/// This matches the whole name only; Unity also accepts a path through the hierarchy, with
		/// its parts split by slashes.
		/// </summary>
		public static GameObject Find(string name) => Scene.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => Scene.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Scene.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		[NonSerialized] private GameObject owner;
		internal void Attach(GameObject go) => owner = go;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public string tag { get => owner.tag; set => owner.tag = value; }
		public bool CompareTag(string t) => owner.CompareTag(t);

		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
		public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName) => owner.SendMessage(methodName, null);
		public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool awoken, started;
		[SerializeField] private bool isEnabled = true;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && gameObject.live) Messages.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
		public bool isActiveAndEnabled => isEnabled && gameObject.live;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Find(GetType(), methodName);
			if (m == null) throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started!");
			var args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
			var c = StartCoroutine((IEnumerator)m.Invoke(this, args));
			c.method = methodName;
			return c;
		}
		public void StopCoroutine(string methodName) => Coroutines.Stop(c => c.owner == this && c.method == methodName);
		public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(c => c.owner == this && c.root == routine);
		public void StopCoroutine(Coroutine routine) => Coroutines.Stop(c => c == routine);
		public void StopAllCoroutines() => Coroutines.Stop(c => c.owner == this);

		/// <summary>
		/// When the time comes, a method name the type lacks is dropped without a word here, while
		/// Unity logs that the method couldn't be called.
		/// </summary>
		public void Invoke(string methodName, float time) => Scene.invokes.Add((this, methodName, Time.time + time));
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// No Awake or OnEnable is called on the new object here, unlike Unity's CreateInstance.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var o = (T)Activator.CreateInstance(typeof(T), true);
			Serialization.FillDefaults(o);
			return o;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal Func<bool> waiting;
		internal bool done;
		internal int yieldedAt;
	}

	/// <summary>Runs coroutines the way the engine does: the first step at once, the rest after each Update.</summary>
	internal static class Coroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, root = routine };
			if (routine == null) { c.done = true; return c; }
			if (!owner.gameObject.live) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); c.done = true; return c; }
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(Predicate<Coroutine> match)
		{
			foreach (var c in running.Where(c => match(c)).ToList()) { c.done = true; running.Remove(c); }
		}

		// A coroutine resumes no earlier than the frame after the one it yielded in.
		internal static void Tick()
		{
			foreach (var c in running.ToList())
			{
				if (c.done || c.yieldedAt == Time.frameCount) continue;
				if (c.waiting != null && !c.waiting()) continue;
				Advance(c);
			}
		}

		static void Advance(Coroutine c)
		{
			c.waiting = null;
			bool more;
			try { more = c.root.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more) { c.done = true; running.Remove(c); return; }
			c.yieldedAt = Time.frameCount;
			switch (c.root.Current)
			{
				case WaitForSeconds w: { float until = Time.time + w.seconds; c.waiting = () => Time.time >= until; break; }
				case Coroutine inner: c.waiting = () => inner.done; break;
				case IEnumerator nested: { var inner = Start(c.owner, nested); c.waiting = () => inner.done; break; }
			}
		}
	}

	/// <summary>Finds and calls the engine's messages (Awake, Update, OnTriggerEnter...) by name, whatever their access.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).LastOrDefault();
			return cache[(type, name)] = m;
		}

		internal static bool Has(Component c, string name) => Find(c.GetType(), name) != null;

		internal static void Call(Component c, string name, object arg)
		{
			var m = Find(c.GetType(), name);
			if (m == null) return;
			var args = m.GetParameters().Length == 1 ? new[] { arg } : new object[0];
			try
			{
				m.Invoke(c, args);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}
}
