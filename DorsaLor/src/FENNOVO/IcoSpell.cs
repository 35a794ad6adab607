/*
 * Shows a spell icon with a radial cooldown, a cooldown text, a gesture hint, and optional charge,
 * price and capacity counters. SetEffect sets the gesture sprite, resets the animation, runs the
 * timer only if the spell is not ready, and fills the counters. On each update, the charge or
 * plain timer step advances the fill and text and stops itself when the spell is ready. The
 * animation step plays either a short pulse or a longer "appear" sequence that pulses, waits and
 * then slides the icon into place. Hint state decides whether the gesture sprite or the cooldown
 * text is visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class IcoSpell : IcoElem
    {
        public Image m_IcoGesture;
        public Image m_IcoBlur;
        public IconHolder m_ChargeIcon;
        public SimpleCounter m_SpellCharges;
        public SimpleCounter m_SpellCapacity;
     
        /// <summary>
        /// Selects the timer colour: Normal uses GUIColors.DEFAULT, and Charge uses
        /// GUIColors.BLUE_COLOR.
        /// </summary>
        private enum TimerColorType
        {
            Normal,
            Charge
        }

        private TimerColorType m_TimeColorType;

        /// <summary>
        /// Seconds since the current pulse or appear sequence started; reset to 0 whenever an
        /// animation is switched.
        /// </summary>
        private float m_AnimationTime;

        private bool m_ShowHint;
        /// <summary>
        /// True while the appear sequence is running. In that state, HideAnimation(true) requests
        /// are ignored.
        /// </summary>
        private bool m_ShowMoveAnim;

        private int m_Rand;

        /// <summary>
        /// Resting scale. The regular pulse peaks at c_ScaleMax, and the appear pulse peaks at
        /// c_ScaleAppearMax.
        /// </summary>
        private static Vector2 c_ScaleMin = Vector2.one;
        private static Vector2 c_ScaleMax = Vector2.one * 1.5f;
        private static Vector2 c_ScaleAppearMax = Vector2.one * 2.5F;
        /// <summary>
        /// Remaining cooldown seconds, ready for ChangeCoolTime.
        /// </summary>
        private float m_TimeLeft;
        /// <summary>
        /// Last value written to the cooldown text: whole seconds at 10 s or more, tenths of a
        /// second below that.
        /// </summary>
        private int m_PrevTimeLeft;

        /// <summary>
        /// Start offset of the appear slide, computed by SetMoveData. m_Zero is its end point.
        /// </summary>
        private Vector2 m_StartAnchor;
        private Vector2 m_Zero;

        protected override void Awake()
        {
            base.Awake();

            // Forced because m_ShowHint already starts false, so without force the blur object and
            // gesture visibility would not be set up.
            SwitchHint(false, true);

            m_Zero = Vector2.zero;
        }

        public override void SetEffect(ElementBase effect)
        {
            base.SetEffect(effect);

            SetGesture();

            HideAnimation(false);
            // The timer runs only when the spell still has time left.
            HideTimer(!EffectIsReady());
            UpdateChargeAndPrice();
            UpdateCapacity();
        }

        private void UpdateChargeAndPrice()
        {
            // A charge element starts with a 0 counter. If the element also has a price, the price
            // value set below overwrites that counter.
            var charge = m_Effect as IChargeElement;
            if (charge != null)
            {
                UpdateCharges(0);
            }

            var price = m_Effect as ISpellWithPrice;
            if (price != null)
            {
                SetChargeType(price.GetPriceType());
                UpdateCharges(price.GetPriceValue());
            }
        }

        public void UpdateCapacity()
        {
            var spell = m_Effect as ActiveSpell;
            var count = 0;

            if (spell != null)
            {
                // The capacity counter shows the current charge count only for spells with a
                // positive maximum; otherwise it shows 0.
                count = spell.MaxSpellCharges > 0 ? spell.SpellChargesCount : 0;
            }

            SetSpellCapacity(count);
        }

        private void SetSpellCapacity(int count)
        {
            if (m_SpellCapacity != null)
            {
                m_SpellCapacity.SetCounter(count);
            }
        }

        private void SetGesture()
        {
            m_IcoGesture.sprite = GUIPool.m_Instance.GetGestureImage(m_Effect.m_GestureType);
        }

        private void SetChargeType(SpellPriceType pType)
        {
            if (m_ChargeIcon != null)
            {
                m_ChargeIcon.SetIcon(GUIPool.m_Instance.GetSpellPriceIcon(pType));
            }
        }

        private void UpdateCharges(int count)
        {
            if (m_SpellCharges != null)
            {
                m_SpellCharges.SetCounter(count);
            }
        }

        private void SetTimerColor(TimerColorType type)
        {
            // The colour is written only when the type changes, not every frame.
            if (m_TimeColorType != type)
            {
                m_TimeColorType = type;
                m_Timer.color = m_TimeColorType == TimerColorType.Normal ? GUIColors.DEFAULT : GUIColors.BLUE_COLOR;
            }
        }

        protected override bool CalcTimerForCharges()
        {
            if (!base.CalcTimerForCharges())
                return false;

            var charge = m_Effect as IChargeElement;
            // With no charges left or a negative attack time, the counter is set to 0 and the
            // plain cooldown step takes over. That step can stop the timer.
            if (charge.GetChargesLeft() <= 0 || charge.GetTimeLeftForAttackBeforeCooldown() < 0f)
            {
                UpdateCharges(0);
                CalcTimer();
            }
            else
            {
                // Fill shows the share of the between-attack window that has passed.
                m_Timer.fillAmount = 1f - charge.GetNormalTimeLeftForAttackBeforeCooldown();
                UpdateCharges(charge.GetChargesLeft());
                // The cooldown text is only recomputed while its object is active.
                if (m_Cooldown.gameObject.activeSelf)
                {
                    m_TimeLeft = charge.GetTimeLeftForAttackBeforeCooldown();
                    SetTimerColor(TimerColorType.Charge);
                    ChangeCoolTime();
                }
            }
            return true;
        }
        
        protected override bool CalcTimer()
        {
            if (!base.CalcTimer())
                return false;

            m_Timer.fillAmount = 1f - m_Effect.GetTimeLeftProgress();
            if (m_Cooldown.gameObject.activeSelf)
            {
                m_TimeLeft = m_Effect.GetTimeLeft();
                SetTimerColor(TimerColorType.Normal);
                ChangeCoolTime();
            }

            // The timer stops once there are not enough charges or once the spell is ready. Both
            // branches pass false to HideTimer.
            if (!m_Effect.IsEnoughCharges())
            {
                HideTimer(false);
            }
            else if (m_Effect.IsSpellReady())
            {
                HideTimer(false);
            }

            return true;
        }

        /// <summary>
        /// From 10 s up, the text shows whole seconds and is rewritten only when the integer
        /// changes; for example, 12.7 gives 12. Below 10 s, the value passed is tenths of a second
        /// with the flag false, so 3.46 gives 34 and the text is rewritten every frame.
        /// </summary>
        private void ChangeCoolTime()
        {
            if (m_TimeLeft >= 10f)
            {
                var t2 = (int)m_TimeLeft;
                if (m_PrevTimeLeft != t2)
                {
                    m_PrevTimeLeft = t2;
                    m_Cooldown.text = LocalizationManager.GetSpellCooldownTime(m_PrevTimeLeft, true);
                }

            }
            else
            {
                m_PrevTimeLeft = (int)(m_TimeLeft * 10f);
                m_Cooldown.text = LocalizationManager.GetSpellCooldownTime(m_PrevTimeLeft, false);
            }
        }

        protected override bool CalcAnimation()
        {
            if (!base.CalcAnimation())
                return false;

            // Appear sequence, with t in seconds. From 0 to 0.5 the scale pulses to 2.5 and back;
            // at t = 0.25, sin(π/2) = 1 gives the peak. From 0.5 to 1.5 nothing changes. From 1.5
            // to 2.5 the icon slides linearly from m_StartAnchor to zero. After that the sequence
            // ends.
            if (m_ShowMoveAnim)
            {
                var t = m_AnimationTime;

                if (t <= 0.5f)
                {
                    m_TrsBack.localScale = c_ScaleMin + (c_ScaleAppearMax - c_ScaleMin) * Mathf.Sin(t / 0.5f * Mathf.PI);
                }
                else
                {
                    t -= 0.5f;
                    if (t < 1f)
                    {
                    }
                    else
                    {
                        t -= 1f;
                        if (t < 1f)
                        {
                            float t2 = t / 1f;
                            m_TrsBack.anchoredPosition = (1 - t2) * m_StartAnchor + t2 * m_Zero;
                        }
                        else
                        {
                            // turn off
                            HideMoveAnimation(false);
                        }
                    }
                }

                m_AnimationTime += Time.deltaTime;
            }
            else
            {
                // Regular pulse: over 0.5 s the scale goes from 1 up to 1.5 and back, and then the
                // animation step switches itself off.
                if (m_AnimationTime < 0.5f)
                {
                    m_TrsBack.localScale = c_ScaleMin + (c_ScaleMax - c_ScaleMin) * Mathf.Sin(m_AnimationTime / 0.5f * Mathf.PI);
                    m_AnimationTime += Time.deltaTime;
                }
                else
                {
                    HideAnimation(false);
                }
            }
            return true;
        }

        #region show/hide animation

        /// <summary>
        /// Start offset of the slide. x is half the container width minus the icon's x. y is half
        /// the icon height plus the gap between half the parent height and the container's top
        /// edge. For example, a container 400 wide with the icon at x = 100 gives a = 100.
        /// </summary>
        public void SetMoveData(ICanParentScale parent, RectTransform container)
        {
            float parHH = parent.GetHeight() * 0.5f;

            float a = container.sizeDelta.x / 2 - m_RTransform.anchoredPosition.x;
            float b = m_RTransform.sizeDelta.y / 2 + (parHH - (container.anchoredPosition.y + container.sizeDelta.y / 2));
            m_StartAnchor = new Vector2(a, b);
        }

        public void HideMoveAnimation(bool turnOn)
        {
            // Starting the appear sequence puts the icon at its start offset, hides the gesture
            // sprite and blur, and enables the animation step.
            if (turnOn)
            {
                m_TrsBack.anchoredPosition = m_StartAnchor;
                m_IcoGesture.color = GUIColors.TRANSPARENT;
                m_IcoBlur.enabled = false;
                HideAppearAnimation(true);
            }
            else
            {
                m_TrsBack.anchoredPosition = m_Zero;
                m_IcoGesture.color = GUIColors.DEFAULT;
                m_IcoBlur.enabled = true;
                HideAppearAnimation(false);
            }
            // Set after the branch so that HideAppearAnimation runs before the guard in
            // HideAnimation sees the new state.
            m_ShowMoveAnim = turnOn;
        }

        private void HideAppearAnimation(bool turnOn)
        {
            // Writes the flag directly, bypassing the HideAnimation override and its
            // appear-sequence guard.
            m_ResetAnimation = turnOn;
            m_TrsBack.localScale = c_ScaleMin;
            m_AnimationTime = 0f;
        }

        public override void HideAnimation(bool turnOn)
        {
            // 'Appear'-animation has higher priority ('Appear'-animations can't be forced to turn off)
            if (turnOn && m_ShowMoveAnim) return;

            base.HideAnimation(turnOn);
            m_TrsBack.localScale = c_ScaleMin;
            m_AnimationTime = 0f;
        }

        /// <summary>
        /// Stopping or starting the timer clears the fill and text and re-checks whether the
        /// gesture or the cooldown text should be visible.
        /// </summary>
        public override void HideTimer(bool on)
        {
            base.HideTimer(on);
            m_Timer.fillAmount = 0f;
            m_Cooldown.text = string.Empty;
            TryToSwitchCoolGesture();
        }

        public void SwitchHint(bool on, bool force = false)
        {
            // Repeated calls with the same value do nothing unless forced.
            if (m_ShowHint == on && !force) return;

            m_ShowHint = on;
            m_IcoBlur.gameObject.SetActive(on);
            TryToSwitchCoolGesture();
        }
        #endregion

        protected virtual bool EffectIsReady()
        {
            if (m_Effect == null) return false;

            // Ready means no time left; a missing effect is never ready.
            return m_Effect.GetTimeLeft() <= 0f;
        }

        #region help methods

        private void TryToSwitchCoolGesture()
        {
            // With the hint on, the gesture sprite shows when the spell is ready and the cooldown
            // text shows otherwise. With the hint off, both are hidden.
            if (m_ShowHint && m_Effect != null)
            {
                var on = EffectIsReady();

                m_IcoGesture.enabled = on;
                m_Cooldown.enabled = !on;
            }
            else
            {
                m_IcoGesture.enabled = false;
                m_Cooldown.enabled = false;
            }
        }
        #endregion

        protected override void OnDisable()
        {
            // Whichever animation is running is reset, so the icon comes back at rest scale and
            // position.
            if (m_ShowMoveAnim) HideMoveAnimation(false);
            else HideAnimation(false);
        }
    }
}
