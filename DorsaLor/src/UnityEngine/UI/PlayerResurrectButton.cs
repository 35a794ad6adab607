/*
 * Shows how far a dead player is from resurrection as a radial fill. SetInfo takes the player, the
 * resurrection duration and the full death time, and each allowed UpdateObject reads the player's
 * remaining time again. The fill is only touched when that time has changed.
 */
using FENNOVO;

namespace UnityEngine.UI
{
    public class PlayerResurrectButton : ComplexButton
    {
        public Image m_Slider;
        public Image m_Ico;
        private GamePlayer m_Player;
        private float m_CurrTimeLeft;
        /// <summary>
        /// Starts at -1 so the first reading normally differs and gets drawn.
        /// </summary>
        private float m_PrevTimeLeft = -1;
        private float m_ResurrectionDuration;
        private float m_FullDeathTime;

        public GamePlayer GetPlayerToResurrect() { return m_Player; }
        public float GetNormTimeLeft()
        {
            // Maps the remaining time onto the span between the full death time and the
            // resurrection duration. With 30 and 5, 17.5 left gives 12.5 / 25 = 0.5, and 5 left
            // gives 0.
            return (m_Player.GetTimeToRessurectionLeft() - m_ResurrectionDuration) / (m_FullDeathTime - m_ResurrectionDuration);
        }

        protected override void SetInfo(params object[] obj)
        {
            if (obj == null)
            {
                return;
            }
            m_Player = obj[0] as GamePlayer;
            // Unboxing needs the caller to pass float values; a boxed int or double throws
            // InvalidCastException.
            m_ResurrectionDuration = (float)obj[1];
            m_FullDeathTime = (float)obj[2];
            UpdateSlider();
        }

        public override void UpdateObject(float time)
        {
            base.UpdateObject(time);
            if (!isUpdateAllowed())
            {
                return;
            }
            UpdateSlider();
        }

        private void UpdateSlider()
        {
            m_CurrTimeLeft = m_Player.GetTimeToRessurectionLeft();
            if (!Mathf.Approximately(m_PrevTimeLeft, m_CurrTimeLeft))
            {
                m_PrevTimeLeft = m_CurrTimeLeft;
                m_Slider.fillAmount = GetNormTimeLeft();
            }
        }

        protected override void UpdateVisual()
        {
            switch (BtnState)
            {
                case ButtonState.Normal:
                case ButtonState.BlockedForTutorial://если блокируется для туториала - выглядим, как нормальная кнопка, иначе игрок замесит телегу, мол - почему кнопки не работает
                    if (m_Ico != null)
                    {
                        m_Ico.color = GUIColors.DEFAULT;
                    }
                    break;
                case ButtonState.SwitchedOff:
                case ButtonState.SwitchedAndBlocked:
                    if (m_Ico != null)
                    {
                        m_Ico.color = GUIColors.NON_INTER;
                    }
                    break;
            }
        }

        /// <summary>
        /// These empty overrides keep the base behaviour for these hooks from running on this
        /// button.
        /// </summary>
        protected override void SwitchButton_Old(bool off)
        {
        }

        protected override void TurnOffRaycastForTutorial(bool off)
        {
        }



        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            m_Player = null;
        }
    }

}
