/*
 * Base icon for a spell, buff or talent element shown in a panel. SetEffect stores the element and
 * picks its sprite. CalcLogic is called each update to run the timer step and then the animation
 * step. Elements that implement IChargeElement use the charge timer path instead of the plain one.
 * The base timer and animation steps only return the m_ResetTimer and m_ResetAnimation flags, and
 * subclasses do their per-frame work only when the flag is true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class IcoElem : MonoBehaviour
    {
        public RectTransform m_TrsBack;
        public Image m_Icon;
        public Image m_Timer;
        public Text m_Cooldown;

        protected RectTransform m_RTransform;

        protected ElementBase m_Effect;

        /// <summary>
        /// When true, the timer step runs each frame. HideTimer sets this flag to its argument.
        /// </summary>
        protected bool m_ResetTimer;
        /// <summary>
        /// When true, the animation step runs each frame. HideAnimation sets this flag to its
        /// argument.
        /// </summary>
        protected bool m_ResetAnimation;

        private TalentBase m_Talent;
        private Vector2 m_StoredLayoutElementSize;

        protected virtual void Awake()
        {
            m_RTransform = transform as RectTransform;
        }

        public virtual void SetEffect(ElementBase effect)
        {
            m_Effect = effect;
            SetIcon();
        }

        protected bool isSupportCharges()
        {
            return m_Effect is IChargeElement;
        }

        /// <summary>
        /// Takes the sprite from the talent's icon rather than from an element, so m_Effect is left
        /// unchanged.
        /// </summary>
        public void SetTalent(TalentBase talent)
        {
            m_Talent = talent;
            m_Icon.sprite = GUIPool.m_Instance.GetElemImage(m_Talent.TalentIco);
        }

        public void CalcLogic()
        {
            CalcTimer_New();
            CalcAnimation();
        }

        /// <summary>
        /// Picks exactly one timer path per frame, based on whether the element implements
        /// IChargeElement.
        /// </summary>
        private void CalcTimer_New()
        {
            if(isSupportCharges())
            {
                CalcTimerForCharges();
            }
            else
            {
                CalcTimer();
            }
        }

        protected virtual bool CalcTimerForCharges()
        {
            return m_ResetTimer;
        }

        protected virtual bool CalcTimer()
        {
            return m_ResetTimer;
        }

        protected virtual bool CalcAnimation()
        {
            return m_ResetAnimation;
        }

        public virtual void HideTimer(bool on)
        {
            m_ResetTimer = on;
        }

        public virtual void HideAnimation(bool on)
        {
            m_ResetAnimation = on;
        }

        public void SetIcon()
        {
            m_Icon.sprite = GUIPool.m_Instance.GetElemImage(m_Effect.m_IcoType);
        }

        /// <summary>
        /// The argument means "off": passing true deactivates the icon.
        /// </summary>
        public void Switch(bool off)
        {
            gameObject.SetActive(!off);
        }

        protected virtual void OnDisable()
        {

        }
    }
}
