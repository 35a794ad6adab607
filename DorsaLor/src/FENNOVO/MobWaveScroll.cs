using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Horizontal scroll of the army's mob waves, laid out after the offset given to TryInit (the
    /// army view passes half its width, so the first wave starts mid-screen).
    /// </summary>
    public class MobWaveScroll : ComplexScroll
    {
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
