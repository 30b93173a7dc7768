// The host's part, which the engine does in a real game (not the engine): starting the game,
// running frames, resetting the scene between tests, prefabs kept out of the scene, inspector
// fields and the log. The start (example/) and the tests drive the game through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<(LogType, string)> logs = new List<(LogType, string)>();
		public static IReadOnlyList<(LogType type, string message)> Logs => logs;
		public static event Action OnReset;

		/// <summary>Runs the game's [RuntimeInitializeOnLoadMethod] methods, as the engine does at start.</summary>
		public static void StartGame()
		{
			try { Assembly.Load("Game"); } catch (System.IO.IOException) { }
			var engine = typeof(Host).Assembly.GetName().Name;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == engine)))
				foreach (var t in SafeTypes(asm))
					foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) m.Invoke(null, null);
		}

		static IEnumerable<Type> SafeTypes(Assembly asm)
		{
			try { return asm.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		/// <summary>Destroys the whole scene and clears time, coroutines, invokes and the log.</summary>
		public static void Reset()
		{
			foreach (var g in Scene.objects.Where(g => g.transform.parent == null).ToList()) Scene.DestroyNow(g);
			Scene.objects.Clear();
			Scene.pendingDestroy.Clear();
			Scene.invokes.Clear();
			Coroutines.running.Clear();
			Time.Reset();
			Random.InitState(0);
			Cursor.lockState = CursorLockMode.None;
			logs.Clear();
			Physics.Reset();
			Galaxy.Api.GalaxyHost.Reset();
			InputSystem.Gamepad.current = null;
			GUILayout.labels.Clear();
			GUILayout.clicked = null;
			OnReset?.Invoke();
		}

		/// <summary>Makes an object that stays out of the running scene until Instantiate clones it.</summary>
		public static GameObject Prefab(string name, params Type[] components)
		{
			Scene.buildingPrefab = true;
			try { return new GameObject(name, components); }
			finally { Scene.buildingPrefab = false; }
		}

		/// <summary>Makes a child object, in or out of the scene like its parent.</summary>
		public static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			Scene.buildingPrefab = !parent.inScene;
			GameObject go;
			try { go = new GameObject(name); }
			finally { Scene.buildingPrefab = false; }
			go.transform.SetParent(parent.transform, false);
			foreach (var t in components) go.AddComponent(t);
			return go;
		}

		/// <summary>Sets an inspector field (or any field) by name, as a scene file would.</summary>
		public static T Set<T>(T target, string field, object value)
		{
			FieldOf(target.GetType(), field).SetValue(target, value);
			return target;
		}
		public static object Get(object target, string field) => FieldOf(target.GetType(), field).GetValue(target);

		static FieldInfo FieldOf(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}

		/// <summary>Runs frames of dt seconds until the given real time has passed.</summary>
		public static void Run(float seconds, float dt = 0.02f)
		{
			for (float t = 0; t < seconds - 1e-4f; t += dt) Frame(dt);
		}
		public static void Frames(int count, float dt = 0.02f)
		{
			for (int i = 0; i < count; i++) Frame(dt);
		}

		/// <summary>One frame of the player loop: Start, FixedUpdate and physics, Update, Invoke, coroutines, LateUpdate, OnGUI, destruction.</summary>
		public static void Frame(float dt = 0.02f)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.realTime += dt;
			Time.frameDelta = dt * Time.timeScale;
			Time.frameTime += Time.frameDelta;
			RunStarts();
			while (Time.fixedStepTime + Time.fixedDeltaTime <= Time.frameTime + 1e-6)
			{
				Time.fixedStepTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Send("FixedUpdate");
					Physics.Step();
				}
				finally { Time.inFixedStep = false; }
				RunStarts();
			}
			Send("Update");
			foreach (var call in Scene.invokes.Where(i => i.Item3 <= Time.time).OrderBy(i => i.Item3).ToList())
			{
				Scene.invokes.Remove(call);
				if (call.Item1) Messages.Call(call.Item1, call.Item2, null);
			}
			Coroutines.Tick();
			Send("LateUpdate");
			Send("OnGUI");
			foreach (var d in Scene.pendingDestroy.Where(d => d.Item2 <= Time.time).ToList())
			{
				Scene.pendingDestroy.Remove(d);
				Scene.DestroyNow(d.Item1);
			}
		}

		static List<Behaviour> Live(string message) => Scene.objects.Where(g => g.live).SelectMany(Scene.Behaviours)
			.Where(b => b.enabled && Messages.Has(b, message))
			.OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0).ToList();

		static void RunStarts()
		{
			for (var pending = Live("Start").Where(b => !b.started).ToList(); pending.Count > 0; pending = Live("Start").Where(b => !b.started).ToList())
				foreach (var b in pending)
				{
					// Start runs when the behaviour is first active and enabled, however late.
					if (b.destroyed) b.started = true;
					else if (b.isActiveAndEnabled) { b.started = true; Messages.Call(b, "Start", null); }
				}
		}

		static void Send(string message)
		{
			foreach (var b in Live(message))
				if (b.isActiveAndEnabled && !b.destroyed && (b.started || !Messages.Has(b, "Start"))) Messages.Call(b, message, null);
		}
	}
}
