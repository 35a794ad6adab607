/*
 * Shows one player row in a planet history list. SetInfo stores the player and guild ids, shows
 * either the guild group or the bare name, and passes revenge data to an optional RevengeInfo. A
 * press on the player button raises m_OnPlayerClckClbck with the button's RectTransform and the
 * stored ids; a revenge press raises m_OnRevengeClckClbck with the player id. Every use of
 * m_RevengeInfo checks it for null first, so rows without a revenge part still work.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor.Guild;

namespace FENNOVO
{
    public class PlanetHisPlayerInfo : MonoBehaviour, ILocalizable, IBufferable
    {
        #region Info Members
        public Text m_Position;
        public RectTransform m_RTrsBadge;
        public Text m_PlayerName;
        public GameObject m_GrGuild;
        public Text m_PlayerInGuildName;
        public Text m_GuildName;
        public Image m_IcoGuild;
        public IcoTextButton_New m_BtnPlayer;
        public RevengeInfo m_RevengeInfo;
        #endregion

        public UnityAction<string> m_OnRevengeClckClbck;
        private string m_PlayerId;
        private string m_GuildId;
        private GuildApi.GuildType m_GuildType;

        private void Revenge(string playerId)
        {
            if (m_OnRevengeClckClbck != null)
            {
                m_OnRevengeClckClbck.Invoke(playerId);
            }
        }
        /// <summary>
        /// Receives the player button's RectTransform together with the player id, guild id, guild
        /// type and shown name.
        /// </summary>
        public delegate void PlayerClickAction
            (RectTransform rtrs, string plId, string glId, GuildApi.GuildType gType, string plName);
        public event PlayerClickAction m_OnPlayerClckClbck;
        private void Player()
        {
            if (m_OnPlayerClckClbck != null)
            {
                 // m_PlayerName keeps the name even while hidden for guild members, so a name is
                 // always passed.
                 m_OnPlayerClckClbck(m_BtnPlayer.m_RTransform, m_PlayerId, m_GuildId, m_GuildType, m_PlayerName.text);
            }
        }

        void Awake()
        {
            this.m_BtnPlayer.m_OnBtnClickClbck += PlayerClick;

            if (m_RevengeInfo != null)
            {
                this.m_RevengeInfo.m_OnRevengeClickClbck += RevengeClick;
            }
        }

        public void Localize()
        {
            if (m_RevengeInfo != null)
            {
                m_RevengeInfo.Localize();
            }
        }

        void PlayerClick(ComplexButton cbtn)
        {
            Player();
        }

        void RevengeClick(RevengeInfo rInfo)
        {
            Revenge(m_PlayerId);
        }

        public void SetInfo
            (string id, string name,
            string guildId, string guildName, GuildApi.GuildType guildType,
            bool iAmAttacker, string revId, string origId, int timeAgo)
        {
            m_PlayerId = id;
            m_PlayerName.text = name;
            // The name goes into both labels, because SetGuild decides which of them is visible.
            m_PlayerInGuildName.text = name;
            SetGuild(guildId, guildType, guildName);
            SetRevenge(iAmAttacker, revId, origId, timeAgo);
        }

        public void SetHero(HeroType hType)
        {
            m_BtnPlayer.GiveData(GUIPool.m_Instance.GetFHeroIconImage(hType));
        }

        private void SetGuild(string id, GuildApi.GuildType guildType, string name)
        {
            // A null or empty guild id means no guild: the guild group is hidden, the plain name
            // is shown and m_GuildId becomes null. The guild type is stored in either case.
            bool haveIt = !string.IsNullOrEmpty(id);
            m_GrGuild.SetActive(haveIt);
            m_PlayerName.gameObject.SetActive(!haveIt);
            m_GuildId = haveIt ? id : null;
            m_GuildType = guildType;
            if (haveIt)
            {
                m_IcoGuild.sprite = GUIManager.GetGuildIcon(id).sprite;
                m_GuildName.text = name;
            }
        }

        private void SetRevenge(bool iAmAttacker, string revId, string origId, int timeAgo)
        {
            if (m_RevengeInfo == null) return;

            // When this player was the attacker there is nothing to avenge, so the revenge part is
            // hidden. Otherwise RevengeInfo.Show decides what appears.
            if (iAmAttacker)
            {
                m_RevengeInfo.Hide(true);
            }
            else
            {
                m_RevengeInfo.Show(revId, origId, timeAgo);
            }
        }

        public void Hide(bool hide)
        {
            gameObject.SetActive(!hide);
            // The revenge part is hidden even when the row is shown. It appears again only through
            // SetInfo.
            if (m_RevengeInfo != null)
            {
                m_RevengeInfo.Hide(true);
            }
        }

        public void ClearForBuffer()
        { }
    }
}
