// Stand-in for Unity's UI controls (Selectable, Button, Dropdown): a click runs onClick when active, enabled and interactable; a dropdown keeps its options and value, shows the chosen one in its caption and calls onValueChanged when its value changes.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public virtual bool IsInteractable() { return m_Interactable; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// A click (the start program's and the tests' way to press a UI button).
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable())
				m_OnClick.Invoke();
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text { get; set; }

			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}

		[SerializeField] private Text m_CaptionText;
		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private int m_Value;

		[System.Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }

		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }

		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0)
					return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options)
				m_Options.Add(new OptionData(option));
			RefreshShownValue();
		}

		public void RefreshShownValue()
		{
			if ((object)m_CaptionText != null)
				m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
		}
	}
}
