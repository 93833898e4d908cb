// Stands in for Unity's UnityEngine.UI module (uGUI): the components the game's screens use.
// Nothing is drawn or raycast; the host side sets values and invokes events itself.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>Base of the drawn elements: a tint colour and the element's RectTransform.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public bool fillClockwise = true;
		private float fill = 1f;

		public float fillAmount { get { return fill; } set { fill = Math.Clamp(value, 0f, 1f); } }
	}

	public class Text : Graphic
	{
		public string text;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	/// <summary>Keeps one of its toggles on: a toggle turned on turns the others off first.</summary>
	public class ToggleGroup : MonoBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		/// <summary>Raised with the new value whenever isOn changes.</summary>
		public ToggleEvent onValueChanged = new ToggleEvent();
		private bool on;
		private ToggleGroup toggleGroup;

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (on && toggleGroup != null)
					foreach (var other in toggleGroup.toggles.ToArray())
						if (other != this) other.isOn = false;
				onValueChanged.Invoke(on);
			}
		}

		public ToggleGroup group
		{
			get { return toggleGroup; }
			set
			{
				toggleGroup?.toggles.Remove(this);
				toggleGroup = value;
				toggleGroup?.toggles.Add(this);
			}
		}
	}

	public class Slider : Selectable
	{
		public float value;
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
		}

		public List<OptionData> options = new List<OptionData>();
		public int value;

		public void ClearOptions() { options.Clear(); value = 0; }
	}
}
