// Stand-in for Unity's UI (UnityEngine.UI) and its events (UnityEngine.Events): only the members the
// game's scripts call. A host taps a button by calling its onClick.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction l in listeners.ToArray()) l(); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white };
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : Selectable
	{
		public float value, maxValue = 1;
	}
}
