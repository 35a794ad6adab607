/*
 * Shows one server region with its icon, its localized name and, optionally, its ping. SetInfo
 * takes the region key and whether pinging is allowed. UpdatePing is then called from outside with
 * a PingHelper and redraws only when the latency changes. UpdateCurrRegion dims the icon unless
 * this region matches the saved region prefix.
 */
using FENNOVO;
using System;
using static DorsaLor.Network.Utils;
using DorsaLor.Scripts;

namespace UnityEngine.UI
{
    /// <summary>
    /// Button for switching regions
    /// </summary>
    public class RegionButton : ComplexButton
    {
        public Image m_IcoRegion;
        public Text m_RegionName;
        [NonSerialized]
        public string m_Region;
        [Header("Ping")]
        public GameObject m_GrPing;
        public Image m_PingBorder;
        public Image m_PingIco;
        public Text m_PingValue;

        private bool m_AllowPinging;
        private int m_CurrLatency;

        /// <summary>
        /// Starts at -1, so a first reading of -1 matches it and draws nothing.
        /// </summary>
        private int m_PrevLatency = -1;
        private bool m_IsLatencyGood;

        protected override void Awake()
        {
            base.Awake();
            if (m_PingBorder != null)
            {
                // The border colour is set only once; UpdatePing later only shows or hides the
                // border.
                m_PingBorder.color = GUIColors.GREEN_COLOR;
            }
        }

        public override void Localize()
        {
            if (!string.IsNullOrEmpty(m_Region))
            {
                m_RegionName.text = LocalizationManager.GetServerLocalization(m_Region, false);
            }
        }

        protected override void SetInfo(params object[] obj)
        {
            // Expects exactly two values: the region string and a boxed bool.
            if (obj == null || obj.Length != 2)
            {
                return;
            }
            m_Region = obj[0] as string;
            m_IcoRegion.sprite = GUIPool.m_Instance.GetServerIcon(m_Region);
            m_AllowPinging = (bool)obj[1];
            SetPing();
            UpdateCurrRegion();
            Localize();
        }

        private void SetPing()
        {
            if (m_GrPing != null)
            {
                m_GrPing.SetActive(m_AllowPinging);
            }
        }

        public void UpdatePing(PingHelper helper)
        {
            // Nothing happens when pinging was not allowed in SetInfo or no helper is given.
            if (!m_AllowPinging || helper == null)
            {
                return;
            }

            m_CurrLatency = helper.GetPing(m_Region);
            if (m_PrevLatency != m_CurrLatency)
            {
                m_PrevLatency = m_CurrLatency;
                m_PingValue.text = StringBuffer.GetConcatString(m_CurrLatency.ToString(), LocalizationManager.c_MSec);
                m_PingIco.color = GUIColors.GetLatencyColor(m_CurrLatency, true);
                HidePingBorder();
            }
        }

        private void HidePingBorder()
        {
            if (m_PingBorder != null)
            {
                m_IsLatencyGood = IsLatencyGood();
                // The object is toggled only when its active state has to change.
                if (m_PingBorder.gameObject.activeSelf != m_IsLatencyGood)//если отличается от текущего значения - принудительно изменяем
                {
                    m_PingBorder.gameObject.SetActive(m_IsLatencyGood);
                }
            }
        }

        public bool IsLatencyGood()
        {
            // Good means 0 to 100 inclusive: 100 shows the border, while 101 and any negative
            // value hide it.
            return m_CurrLatency >= 0 && !(m_CurrLatency > 100);
        }

        public void UpdateCurrRegion()
        {
            bool active = string.Equals(m_Region, PlayerPrefsHelper.GetRegionPrefix());
            // Regions other than the current one use HALF_DEFAULT.
            m_IcoRegion.color = active ? GUIColors.DEFAULT : GUIColors.HALF_DEFAULT;
        }
    }
}
