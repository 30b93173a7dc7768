// A plain stand-in for the Unity engine's namespaces the game names but takes nothing from
// (UnityEngine.Audio, UnityEngine.Rendering), and Visual Scripting's GameObject() extension.
namespace UnityEngine.Audio { internal static class Empty { } }
namespace UnityEngine.Rendering { internal static class Empty { } }

namespace Unity.VisualScripting
{
	public static class UnityObjectUtility
	{
		/// <summary>The game object of a GameObject or a component, else null.</summary>
		public static UnityEngine.GameObject GameObject(this UnityEngine.Object uo)
			=> uo is UnityEngine.GameObject go ? go : (uo as UnityEngine.Component)?.gameObject;
	}
}
