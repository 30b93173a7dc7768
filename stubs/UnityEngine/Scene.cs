// A plain stand-in for the Unity engine's scene and player loop (not the engine): the running
// scene's objects, activation, destruction, Instantiate's cloning, serialized defaults and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's scene and player loop: a list of live objects, Awake, OnEnable, OnDisable
	/// and OnDestroy messages on activation and destruction, and an Instantiate that rebuilds a
	/// hierarchy and copies its serialized fields through Serialization.
	/// </summary>
	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object, float)> pendingDestroy = new List<(Object, float)>();
		internal static readonly List<(MonoBehaviour, string, float)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static bool buildingPrefab;

		internal static IEnumerable<GameObject> Hierarchy(GameObject root)
		{
			yield return root;
			foreach (var child in root.transform.children.ToList())
				foreach (var g in Hierarchy(child.gameObject)) yield return g;
		}

		internal static IEnumerable<Behaviour> Behaviours(GameObject g) => g.components.OfType<Behaviour>().ToList();

		internal static void Wake(Component c)
		{
			if (!(c is Behaviour b) || b.awoken) return;
			b.awoken = true;
			Messages.Call(b, "Awake", null);
			if (b.enabled && b.gameObject.live && !b.destroyed) Messages.Call(b, "OnEnable", null);
		}

		internal static void Activate(GameObject g)
		{
			if (!g.live) return;
			foreach (var b in Behaviours(g))
			{
				if (b.destroyed || !g.live) continue;
				if (!b.awoken) Wake(b);
				else if (b.enabled) Messages.Call(b, "OnEnable", null);
			}
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (var b in Behaviours(g))
				if (b.awoken && b.enabled && !b.destroyed) Messages.Call(b, "OnDisable", null);
			Coroutines.Stop(c => c.owner.gameObject == g);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (var g in Hierarchy(go).Reverse().ToList())
				{
					if (g.live) Deactivate(g);
					foreach (var b in Behaviours(g))
						if (b.awoken && !b.destroyed) Messages.Call(b, "OnDestroy", null);
					foreach (var c in g.components) c.destroyed = true;
					g.destroyed = true;
					objects.Remove(g);
					Coroutines.Stop(c => c.owner.gameObject == g);
				}
				go.transform.SetParent(null);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is Behaviour b && b.awoken)
				{
					if (b.enabled && c.gameObject.live) Messages.Call(b, "OnDisable", null);
					Messages.Call(b, "OnDestroy", null);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				Coroutines.Stop(r => r.owner == c);
			}
			else obj.destroyed = true;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldStays = true)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is Component) && !(original is GameObject))
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Serialization.CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var root = Build(source, map);
			foreach (var pair in map.Where(p => p.Key is Component).ToList())
				Serialization.CopyFields(pair.Key, pair.Value, map);
			root.name = source.name + "(Clone)";
			var t = root.transform;
			if (parent != null) t.SetParent(parent, false);
			if (position.HasValue) t.SetPositionAndRotation(position.Value, rotation.Value);
			else if (parent == null || worldStays) t.SetPositionAndRotation(source.transform.position, source.transform.rotation);
			foreach (var g in Hierarchy(root).ToList()) Activate(g);
			return map[original];
		}

		static GameObject Build(GameObject source, Dictionary<Object, Object> map)
		{
			bool wasPrefab = buildingPrefab;
			buildingPrefab = false;
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			buildingPrefab = wasPrefab;
			go.SetActiveRaw(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (var c in source.components.Where(c => !(c is Transform)))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform)
				Build(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}
	}

	/// <summary>What the engine's serializer does to a component: empty defaults, and copies for Instantiate.</summary>
	internal static class Serialization
	{
		static readonly Assembly engine = typeof(Object).Assembly;

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) yield return f;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsNotSerialized) return false;
			if (f.DeclaringType.Assembly == engine) return true;
			// Auto-property backing fields are skipped here even when marked [field:
			// SerializeField], which Unity does serialize.
			if (f.IsDefined(typeof(CompilerGeneratedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField));
		}

		static bool IsSerializableClass(Type t)
			=> t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.IsSerializable || t.Assembly == engine) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

		internal static void FillDefaults(object obj, int depth = 0)
		{
			// Filling stops below five levels of nesting, where Unity's serializer goes ten levels
			// deep.
			if (depth > 4) return;
			foreach (var f in Fields(obj.GetType()))
			{
				if (f.GetValue(obj) != null) continue;
				var t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				else if (IsSerializableClass(t))
				{
					value = Activator.CreateInstance(t, true);
					FillDefaults(value, depth + 1);
				}
				if (value != null) f.SetValue(obj, value);
			}
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(source.GetType()))
				f.SetValue(target, Copy(f.GetValue(source), map));
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _: return value;
				case Delegate _: return value;
				case Array a:
				{
					var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map), i);
					return copy;
				}
				case IList list when value.GetType().IsGenericType:
				{
					var copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in list) copy.Add(Copy(item, map));
					return copy;
				}
				// Dictionaries are copied entry by entry here, though Unity does not serialize
				// them and so its Instantiate leaves them as the clone's constructor made them.
				case IDictionary dict:
				{
					var copy = (IDictionary)Activator.CreateInstance(value.GetType());
					foreach (DictionaryEntry e in dict) copy[e.Key] = Copy(e.Value, map);
					return copy;
				}
			}
			var type = value.GetType();
			if (type.IsValueType || !IsSerializableClass(type)) return value;
			var result = Activator.CreateInstance(type, true);
			CopyFields(value, result, map);
			return result;
		}
	}
}
