// Stand-in for Unity's UI and events (UnityEngine.UI: Graphic, Image, Text, Selectable, Button, Toggle,
// Slider; UnityEngine.Events: UnityAction, UnityEvent): plain state; Host.Click is the finger.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic { }

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Toggle : Selectable
	{
		bool on = true;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		/// <summary>Setting a different value fires onValueChanged.</summary>
		public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}

	public class Slider : MonoBehaviour
	{
		public float minValue, maxValue = 1, value;
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>Only its namespace is used by the scripts.</summary>
	public class EventSystem : MonoBehaviour { }
}
