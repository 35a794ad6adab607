/*
 * Shows a buff icon whose radial timer counts down the buff's duration. Passive buffs never run
 * the timer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class IcoBuff : IcoElem
    {
        private BuffBase m_Buff;

        public override void SetEffect(ElementBase effect)
        {
            base.SetEffect(effect);
            m_Buff = m_Effect as BuffBase;
            // For a non-passive buff, the timer runs only while the buff is active.
            if (!m_Buff.m_Passive)
            {
                HideTimer(m_Buff.isActive());
            }
            else
            {
                HideTimer(false);
            }
        }

        protected override bool CalcTimer()
        {
            if (!base.CalcTimer())
                return false;

            if (!m_Buff.m_Passive)
            {
                // The fill is the remaining share of the duration. For example, a proportion of
                // 0.25 gives a fill of 0.75. The timer stops as soon as the buff is no longer
                // active.
                m_Timer.fillAmount = 1f - m_Buff.GetDurationProportion();
                if (!m_Buff.isActive())
                {
                    HideTimer(false);
                }
            }
            return true;
        }

        public override void HideTimer(bool on)
        {
            base.HideTimer(on);
            // The fill is cleared whenever the timer is switched, so a stopped timer never leaves
            // a partial arc.
            m_Timer.fillAmount = 0f;
        }
    }
}
