using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Guildmate row of the team invite panel; a click selects the mate (OnSelect with its id).
	/// </summary>
	public class MatePlayerInfo : MonoBehaviour, IPlayerInfo
	{
		public Text m_PlayerName;
		public Button m_BtnSelect;

		[System.NonSerialized]
		public RectTransform m_RTransform;

		private Mate m_Mate;

		public string PlayerID
		{
			get { return m_Mate != null ? m_Mate.m_Id : null; }
		}

		public UnityAction<string> OnSelect { get; set; }

		private void Awake()
		{
			m_RTransform = transform as RectTransform;
			if (m_BtnSelect != null) m_BtnSelect.onClick.AddListener(Select);
		}

		public void SetData(Mate mate)
		{
			m_Mate = mate;
			if (m_PlayerName != null) m_PlayerName.text = mate != null ? mate.m_Name : string.Empty;
		}

		private void Select()
		{
			if (m_Mate != null && OnSelect != null) OnSelect(m_Mate.m_Id);
		}
	}
}
