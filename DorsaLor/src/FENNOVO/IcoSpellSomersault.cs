/*
 * Spell icon for the somersault, which builds up uses over time. The timer fills during the
 * cooldown while the current count is below the maximum and stops once it is full. A separate
 * counter shows the current count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class IcoSpellSomersault : IcoSpell
    {
        public SimpleCounter m_SomerCharges;

        private SpellSomersault m_Somersault;

        public override void SetEffect(ElementBase effect)
        {
            // Assigned before base.SetEffect because that call uses the EffectIsReady override,
            // which reads m_Somersault.
            m_Somersault = effect as SpellSomersault;
            base.SetEffect(effect);
            SetCounter(m_Somersault.GetCurrCount());
        }

        protected override bool CalcTimer()
        {
            // Replaces IcoSpell's timer step entirely and checks only the timer flag.
            if (!m_ResetTimer) return false;

            if (m_Somersault.GetCurrCount() < m_Somersault.GetMaxCount())
            {
                // Time since the somersault's last time, measured with realtimeSinceStartup. With
                // a cooldown of 4 and 1 s elapsed, the fill is 0.75 and the text reads 3.0, which
                // never goes below 0.
                var left = Time.realtimeSinceStartup - m_Somersault.GetLastTime();
                m_Timer.fillAmount = 1 - left / m_Effect.c_CooldownSpell;
                if (m_Cooldown.gameObject.activeSelf)
                {
                    m_Cooldown.text = Mathf.Max(m_Effect.c_CooldownSpell - left, 0).ToString("F1");
                }
            }
            else
            {
                HideTimer(false);
            }

            SetCounter(m_Somersault.GetCurrCount());

            return true;
        }

        protected override bool EffectIsReady()
        {
            // Ready only when the count has reached the maximum, so the timer stays on until it is
            // full.
            return m_Somersault.GetCurrCount() >= m_Somersault.GetMaxCount();
        }

        private void SetCounter(int amount)
        {
            if (m_SomerCharges != null)
            {
                m_SomerCharges.SetCounter(amount);
            }
        }

        private void Clear()
        {
            SetCounter(0);
        }
    }
}
