/*
 * Runs the player's league page. The page has a header with the league and division, a promotion
 * and relegation description, and a scrolling list of league members with the reward each one
 * would get. Awake hooks up the info button, the scroll callbacks and the league-members update
 * event. UpdateContent reads the league info, caches the members and the promotion and demotion
 * counts, then sizes the scroll. The scroll's element callback fills each row from that cache.
 * When instant promotion is allowed the list has one extra row. A table header follows the first
 * row as the list scrolls. Closing or hiding drops the cached members.
 */
using DorsaLor;
using DorsaLor.League;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Info = DorsaLor.Info;

namespace FENNOVO
{
    public class GUICanvasLeague : GUICanvasPage
    {
        public enum BattleActivities { StatisticForAll = 0, League, Guilds, PVE }
        /// <summary>
        /// Localized instant-promotion text, static and shared across instances. It stays null
        /// until Localize has run.
        /// </summary>
        public static string c_InstantPromotion = null;

        public Image m_ImgLeague;
        public Text m_Header;
        public Text m_Description;
        public CommonButton m_BtnInfo;
        public RectTransform m_RTrsLeagueInfo;
        public RectTransform m_RTrsHeaderInfo;
        public SmartScroll m_PlayerScroll;
        public GameObject m_Loader;

        public int m_TestCount = 40;
        public Text m_PlName;
        public Text m_Reward;

        /// <summary>
        /// Members cached by the latest UpdateLeagueInfo and set back to null on close or hide.
        /// Both null and empty count as "no members yet".
        /// </summary>
        private List<LeagueMember> m_LeagueMems;
        private string m_NotInLeague;
        /// <summary>
        /// Composite format strings built in Localize. They are filled with string.Format using the
        /// arguments 0 and the promotion count, plus the relegation boundary for m_UpADown.
        /// </summary>
        private string m_Up;
        private string m_UpADown;
        private string m_LeagueUpd;
        private int m_PromoCount;
        private int m_DemoCount;
        /// <summary>
        /// Height of the league info panel, passed to the scroll as its offset on every TryInit.
        /// </summary>
        private float m_ScrollOffset;
        /// <summary>
        /// Row index kept for the instant-promotion row. Being static, it is shared by every
        /// instance of the page.
        /// </summary>
        private static int m_IndexOfInstantUp;

        private RectTransform m_TempRTrs;
        private Vector2 m_TempPos;
        /// <summary>
        /// Gl* values are measured from the window corner: half the window size plus the page's
        /// anchored position. Scr* values are Gl* divided by m_WinScale. Loc* values are Gl*
        /// relative to the page and are used directly as the header's anchoredPosition.
        /// </summary>
        private Vector2 m_GlobalLeaugueInfoPos = default(Vector2);
        private Vector2 m_GlHeaderInfoPosMin = default(Vector2);
        private Vector2 m_GlHeaderInfoPosMax = default(Vector2);

        private Vector2 m_ScrHeaderInfoPosMin = default(Vector2);
        private Vector2 m_ScrHeaderInfoPosMax = default(Vector2);

        /// <summary>
        /// Lowest and highest anchoredPosition the floating table header may take.
        /// CalcHeaderInfoPos clamps to this range.
        /// </summary>
        private Vector2 m_LocHdrInfoPosMin = default(Vector2);
        private Vector2 m_LocHdrInfoPosMax = default(Vector2); 

        private Vector2 m_GlLeaguePos = default(Vector2);


        /// <summary>
        /// The header bounds depend on window size and scale, so they are recomputed, the header is
        /// reset to its lowest spot, and the scroll is re-initialized with the new scale.
        /// </summary>
        protected override void UpdateUIAfteScale()
        {
            base.UpdateUIAfteScale();
            CalcDataForTableHeader();
            m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
            m_PlayerScroll.TryInit(GetCanParentScale(), m_ScrollOffset);
        }

        protected override void Awake()
        {
            m_WType = WindowType.League;
            base.Awake();

            // The scroll drives the list through these callbacks: init, row fill, per-row
            // subscription and movement.
            m_BtnInfo.m_OnBtnClickClbck += ShowInfo;
            m_PlayerScroll.m_OnInitClbck += ScrollStart;
            m_PlayerScroll.m_OnElementChangeForceClbck += ScrollElementChange;
            m_PlayerScroll.m_OnSetupSubscriptionClbck += Subscribe;
            m_PlayerScroll.m_OnScrollMoveClbck += ScrollMove;

            m_ScrollOffset = m_RTrsLeagueInfo.sizeDelta.y;
            CalcDataForTableHeader();
            m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
            // Any league-members update refreshes the page, but HistoryAnswer ignores it while the
            // page is inactive.
            GUIEventManager.m_OnLeagueMembersUpdateAnswerClbck += HistoryAnswer;
        }

