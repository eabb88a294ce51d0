// Stand-in for UnityEngine.UI (Unity UI): the widgets a user works (Button, Toggle, Dropdown, InputField, Slider, ScrollRect).
// A widget raises its event when its value is set, as Unity's do.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField]
		bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public virtual bool IsInteractable()
		{
			return interactable;
		}

		public virtual void Select()
		{
			if (EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsInteractable())
				Select();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
				isOn = !isOn;
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text { get; set; }
			public Sprite image { get; set; }

			public OptionData(string text)
			{
				this.text = text;
			}

			public OptionData(string text, Sprite image)
			{
				this.text = text;
				this.image = image;
			}
		}

		public class DropdownEvent : UnityEvent<int> { }

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		[SerializeField]
		List<OptionData> m_Options = new List<OptionData>();

		[SerializeField]
		int m_Value;

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

		// As in Unity: clamped to the options, and unchanged when there are none.
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || options.Count == 0)
					return;
				m_Value = Mathf.Clamp(value, 0, options.Count - 1);
				onValueChanged.Invoke(m_Value);
			}
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }

		public class OnChangeEvent : UnityEvent<string> { }

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		[SerializeField]
		string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_Text == value)
					return;
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}

		public bool isFocused { get; private set; }

		public void ActivateInputField()
		{
			// Unity focuses the field on its next update, so isFocused turns true only later; this
			// stub sets it at once and never clears it.
			isFocused = true;
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		[SerializeField]
		float m_Value;

		public float value
		{
			get { return m_Value; }
			set
			{
				// Any float is stored here, unlike Unity, which clamps to minValue and maxValue (0
				// to 1 by default) and rounds when wholeNumbers is on.
				if (m_Value == value)
					return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	// Scrolls nothing: there is no drawn content to move.
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}
	}
}
