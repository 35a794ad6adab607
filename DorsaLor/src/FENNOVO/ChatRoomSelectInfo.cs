/*
 * Relays a click on its ComplexButton to OnChatRoomSelect listeners, passing itself so a listener
 * can tell which entry was picked; the click handler is attached in Awake.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class ChatRoomSelectInfo : MonoBehaviour
    {
        public ComplexButton m_SelectButton;

        public UnityAction<ChatRoomSelectInfo> OnChatRoomSelect;

        public void Awake()
        {
            m_SelectButton.m_OnBtnClickClbck += OnLanguageSelect;
        }

        private void OnLanguageSelect(ComplexButton complexButton)
        {
            if (OnChatRoomSelect != null)
                OnChatRoomSelect(this);
        }
    }
}
