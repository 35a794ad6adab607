/*
 * Runs the region-selection window: it fills one RegionButton per known global region, pings every
 * region while the window is enabled, and starts play or a transfer on the region the player
 * picks. GiveData sets the mode (normal or transfer) and the region being left, and it must run
 * before OnEnable, which builds the header, the message and the button list from that mode. A
 * click either starts at once or opens a yes/no dialog whose Yes only stores the region.
 * StartGameOnRegion then acts on the stored region the next time OnOpen runs. OnDisable stops
 * pinging and resets the mode, so each opening needs fresh GiveData.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using DorsaLor.Network.API;
using static DorsaLor.Network.Utils;

namespace FENNOVO
{
    public class GUICanvasServers : GUICanvasFloat
    {

        public Text m_Header;
        public Text m_Message;

        /// <summary>
        /// Button slots for regions; slots beyond the region count are hidden by InitServerList,
        /// and regions beyond the slot count get no button.
        /// </summary>
        public List<RegionButton> m_BtnRegions;

        private string c_HdrConfirmWin;
        private string c_MessConfirmWin;

        /// <summary>
        /// Format string whose {0} receives m_RegionToShutDown in transfer mode.
        /// </summary>
        private string c_HdrTransferWin;
        private string c_MessTransferWin;

        private string c_ConfirmMessage;
        private string c_TransferMessage;

        private bool m_isTransfer;

        /// <summary>
        /// Created once in Awake, started in OnEnable and stopped in OnDisable, so pings run only
        /// while the window is enabled.
        /// </summary>
        private PingHelper m_PingHelper;

        private string m_RegionToShutDown;
        /// <summary>
        /// Set by a click or by the Yes branch of a dialog, consumed and cleared by
        /// StartGameOnRegion.
        /// </summary>
        private string m_RegionToPlay;

        protected override void Awake()
        {
            // Assigned before base.Awake so the type is already set when the base runs.
            m_WType = WindowType.Servers;

            base.Awake();

            for (int i = 0; i < m_BtnRegions.Count; i++)
            {
                RegionButton btn = m_BtnRegions[i];
                btn.m_OnBtnClickClbck += ButtonClick;
            }

            m_PingHelper = new PingHelper();
        }

        /// <summary>
        /// Expects a bool transfer flag at index 0 and a region name at index 1. A null array keeps
        /// the previous values, a call with no arguments gives an empty array and throws on obj[0],
        /// and wrong element types throw InvalidCastException.
        /// </summary>
        public override void GiveData(params object[] obj)
        {
            if (obj == null)
                return;

            m_isTransfer = (bool)obj[0];
            m_RegionToShutDown = (string)obj[1];
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            SetText();

            InitServerList();

            // Started after the buttons are initialised, so UpdatePings works on the freshly
            // assigned regions.
            m_PingHelper.StartPingingAllRegions(this);
        }

        private void SetText()
        {
            if (m_isTransfer)
            {
                m_Header.text = c_HdrTransferWin;
                m_Message.text = string.Format(c_MessTransferWin, m_RegionToShutDown);
            }
            else
            {
                m_Header.text = c_HdrConfirmWin;
                m_Message.text = c_MessConfirmWin;
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            StartGameOnRegion();
        }

        /// <summary>
        /// Does nothing when no region is stored. Clearing afterwards also resets the transfer
        /// flag, so a later OnOpen cannot repeat the start.
        /// </summary>
        private void StartGameOnRegion()
        {
            if (!string.IsNullOrEmpty(m_RegionToPlay))
            {
                if (m_isTransfer)
                {
                    APIClient.Instance.Transfer(m_RegionToPlay);
                    Close(true);
                }
                else
                {
                    APIClient.Instance.OnChoseRegion(m_RegionToPlay);
                    GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(WindowType.Authorization, true, true);
                }

                ClearData();
            }
        }

        private void ClearData()
        {
            m_RegionToShutDown = null;
            m_RegionToPlay = null;
            m_isTransfer = false;
        }

        public override void Localize()
        {
            c_HdrConfirmWin = LocalizationManager.GetLocalization("win_sr_h");
            c_MessConfirmWin = LocalizationManager.GetLocalization("win_sr_m");
            c_HdrTransferWin = LocalizationManager.GetLocalization("win_sr_htr");
            c_MessTransferWin = LocalizationManager.GetLocalization("win_sr_mtr");
            c_ConfirmMessage = LocalizationManager.GetLocalization("win_sr_cfm");
            c_TransferMessage = LocalizationManager.GetLocalization("win_sr_trs");

            for (int i = 0; i < m_BtnRegions.Count; i++)
                m_BtnRegions[i].Localize();
        }

        /// <summary>
        /// Casts that are not RegionButton are ignored. In transfer mode every choice is confirmed,
        /// and Yes only stores the region for OnOpen. In normal mode the stored choice is cleared
        /// first so a stale one is not reused. A region with good latency starts at once, and any
        /// other region is confirmed with c_ConfirmMessage.
        /// </summary>
        private void ButtonClick(ComplexButton btn)
        {
            RegionButton rbtn = btn as RegionButton;
            if (rbtn != null)
            {
                if (m_isTransfer)
                    GUIManager.m_Instance.OpenYesNo(() => m_RegionToPlay = rbtn.m_Region, null, LocalizationManager.c_Info, c_TransferMessage);
                else
                {
                    m_RegionToPlay = null;
                    
                    if (rbtn.IsLatencyGood())
                    {
                        m_RegionToPlay = rbtn.m_Region;
                        StartGameOnRegion();
                    }
                    else
                    {
                        GUIManager.m_Instance.OpenYesNo(() => m_RegionToPlay = rbtn.m_Region, null, LocalizationManager.c_Info, c_ConfirmMessage);
                    }
                }
            }
        }

        private void InitServerList()
        {
            List<string> allRegions = CommonParameters.GetRegionsInfo().GlobalRegions;

            // length is the larger of the two counts, but the inner check skips indices past the
            // button count. Example: 5 buttons and 3 regions activate buttons 0–2 and hide 3–4,
            // while 3 buttons and 5 regions show regions 0–2 only.
            int length = m_BtnRegions.Count <= allRegions.Count ? allRegions.Count : m_BtnRegions.Count;
            bool value = false;
            for (int i = 0; i < length; i++)
            {
                if (m_BtnRegions.Count > i)
                {
                    value = i < allRegions.Count;
                    m_BtnRegions[i].gameObject.SetActive(value);
                    if (value)
                    {
                        m_BtnRegions[i].GiveData(allRegions[i], true);
                    }
                }
            }
        }

        public override bool isLateUpdateAllowed()
        {
            // Late updates follow the same permission as regular updates from the base class.
            return base.isUpdateAllowed();
        }

        public override void LateUpdateObject(float time)
        {
            UpdatePings();
        }

        private void UpdatePings()
        {
            for (int i = 0; i < m_BtnRegions.Count; i++)
            {
                // Hidden buttons are not pinged or refreshed.
                if (m_BtnRegions[i].m_Hidden)
                    continue;

                m_BtnRegions[i].UpdatePing(m_PingHelper);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_PingHelper.StopPinging();

            ClearData();
        }


        /// <summary>
        /// Overrides the base with no action.
        /// </summary>
        protected override void OnBackground()
        {
        }
    }
}
