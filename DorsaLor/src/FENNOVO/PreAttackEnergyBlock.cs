/*
 * A panel showing the player's energy count with a recharge timer, plus a loot count. Updates come
 * from the periodic UpdateObject call of the IUpdateble interface, which runs only after Start has
 * run and while the object is enabled. Each update compares current energy with capacity. Below
 * capacity, it shows the clock and the localized time to the next charge; at capacity, it hides
 * the clock and shows the localized "full" text once. The energy label is rewritten only when the
 * value changes.
 */
using UnityEngine;
using DorsaLor.Info;
using UnityEngine.UI;


namespace FENNOVO
{
    public class PreAttackEnergyBlock : MonoBehaviour, IUpdateble, ILocalizable
    {
        //region INSPECTOR FIELDS
        public GameObject m_GrEnergy;
        public Text m_EnHeader;
        public Text m_EnAmount;
        public GameObject m_Clock;
        public Text m_Timer;        
        public GameObject m_GrLoot;
        public Text m_LtHeader;
        public Text m_LtAMount;        
        //endregion
        //region PRIVATE FIELDS

        private bool m_Visible;
        /// <summary>
        /// Starts true, so a fresh block ignores Hide(true), and the first call that acts is
        /// Hide(false).
        /// </summary>
        private bool m_Hidden = true;
        private bool m_Started;
        private int m_PrevEnergy;
        private int m_CurrEnergy;
        private bool m_MaxEnergy;
        private int m_Temp;
        /// <summary>
        /// This default text is replaced by Localize with the localized "full" string.
        /// </summary>
        private string c_Full = "full";

        //endregion
        //region UNITY METHODS

        public void Localize()
        {
            m_EnHeader.text = LocalizationManager.GetLocalization("win_pa_en");
            m_LtHeader.text = LocalizationManager.GetLocalization("win_pa_lt");
            c_Full = LocalizationManager.GetLocalization("win_pa_fl");
        }

        #region

        private void OnEnable()
        {
            m_Visible = true;
            // Setting both values equal means UpdateObject redraws the count only if energy
            // changes after enabling.
            m_CurrEnergy = m_PrevEnergy = GUIManager.m_MyGameManager.m_LandLord.Energy;
            SetEnergy();
        }
         

        private void Start()
        {
            m_Started = true;
        }


        public bool isInitialized()
        {
            return m_Started;
        }

        /**
     * должен проверить готовность к обновлению
     */

        public bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        /**
     * метод обновления объекта
     * time - текущее время в секундах
     */

        public void UpdateObject(float time)
        {
            m_CurrEnergy = GUIManager.m_MyGameManager.m_LandLord.Energy;

            if (m_CurrEnergy != CommonParameters.GetEnergyCapacity())
            {
                m_MaxEnergy = false;
                if (!m_Clock.activeSelf)
                    m_Clock.SetActive(true);

                // A positive time is passed through ConvertTimeToSingleForm before localization;
                // zero or less leaves the timer text empty.
                m_Temp = GUIManager.m_MyGameManager.m_LandLord.GetTimeToChargeEnergy();
                if (m_Temp > 0)
                {
                    m_Temp = SunnyFunctions.ConvertTimeToSingleForm(m_Temp);
                }

                m_Timer.text = m_Temp > 0 ? LocalizationManager.GetTimeLocalization(m_Temp) : string.Empty;
            }
            else
            if (!m_MaxEnergy)
            {
                m_Clock.SetActive(false);
                m_Timer.text = c_Full;
                m_MaxEnergy = true;
            }

            if (m_PrevEnergy != m_CurrEnergy)
            {
                m_PrevEnergy = m_CurrEnergy;
                SetEnergy();
            }
        }

        #endregion


        //endregion
        //region METHODS

        public void SetLoot(int amount)
        {
            // For example, an amount of 5 is shown as "x5".
            m_LtAMount.text = StringBuffer.GetConcatString("x", amount.ToString());
        }

        private void SetEnergy()
        {
            m_EnAmount.text = StringBuffer.GetConcatString("x", m_CurrEnergy.ToString());
        }


        public void Hide(bool hide)
        {
            // Asking for the state already held does nothing, so the object is not toggled again.
            if (m_Hidden == hide)
            {
                return;
            }
            m_Hidden = hide;
            gameObject.SetActive(!hide);
        }

        private void OnDisable()
        {
            // Clearing visibility here makes isUpdateAllowed false while the panel is disabled.
            m_Visible = false;
        }

        //endregion

    }
}
