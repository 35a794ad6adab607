/*
 * Finds the account types that work on the current platform once, in Awake, and shows them as rows
 * of a SmartScroll, each row bound by index into m_AccountInfos. Statuses are refreshed on enable,
 * on re-enable and on the global social-bind event, and then only the rows inside the scroll's
 * current bounds are rebound. A column header floats above the first visible row.
 * CalcDataForTableHeader derives the band it may move in, and CalcHeaderInfoPos clamps it into
 * that band on every scroll move.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasAccountsManager : GUICanvasWindow
    {
        private Vector2 m_GlobalLeaugueInfoPos = new Vector2();
        /// <summary>
        /// Header limits in window coordinates; only the local pair derived from them is used to
        /// place the header.
        /// </summary>
        private Vector2 m_GlHeaderInfoPosMin = new Vector2();
        private Vector2 m_GlHeaderInfoPosMax = new Vector2();
        private Vector2 m_ScrHeaderInfoPosMin = new Vector2();
        private Vector2 m_ScrHeaderInfoPosMax = new Vector2();
        /// <summary>
        /// Header limits relative to m_GlLeaguePos; CalcHeaderInfoPos clamps the header's y between
        /// these two.
        /// </summary>
        private Vector2 m_LocHdrInfoPosMin = new Vector2();
        private Vector2 m_LocHdrInfoPosMax = new Vector2();
        public Text m_Header;
        public Text m_Message;
        public Text m_Owner;
        public Text m_Network;
        public Text m_Status;
        public CommonButton m_BtnEscape;
        public SmartScroll m_Scroll;
        public RectTransform m_RTrsLeagueInfo;
        public RectTransform m_RTrsHeaderInfo;
        public RectTransform m_ScrollWindow;

        /// <summary>
        /// Scroll window position in window coordinates: half the window size plus its anchored
        /// position.
        /// </summary>
        private Vector2 m_GlLeaguePos = new Vector2();
        /// <summary>
        /// Height of the league info block, taken once in Awake and passed to every TryInit as the
        /// scroll offset.
        /// </summary>
        private float m_ScrollOffset;
        private AccountInfo[] m_AccountInfos;

        private RectTransform m_TempRTrs;
        private Vector2 m_TempPos;

        /// <summary>
        /// Header limits depend on window size and scale, so they are recomputed and the header is
        /// reset to its lower limit before the scroll is re-initialised.
        /// </summary>
        public override void ScaleChange()
        {
            base.ScaleChange();
            CalcDataForTableHeader();
            m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
            m_Scroll.TryInit(GetCanParentScale(), m_ScrollOffset);
        }



        /// <summary>
        /// The window type is set before base.Awake runs. m_AccountInfos is built once here and
        /// never rebuilt; later only each entry's status changes.
        /// </summary>
        protected override void Awake()
        {
            m_WType = WindowType.AccountsManager;
            base.Awake();
            m_Scroll.m_OnInitClbck += ScrollStart;
            m_Scroll.m_OnElementChangeClbck += OnElementChangeClbck;
            m_Scroll.m_OnSetupSubscriptionClbck += OnSetupSubscriptionClbck;
            m_Scroll.m_OnScrollMoveClbck += ScrollMove;
            m_BtnEscape.m_OnBtnClickClbck += OnBtnExit;
            GUIEventManager.m_OnSocialBindChangeClbck += OnSocialBindChange;
            m_ScrollOffset = m_RTrsLeagueInfo.sizeDelta.y;
            CalcDataForTableHeader();
            m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
            m_AccountInfos = GetAccountsInfo();
        }

        /// <summary>
        /// Candidates are tried in a fixed order and kept only when IsCanWorkOnAPlatform is true,
        /// so this order, minus unsupported entries, is the row order in the scroll. The result may
        /// be empty.
        /// </summary>
        private AccountInfo[] GetAccountsInfo()
        {
            List<AccountInfo> infos = new List<AccountInfo>();

            AccountInfo info = new FacebookAccountInfo();
            if (info.IsCanWorkOnAPlatform)
            {
                infos.Add(info);
            }

            info = new GameCenterAccountInfo();
            if (info.IsCanWorkOnAPlatform)
            {
                infos.Add(info);
            }

            info = new EmailAccountInfo();
            if (info.IsCanWorkOnAPlatform)
            {
                infos.Add(info);
            }

            info = new LinkAccountInfo();
            if (info.IsCanWorkOnAPlatform)
            {
                infos.Add(info);
            }

            info = new SteamAccountInfo();
            if (info.IsCanWorkOnAPlatform)
            {
                infos.Add(info);
            }

            return infos.ToArray();
        }

        public override void Localize()
        {
            if (m_AccountInfos != null)
            {
                for (int i = 0; i < m_AccountInfos.Length; i++)
                {
                    m_AccountInfos[i].Localize();
                }
            }
            m_Header.text = LocalizationManager.GetLocalization("win_ea_h");
            m_Message.text = LocalizationManager.GetLocalization("win_ld_cd_hd");
            m_Status.text = LocalizationManager.GetLocalization("win_am_s");
            m_Network.text = LocalizationManager.GetLocalization("win_am_n");
            m_Owner.text = LocalizationManager.GetLocalization("win_am_o");
        }

        /// <summary>
        /// Statuses are refreshed before Setup, so rows bound during setup show current state.
        /// </summary>
        protected override void OnEnable()
        {
            UpdateAccounts();
            SetupScroll();
        }

        /// <summary>
        /// Comes from a static event, so it is ignored while the window is hidden or before the
        /// list exists.
        /// </summary>
        private void OnSocialBindChange()
        {
            if (m_AccountInfos == null || Hidden) return;
            UpdateAccounts();
        }

        /// <summary>
        /// Dereferences m_AccountInfos without a check; Awake sets it before OnEnable runs.
        /// </summary>
        private void UpdateAccounts()
        {
            for (int i = 0; i < m_AccountInfos.Length; i++)
            {
                m_AccountInfos[i].UpdateStatus();
            }
            UpdateScroll();
        }

        /// <summary>
        /// Rows from min to max, both inclusive, are forced to rebind.
        /// </summary>
        private void UpdateScroll()
        {
            int min;
            int max;
            m_Scroll.CurrentBounds(out min, out max);
            for (int i = min; i <= max; i++)
            {
                m_Scroll.ForceElementToUpdate(i);
            }
        }

        protected override void OnReEnable()
        {
            base.OnReEnable();
            UpdateAccounts();
        }

        private void ScrollStart()
        {
            m_Scroll.TryInit(GetCanParentScale(), m_ScrollOffset);
            SetupScroll();
        }



        /// <summary>
        /// Any open action panel is hidden, with its sub-windows kept, before the header follows
        /// the rows.
        /// </summary>
        private void ScrollMove(float offset)
        {
            GUIManager.m_Instance.ActionPanel.Hide(hideSubWindows: false);
            CalcHeaderInfoPos();
        }

        /// <summary>
        /// A null or empty list gives a count of 0. The header is reset to its lower limit before
        /// rows are rebuilt.
        /// </summary>
        private void SetupScroll()
        {
            int count = m_AccountInfos == null || m_AccountInfos.Length == 0 ? 0 : m_AccountInfos.Length;
            m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
            m_Scroll.Setup(count, PrefabUnsorted.AccountSelect);
        }

        /// <summary>
        /// Indices at or past the array end leave the button unchanged.
        /// </summary>
        private void OnElementChangeClbck(GameObject gameObject, int index)
        {
            AccountSelectButton btn = gameObject.GetComponent<AccountSelectButton>();
            if (btn != null && m_AccountInfos.Length > index)
            {
                btn.SetInfo(m_AccountInfos[index]);
            }
        }

        private void OnSetupSubscriptionClbck(GameObject gameObject)
        {
            AccountSelectButton btn = gameObject.GetComponent<AccountSelectButton>();
            if (btn == null) return;
            btn.m_OnAccountSelect += OnAccountSelect;
        }

        private void OnAccountSelect(AccountSelectButton accountSelectButton)
        {
            accountSelectButton.OnClick();
        }

        /// <summary>
        /// The window closes only if the click callback reports allow as true.
        /// </summary>
        protected void OnBtnExit(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) => {
                if (allow) CloseAndOpenPrev();
            }, true);
        }


        /// <summary>
        /// Example: window height 600, scroll anchored y 0, table height 400, league info anchored
        /// y 0 and height 60, header height 30. Then m_GlLeaguePos.y = 300, league y = 500, min =
        /// 500 − 30 + 10 = 480, max = 500 + 30 − 10 = 520, local 180..220.
        /// </summary>
        private void CalcDataForTableHeader()
        {
            Rect tableRect = m_ScrollWindow.rect;
            m_GlLeaguePos.x = m_WinWidth / 2 + m_ScrollWindow.anchoredPosition.x;
            m_GlLeaguePos.y = m_WinHeight / 2 + m_ScrollWindow.anchoredPosition.y;

            m_GlobalLeaugueInfoPos.x = m_GlLeaguePos.x + m_RTrsLeagueInfo.anchoredPosition.x;
            m_GlobalLeaugueInfoPos.y = m_GlLeaguePos.y + tableRect.height / 2 + m_RTrsLeagueInfo.anchoredPosition.y;

            m_GlHeaderInfoPosMin.x = m_GlobalLeaugueInfoPos.x;
            m_GlHeaderInfoPosMin.y = m_GlobalLeaugueInfoPos.y - m_RTrsLeagueInfo.sizeDelta.y / 2 + m_RTrsHeaderInfo.sizeDelta.y / 3;
            m_GlHeaderInfoPosMax.x = m_GlobalLeaugueInfoPos.x;
            m_GlHeaderInfoPosMax.y = m_GlobalLeaugueInfoPos.y + m_RTrsLeagueInfo.sizeDelta.y / 2 - m_RTrsHeaderInfo.sizeDelta.y / 3;

            m_ScrHeaderInfoPosMin.x = m_GlHeaderInfoPosMin.x / m_WinScale;
            m_ScrHeaderInfoPosMin.y = m_GlHeaderInfoPosMin.y / m_WinScale;
            m_ScrHeaderInfoPosMax.x = m_GlHeaderInfoPosMax.x / m_WinScale;
            m_ScrHeaderInfoPosMax.y = m_GlHeaderInfoPosMax.y / m_WinScale;

            m_LocHdrInfoPosMin.x = m_GlHeaderInfoPosMin.x - m_GlLeaguePos.x;
            m_LocHdrInfoPosMin.y = m_GlHeaderInfoPosMin.y - m_GlLeaguePos.y;
            m_LocHdrInfoPosMax.x = m_GlHeaderInfoPosMax.x - m_GlLeaguePos.x;
            m_LocHdrInfoPosMax.y = m_GlHeaderInfoPosMax.y - m_GlLeaguePos.y;
        }

        /// <summary>
        /// Aims the header a third of its height above the first element's top edge, relative to
        /// m_GlLeaguePos. With the numbers above, an element at local y 150 and height 40 gives 150
        /// + 20 + 10 − 300 = −120, clamped to 180.
        /// </summary>
        private void CalcHeaderInfoPos()
        {
            if (m_Scroll.isInitialized() && m_AccountInfos.Length > 0)
            {
                m_TempRTrs = m_Scroll.GetFirstElement();
                if (m_TempRTrs != null)
                {
                    m_TempPos = base.transform.InverseTransformPoint(m_TempRTrs.position);
                    m_TempPos.x = m_LocHdrInfoPosMin.x;
                    m_TempPos.y += m_TempRTrs.sizeDelta.y / 2 + m_RTrsHeaderInfo.sizeDelta.y / 3;
                    m_TempPos.y -= m_GlLeaguePos.y;
                    m_TempPos.y = Mathf.Clamp(m_TempPos.y, m_LocHdrInfoPosMin.y, m_LocHdrInfoPosMax.y);
                    m_RTrsHeaderInfo.anchoredPosition = m_TempPos;
                }
            }
        }
    }
}
