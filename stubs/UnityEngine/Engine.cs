// A plain stand-in for the Unity engine's static services (not the engine): Time, Debug,
// Application, Cursor, the inspector attributes and RuntimeInitializeOnLoadMethod.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		// Kept in double so that many small steps add up without drift.
		internal static double frameTime, fixedStepTime, realTime;
		internal static float frameDelta;
		internal static bool inFixedStep;
		public static float time => (float)(inFixedStep ? fixedStepTime : frameTime);
		public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			frameTime = fixedStepTime = realTime = 0;
			frameDelta = unscaledDeltaTime = 0;
			inFixedStep = false;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string text = message?.ToString() ?? "Null";
			Host.logs.Add((type, text));
			Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
		}
		public static void Log(object message) => Write(LogType.Log, message);
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogError(object message, Object context) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
	}

	public static class Application
	{
		// The setting UNITY_PERSISTENT_DATA_PATH points it at a folder of this machine.
		static string dataPath;
		public static string persistentDataPath
		{
			get => dataPath ??= Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
				?? Path.Combine(Path.GetTempPath(), "game-persistent-data");
			set => dataPath = value;
		}
		/// <summary>
		/// This is always false in this stub, while in Unity it is true when the game runs inside
		/// the editor.
		/// </summary>
		public static bool isEditor => false;
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	/// <summary>
	/// The types are taken and dropped: AddComponent in this stub adds no required component, while
	/// Unity's adds any that are missing.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } public RequireComponent(Type a, Type b) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
		public DefaultExecutionOrder(int order) { this.order = order; }
		public int order { get; }
	}
	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute() { }
		/// <summary>
		/// The load type is ignored: Host.StartGame runs all such methods together, while Unity
		/// runs BeforeSceneLoad ones before the first scene loads and the default AfterSceneLoad
		/// ones after it.
		/// </summary>
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
	}
}
