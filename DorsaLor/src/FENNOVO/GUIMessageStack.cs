using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Hint bar for a stack of messages (e.g. "place the building" while one is being placed).
	/// Only the newest message is shown, in the window that pushed it; Pop brings back the one
	/// before, and the bar hides when the stack is empty.
	/// </summary>
	public class GUIMessageStack : MonoBehaviour
	{
		public RectTransform m_RTransform;
		public Text m_Message;

		private struct StackedMessage
		{
			public ICanParentScale m_Owner;
			public string m_Text;
		}

		private readonly List<StackedMessage> m_Messages = new List<StackedMessage>();

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public int Count
		{
			get { return m_Messages.Count; }
		}

		public void Push(ICanParentScale owner, string text)
		{
			StackedMessage mess;
			mess.m_Owner = owner;
			mess.m_Text = text;
			m_Messages.Add(mess);
			ShowTop();
		}

		/// <summary>
		/// Popping an empty stack does nothing.
		/// </summary>
		public void Pop()
		{
			if (m_Messages.Count > 0)
			{
				m_Messages.RemoveAt(m_Messages.Count - 1);
			}
			ShowTop();
		}

		private void ShowTop()
		{
			if (m_Messages.Count == 0)
			{
				gameObject.SetActive(false);
				return;
			}

			StackedMessage top = m_Messages[m_Messages.Count - 1];
			if (top.m_Owner != null && top.m_Owner.GetRTransform() != null)
			{
				m_RTransform.SetParent(top.m_Owner.GetRTransform(), false);
				m_RTransform.SetAsLastSibling();
			}
			if (m_Message != null)
			{
				m_Message.text = top.m_Text;
			}
			gameObject.SetActive(true);
		}
	}
}
