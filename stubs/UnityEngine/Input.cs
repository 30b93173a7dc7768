// A plain stand-in for the Unity engine's Input System package (not the package): actions keep
// a value and raise started/performed/canceled; the host presses, performs, releases and sets them.
using System;

namespace UnityEngine.InputSystem
{
	public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

	public class InputAction
	{
		object value;
		int pressFrame = -1;
		public string name { get; }
		public bool enabled { get; private set; }
		public event Action<CallbackContext> started, performed, canceled;

		public InputAction(string name = null)
		{
			this.name = name;
			Host.OnReset += Clear;
		}
		public void Enable() => enabled = true;
		public void Disable() => enabled = false;

		/// <summary>True only in the frame of a press.</summary>
		public bool triggered => enabled && pressFrame == Time.frameCount;
		public T ReadValue<T>() where T : struct => enabled && value is T v ? v : default;

		// The host's side: a press is seen in the next frame.
		public void Press()
		{
			value = 1f;
			pressFrame = Time.frameCount + 1;
			Raise(started, InputActionPhase.Started);
		}
		public void Perform() => Raise(performed, InputActionPhase.Performed);
		public void Release()
		{
			value = null;
			Raise(canceled, InputActionPhase.Canceled);
		}
		public void Set<T>(T newValue) where T : struct => value = newValue;

		// A new scene starts with nothing held and nothing bound (the old scene's objects are gone).
		void Clear()
		{
			value = null;
			pressFrame = -1;
			started = performed = canceled = null;
		}

		void Raise(Action<CallbackContext> callback, InputActionPhase phase)
		{
			if (enabled) callback?.Invoke(new CallbackContext(this, phase));
		}

		public struct CallbackContext
		{
			readonly InputAction action;
			public InputActionPhase phase { get; }
			internal CallbackContext(InputAction action, InputActionPhase phase) { this.action = action; this.phase = phase; }
			public bool started => phase == InputActionPhase.Started;
			public bool performed => phase == InputActionPhase.Performed;
			public bool canceled => phase == InputActionPhase.Canceled;
			public T ReadValue<T>() where T : struct => action.ReadValue<T>();
		}
	}

	public class Gamepad
	{
		/// <summary>The gamepad in use; the host plugs one in or takes it away.</summary>
		public static Gamepad current { get; set; }
	}
}
