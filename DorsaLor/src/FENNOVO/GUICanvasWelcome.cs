/*
 * Runs the welcome screen before login. On enable it reads the saved region prefix, and when none
 * is saved it starts pinging all regions through PingHelper. Play then picks the lowest-ping
 * region, reports it to APIClient and opens StartGame. LogIn opens the server list for players
 * without a saved region and authorization otherwise. OnDisable stops pinging and clears the
 * region, so each enable reads the saved prefix again.
 */
using UnityEngine;
using UnityEngine.UI;
using static DorsaLor.Network.Utils;
using DorsaLor.Scripts;

namespace FENNOVO
{
    public class GUICanvasWelcome : GUICanvasFloat
    {
        public Text m_Header;
        public Text m_Message;

        public TextButton m_BtnPlay;
        public TextButton m_BtnLogIn;

        string m_CurrRegion;
        PingHelper m_PingHelper;

        protected override void Awake()
        {
            base.Awake();
            m_WType = WindowType.Welcome;

            m_BtnPlay.m_OnBtnClickClbck += Play;
            m_BtnLogIn.m_OnBtnClickClbck += LogIn;
            m_PingHelper = new PingHelper();
		}

        protected override void OnEnable()
        {
            Debug.Log("GetRegionPrefix " + PlayerPrefsHelper.GetRegionPrefix());
            m_CurrRegion = PlayerPrefsHelper.GetRegionPrefix();
            AnalyticsEvents.WelcomeWindowShown();

            if (string.IsNullOrEmpty(m_CurrRegion))
            {
                Debug.Log("New user  ");
                m_PingHelper.StartPingingAllRegions(this);
            }
            else
            {
                Debug.Log("User from different region  " + m_CurrRegion);
            }
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("w_w_h");
            m_Message.text = LocalizationManager.GetLocalization("w_w_m");

            m_BtnPlay.SetText(LocalizationManager.c_Play);
            m_BtnLogIn.SetText(LocalizationManager.GetLocalization("win_login"));
        }


        void Play(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick(allow => 
            {
                if (allow)
                {
                    PickBestServer();
                    GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(WindowType.StartGame, true, true);
                    AnalyticsEvents.WelcomePlayClicked();
                }
            }, true);
        }

        /// <summary>
        /// A linear scan for the smallest ping, with ties keeping the earlier region. Example:
        /// pings 120, 80, 80 give index 1. Starting from int.MaxValue means the first region is
        /// taken unless its ping is exactly that value, in which case index stays 0. Nothing
        /// happens when a region was already saved.
        /// </summary>
        void PickBestServer()
        {
            if (string.IsNullOrEmpty(m_CurrRegion))
            {
                var regionsInfo = CommonParameters.GetRegionsInfo();
                var regions = regionsInfo.GlobalRegions;

                int index = 0;
                int ping = int.MaxValue;
                int regionPing = 0;

                for (int i = 0; i < regions.Count; i++)
                {
                    regionPing = m_PingHelper.GetPing(regions[i]);

                    if (ping > regionPing)
                    {
                        ping = regionPing;
                        index = i;
                    }
                }
                DorsaLor.Network.API.APIClient.Instance.OnChoseRegion(regions[index]);
            }
        }

        /// <summary>
        /// A saved region skips server selection and goes straight to authorization.
        /// </summary>
        void LogIn(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick(allow => 
            {
                if (allow)
                {
                    AnalyticsEvents.WelcomeLoginClicked();
                    if (string.IsNullOrEmpty(m_CurrRegion))
                    {
                        GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(WindowType.Servers, true, true);
                    }
                    else
                    {
                        GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(WindowType.Authorization, true, true);
                    }
                }
            }, true);
        }

        /// <summary>
        /// Clearing m_CurrRegion makes the next OnEnable read the saved prefix again instead of
        /// using a stale value.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            m_PingHelper.StopPinging();
            m_CurrRegion = null;
        }
    }
}
