/*
 * A list entry for one chat room: it shows the room's localized name, marks itself selected when
 * the saved chat name matches the room's name, and reports clicks through m_OnRoomSelect.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorsaLor.Scripts;

namespace FENNOVO
{
	public class ChatRoomSelectButton : MonoBehaviour
	{	
		public ComplexButton					m_SelectButton;
		public Image							m_SelectImage;
		public Text								m_LanguageName;

		public UnityAction<ChatRoomSelectButton>	m_OnRoomSelect;

		private CommonParameters.ChatRoomInfo	m_ChatRoom;
		/// <summary>
		/// Setting the property refreshes the name and the selection mark; getting it returns the
		/// last room assigned.
		/// </summary>
		public CommonParameters.ChatRoomInfo	ChatRoom					{ get { return m_ChatRoom; } set { SetInfo(value); } }

		public void								Awake()
		{
			m_SelectButton.	m_OnBtnClickClbck += OnLanguageSelect;
		}

		private void							OnLanguageSelect(ComplexButton complexButton)
		{
			// Clicks are dropped when no listener is set.
			if(m_OnRoomSelect != null) m_OnRoomSelect.Invoke(this);
		}

		private void							SetInfo(CommonParameters.ChatRoomInfo room)
		{
			m_ChatRoom						= room;
			m_LanguageName.text				= LocalizationManager.GetLocalization(room.GetLocalId());
			m_SelectImage.gameObject.SetActive(PlayerPrefsHelper.GetChatName() == room.GetName());
		}
	}
}
