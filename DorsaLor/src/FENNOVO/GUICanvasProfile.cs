/*
 * Fills a player profile page with the player's name, guild, league rank, arena and per-hero win
 * counts, and active badge. Awake builds the per-arena text slots and one hero stat entry per hero
 * once, so each later SetPlayerInfo only writes into those fixed slots by matching index. OnEnable
 * shows the share button only while IxvotraFB reports a login, then refreshes the page from the
 * game manager's m_LandLord player. The badge is refreshed both by SetPlayerInfo and whenever
 * GUIEventManager raises the badge-switch event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Info;
using UnityEngine.EventSystems;

namespace FENNOVO
{
    public sealed class GUICanvasProfile : GUICanvasPage
    {
        [Header("Data")]
        public Text m_CharacterName;
        public Text m_GuildName;
        public Image m_GuildIcon;
        public Text m_Rating;
        public Text m_ArenaWins;
        public Text m_PerArenaWinPrototype;
        public RectTransform m_PerArenaWinsGroup;
        public Image m_League;
        public Text m_LeagueRating;
        public Text m_LeagueText;
        public RectTransform m_PerHeroWinsGroup;
        public GameObject m_StatisticsGroup;
        public RectTransform m_BadgePlace;
        public CommonButton m_BadgeBtn;

        [Header("Localization only")]
        public Text m_ProfileHeader;
        public IcoTextButton m_BtnShare;

        /// <summary>
        /// Parallel to m_AllArenas, so slot i shows the wins of arena i; slot 0 is the scene
        /// prototype itself and the rest are its clones.
        /// </summary>
        private Text[] m_PerArenaWins;
        private List<HeroType> m_AllHeroes;
        /// <summary>
        /// Parallel to m_AllHeroes: one entry per hero in the same order, created in InitHeroes.
        /// </summary>
        private ProfileHeroStatInfo[] m_PerHeroWins;
        private List<ArenasInfo.ArenaInfo> m_AllArenas;
        /// <summary>
        /// Cached badge view under m_BadgePlace, created lazily by SetupBadge and then reused.
        /// </summary>
        private PlayerBadgeInfo m_BadgeInfo;

        protected override void Awake()
        {
            base.Awake();

            // Both lists must exist before OnEnable calls SetPlayerInfo, which indexes into them.
            InitArenas();
            InitHeroes();

            //buttons in event subscribes
            m_BtnShare.m_OnBtnClickClbck += Share;
            m_BtnShare.Hide(false);

            //events hand's
            GUIEventManager.m_OnSwitchBadgeClbck += OnSwitchBadgeClbck;
            m_BadgeBtn.m_OnBtnClickClbck += OnBadgeBtnClbck;
        }

        /// <summary>
        /// Replaces the current window with the Badges window, but only when ButtonClick passes
        /// true to its callback.
        /// </summary>
        void OnBadgeBtnClbck(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.Badges, true, false);
                }
            });
        }

        /// <summary>
        /// Ignores the request status and re-reads the active badge from the local player.
        /// </summary>
        void OnSwitchBadgeClbck(RequestStatus error)
        {
            SetupBadge(GUIManager.m_MyGameManager.GetPlayerInfo(null).GetBadgesInfo().GetActive());
        }

        public override void Localize()
        {
            base.Localize();

            m_ProfileHeader.text = LocalizationManager.GetLocalization("win_pr_h");
            m_BtnShare.SetText(LocalizationManager.c_FbShare);
        }

        /// <summary>
        /// Creates one stat entry under m_PerHeroWinsGroup for each hero from GetSortedHeroesToShow
        /// and keeps that list, so SetupHeroWins can pair entry i with hero i; an empty list
        /// creates nothing.
        /// </summary>
        private void InitHeroes()
        {
            m_AllHeroes = GUIManager.m_Instance.GetSortedHeroesToShow();

            m_PerHeroWins = new ProfileHeroStatInfo[m_AllHeroes.Count];
            var prefab = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ProfileHeroStat);
            for (var i = 0; i < m_AllHeroes.Count; i++)
            {
                var infoObj = Instantiate(prefab, m_PerHeroWinsGroup) as GameObject;
                m_PerHeroWins[i] = infoObj.GetComponent<ProfileHeroStatInfo>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            m_BtnShare.Hide(!IxvotraFB.GetSharedFB().IsLoggedIn());

            SetPlayerInfo(GameManager.GetGameManager().m_LandLord);
        }

        private void InitArenas()
        {
            m_AllArenas = ArenasInfo.GetArenaList();

            // With no arenas at all it only warns and returns, leaving m_PerArenaWins null and
            // m_AllArenas empty, so SetupArenaWins writes no per-arena text.
            if(m_AllArenas.Count == 0)
            {
                Debug.LogWarning("No arenas - can't show anything.");
                return;
            }

            // Only arenas flagged m_IsRealArena get a text slot; for example, four arenas with
            // three real ones give three slots: the prototype plus two clones under
            // m_PerArenaWinsGroup.
            m_AllArenas = m_AllArenas.Where(r => r.m_IsRealArena == true).ToList();

            //we don't need to instantiate anything for one arena
            m_PerArenaWins = new Text[m_AllArenas.Count];
            if (m_PerArenaWins.Length > 0)
                m_PerArenaWins[0] = m_PerArenaWinPrototype;
            for (int i = 1; i < m_PerArenaWins.Length; i++)
            {
                m_PerArenaWins[i] = Instantiate(m_PerArenaWinPrototype, m_PerArenaWinsGroup);
            }
        }

        /// <summary>
        /// Fills each section from the given player in a fixed order; the badge, however, is read
        /// from GUIManager.m_MyGameManager.GetPlayerInfo(null), not from playerInfo.
        /// </summary>
        public void SetPlayerInfo(PlayerInfo playerInfo)
        {
            m_CharacterName.text = playerInfo.m_PlayerName;

            SetupGuild(playerInfo);

            SetupRank(playerInfo);

            SetupStatistics(playerInfo);

            SetupBadge(GUIManager.m_MyGameManager.GetPlayerInfo(null).GetBadgesInfo().GetActive());
        }

        private void SetupBadge(int badge)
        {
            // A new badge view is requested when none is cached or the place has no children left;
            // if that call yields null, the badge stays unset.
            if(m_BadgeInfo == null || m_BadgePlace.childCount == 0)
            {
                m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badge);
            }

            if (m_BadgeInfo != null)
                m_BadgeInfo.SetBadgeFromInt(badge);
        }

        private void SetupStatistics(PlayerInfo playerInfo)
        {
            // Without statistics, the group's active state and its texts are left as they were.
            if (playerInfo.PlayerStatistics != null)
            {
                m_StatisticsGroup.SetActive(true);

                SetupArenaWins(playerInfo.PlayerStatistics);

                SetupHeroWins(playerInfo.PlayerStatistics);
            }
        }

        private void SetupRank(PlayerInfo playerInfo)
        {
            PlayerLeagueInfo leagueInfo = playerInfo.GetLeagueInfo();
            // A missing league leaves the league image, both league texts and the rating
            // unchanged.
            if(leagueInfo == null)
            {
                Debug.LogWarning("Can't setup league info - league info is null");
                return;
            }

            m_League.sprite = GUIPool.m_Instance.GetLeagueImage(leagueInfo.GetLeague());
            m_LeagueText.text = LocalizationManager.GetLeagueNameLocalization(leagueInfo.GetLeague());
            m_LeagueRating.text = LocalizationManager.GetRomanNumber(leagueInfo.GetDivision());
            m_Rating.text = playerInfo.PlayerAchievements.GetTotalScores().ToString();
        }

        private void SetupHeroWins(PlayerStatistics statistics)
        {
            for (var i = 0; i < m_AllHeroes.Count; i++)
            {
                // Passes null for the arena together with the hero, the same null arena argument
                // that the total in SetupArenaWins uses.
                var wins = statistics.GetArenaWins(null, m_AllHeroes[i]);
                m_PerHeroWins[i].Setup(m_AllHeroes[i], wins);
            }
        }

        private void SetupArenaWins(PlayerStatistics statistics)
        {
            // The localized template gets the count from GetArenaWins(null) as its first argument.
            m_ArenaWins.text= string.Format(LocalizationManager.GetLocalization("win_pr_wins"), statistics.GetArenaWins(null));
            
            for (var i=0; i< m_AllArenas.Count; i++)
            {
                var arena = m_AllArenas[i];
                var arenaName = LocalizationManager.GetArenaLocalization(arena.m_Name);
                var arenaWins = statistics.GetArenaWins(arena.m_Name);
                // Each line is the localized arena name, a colon and its win count; the win lookup
                // uses the raw m_Name, while the label uses its localization.
                m_PerArenaWins[i].text = string.Format("{0}: {1}", arenaName, arenaWins);
            }
        }

        private void SetupGuild(PlayerInfo playerInfo)
        {
            // Name and icon are shown or hidden together, so a player without a guild shows
            // neither.
            if (playerInfo.Guild != null)
            {
                m_GuildName.ShowElement(true);
                m_GuildIcon.ShowElement(true);
                m_GuildName.text = playerInfo.Guild.GetGuildName();
                m_GuildIcon.sprite = GUIManager.GetGuildIcon(playerInfo.Guild.GetGuildId()).sprite;
            }
            else
            {
                m_GuildName.ShowElement(false);
                m_GuildIcon.ShowElement(false);
            }
        }

        /// <summary>
        /// Posts a screenshot through GUIManager, but only when ButtonClick allows the click.
        /// </summary>
        void Share(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                    GUIManager.m_Instance.PostScreenShotOnFacebook();
            });
        }
    }
}
