using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Horizontal scroll of the army's mob waves: the waves sit left to right after the offset
    /// given to TryInit (the army view passes half its width, so the first wave starts mid-screen).
    /// </summary>
    public class MobWaveScroll : ComplexScroll
    {
        private Vector2 m_VTemp;

        public override void UpdateElementPositions()
        {
            if (m_Parent == null)
                return;

            float x = m_IniContDisp + m_Border;
            for (int i = 0; i < m_List.Count; i++)
            {
                m_VTemp = m_List[i].anchoredPosition;
                m_VTemp.x = x + m_List[i].sizeDelta.x / 2f;
                m_List[i].anchoredPosition = m_VTemp;
                x += m_List[i].sizeDelta.x + m_Displacement;
            }

            // The content ends one offset after the last wave, so the last one can reach the
            // middle too; it is never narrower than the window.
            float width = Mathf.Max(x + m_IniContDisp, m_Parent.GetWidth());
            m_RTrsContent.offsetMin = new Vector2(0, 0);
            m_RTrsContent.offsetMax = new Vector2(width - m_Parent.GetWidth(), 0);
        }

        /// <summary>
        /// The tutorial starts from the first wave.
        /// </summary>
        public void SetScrollPosForTutorial()
        {
            if (m_ScrollRect != null)
                m_ScrollRect.horizontalNormalizedPosition = 0;
        }

        /// <summary>
        /// Switched off, the scroll neither moves nor lets its waves be used.
        /// </summary>
        public void Switch(bool off)
        {
            if (m_ScrollRect != null)
                m_ScrollRect.enabled = !off;

            for (int i = 0; i < m_List.Count; i++)
            {
                ISwitchable sw = m_List[i].GetComponent<ISwitchable>();
                if (sw != null)
                    sw.SwitchElement(off, true);
            }
        }
    }
}
