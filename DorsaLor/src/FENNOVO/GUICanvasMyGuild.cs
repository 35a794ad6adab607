/*
 * Shows the player's own guild: name, description, level, experience bar, member count and a
 * scrolling table of members that can be sorted by name, weekly experience, PVP league, PVE rating
 * or rank. UpdateContent copies the guild's members and calls RetrieveSort, which restores the
 * player's saved sort, sorts the copy and rebuilds the SmartScroll. The scroll then fills each
 * recycled row through ScrollElementChange. The direction flags are static so the static
 * comparison methods can read them, and each Sort method flips its flag after sorting. While the
 * list scrolls, the table header follows the top row but stays inside a band computed by
 * CalcDataForTableHeader.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using DorsaLor.Guild;
using DorsaLor.Scripts;

namespace FENNOVO
{
    public class GUICanvasMyGuild : GUICanvasPage
    {
        public CommonButton m_BtnExpInfo;
        public CommonButton m_BtnSettings;
        public Text m_GuildName;
        public Text m_Description;
        public Text m_GuildLlv;
        public Text m_HdrExp;
        public GameObject m_GrExperience;
        public Image m_ExpFillDown;
        public Image m_ExpFillUp;
        public Text m_MemCount;
        public RectTransform m_RTrsHeaderInfo;
        public RectTransform m_RTrsTableInfo;
        public SmartScroll m_PlayerScroll;
        public Text m_Rank;
        public Text m_MemName;
        public Text m_Experience;
        public Text m_PVP;
        public Text m_PVE;
        public ComplexButton m_BtnRank;
        public CommonButton m_BtnRankInfo;
        public ComplexButton m_BtnName;
        public ComplexButton m_BtnExp;
        public ComplexButton m_BtnPVP;
        public ComplexButton m_BtnPVE;
        
        //Сортировки
        public const byte c_SortByName = 2;
        /// <summary>
        /// Sort keys are distinct powers of two above 1, so a saved value is key | direction bit,
        /// and bit 0 holds the flag that was used for that sort. For example, 4 means experience
        /// with the flag false and 5 means experience with the flag true.
        /// </summary>
        public const byte c_SortByExp = 4;
        public const byte c_SortByPVP = 8;
        public const byte c_SortByPVE = 16;
        public const byte c_SortByRank = 32;

        private string m_GuildId;
        private GuildApi.GuildType m_GuildType;
        /// <summary>
        /// Height of the header block, read once in Awake and passed to the scroll as its offset on
        /// every TryInit.
        /// </summary>
        private float m_ScrollOffset;
        private RectTransform m_TempRTrs;
        private Vector2 m_TempPos;
        private Vector2 m_GlobalLeaugueInfoPos = new Vector2();
        private Vector2 m_GlHeaderInfoPosMin = new Vector2();
        private Vector2 m_GlHeaderInfoPosMax = new Vector2();
        private Vector2 m_ScrHeaderInfoPosMin = new Vector2();
        private Vector2 m_ScrHeaderInfoPosMax = new Vector2();
        private Vector2 m_LocHdrInfoPosMin = new Vector2();
        private Vector2 m_LocHdrInfoPosMax = new Vector2();
        private Vector2 m_GlTablePos = new Vector2();
        /// <summary>
        /// Working copy of the guild's members. It is sorted in place and indexed by scroll row, so
        /// row i shows m_GuildMembers[i].
        /// </summary>
        private List<GuildMemberInfo> m_GuildMembers;
        /// <summary>
        /// These are static because the static Compare methods read them. Each flag is the
        /// direction the next sort on that column will use, and the Sort method flips it right
        /// after sorting, so repeated clicks alternate the order.
        /// </summary>
        private static bool m_SortNameDsc = true;
        private static bool m_SortExpDsc = true;
        private static bool m_SortPVPDsc = true;
        private static bool m_SortPVEDsc = true;
        private static bool m_SortRankDesc = true;
        /// <summary>
        /// Key of the column chosen last, saved together with the direction bit.
        /// </summary>
        private byte m_CurrSort;

        public GUICanvasMyGuild()
        { }

        /// <summary>
        /// The header band depends on window size and scale, so after a scale change it is
        /// recomputed, the header returns to its lowest position, and the scroll is initialised
        /// again with the new scale.
        /// </summary>
        protected override void UpdateUIAfteScale()
        {
            base.UpdateUIAfteScale();
            CalcDataForTableHeader();
            m_RTrsTableInfo.anchoredPosition = m_LocHdrInfoPosMin;
            m_PlayerScroll.TryInit(GetCanParentScale(), m_ScrollOffset, 0);
        }

        protected override void Awake()
        {
            m_WType = WindowType.MyGuild;
            base.Awake();
            // ScrollStart builds the rows from m_GuildMembers. If the list is still null at that
            // point, zero rows are created.
            m_PlayerScroll.m_OnInitClbck += ScrollStart;
            m_PlayerScroll.m_OnElementChangeClbck += ScrollElementChange;
            m_PlayerScroll.m_OnSetupSubscriptionClbck += Subscribe;
            m_PlayerScroll.m_OnScrollMoveClbck += ScrollMove;
            m_PlayerScroll.m_ScrollRect.onValueChanged.AddListener(Move);
            m_BtnExpInfo.m_OnBtnClickClbck += ExpInfo;
            m_BtnRankInfo.m_OnBtnClickClbck += RankInfo;
            m_BtnSettings.m_OnBtnClickClbck += Settings;
            m_ScrollOffset = m_RTrsHeaderInfo.sizeDelta.y;
            CalcDataForTableHeader();
            m_RTrsTableInfo.anchoredPosition = m_LocHdrInfoPosMin;
            // Only m_ExpFillUp is driven by UpdateContent; the lower fill image stays hidden.
            m_ExpFillDown.gameObject.SetActive(false);
            m_BtnName.m_OnBtnClickClbck += SortNames;
            m_BtnExp.m_OnBtnClickClbck += SortExp;
            m_BtnPVP.m_OnBtnClickClbck += SortPVP;
            m_BtnPVE.m_OnBtnClickClbck += SortPVE;
            m_BtnRank.m_OnBtnClickClbck += SortRank;
        }

        public override void Localize()
        {
            m_Rank.text = LocalizationManager.GetLocalization("win_rank");
            m_MemName.text = LocalizationManager.GetLocalization("win_name");
            m_Experience.text = LocalizationManager.GetLocalization("win_gm_mg_ex");
            m_PVP.text = LocalizationManager.GetLocalization("win_gm_mg_pvp");
            m_PVE.text = LocalizationManager.GetLocalization("win_gm_mg_pve");
        }

        /// <summary>
        /// Computes the band the table header may move in. Example: window height 1000 with page
        /// anchored y 0 puts the table centre at 500; a page height of 800 and header anchored y of
        /// -100 give a header centre of 500+400-100=800; with header height 200 and table-info
        /// height 60, min y is 800-100+20=720 and max y is 800+100-20=880, which is 220 and 380 in
        /// local terms.
        /// </summary>
        private void CalcDataForTableHeader()
        {
            //TablePos
            m_GlTablePos.x = (m_WinWidth / 2) + m_RTransform.anchoredPosition.x;
            m_GlTablePos.y = (m_WinHeight / 2) + m_RTransform.anchoredPosition.y;
            //m_GlHeaderInfo
            m_GlobalLeaugueInfoPos.x = m_GlTablePos.x + m_RTrsHeaderInfo.anchoredPosition.x;
            m_GlobalLeaugueInfoPos.y = m_GlTablePos.y + m_RTransform.rect.height / 2 + m_RTrsHeaderInfo.anchoredPosition.y;
            //GlHeaderInfoPos
            m_GlHeaderInfoPosMin.x = m_GlobalLeaugueInfoPos.x;
            m_GlHeaderInfoPosMin.y = m_GlobalLeaugueInfoPos.y - m_RTrsHeaderInfo.sizeDelta.y / 2 + m_RTrsTableInfo.sizeDelta.y / 3;
            m_GlHeaderInfoPosMax.x = m_GlobalLeaugueInfoPos.x;
            m_GlHeaderInfoPosMax.y = m_GlobalLeaugueInfoPos.y + m_RTrsHeaderInfo.sizeDelta.y / 2 - m_RTrsTableInfo.sizeDelta.y / 3;
            //ScrHeaderInfoPos
            m_ScrHeaderInfoPosMin.x = m_GlHeaderInfoPosMin.x / m_WinScale;
            m_ScrHeaderInfoPosMin.y = m_GlHeaderInfoPosMin.y / m_WinScale;
            m_ScrHeaderInfoPosMax.x = m_GlHeaderInfoPosMax.x / m_WinScale;
            m_ScrHeaderInfoPosMax.y = m_GlHeaderInfoPosMax.y / m_WinScale;
            //LocalHeaderInfoPos
            m_LocHdrInfoPosMin.x = m_GlHeaderInfoPosMin.x - m_GlTablePos.x;
            m_LocHdrInfoPosMin.y = m_GlHeaderInfoPosMin.y - m_GlTablePos.y;
            m_LocHdrInfoPosMax.x = m_GlHeaderInfoPosMax.x - m_GlTablePos.x;
            m_LocHdrInfoPosMax.y = m_GlHeaderInfoPosMax.y - m_GlTablePos.y;
        }

        public override void UpdateContent()
        {
            // Without a guild nothing is updated, and the page keeps whatever it showed before.
            if (GUIManager.m_MyGameManager.m_LandLord.Guild != null)
            {
                DorsaLor.Guild.Guild currGuild = GUIManager.m_MyGameManager.m_LandLord.Guild;
                m_GuildId = currGuild.GetGuildId();
                m_GuildType = currGuild.GetGuildType();
                // The settings button is shown only to the guild master.
                m_BtnSettings.Hide(!currGuild.AreYouGuildMaster());
                m_GuildName.text = currGuild.GetGuildName();
                m_Description.text = currGuild.GetGuildDescription();
                // A level below 1 is shown and looked up as 1.
                var guildLevel = Mathf.Max(currGuild.GetLevel(), 1);
                m_GuildLlv.text = StringBuffer.GetConcatString(GUICanvasGuildManager.m_GuildLevel, " ", guildLevel.ToString());
                var levelInfo = CommonParameters.GetGuildsInfo().GetLevelUpsInfo().GetLevelUpInfo(guildLevel);
                // When no level-up info exists for this level, it is treated as the top level: the
                // bar is hidden and the header shows the max-level text.
                if (levelInfo != null)
                {
                    m_GrExperience.SetActive(true);
                    // Both sides are cast to float, so the ratio is fractional. For example, base
                    // 300 plus bonus 200 with 1000 needed gives a fill of 0.5.
                    m_ExpFillUp.fillAmount = ((float)(currGuild.GetBaseExpirience() + currGuild.GetBonusExpirience())) / ((float)levelInfo.GetExpNeededForNextLevel());
                    m_HdrExp.text = GUICanvasGuildManager.m_Exp;
                }
                else 
                {
                    m_GrExperience.SetActive(false);
                    m_HdrExp.text = GUICanvasGuildManager.m_LvlMax;
                }
                var guildMemersMax = CommonParameters.GetGuildsInfo().GetCommonInfo().GetMaxMembersCount(currGuild.GetLevel()).ToString();
                m_MemCount.text = StringBuffer.GetConcatString(currGuild.GetMembers().Count.ToString(), "/", guildMemersMax);
                if(m_GuildMembers != null)
                {
                    m_GuildMembers.Clear();
                }
                // Sorting works on this copy, so the guild's own collection keeps its order.
                // RetrieveSort then sorts the copy and builds the rows.
                m_GuildMembers = new List<GuildMemberInfo>(currGuild.GetMembers());
                RetrieveSort();
            }
        }

        /// <summary>
        /// True when sort equals the key or the key with bit 0 set. With key 2, the values 2 and 3
        /// match, but 6 does not because 2^6 is 4.
        /// </summary>
        private static bool isSortByName(int sort)
        {
            return ((c_SortByName ^ sort) == 0 || (c_SortByName ^ sort) == 1);
        }

        private static bool isSortByExp(int sort)
        {
            return ((c_SortByExp ^ sort) == 0 || (c_SortByExp ^ sort) == 1);
        }

        private static bool isSortByPVP(int sort)
        {
            return ((c_SortByPVP ^ sort) == 0 || (c_SortByPVP ^ sort) == 1);
        }

        private static bool isSortByPVE(int sort)
        {
            return ((c_SortByPVE ^ sort) == 0 || (c_SortByPVE ^ sort) == 1);
        }

        private static bool isSortByRank(int sort)
        {
            return ((c_SortByRank ^ sort) == 0 || (c_SortByRank ^ sort) == 1);
        }

        private void RetrieveSort()
        {
            // The saved sort is stored per player id.
            var sort = PlayerPrefsHelper.GetMyGuildSort(GUIManager.m_MyGameManager.m_MyPlayerId);
            if (isSortByName(sort))
            {
                m_CurrSort = c_SortByName;
                // Bit 0 sets the flag for this column and the others reset to true. Passing null
                // makes SortNames sort with the flag and flip it without saving again; the other
                // branches work the same way.
                m_SortNameDsc = (sort ^ m_CurrSort) == 1 ? true : false;
                m_SortExpDsc = true;
                m_SortPVPDsc = true;
                m_SortPVEDsc = true;
                m_SortRankDesc = true;
                SortNames(null);
            }
            else if (isSortByExp(sort))
            {
                m_CurrSort = c_SortByExp;
                m_SortExpDsc = (sort ^ m_CurrSort) == 1 ? true : false;
                m_SortNameDsc = true;
                m_SortPVPDsc = true;
                m_SortPVEDsc = true;
                m_SortRankDesc = true;
                SortExp(null);
            }
            else if (isSortByPVP(sort))
            {
                m_CurrSort = c_SortByPVP;
                m_SortPVPDsc = (sort ^ m_CurrSort) == 1 ? true : false;
                m_SortNameDsc = true;
                m_SortExpDsc = true;
                m_SortPVEDsc = true;
                m_SortRankDesc = true;
                SortPVP(null);
            }
            else if (isSortByPVE(sort))
            {
                m_CurrSort = c_SortByPVE;
                m_SortPVEDsc = (sort ^ m_CurrSort) == 1 ? true : false;
                m_SortNameDsc = true;
                m_SortExpDsc = true;
                m_SortPVPDsc = true;
                m_SortRankDesc = true;
                SortPVE(null);
            }
            else if (isSortByRank(sort))
            {
                m_CurrSort = c_SortByRank;
                m_SortRankDesc = (sort ^ m_CurrSort) == 1 ? true : false;
                m_SortNameDsc = true;
                m_SortExpDsc = true;
                m_SortPVPDsc = true;
                m_SortPVEDsc = true;
                SortRank(null);
            }
            else
            {
                //По умолчанию
                m_CurrSort = c_SortByRank;
                // Any value that matches no key, such as an unset or unknown one, falls back to
                // rank with every flag true. It is saved right away as 32|1=33 so the next load
                // takes the rank branch.
                m_SortRankDesc = true;
                m_SortNameDsc = true;
                m_SortExpDsc = true;
                m_SortPVPDsc = true;
                m_SortPVEDsc = true;
                PlayerPrefsHelper.SetMyGuildSort(GUIManager.m_MyGameManager.m_MyPlayerId, (byte)(m_CurrSort | (m_SortRankDesc ? 1 : 0)));
                SortRank(null);
            }
        }

        #region ScrollActions
        /// <summary>
        /// Runs when the scroll reports initialisation: it re-applies scale and offset, then
        /// creates rows for the current members.
        /// </summary>
        private void ScrollStart()
        {
            m_PlayerScroll.TryInit(GetCanParentScale(), m_ScrollOffset, 0);
            SetupScroll();
        }

        /// <summary>
        /// Objects without GuildPlayerInfo get no click handler; rows that have one open the member
        /// action menu.
        /// </summary>
        private void Subscribe(GameObject gobj)
        {
            var element = gobj.GetComponent<GuildPlayerInfo>();
            if (element == null)
                return;
            element.m_OnMemClickClbck += OpenMemMenu;
        }

        /// <summary>
        /// The header goes back to its lowest band position because the rows are rebuilt with the
        /// new count.
        /// </summary>
        private void SetupScroll()
        {
            var count = 0;
            count = m_GuildMembers == null ? 0 : m_GuildMembers.Count;
            m_RTrsTableInfo.anchoredPosition = m_LocHdrInfoPosMin;
            m_PlayerScroll.Setup(count, PrefabUnsorted.GuildPlayerInfo, false);
        }

        /// <summary>
        /// A row index at or past the end of the list leaves the element unchanged.
        /// </summary>
        private void ScrollElementChange(GameObject gobj, int index)
        {
            if (m_GuildMembers != null)
            {
                var element = gobj.GetComponent<GuildPlayerInfo>();
                if (element != null && m_GuildMembers.Count > index)
                {
                    element.SetInfo(m_GuildMembers[index], index);
                }
            }
        }

        private void ScrollMove(float offset)
        {
            // Any scroll movement hides the action panel that a row click may have opened.
            GUIManager.m_Instance.ActionPanel.Hide(true, false);
        }

        private void Move(Vector2 value)
        {
            CalcHeaderInfoPos();
        }
        #endregion

        /// <summary>
        /// Runs only when the scroll is initialised and there is at least one member. Moves the
        /// header to sit just above the element returned by GetFirstElement, clamped to the band.
        /// </summary>
        private void CalcHeaderInfoPos()
        {
            if(m_PlayerScroll.isInitialized() && m_GuildMembers != null && m_GuildMembers.Count > 0)
            {
                m_TempRTrs = m_PlayerScroll.GetFirstElement();
                if(m_TempRTrs != null)
                {
                    if (isInCamera())
                    {
                        // When isInCamera() is true, the row's world position is turned into a
                        // screen point through CameraTracker.m_Camera; otherwise the transform
                        // position is used as is.
                        m_TempPos = RectTransformUtility.WorldToScreenPoint(CameraTracker.m_Camera, m_TempRTrs.position);
                    }
                    else
                    {
                        m_TempPos = m_TempRTrs.position;
                    }
                    m_TempPos.x = m_LocHdrInfoPosMin.x;
                    m_TempPos.y /= m_WinScale;
                    // Example with scale 1: row y 600, row height 100 and table-info height 60
                    // give 600+50+20=670, then 670-500=170 relative to the table centre. Clamping
                    // to [220, 380] pins the header at 220.
                    m_TempPos.y += m_TempRTrs.sizeDelta.y / 2 + (m_RTrsTableInfo.sizeDelta.y / 3);
                    m_TempPos.y -= m_GlTablePos.y;
                    m_TempPos.y = Mathf.Clamp(m_TempPos.y, m_LocHdrInfoPosMin.y, m_LocHdrInfoPosMax.y);
                    m_RTrsTableInfo.anchoredPosition = m_TempPos;
                }
            }
        }

        #region ButtonActions
        private void ExpInfo(ComplexButton cbtn)
        {
            // The action runs only when ButtonClick calls back with allow true.
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    // ExpInfo and RankInfo open the same bonuses window, passing true and false
                    // respectively.
                    GUIManager.m_Instance.OpenBonuses(true);
                }
            }, true);
        }

        private void RankInfo(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    GUIManager.m_Instance.OpenBonuses(false);
                }
            }, true);
        }

        private void Settings(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    GUIManager.m_Instance.OpenWindow(WindowType.GuildChange, true);
                }
            }, true);
        }
        #endregion

        #region Sorting
        /// <summary>
        /// Sorts in place, then rebuilds the rows so the scroll shows the new order.
        /// </summary>
        private void SortAndSetup(System.Comparison<GuildMemberInfo> method)
        {
            m_GuildMembers.Sort(method);
            SetupScroll();
        }

        /// <summary>
        /// Does nothing, and leaves the flag unflipped, while the list is null. On a click, the
        /// saved bit is the negation of the just-flipped flag, which is the flag used for this
        /// sort, so the next load reproduces the same order. SortExp, SortPVP, SortPVE and SortRank
        /// follow the same pattern.
        /// </summary>
        private void SortNames(ComplexButton cbtn)
        {
            if (m_GuildMembers != null)
            {
                SortAndSetup(CompareNames);
                m_SortNameDsc = !m_SortNameDsc;
                if (cbtn != null)
                {
                    m_CurrSort = c_SortByName;
                    SaveMyGuildSort(!m_SortNameDsc);
                }
            }
        }

        private void SortExp(ComplexButton cbtn)
        {
            if (m_GuildMembers != null)
            {
                SortAndSetup(CompareExperience);
                m_SortExpDsc = !m_SortExpDsc;
                if (cbtn != null)
                {
                    m_CurrSort = c_SortByExp;
                    SaveMyGuildSort(!m_SortExpDsc);
                }
            }
        }

        private void SortPVP(ComplexButton cbtn)
        {
            if (m_GuildMembers != null)
            {
                SortAndSetup(ComparePVP);
                m_SortPVPDsc = !m_SortPVPDsc;
                if (cbtn != null)
                {
                    m_CurrSort = c_SortByPVP;
                    SaveMyGuildSort(!m_SortPVPDsc);
                }
            }
        }

        private void SortPVE(ComplexButton cbtn)
        {
            if (m_GuildMembers != null)
            {
                SortAndSetup(ComparePVE);
                m_SortPVEDsc = !m_SortPVEDsc;
                if (cbtn != null)
                {
                    m_CurrSort = c_SortByPVE;
                    SaveMyGuildSort(!m_SortPVEDsc);
                }
            }
        }

        private void SortRank(ComplexButton cbtn)
        {
            if (m_GuildMembers != null)
            {
                SortAndSetup(CompareRank);
                m_SortRankDesc = !m_SortRankDesc;
                if (cbtn != null)
                {
                    m_CurrSort = c_SortByRank;
                    SaveMyGuildSort(!m_SortRankDesc);
                }
            }
        }

        /// <summary>
        /// For example, m_CurrSort 8 with dsc true saves 9.
        /// </summary>
        private void SaveMyGuildSort(bool dsc)
        {
            PlayerPrefsHelper.SetMyGuildSort(GUIManager.m_MyGameManager.m_MyPlayerId, (byte)(m_CurrSort | (dsc ? 1 : 0)));
        }

        /// <summary>
        /// Null members sort first. With the flag true, names are in ascending CompareTo order;
        /// with it false, the order is reversed.
        /// </summary>
        static int CompareNames(GuildMemberInfo pl1, GuildMemberInfo pl2)
        {
            if (pl1 == null) return pl2 == null ? 0 : -1;
            if (pl2 == null) return 1;
            return m_SortNameDsc ? pl1.GetName().CompareTo(pl2.GetName()) : pl2.GetName().CompareTo(pl1.GetName());
        }

        static int CompareExperience(GuildMemberInfo pl1, GuildMemberInfo pl2)
        {
            if (pl1 == null) return pl2 == null ? 0 : -1;
            if (pl2 == null) return 1;
            // With the flag true, higher weekly experience comes first. Equal values fall back to
            // ascending id, so ties get a fixed order even though List.Sort is not stable.
            var res = m_SortExpDsc ? pl2.GetTotalExpInWeek().CompareTo(pl1.GetTotalExpInWeek()) : pl1.GetTotalExpInWeek().CompareTo(pl2.GetTotalExpInWeek());
            if (res == 0)
                return pl1.GetId().CompareTo(pl2.GetId());
            else return res;
        }

        static int ComparePVP(GuildMemberInfo pl1, GuildMemberInfo pl2)
        {
            if (pl1 == null) return pl2 == null ? 0 : -1;
            if (pl2 == null) return 1;
            var league1 = (int)pl1.GetLeague();
            var league2 = (int)pl2.GetLeague();
            // With the flag true, a higher league value comes first and, within one league, a
            // lower division comes first; the flag false reverses both. Ties fall back to id.
            var res = m_SortPVPDsc ? league2.CompareTo(league1) : league1.CompareTo(league2);
            if (res == 0)
            {
                var division1 = pl1.GetDivision();
                var division2 = pl2.GetDivision();
                res = m_SortPVPDsc ? division1.CompareTo(division2) : division2.CompareTo(division1);
                if (res == 0)
                    return pl1.GetId().CompareTo(pl2.GetId());
                else
                    return res;
            }
            else
            {
                return res;
            }
        }

        static int ComparePVE(GuildMemberInfo pl1, GuildMemberInfo pl2)
        {
            if (pl1 == null) return pl2 == null ? 0 : -1;
            if (pl2 == null) return 1;
            // Only the m_R part of the PVE rating is compared. With the flag true, higher values
            // come first, and ties fall back to id.
            var stage1 = pl1.GetPveRating().m_R;
            var stage2 = pl2.GetPveRating().m_R;
            var res = m_SortPVEDsc ? stage2.CompareTo(stage1) : stage1.CompareTo(stage2);
            if (res == 0)
                return pl1.GetId().CompareTo(pl2.GetId());
            return res;
        }

        static int CompareRank(GuildMemberInfo pl1, GuildMemberInfo pl2)
        {
            if (pl1 == null) return pl2 == null ? 0 : -1;
            if (pl2 == null) return 1;
            var rank1 = (int)pl1.GetRank();
            var rank2 = (int)pl2.GetRank();
            // Ranks are compared as their integer values. With the flag true, the higher value
            // comes first, and ties fall back to id.
            var res = m_SortRankDesc ? rank2.CompareTo(rank1) : rank1.CompareTo(rank2);
            if (res == 0)
                return pl1.GetId().CompareTo(pl2.GetId());
            return res;
        }
        #endregion

        private void OpenMemMenu(GuildPlayerInfo info)
        {
            // Opens the action bubble anchored to the clicked row, passing the row's player id and
            // shown name along with this guild's id and type.
            GUIManager.m_Instance.ActionPanel.ShowActions(info.m_RTransform, PnlActions.BubbleType.Everywhere, info.m_PlayerId, m_GuildId, m_GuildType, info.m_PlayerName.text, true, true);
        }
    }
}
