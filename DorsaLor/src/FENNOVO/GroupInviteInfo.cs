/*
 * A UI panel with a header, an empty-list message, a scroll and a list of text buttons. A click on
 * any button is turned into that button's index in m_Buttons and passed to m_OnClick. Localize
 * fills the texts from localization keys, and ShowButton leaves at most one button visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public sealed class GroupInviteInfo : MonoBehaviour
    {
        public Text m_Header = null;
        public Text m_NobodyToInvite = null;

        public SmartScroll m_Scroll = null;
        public List<TextButton> m_Buttons = null;

        public UnityAction<int> m_OnClick;

        public void Awake()
        {
            // m_Buttons must be assigned before Awake, since every button is subscribed here.
            foreach (var button in m_Buttons)
            {
                button.m_OnBtnClickClbck += OnClick;
            }
        }

        public void Localize(string header, string nobodyToInvite = null, params string[] buttons)
        {
            if (m_Header != null && header != null)
            {
                m_Header.text = LocalizationManager.GetLocalization(header);
            }

            if (m_NobodyToInvite != null && nobodyToInvite != null)
            {
                m_NobodyToInvite.text = LocalizationManager.GetLocalization(nobodyToInvite);
            }

            // buttons[i] goes to m_Buttons[i], so more keys than buttons throws, and fewer keys
            // leave the remaining buttons unchanged.
            for (var i = 0; i < buttons.Length; i++)
            {
                m_Buttons[i].SetText(LocalizationManager.GetLocalization(buttons[i]));
            }
        }

        public void ShowButton(int index)
        {
            for (var i = 0; i < m_Buttons.Count; i++)
            {
                // Every button except index is hidden, and an index outside the list hides them
                // all.
                m_Buttons[i].Hide(i != index);
            }
        }

        private void OnClick(ComplexButton arg0)
        {
            if (m_OnClick != null)
            {
                // IndexOf gives -1 when the sender is not a TextButton or is not in m_Buttons.
                m_OnClick(m_Buttons.IndexOf(arg0 as TextButton));
            }
        }
    }
}
