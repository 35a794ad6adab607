/*
 * Cycles chat messages through one Text by scaling its height: each message grows over ShowTime,
 * stays for StayTime and shrinks over HideTime. m_Messages works as a queue, with new messages
 * inserted at the front and the shown one at the end. The shown message is removed when its
 * animation finishes and another is waiting. Init creates the list, so it must run before any
 * update, add or clear. The owner advances time through UpdateObject.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using DorsaLor.Network.Chat;

namespace FENNOVO
{
    public class MessageBlink: MonoBehaviour, IUpdateble
    {
        public Text m_Message;

        private const float ShowTime = 0.5f;
        private const float StayTime = 3f;
        private const float HideTime = 0.5f;
        /// <summary>
        /// 0.5 + 3 + 0.5 = 4 seconds per message.
        /// </summary>
        private const float AnimateTime = ShowTime + StayTime + HideTime;

        private List<DorsaLor.Network.Chat.ChatMessage> m_Messages;

        private float m_CurrTime;
        private bool m_Initialized;

        private void Awake()
        {
        }

        private void OnEnable()
        {
        }

        public void Init()
        {
            m_Messages = new List<DorsaLor.Network.Chat.ChatMessage>();
            Clear();

            m_Initialized = true;
        }

        public bool isInitialized()
        {
            return m_Initialized;
        }

        public bool isUpdateAllowed()
        {
            return isInitialized() && gameObject.activeSelf;
        }

        /// <summary>
        /// Animates only while a message exists and time is below AnimateTime. A lone message is
        /// scaled only during its show phase and then keeps that scale, because ChangeMessage needs
        /// two messages to move on. Example: at 0.25 s the scale is sin(π/4) ≈ 0.71, and at 3.75 s
        /// it is sin((4 − 3.75)/0.5·π/2) ≈ 0.71.
        /// </summary>
        public void UpdateObject(float time)
        {
            if (m_Messages.Count > 0 && m_CurrTime < AnimateTime)
            {
                if (m_Messages.Count > 1 || m_CurrTime <= ShowTime)
                {
                    float scale = 1;
                    if (m_CurrTime < ShowTime)
                    {
                        scale = Mathf.Sin(m_CurrTime / ShowTime * Mathf.PI / 2);
                    }
                    else if (m_CurrTime > ShowTime + StayTime)
                    {
                        scale = Mathf.Sin((AnimateTime - m_CurrTime )/ HideTime * Mathf.PI / 2);
                    }

                    SetMessageScale(scale);
                }

                m_CurrTime += time;

                if (m_CurrTime >= AnimateTime)
                {
                    ChangeMessage();
                }
            }
        }

        private void SetMessageScale(float scale)
        {
            Vector3 messageScale = m_Message.rectTransform.localScale;
            messageScale.y = scale;
            m_Message.rectTransform.localScale = messageScale;
        }

        /// <summary>
        /// Empty input is ignored. If the display is idle (empty, or one message whose animation is
        /// done), the new messages start at once. From empty, the last of the new batch is shown
        /// from scale 0. With a finished single message, time jumps to 3.5 s so the old message
        /// plays its hide phase before the next one appears. Otherwise the messages are only
        /// queued.
        /// </summary>
        public void AddMessages(List<DorsaLor.Network.Chat.ChatMessage> messages)
        {
            if (messages.Count == 0)
            {
                return;
            }

            //for add message after full show animation
            if (m_Messages.Count == 1 && m_CurrTime >= AnimateTime || m_Messages.Count == 0)
            {
                if (m_Messages.Count == 1)
                {
                    m_CurrTime = AnimateTime - HideTime;
                }
                else
                {
                    SetMessageScale(0);
                    m_CurrTime = 0;
                }

                m_Messages.InsertRange(0, messages);
                SetMessage(m_Messages[m_Messages.Count - 1]);
            }
            else
            {
                m_Messages.InsertRange(0, messages);
            }
        }

        /// <summary>
        /// Drops the shown message and starts the next from scale 0; with fewer than two messages
        /// the current one stays.
        /// </summary>
        private void ChangeMessage()
        {
            if (m_Messages.Count >= 2)
            {
                m_Messages.RemoveAt(m_Messages.Count - 1);
                SetMessage(m_Messages[m_Messages.Count - 1]);
                SetMessageScale(0);
                m_CurrTime = 0;
            }
        }

        /// <summary>
        /// Keeps only index 0, the first message of the most recent batch, and shows it at full
        /// scale. Setting time to AnimateTime stops UpdateObject from animating it; with an empty
        /// queue the text is cleared.
        /// </summary>
        public void LeaveAMessage()
        {
            if (m_Messages.Count > 0)
            {
                m_Messages.RemoveRange(1, m_Messages.Count - 1);
                SetMessage(m_Messages[0]);
                SetMessageScale(1);
                m_CurrTime = AnimateTime;
            }
            else
            {
                SetMessage(null);
                SetMessageScale(1);
                m_CurrTime = 0;
            }
        }

        /// <summary>
        /// A CustomMatchChatMessage shows a fixed localized text instead of its own Message.
        /// </summary>
        private void SetMessage(DorsaLor.Network.Chat.ChatMessage cmess)
        {
            if(cmess == null)
                m_Message.text = null as string;
            else if (cmess is CustomMatchChatMessage)
                m_Message.text = LocalizationManager.GetLocalization("win_cht_cmi");
            else
                m_Message.text = cmess.Message;
        }

        /// <summary>
        /// Resets to an empty text at full scale with the timer at 0; Init calls this right after
        /// creating the list.
        /// </summary>
        public void Clear()
        {
            if (m_Messages.Count > 0)
            {
                m_Messages.Clear();
            }

            SetMessage(null);
            SetMessageScale(1);
            m_CurrTime = 0;
        }
    }
}