        public override void Localize()
        {
            string up = LocalizationManager.GetLocalization("win_ba_up");
            string down = LocalizationManager.GetLocalization("win_ba_dw");
            m_LeagueUpd = LocalizationManager.GetLocalization("win_ba_lu");
            // m_LeagueUpd is fetched first because both composite strings start with it.
            m_UpADown = m_LeagueUpd + "\n" + up + "\n" + down;
            m_Up = m_LeagueUpd + "\n" + up;
            m_NotInLeague = LocalizationManager.GetLocalization("win_ba_hn");
            m_PlName.text = LocalizationManager.GetLocalization("win_name");
            m_Reward.text = LocalizationManager.GetLocalization("win_reward");

            c_InstantPromotion = LocalizationManager.GetLocalization("win_ba_ip");
        }

        private void HistoryAnswer()
        {
            // Updates that arrive while the page is hidden are dropped. The next UpdateContent
            // reads fresh data anyway.
            if (!gameObject.activeSelf) return;
            UpdateContent();
        }

        /// <summary>
        /// Example: window 1080x1920, page at (0,0), page height 1920, league info at y -150 with
        /// height 300, header height 60. Then GlLeaguePos is (540,960) and the info centre y is
        /// 960+960-150=1770. Global min y is 1770-150+20=1640 and max y is 1770+150-20=1900, which
        /// gives local min 680 and local max 940.
        /// </summary>
        private void CalcDataForTableHeader()
        {
            m_GlLeaguePos.x = m_WinWidth / 2f + m_RTransform.anchoredPosition.x;
            m_GlLeaguePos.y = m_WinHeight / 2f + m_RTransform.anchoredPosition.y;

            m_GlobalLeaugueInfoPos.x = m_GlLeaguePos.x + m_RTrsLeagueInfo.anchoredPosition.x;
            m_GlobalLeaugueInfoPos.y = m_GlLeaguePos.y + m_RTransform.rect.height / 2f +
                                       m_RTrsLeagueInfo.anchoredPosition.y;

            m_GlHeaderInfoPosMin.x = m_GlobalLeaugueInfoPos.x;
            m_GlHeaderInfoPosMin.y = m_GlobalLeaugueInfoPos.y -
                                     m_RTrsLeagueInfo.sizeDelta.y / 2 + m_RTrsHeaderInfo.sizeDelta.y / 3f;

            m_GlHeaderInfoPosMax.x = m_GlobalLeaugueInfoPos.x;
            m_GlHeaderInfoPosMax.y = m_GlobalLeaugueInfoPos.y +
                                     m_RTrsLeagueInfo.sizeDelta.y / 2 - m_RTrsHeaderInfo.sizeDelta.y / 3f;

            m_ScrHeaderInfoPosMin.x = m_GlHeaderInfoPosMin.x / m_WinScale;
            m_ScrHeaderInfoPosMin.y = m_GlHeaderInfoPosMin.y / m_WinScale;

            m_ScrHeaderInfoPosMax.x = m_GlHeaderInfoPosMax.x / m_WinScale;
            m_ScrHeaderInfoPosMax.y = m_GlHeaderInfoPosMax.y / m_WinScale;

            // Subtracting the page's own global position turns the bounds into anchoredPositions
            // for the header.
            m_LocHdrInfoPosMin.x = m_GlHeaderInfoPosMin.x - m_GlLeaguePos.x;
            m_LocHdrInfoPosMin.y = m_GlHeaderInfoPosMin.y - m_GlLeaguePos.y;

            m_LocHdrInfoPosMax.x = m_GlHeaderInfoPosMax.x - m_GlLeaguePos.x;
            m_LocHdrInfoPosMax.y = m_GlHeaderInfoPosMax.y - m_GlLeaguePos.y;
        }

        public override void UpdateContent()
        {
            base.UpdateContent();
            UpdateLeagueInfo();
        }

