/*
 * Shows a resource amount as text and an optional fill bar, and animates rises toward a target
 * value. SetAmount sets the maximum and then either snaps to the new value or, for an animated
 * rise, stores a target and a rate that covers the gap in m_AnimationTime seconds. UpdateObject
 * then steps CurrAmount toward the target by whole units taken from accumulated frame time.
 * Falling values always snap, even when animation is requested.
 */
using FENNOVO;
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Button for displaying amount of player's resource 
    /// </summary>
    public class ResourceButton : CommonButton
    {
        public Text m_Amount;
        public Image m_Slider;
        public Animator m_Animator;

        public bool m_ShowMax; //show not only curr value, but also the max value of the same resoruce

        private const float AnimationSpeed = 0.2f;

        [NonSerialized]
        public PriceType m_PType; //type of corresponding resource
        /// <summary>
        /// Static and shared by all instances, but recomputed before each use, so it only holds the
        /// step of the current call.
        /// </summary>
        private static int m_TimedDelta;
        private int m_TargetAmount;

        private float m_AnimSpeed;
        private int m_MaxAmount;
        private int m_Delta;

        private float m_TimeAccum;
        private float m_Period;
        private float m_AnimationTime = 2.7f;

        private int m_CurrAmount;
        
        public int CurrAmount
        {
            get
            {
                return m_CurrAmount;
            }
            set
            {
                m_CurrAmount = value;
                if (m_ShowMax)
                {
                    m_Amount.text = StringBuffer.GetConcatString(m_CurrAmount.ToString(), "/", m_MaxAmount.ToString());
                }
                else
                {
                    m_Amount.text = m_CurrAmount.ToString();
                }

                if (m_Slider != null)
                {
                    // A max of 0 leaves the bar empty; 30 of 120 fills it to 0.25.
                    m_Slider.fillAmount = m_MaxAmount == 0 ? 0 : (float)m_CurrAmount / (float)m_MaxAmount;
                }

            }
        }

        public override void UpdateObject(float time)
        {
            if (!isUpdateAllowed()) return;

            if (CurrAmount != m_TargetAmount)
            {
                // Counts the whole units earned so far: at 100 units per second with 0.05 seconds
                // accumulated, that is 5 units.
                m_TimedDelta = (int)(m_TimeAccum * m_AnimSpeed);

                if (m_TimedDelta != 0)
                {
                    m_Delta = Mathf.Min(Mathf.Abs(m_TargetAmount - CurrAmount), m_TimedDelta);
                    if (m_TargetAmount > CurrAmount)
                    {
                        CurrAmount += m_Delta;
                    }    
                    else
                    {
                        CurrAmount -= m_Delta;
                    }
                    // Subtracts the time spent on those units (a period of 0.01 times 5 steps) and
                    // keeps the remainder for the next frame.
                    m_TimeAccum = m_TimeAccum - m_Period * m_TimedDelta;
                }
            // Frame time is added after the step, so the first frame after SetAmount moves
            // nothing.
            m_TimeAccum += time; 
            }
        }

        public void FakeSetAmount(int addedValue, int maxValue, bool animate)
        {
            // Lowers the shown value by addedValue, not below 0, then animates back up. 50 plus 20
            // shows 30 rising to 50, while 10 plus 20 shows 0 rising to 20.
            CurrAmount = Mathf.Max(0, CurrAmount-addedValue);
            SetAmount(CurrAmount + addedValue, maxValue, animate);
        }

        public void SetAmount(int currValue, int maxValue, bool animate)
        {
            m_MaxAmount = maxValue;

            if (animate)
            {
                m_TimeAccum = 0;
                m_TargetAmount = currValue;
                // Example: going from 0 to 270 over 2.7 seconds gives 100 units per second and a
                // period of 0.01.
                m_AnimSpeed = Mathf.Abs(m_TargetAmount - CurrAmount) / m_AnimationTime;
                m_Period = 1 / m_AnimSpeed;
                if (CurrAmount < currValue)
                {
                    SwitchAnimation(true);
                }
                else
                {
                    SwitchAnimation(false);
                    CurrAmount = m_TargetAmount = currValue;
                }
            }
            else
            {
                SwitchAnimation(false);
                CurrAmount = m_TargetAmount = currValue;
            }
        }

        private void SwitchAnimation(bool on)
        {
            m_Animator.enabled = on;
            if (on)
            {
                m_Animator.SetTrigger(GUIAnimation.c_Play);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            SwitchAnimation(false);
        }
    }
}
