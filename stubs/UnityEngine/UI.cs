// A plain stand-in for the Unity engine's UI packages (not the engine): UnityEngine.UI,
// UnityEngine.EventSystems, UnityEngine.Events and TextMeshPro's TMP_Text. Nothing is drawn;
// the values are kept for the host to read.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Values are plain fields the host reads; unlike Unity, setting them clamps nothing and raises
	/// no events.
	/// </summary>
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<Action> listeners = new List<Action>();
		public void AddListener(Action call) => (listeners ??= new List<Action>()).Add(call);
		public void Invoke()
		{
			foreach (var call in (listeners ?? new List<Action>()).ToArray()) call();
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public struct Navigation
	{
		public Selectable selectOnUp, selectOnDown;
	}

	public class Selectable : Behaviour
	{
		public Navigation navigation;
	}

	public class Button : Selectable
	{
	}

	public class Slider : Selectable
	{
		public float value;
	}

	public class Toggle : Selectable
	{
		public bool isOn;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current => Object.FindObjectOfType<EventSystem>();
		public GameObject firstSelectedGameObject;
		public GameObject currentSelectedGameObject { get; private set; }
		/// <summary>
		/// Only stores the object; Unity also sends deselect and select events.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
	}
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.UI.Graphic
	{
		public string text = "";
		public void SetText(string value) => text = value;
	}
	public class TextMeshProUGUI : TMP_Text { }
}