        private void UpdateLeagueInfo()
        {
            // League info is read fresh on each refresh, so the page reflects the latest data.
            Info.PlayerLeagueInfo plInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();

            if (plInfo.IsInLeague())
            {
                string leagueName = LocalizationManager.GetLeagueNameLocalization(plInfo.GetLeague());
                // Champions has no division, so its header leaves out the Roman numeral.
                if (plInfo.GetLeague() != League.Champions)
                {
                    m_Header.text = StringBuffer.GetConcatString(leagueName, " ",
                        LocalizationManager.GetRomanNumber(plInfo.GetDivision()));
                }
                else
                {
                    m_Header.text = leagueName;
                }
                m_ImgLeague.sprite = GUIPool.m_Instance.GetLeagueImage(plInfo.GetLeague());
                m_LeagueMems = plInfo.GetMembers();
                m_PromoCount = CommonParameters.GetLeaguesInfo().GetInfo(plInfo.GetLeague()).GetPromotionCount();
                m_DemoCount = CommonParameters.GetLeaguesInfo().GetInfo(plInfo.GetLeague()).GetDemotionCount();
                // SetupScroll returns early if the scroll is not initialized yet. ScrollStart
                // repeats it once initialization happens.
                SetupScroll();

                //лигу еще не переподтвердили
                if (isZeroLeagueMembers())
                {
                    // The loader stays visible while no members are known.
                    m_Loader.SetActive(true);
                    m_Description.text = string.Format(m_Up, 0, m_PromoCount);
                }
                else
                {
                    m_Loader.SetActive(false);
                    // With no demotion slots, the text has no relegation line.
                    if (m_DemoCount == 0)
                    {
                        m_Description.text = string.Format(m_Up, 0, m_PromoCount);
                    }
                    else
                    {
                        // Example: 30 members and 5 demotion slots give 25. This is the same
                        // boundary ScrollElementChange uses for the standard chest.
                        int relegation = m_LeagueMems.Count - m_DemoCount;
                        m_Description.text = string.Format(m_UpADown, 0, m_PromoCount, relegation);
                    }
                }
            }
            else
            {
                m_Loader.SetActive(false);
                m_Header.text = m_NotInLeague;
                m_Description.text = m_LeagueUpd;
            }
        }

        /// <summary>
        /// Treats a null list and an empty list the same.
        /// </summary>
        private bool isZeroLeagueMembers()
        {
            return m_LeagueMems == null || m_LeagueMems.Count == 0;

        }

