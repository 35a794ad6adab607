/*
 * Adds an absorb-shield gauge to the base life bar. Setup subscribes to the global shield event,
 * and SetShield keeps only buffs meant for this bar's own object. UpdateObject redraws the fill
 * each frame and turns the panel off when the shield is spent or expired. ClearForBuffer
 * unsubscribes before the bar goes back to the buffer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class ShieldLifeBar : BaseLifeBar
    {
        [Header("Shield")]
        public Image m_Shield;

        public GameObject m_ShieldPanel;

        private BuffAbsorbDamage m_BuffAbsorbDamage;

        private void Awake()
        {
        }

        public override void Setup(BaseObject obj)
        {
            base.Setup(obj);

            GUIEventManager.m_OnObjBuffAbsorbDamageClbk += SetShield;
        }

        public override void UpdateObject(float time)
        {
            base.UpdateObject(time);

            if (m_BuffAbsorbDamage != null)
            {
                m_Shield.fillAmount = m_BuffAbsorbDamage.GetAbsorbDamageProgress();

                if (m_Shield.fillAmount <= 0f || m_BuffAbsorbDamage.GetDuration() <= 0f)
                {
                    m_BuffAbsorbDamage = null;

                    m_ShieldPanel.SetActive(false);
                }
            }
        }

        public void SetShield(BaseObject baseObject, BuffAbsorbDamage buff)
        {
            // The event is global, so buffs for any other object are ignored here.
            if (baseObject == null || buff == null || BaseObject != baseObject)
            {
                return;
            }

            m_BuffAbsorbDamage = buff;
            m_Shield.fillAmount = buff.GetAbsorbDamageProgress();
            m_ShieldPanel.SetActive(true);
        }

        public void HideShield()
        {
            m_BuffAbsorbDamage = null;
            if (m_ShieldPanel != null)
            {
                m_ShieldPanel.SetActive(false);
            }
        }

        public override void Hide(bool hide)
        {
            base.Hide(hide);
            // Only hiding clears the shield; showing again leaves the panel off until a new buff
            // arrives.
            if (hide)
            {
                HideShield();
            }
        }

        public override void ClearForBuffer()
        {
            GUIEventManager.m_OnObjBuffAbsorbDamageClbk -= SetShield;
        }
    }
}
