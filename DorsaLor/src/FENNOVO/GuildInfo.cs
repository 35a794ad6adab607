/*
 * A clickable guild row. Awake caches the row's Image and Button and routes the button click to an
 * event that hands this row to every listener added through AddGuildInfoClickListener. ParseJson
 * fills the logo, name, type, level, member count and score from a guild JSON object, and tints
 * the background when the guild id matches the local player's guild. Listeners read m_GuildId and
 * m_GuildType, so those fields hold whatever the last ParseJson stored.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DorsaLor.Network.API;
using SimpleJSONExt;



namespace FENNOVO
{
    [RequireComponent(typeof(Button))]
    public sealed class GuildInfo : MonoBehaviour
    {
        public delegate void GuildInfoEvent(GuildInfo info);
        public Image m_GuildLogo;
        public Text m_GuildName;
        public Text m_InviteType;
        public Text m_GuildLevel;
        public Text m_Members;
        public Text m_GuildScore;

        /// <summary>
        /// Not serialized, so it stays null until ParseJson runs.
        /// </summary>
        [NonSerialized]
        public string m_GuildId;
        [NonSerialized]
        public DorsaLor.Guild.GuildApi.GuildType m_GuildType;

        private Image m_Background;
        private Button m_BtnGuildInfo;
        [NonSerialized]
        public RectTransform m_RTransform;

        private event GuildInfoEvent m_OnGuildInfoClick;

        public void AddGuildInfoClickListener(GuildInfoEvent ev)
        {
            m_OnGuildInfoClick += ev;
        }

        private void OnGuildInfoClick()
        {
            if (m_OnGuildInfoClick != null)
            {
                m_OnGuildInfoClick(this);
            }
        }

        private void Awake()
        {
            // ParseJson colors this Image, so Awake must have run before ParseJson is called.
            m_Background = gameObject.GetComponent<Image>();
            m_BtnGuildInfo = gameObject.GetComponent<Button>();
            m_BtnGuildInfo.onClick.AddListener(ShowGuildPage);
            m_RTransform = transform as RectTransform;
        }

        private void SetName(string value)
        {
            m_GuildName.text = value;
        }

        private void SetMemberCount(int players, int level)
        {
            // Capacity depends on the guild level: 12 players at a level whose maximum is 30 shows
            // "12/30".
            int maxPlayerCount = CommonParameters.GetGuildsInfo().GetCommonInfo().GetMaxMembersCount(level);
            m_Members.text = StringBuffer.GetConcatString(players.ToString(), "/", maxPlayerCount.ToString());
        }

        private void SetLogo(string id)
        {
            m_GuildLogo.sprite = GUIManager.GetGuildIcon(id).sprite;
        }

        private void SetLevel(int level)
        {
            m_GuildLevel.text = level.ToString();
        }

        private void ShowGuildPage()
        {
            OnGuildInfoClick();
        }

        private void SetGuildScore(int score)
        {
            m_GuildScore.text = score.ToString();
        }

        public void ParseJson(JSONClass json)
        {
            // The level is read once and used for both the level label and the member capacity.
            int level = json["l"].AsInt;
            m_GuildId = json["id"];
            m_GuildType = (DorsaLor.Guild.GuildApi.GuildType)json["guildType"].AsInt;
            m_InviteType.text = LocalizationManager.GetGuildTypeLocalization(m_GuildType);

            SetName(json["guildName"]);
            SetLevel(level);
            SetLogo(m_GuildId);
            SetMemberCount(json["count"].AsInt, level);
            SetGuildScore(json["score"].AsInt);

            // The comparison is by guild id, and a player with no guild always gets LG_OTHER.
            bool isMyGuild = GUIManager.m_MyGameManager.m_LandLord.Guild != null && string.Equals(m_GuildId, GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildId());
            m_Background.color = isMyGuild ? GUIColors.LG_MYSELF : GUIColors.LG_OTHER;
        }
    }

}
