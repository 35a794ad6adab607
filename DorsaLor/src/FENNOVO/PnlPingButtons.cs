/*
 * Turns clicks on configured buttons into arena ping messages. Each PnlPingButtonsList entry pairs
 * a CommonButton with a ClientArenaMessageType. Awake hooks every entry's button. A click that
 * GUIManager approves raises OnPingButtonAction with the matching entry's type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    public class PnlPingButtons : MonoBehaviour
    {
        public PnlPingButtonsList[] m_PingButtonsLists;

        public UnityAction<ArenaManager.ClientArenaMessageType> OnPingButtonAction;

        void OnPingButton(ArenaManager.ClientArenaMessageType pingType)
        {
            if (OnPingButtonAction != null)
            {
                OnPingButtonAction(pingType);
            }
        }

        void Awake()
        {
            for (int i = 0; i < m_PingButtonsLists.Length; i++)
            {
                m_PingButtonsLists[i].CommonButton.m_OnBtnClickClbck += OnPingButtonClick;
            }
        }

        void OnPingButtonClick(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    // Finds entries by button reference; a button listed in several entries fires
                    // once for each of them.
                    for (int i = 0; i < m_PingButtonsLists.Length; i++)
                    {
                        if (m_PingButtonsLists[i].CommonButton == button)
                        {
                            OnPingButton(m_PingButtonsLists[i].PingType);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Serializable so the button and ping type pairs can be edited in the Unity inspector.
        /// </summary>
        [System.Serializable]
        public class PnlPingButtonsList
        {
            public ArenaManager.ClientArenaMessageType PingType;
            public CommonButton CommonButton;
        }
    }

}
