/*
 * Reads one player's identity from a JSON object: id, name, badge number, region and, when a
 * "guild" key exists, a nested guild record. The nested GuildInfo reads the same id, name and
 * badgeId keys from the guild object, plus an optional type. Both types copy every value in their
 * constructors and afterwards only expose getters, so later edits to the JSON do not reach them.
 * TopItem builds a PlayerMeta from each table row, so these keys sit beside the row's "value".
 */
using Facebook.Unity;
using SimpleJSONExt;
using DorsaLor.Guild;
using UnityEngine;
using DorsaLor.Network.Statistics;
using Constants = DorsaLor.Network.Zone.Constants;
using Debug = UnityEngine.Debug;

namespace DorsaLor.Network.Statistics
{
    public class PlayerMeta
    {
        public class GuildInfo
        {
            private readonly string m_GuildId;
            private readonly string m_GuildName;
            private readonly int m_GuildBadge;
            private readonly GuildApi.GuildType m_GuildType;
            
            public GuildInfo(JSONClass data)
            {
                m_GuildId = data["id"];
                m_GuildName = data["name"];
                m_GuildBadge = data["badgeId"].AsInt;
                // Without a "type" key the guild type is the enum member numbered 0; a present
                // key's number is cast straight to the enum.
                m_GuildType = (GuildApi.GuildType)(data.ContainsKey("type") ? data["type"].AsInt : 0);
            }

            public string GetName()
            {
                return m_GuildName;
            }

            public int GetBadgeId()
            {
                return m_GuildBadge;
            }

            public GuildApi.GuildType GetGuildType()
            {
                return m_GuildType;
            }

            public string GetId()
            {
                return m_GuildId;
            }
        }
        
        private readonly string m_PlayerId;
        private readonly string m_PlayerName;
        private readonly int m_Badge;
        private readonly GuildInfo m_GuildInfo;
        public int m_Position;
        private string m_Region;
        
        public PlayerMeta(JSONClass data)
        {
            m_PlayerId = data["id"];
            m_PlayerName = data["name"];
            m_Badge = data["badgeId"].AsInt;
            m_Region = data["region"];
            // HasGuild depends on this check, because m_GuildInfo stays null unless the key
            // exists.
            if (data.ContainsKey("guild"))
            {
                m_GuildInfo = new GuildInfo(data["guild"].AsObject);
            }
        }

        public string GetPlayerName()
        {
            return m_PlayerName;
        }

        public string GetPlayerId()
        {
            return m_PlayerId;
        }

        public string GetRegion()
        {
            return m_Region;
        }

        public bool HasGuild()
        {
            return m_GuildInfo != null;
        }

        public int GetBadge()
        {
            return m_Badge;
        }

        public GuildInfo GetGuildInfo()
        {
            return m_GuildInfo;
        }
        

        
    }
}
