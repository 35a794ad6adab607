/*
 * Renders one leaderboard row for a player. SetupInfo reads a TopItem's player meta and value into
 * the labels, the guild group, the background colour, the server name, a per-type stats panel and
 * a pooled badge. The row keeps the TopItem, statistic type and meta type it was given, and the
 * public properties and SetupActionPanelData read from them afterwards, so they only work after
 * SetupInfo has run. Clicking the row's Button raises m_OnSelect with the row itself. Disabling
 * the row returns its badge to PrefabsBuffer, and the next SetupInfo builds a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Guild;
using static CommonParameters;
using DorsaLor.Network.Statistics;


namespace FENNOVO
{
    public class StatisticInfo : MonoBehaviour
    {
        public Text m_Server;
        public Text m_Position;

        public Text m_PlayerName;
        public Text m_PlayerNameInGuild;

        public GameObject m_GrGuild;
        public Text m_GuildName;
        public Image m_GuildIcon;
        public RectTransform m_StatPanel;

        public Text m_WinsText;
        public Text m_LooseText;

        public Text m_Rating;

        public Image m_Back;

        public RectTransform m_BadgePlace;


        /// <summary>
        /// Keys read from the TopItem's meta dictionary by FillDataByStatType and
        /// SetupActionPanelData.
        /// </summary>
        private const string c_Wins = "wins";
        private const string c_Loses = "loses";
        private const string c_Kills = "kills";
        private const string c_Deaths = "deaths";
        private const string c_Sup = "pvp_sup";

        /// <summary>
        /// Assigned by the owner and called from OnClick with this row; skipped when null.
        /// </summary>
        public UnityEngine.Events.UnityAction<StatisticInfo> m_OnSelect;

        /// <summary>
        /// Source of every displayed value and of the properties below; it is null until SetupInfo
        /// has run.
        /// </summary>
        private TopItem m_TopItem = null;
        public  GuildApi.GuildType GuildType 
        { 
            get 
            {
                // Players without a guild report PUBLIC instead of a missing value.
                return m_TopItem.GetPlyerMeta().HasGuild() ? m_TopItem.GetPlyerMeta().GetGuildInfo().GetGuildType() : GuildApi.GuildType.PUBLIC;
            } 
        }        
        public string GuildId 
        { 
            get 
            { 
                // Null here for guildless players, whereas SetupInfo stores string.Empty in
                // m_GuildId for the same case.
                return m_TopItem.GetPlyerMeta().HasGuild() ? m_TopItem.GetPlyerMeta().GetGuildInfo().GetId() : null; 
            } 
        }
        public string PlayerId
        {
            get
            {
                return m_TopItem.GetPlyerMeta().GetPlayerId();
            }
        }
        public string PlayerName
        {
            get
            {
                return m_TopItem.GetPlyerMeta().GetPlayerName();
            }
        }
        private string m_GuildId;
        private RectTransform m_RTransform;
        public RectTransform RTransform
        {
            get
            {
                // Cached on first access; the cast yields null if the transform is not a
                // RectTransform.
                if (m_RTransform == null)
                    m_RTransform = this.transform as RectTransform;

                return m_RTransform;
            }
        }
        private PlayerBadgeInfo m_BadgeInfo;
        private StatisticsInfo.StatisticType m_StatType;
        private GUICanvasStatisticForAll.StatisticMetaType m_MetaType;

        private void Awake()
        {
            // Requires a Button on the same GameObject; the listener is added once per instance in
            // Awake.
            var button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        private void OnClick() 
        {
            if (m_OnSelect != null)
            {
                m_OnSelect(this);
            }
        }
        
        /// <summary>
        /// Can be called again to reuse the row for another entry, because labels, colours and
        /// toggles are overwritten rather than added to.
        /// </summary>
        public void SetupInfo(TopItem topItem, StatisticsInfo.StatisticType typeInfo, GUICanvasStatisticForAll.StatisticMetaType metaType)
        {
            m_TopItem = topItem;
            m_StatType = typeInfo;
            m_MetaType = metaType;
            // Re-shows the position label and guild group in case they were hidden; the guild
            // check below then sets the group's final state.
            HidePlayerContent(false);
            m_Position.text = m_TopItem.GetPlyerMeta().m_Position.ToString();

            bool withGuild = m_TopItem.GetPlyerMeta().HasGuild();
            m_PlayerName.text = m_TopItem.GetPlyerMeta().GetPlayerName();
            // Both name labels get the same text, but only the standalone m_PlayerName is toggled
            // below, and it is shown only when the player has no guild.
            m_PlayerNameInGuild.text = m_TopItem.GetPlyerMeta().GetPlayerName();
            m_Rating.text = m_TopItem.GetValue().ToString();

            m_GrGuild.SetActive(withGuild);

            if (m_Back != null)
                m_Back.color = GUIColors.LG_OTHER;

            if (withGuild)
            {
                m_GuildName.text = m_TopItem.GetPlyerMeta().GetGuildInfo().GetName();
                m_GuildId = m_TopItem.GetPlyerMeta().GetGuildInfo().GetId();
                // A missing icon leaves the Image with a null sprite rather than keeping the
                // previous row's icon.
                var image = GUIManager.GetGuildIcon(m_GuildId);
                m_GuildIcon.sprite = image == null ? null : image.sprite;
                m_GrGuild.SetActive(true);
            }
            else
            {
                m_GuildId = string.Empty;
                m_GrGuild.SetActive(false);
            }
            // A case-insensitive ordinal match against the local player's id picks the background
            // colour: LG_MYSELF for the local player's own row, LG_OTHER for everyone else.
            bool itsPlayer = string.Equals(m_TopItem.GetPlyerMeta().GetPlayerId(), GUIManager.m_MyGameManager.m_LandLord.PlayerId, System.StringComparison.OrdinalIgnoreCase);

            if (m_Back != null)
                m_Back.color = itsPlayer ? GUIColors.LG_MYSELF : GUIColors.LG_OTHER;

            m_PlayerName.gameObject.SetActive(!withGuild);

            m_Server.text = LocalizationManager.GetServerLocalization(m_TopItem.GetPlyerMeta().GetRegion(), true);

            FillDataByStatType(metaType);
            SetBadge();
        }

        /// <summary>
        /// Only Arenas and Heroes rows can show the stats panel, and only when the meta dictionary
        /// holds every key the chosen layout needs. That means kills, pvp_sup and deaths in every
        /// case, plus wins and loses unless metaType is KDA. For KDA with kills 12, pvp_sup 5 and
        /// deaths 3, the labels read "12+5" and "3"; in other layouts they show the wins and loses
        /// counts.
        /// </summary>
        private void FillDataByStatType(GUICanvasStatisticForAll.StatisticMetaType metaType)
        {
            switch (m_StatType)
            {
                case CommonParameters.StatisticsInfo.StatisticType.Arenas:
                case CommonParameters.StatisticsInfo.StatisticType.Heroes:
                    if (m_TopItem.GetMetaInfo() == null || !m_TopItem.GetMetaInfo().ContainsKey(c_Kills) || !m_TopItem.GetMetaInfo().ContainsKey(c_Sup) || !m_TopItem.GetMetaInfo().ContainsKey(c_Deaths)
                        || (metaType != GUICanvasStatisticForAll.StatisticMetaType.KDA && (!m_TopItem.GetMetaInfo().ContainsKey(c_Wins) || !m_TopItem.GetMetaInfo().ContainsKey(c_Loses))))
                    {
                        m_StatPanel.ShowElement(false);
                    }
                    else
                    {
                        m_StatPanel.ShowElement(true);
                        if (metaType == GUICanvasStatisticForAll.StatisticMetaType.KDA)
                        {
                            m_WinsText.text = m_TopItem.GetMetaInfo()[c_Kills] + "+" + m_TopItem.GetMetaInfo()[c_Sup];
                            m_LooseText.text = m_TopItem.GetMetaInfo()[c_Deaths].ToString();
                        }
                        else
                        {
                            m_WinsText.text = m_TopItem.GetMetaInfo()[c_Wins].ToString();
                            m_LooseText.text = m_TopItem.GetMetaInfo()[c_Loses].ToString();
                            
                        }
                    }
                    break;
                default:
                    m_StatPanel.ShowElement(false);
                    break;
            }       
        }


        /// <summary>
        /// Creates a badge under m_BadgePlace when none is held or the place has no children, then
        /// applies the player's badge value to it. If creation returns null, no badge is shown.
        /// </summary>
        private void SetBadge()
        {
            if (m_BadgeInfo == null || m_BadgePlace.childCount == 0)
            {
                m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, m_TopItem.GetPlyerMeta().GetBadge());
            }
            if (m_BadgeInfo != null)
                m_BadgeInfo.SetBadgeFromInt(m_TopItem.GetPlyerMeta().GetBadge());
        }

        private void HidePlayerContent(bool hide)
        {
            m_Position.gameObject.SetActive(!hide);
            m_GrGuild.SetActive(!hide);
        }

        private void OnDisable()
        {
            ReleaseBadge();
        }

        /// <summary>
        /// Hands the badge object back to PrefabsBuffer and drops the reference, so SetBadge builds
        /// a fresh one next time.
        /// </summary>
        private void ReleaseBadge()
        {
            if (m_BadgeInfo == null)
                return;
            PrefabsBuffer.LetPrefabGo(m_BadgeInfo.gameObject, null, false);
            m_BadgeInfo = null;
        }

        /// <summary>
        /// Uses the meta type stored by SetupInfo. KDA passes kills, deaths and pvp_sup in that
        /// order, WinLose passes wins and loses, and other types call neither panel. When the
        /// player's region differs from the local region prefix (a case-sensitive comparison),
        /// every action on the panel is hidden.
        /// </summary>
        public void SetupActionPanelData()
        {
            switch (m_MetaType)
            {
                case GUICanvasStatisticForAll.StatisticMetaType.KDA:
                    GUIManager.m_Instance.ActionPanel.ShowKdaPanel(m_TopItem.GetMetaInfo()[c_Kills].ToString(), m_TopItem.GetMetaInfo()[c_Deaths].ToString(), m_TopItem.GetMetaInfo()[c_Sup].ToString());
                    break;
                case GUICanvasStatisticForAll.StatisticMetaType.WinLose:
                    GUIManager.m_Instance.ActionPanel.ShowWinLosePanel(m_TopItem.GetMetaInfo()[c_Wins].ToString(), m_TopItem.GetMetaInfo()[c_Loses].ToString());
                    break;
                default:
                    break;
            }
            if (!string.Equals(m_TopItem.GetPlyerMeta().GetRegion(), DorsaLor.Scripts.PlayerPrefsHelper.GetRegionPrefix()))
            {
                GUIManager.m_Instance.ActionPanel.HideAllActions();
            }
        }
    }
}
