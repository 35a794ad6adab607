using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// One emoji of the picker; m_Id is the emoji sent when it is clicked.
	/// </summary>
	public class EmojiButton : ComplexButton
	{
		public Image m_Ico;

		[System.NonSerialized]
		public byte m_Id;

		public void SetInfo(byte id)
		{
			m_Id = id;
			if (m_Ico != null) m_Ico.sprite = GUIPool.m_Instance.GetEmojiIcon(id);
		}
	}
}
