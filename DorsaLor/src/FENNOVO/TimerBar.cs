/*
 * Shows a localized time on this object's Text, reformatting it only when the value differs from
 * the one last shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class TimerBar : MonoBehaviour
    {

        public RectTransform m_RTransform;

        Text m_TimerScr;
        /// <summary>
        /// Starts at 0, so a first value of 0 leaves the text untouched.
        /// </summary>
        int m_TimerLastTime = 0;

        private void Awake()
        {
            m_TimerScr = GetComponent<Text>();
        }

        public void SetTimer(int time)
        {
            if (time != m_TimerLastTime)
            {
                m_TimerLastTime = time;
                m_TimerScr.text = LocalizationManager.GetTimeLocalization(time);
            }
        }
    }
}
