// Stand-in for the Unity engine's UnityEngine.UI.InputField (the engine can't be had here): the text, kept to
// the content type and the character limit, with its change and end-of-edit events; no keyboard input.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum ContentType
		{
			Standard,
			IntegerNumber
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		protected string m_Text = string.Empty;
		[SerializeField]
		private int m_CharacterLimit;
		[SerializeField]
		private ContentType m_ContentType;
		[SerializeField]
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField]
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		protected TouchScreenKeyboard m_Keyboard;
		private bool m_AllowInput;

		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = Validate(value ?? string.Empty);
				if (m_Text == newText)
					return;
				m_Text = newText;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		/// <summary>
		/// 0 means no limit; a longer text is cut.
		/// </summary>
		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				text = m_Text;
			}
		}

		public ContentType contentType
		{
			get { return m_ContentType; }
			set
			{
				m_ContentType = value;
				text = m_Text;
			}
		}

		public bool isFocused
		{
			get { return m_AllowInput; }
		}

		// An integer keeps its digits and a leading minus.
		private string Validate(string value)
		{
			if (m_ContentType == ContentType.IntegerNumber)
			{
				StringBuilder sb = new StringBuilder();
				foreach (char c in value)
				{
					if ((c >= '0' && c <= '9') || (c == '-' && sb.Length == 0))
						sb.Append(c);
				}
				value = sb.ToString();
			}
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
				value = value.Substring(0, m_CharacterLimit);
			return value;
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_AllowInput = true;
		}

		/// <summary>
		/// Ends editing; the end-of-edit event gets the text.
		/// </summary>
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
				return;
			m_AllowInput = false;
			m_Keyboard = null;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}
