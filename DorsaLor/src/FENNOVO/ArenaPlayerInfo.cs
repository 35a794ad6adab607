/*
 * Fills one row of an arena match scoreboard for a single player and reports clicks on that row.
 * Awake wires the row's back button so that a click hands this row to whoever set
 * m_OnMemClickClbck. The listener can then read m_PlayerId and m_GuildId, which SetInfo records
 * while it fills the texts, icons and background colour. The player badge is created lazily on the
 * first SetInfo and is handed back to PrefabsBuffer when the row is disabled, so a reused row
 * builds a fresh badge next time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    public class ArenaPlayerInfo : MonoBehaviour
    {
        public ComplexButton m_BtnBack;

        public Text m_Number;
        public Image m_Hero;
        public Image m_PlayerIcon;
        public Text m_PlayerName;
        public Image m_PVPIcon;
        public Text m_PVPDivision;
        public GameObject m_GrGuild;
        public Text m_GldPlayerName;
        public Text m_GuildName;
        public Image m_GuildIcon;
        public Text m_Kills;
        public Text m_Support;
        public Text m_Deaths;
        public Text m_Damage;
        public Text m_Heal;
        public RectTransform m_RTransform;
        public Image m_Back;

        public RectTransform m_BadgePlace;
        /// <summary>
        /// Receives this row when its button is clicked; while it is null, clicks do nothing.
        /// </summary>
        public UnityAction<ArenaPlayerInfo> m_OnMemClickClbck;
        PlayerBadgeInfo m_BadgeInfo;

        public string m_PlayerId;
        public string m_GuildId;
        
        void OnMemClick()
        {
            if (m_OnMemClickClbck != null)
            {
                m_OnMemClickClbck(this);
            }
        }
		void Awake()
        {
            m_BtnBack.m_OnBtnClickClbck += BackClick;
            m_RTransform = transform as RectTransform;
        }
        public void SetInfo(PlayersInfo plInfo, PlayersInfo myPlayerInfo, int index, bool spectator)
        {
            m_PlayerId = plInfo.m_PlayerInfo.PlayerId;
            // index is zero-based, so the first row shows "1".
            m_Number.text = (index + 1).ToString();
            m_Hero.sprite = GUIPool.m_Instance.GetHeroFaceIcon(plInfo.m_PlayerInfo.GetCurrentCharacter().GetPublicInfo().HeroType);
            
            m_PVPIcon.sprite = GUIPool.m_Instance.GetLeagueIcon(plInfo.m_PlayerInfo.GetLeagueInfo().GetLeague());
            m_PVPDivision.text = LocalizationManager.GetRomanNumber(plInfo.m_PlayerInfo.GetLeagueInfo().GetDivision());

            m_PlayerName.text = plInfo.m_PlayerInfo.m_PlayerName;

            // A guild member's name moves into the guild group beside the guild name and icon, and
            // the plain name label is hidden. Without a guild the reverse holds and m_GuildId
            // becomes empty, so listeners never see a stale guild id.
            if (plInfo.m_PlayerInfo.Guild != null)
            {
                m_GrGuild.SetActive(true);
                m_PlayerName.gameObject.SetActive(false);
                m_GldPlayerName.text = plInfo.m_PlayerInfo.m_PlayerName;
                m_GuildName.text = plInfo.m_PlayerInfo.Guild.GetGuildName();
                m_GuildIcon.sprite = GUIManager.GetGuildIcon(plInfo.m_PlayerInfo.Guild.GetGuildId()).sprite;
                m_GuildId = plInfo.m_PlayerInfo.Guild.GetGuildId();
            }
            else
            {
                m_GrGuild.SetActive(false);
                m_PlayerName.gameObject.SetActive(true);
                m_GuildId = string.Empty;
            }

            m_Kills.text = plInfo.m_KillsCount.ToString();
            m_Support.text = plInfo.m_SupportsCount.ToString();
            m_Deaths.text = plInfo.m_DeathsCount.ToString();
            // The damage shown is the sum of damage to players, mobs and buildings; for example
            // 1200 + 300 + 50 gives "1550".
            m_Damage.text = (plInfo.m_DamagePlayers + plInfo.m_DamageMobs + plInfo.m_DamageBuildings).ToString();
            m_Heal.text = plInfo.m_HealPlayers.ToString();
            // Spectators colour rows by whether the mob tag counts as an enemy of the local game
            // manager. Players colour their own row LG_MYSELF, rows with the same mob tag LG_OTHER
            // and all others PIB_ENEMY. With neither a spectator nor myPlayerInfo, the background
            // keeps its previous colour.
            if (spectator)
            {
                m_Back.color = (GUIManager.m_MyGameManager.IsMyEnemy(null, plInfo.m_MobTag)) ? GUIColors.PIB_ENEMY : GUIColors.LG_OTHER;
            }
            else if (myPlayerInfo != null)
            {
                bool self = string.Equals(m_PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId);
                if (!self)
                {
                    m_Back.color = (myPlayerInfo.m_MobTag == plInfo.m_MobTag) ? GUIColors.LG_OTHER : GUIColors.PIB_ENEMY;
                }
                else
                {
                    m_Back.color = GUIColors.LG_MYSELF;
                }
            }

            SetBadge(plInfo.m_PlayerInfo.GetBadgesInfo().GetActive());
        }

        void SetBadge(int badge)
        {
            // The badge object is fetched once and kept, so later calls only change which badge it
            // shows. If it could not be set up, no badge is shown.
            if (m_BadgeInfo == null) m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badge);
            if (m_BadgeInfo != null) m_BadgeInfo.SetBadgeFromInt(badge);
        }
        void DeleteBadge()
        {
            if (m_BadgeInfo == null) return;
            
            // Hands the badge back to the buffer and forgets it, so the next SetBadge obtains a
            // new one.
            PrefabsBuffer.LetPrefabGo(m_BadgeInfo.gameObject);
            m_BadgeInfo = null;
        }
        void OnDisable()
        {
            DeleteBadge();
        }
        void BackClick(ComplexButton cbtn)
        {
            OnMemClick();
        }
    }
}
