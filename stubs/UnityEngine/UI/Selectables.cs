// Stand-in for UnityEngine.UI (buttons, slider, input field), not the real engine: the host clicks through Button.Click.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		// As in the engine: not interactable when this or any parent CanvasGroup is not interactable.
		internal bool IsInteractableInGroups()
		{
			if (!interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable)
					return false;
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		// Stand-in only: a tap on the button, as the host and tests give it: pointer down, up, then click.
		public void Click()
		{
			if (!gameObject.activeInHierarchy || !enabled || !IsInteractableInGroups())
				return;
			var data = new PointerEventData();
			GetComponent<IPointerDownHandler>()?.OnPointerDown(data);
			GetComponent<IPointerUpHandler>()?.OnPointerUp(data);
			onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float current;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float value
		{
			get { return current; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == current)
					return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string current = string.Empty;

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public string text
		{
			get { return current; }
			set
			{
				string v = value ?? string.Empty;
				if (v == current)
					return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
