/*
 * Message panel with a header, a text and one button, with an optional 420-second countdown shown
 * on the button. SetInfo shows the saved button text, while SetTimedInfo shows the remaining time
 * instead until it runs out. A button click runs the callback, ends the countdown and hides the
 * panel if asked to.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    public class GUICanvasStarter : MonoBehaviour
    {
        public Text m_Message;
        public Text m_Header;
        public IcoTextButton_New m_Button;

        private UnityAction m_Action;
        private string c_SavedButtonText;
        private bool m_ShowTimer = false;
        private float m_TimerStart;
        private float m_Delta;
        private int m_NewTime;
        /// <summary>
        /// Countdown length in seconds.
        /// </summary>
        private float c_TimeInterval = 420.0f;
        /// <summary>
        /// When false, the panel stays open after a click and keeps its callback, so the callback
        /// can run on later clicks.
        /// </summary>
        private bool m_CloseOnBtnClick = true;

        private int m_PrevTime = -1;

        private void Awake()
        {
            m_Button.m_OnBtnClickClbck += Close;
        }

        public void SetInfo(string header, string message, string btnText, UnityAction callback, bool close)
        {
            SetData(header, message, btnText, callback, close);
            ShowTimer(false);
        }

        public void SetTimedInfo(string header, string message, string btnText, UnityAction callback, bool close = true)
        {
            SetData(header, message, btnText, callback, close);
            ShowTimer(true);
        }

        private void SetData(string header, string message, string btnText, UnityAction callback, bool close)
        {
            m_Header.text = header;
            m_Message.text = message;
            c_SavedButtonText = btnText;
            m_Button.GiveData(c_SavedButtonText);
            m_Action = callback;
            m_CloseOnBtnClick = close;
        }

        void Update()
        {
            if (m_ShowTimer)
            {
                // Uses real time since startup, so the countdown ignores Time.timeScale.
                m_Delta = Time.realtimeSinceStartup - m_TimerStart;
                if (m_Delta < c_TimeInterval)
                {
                    // Rounds up so the first fraction of a second shows 420, the same value
                    // ShowTimer displays at start. Example: 0.3 s elapsed gives 419.7, which shows
                    // 420.
                    m_NewTime = Mathf.CeilToInt(c_TimeInterval - m_Delta);
                    if (m_PrevTime != m_NewTime)
                    {
                        m_PrevTime = m_NewTime;
                        SetTime();
                    }
                }
                else
                {
                    // When the countdown ends, the saved button text is restored.
                    ShowTimer(false);
                }
            }
        }

        private void ShowTimer(bool show)
        {
            m_ShowTimer = show;
            if (show)
            {
                m_TimerStart = Time.realtimeSinceStartup;
                // Starting the countdown draws the full interval at once instead of waiting for
                // the next Update.
                m_PrevTime = Mathf.RoundToInt(c_TimeInterval);
                SetTime();
            }
            else
            {
                m_Button.GiveData(c_SavedButtonText);
            }
            m_Button.SwitchElement(m_ShowTimer);
        }

        private void SetTime()
        {
            string texttime = LocalizationManager.GetTimeLocalization(m_PrevTime);
            m_Button.GiveData(texttime);
        }

        private void Close(ComplexButton complexButton)
        {
            GUIManager.Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    if(m_Action!=null)
                    {
                        m_Action();
                        if (m_CloseOnBtnClick)
                        {
                            m_Action = null;
                        }
                    }
                    if (m_CloseOnBtnClick)
                    {
                        gameObject.SetActive(false);
                    }
                    // Any allowed click ends a running countdown and restores the saved button
                    // text.
                    ShowTimer(false);
                }
            });
            
        }
    }
}