        /// <summary>
        /// The league-info window opens only when ButtonClick passes true to the callback.
        /// </summary>
        private void ShowInfo(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    GUIManager.m_Instance.OpenWindow(WindowType.LeaguesInfo, true);
                }
            }, true);
        }

        /// <summary>
        /// Static and read per row. It returns 0 outside a league, and any positive value enables
        /// the instant-promotion row.
        /// </summary>
        public static int GetMarksForInstantUpdate()
        {
            Info.PlayerLeagueInfo plInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
            if (plInfo.IsInLeague())
            {
                CommonParameters.LeguesInfo parameters = CommonParameters.GetLeaguesInfo();
                int marks = parameters.GetMarksForInstantUp(plInfo.GetLeague(), plInfo.GetDivision()); ;
                return marks;
            }
            return 0;
        }

        /// <summary>
        /// Fetches the league info again on every call. It is called once per row fill.
        /// </summary>
        private bool isInstantUpAllowed()
        {
            return GetMarksForInstantUpdate() > 0;
        }


        //scroll
        private void ScrollStart()
        {
            // Called once the scroll reports it is initialized. SetupScroll then runs for real,
            // because earlier calls returned before setup.
            m_PlayerScroll.TryInit(GetCanParentScale(), m_ScrollOffset);
            SetupScroll();
        }

        /// <summary>
        /// Each row object created by the scroll gets the selection handler once.
        /// </summary>
        private void Subscribe(GameObject gobj)
        {
            LeaguePlayerInfo lpInfo = gobj.GetComponent<LeaguePlayerInfo>();
            lpInfo.m_OnSelect += OnSelect;
        }

        /// <summary>
        /// Opens the action bubble anchored to the selected row for that player and guild.
        /// </summary>
        private void OnSelect(LeaguePlayerInfo obj)
        {
            GUIManager.m_Instance.ActionPanel.ShowActions(obj.m_RTransform, PnlActions.BubbleType.Everywhere, obj.PlayerId, obj.GuildId, obj.GuildType, obj.PlayerName);
        }


        /// <summary>
        /// Example: 20 members with instant promotion allowed gives 21 rows. With no members the
        /// count stays 0 even if instant promotion is allowed.
        /// </summary>
        private void SetupScroll()
        {
            if (!m_PlayerScroll.isInitialized()) return;
            int count = 0;
            if (m_LeagueMems == null || m_LeagueMems.Count == 0)
            {
                count = 0;
            }
            else
            {
                count = (m_LeagueMems == null || m_LeagueMems.Count == 0) ? 0 : m_LeagueMems.Count;
                if (isInstantUpAllowed())
                {
                    count++;
                }
            }

            // A fresh setup puts the header back at its lowest spot before rows exist.
            m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
            m_PlayerScroll.Setup(count, PrefabUnsorted.LeaguePlayerInfo,true);
        }

        /// <summary>
        /// Maps a scroll row to a member. memIndex stays -1 for the instant-promotion row, which is
        /// filled separately with no member.
        /// </summary>
        private void ScrollElementChange(GameObject gobj, int index, bool forceUpdate)
        {
            if (m_LeagueMems != null && m_LeagueMems.Count > 0)
            {
                LeaguePlayerInfo lgpInfo = gobj.GetComponent<LeaguePlayerInfo>();
                int memIndex = -1;
                string item = null;
                bool jewel = false;

                if (isInstantUpAllowed())
                {
                    // The instant-promotion row shows the promotion chest only when the league
                    // info says one is due. Otherwise it shows no item.
                    if (m_IndexOfInstantUp == index)
                    {
                        Info.PlayerLeagueInfo plInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
                        if (plInfo.IsInLeague() && plInfo.ShouldGiveChestForInstantUp())
                        {
                            item = "Chest_Lg_Up";
                            jewel = false;
                        }
                        else
                        {
                            item = null;
                            jewel = false;
                        }
                        lgpInfo.SetInfo(null, item, jewel, forceUpdate);
                    }
                    else
                    {
                        // The extra row shifts members down by one. For example, row 1 shows
                        // member 0 and row 20 shows member 19. Max keeps the index from going
                        // below 0.
                        memIndex = Mathf.Max(0, index - 1);
                    }
                }
                else
                {
                    memIndex = index;
                }

                if (memIndex >= 0)
                {
                    item = null;
                    jewel = true;
                    // Example with 30 members, 3 promotion slots and 5 demotion slots: positions
                    // up to 3 get the promotion chest without a jewel, positions up to 25 get the
                    // standard chest with a jewel, and later positions get no item with a jewel.
                    if (m_LeagueMems[memIndex].GetPosition() <= m_PromoCount)
                    {
                        item = "Chest_Lg_Up";
                        jewel = false;
                    }
                    else if (m_LeagueMems[memIndex].GetPosition() <= m_LeagueMems.Count - m_DemoCount)
                    {
                        item = "Chest_Lg_Std";
                        jewel = true;
                    }
                    else
                    {
                        item = null;
                        jewel = true;
                    }
                    lgpInfo.SetInfo(m_LeagueMems[memIndex], item, jewel, forceUpdate);
                }
            }
        }

        private void ScrollMove(float offset)
        {
            // The action bubble is anchored to a row that is now moving, so it is hidden on any
            // scroll.
            GUIManager.m_Instance.ActionPanel.Hide();
            CalcHeaderInfoPos();
        }

        /// <summary>
        /// Pins the table header just above the first visible row. Example at scale 1: row screen y
        /// 1500, row height 100 and header height 60 give 1500+50+20-960=610. That is clamped up to
        /// the local minimum of 680.
        /// </summary>
        private void CalcHeaderInfoPos()
        {
            if (m_PlayerScroll.isInitialized() && m_LeagueMems != null && m_LeagueMems.Count > 0)
            {
                m_TempRTrs = m_PlayerScroll.GetFirstElement();
                if (m_TempRTrs != null)
                {
                    m_TempPos = RectTransformUtility.WorldToScreenPoint(CameraTracker.m_Camera, m_TempRTrs.position);
                    m_TempPos.x = m_LocHdrInfoPosMin.x;
                    m_TempPos.y /= m_WinScale;
                    m_TempPos.y += m_TempRTrs.sizeDelta.y / 2 + m_RTrsHeaderInfo.sizeDelta.y / 3f;
                    m_TempPos.y -= m_GlLeaguePos.y;
                    m_TempPos.y = Mathf.Clamp(m_TempPos.y, m_LocHdrInfoPosMin.y, m_LocHdrInfoPosMax.y);
                    m_RTrsHeaderInfo.anchoredPosition = m_TempPos;
                }
            }
        }

        protected override void OnBeforeAnyCloseOrHide()
        {
            // Without members, ScrollElementChange and CalcHeaderInfoPos do nothing until the next
            // refresh fills the cache again.
            m_LeagueMems = null;
        }
    }
}
