/*
 * A Unity component that publishes itself through a static accessor once Unity calls Start, so
 * other code can reach guild operations through the IGuildApi interface instead of a scene
 * reference. Each guild operation takes identifiers or a JSON payload plus an optional JSON
 * callback that defaults to null. The nested GuildType enum is a parameter of ChangeGuildInfo.
 * GuildRequirements pairs a league with a division and converts to and from JSON using the same
 * two keys.
 */
using UnityEngine;
using DorsaLor;
using DorsaLor.League;

namespace DorsaLor.Guild
{
    public class GuildApi : MonoBehaviour, IGuildApi
    {
        /// <summary>
        /// Static, so every caller shares one reference. It stays null until some GuildApi's Start
        /// has run, and if several components exist, the one whose Start runs last is the one
        /// returned.
        /// </summary>
        private static IGuildApi m_Instance;

        /// <summary>
        /// Registration happens in Start rather than at construction, so code that calls
        /// GetInstance during scene load, before the first frame, can still receive null.
        /// </summary>
        private void Start()
        {
            m_Instance = this;
        }

        /// <summary>
        /// Returns the stored reference as it is, with no lazy creation and no null check, so
        /// callers must handle null themselves.
        /// </summary>
        public static IGuildApi GetInstance()
        {
            return m_Instance;
        }


        public void InviteToGuild(SimpleJSONExt.JSONClass data,
            MainServerLobby.EventCallBackHandlerJson callBack = null)
        {
        }

        public void RemoveCharFromGuild(string guildId,
            string idForRemove,
            string charNameForRemove,
            string playerId,
            string charName,
            MainServerLobby.EventCallBackHandlerJson callBack = null)
        {
        }

        public void GetGuild(string id, bool full, MainServerLobby.EventCallBackHandlerJson callBack = null)
        {
        }

        public void ReqToJoinGuild(SimpleJSONExt.JSONClass data,
            MainServerLobby.EventCallBackHandlerJson callBack = null)
        {
        }

        public void CreateGuild(SimpleJSONExt.JSONClass data,
            MainServerLobby.EventCallBackHandlerJson callback = null)
        {
        }

        public void DeleteGuild(string id, string playerId, MainServerLobby.EventCallBackHandlerJson callback = null)
        {
        }

        public void DelegateGM(string id, string idToDelegate, string playerId,
            MainServerLobby.EventCallBackHandlerJson callback = null)
        {
        }

        public void ApproveGuildInvite(string id, string inviterId, string playerId,
            MainServerLobby.EventCallBackHandlerJson callBack = null)
        {
        }


        public void DeclineGuildInvite(SimpleJSONExt.JSONClass data, string playerId,
            MainServerLobby.EventCallBackHandlerJson callBack = null)
        {
        }

        public void ChangeGuildInfo(
            string guildId,
            string playerId,
            string league,
            int division,
            GuildType type,
            string description,
            MainServerLobby.EventCallBackHandlerJson callback = null)
        {
            
        }

        public enum GuildType
        {
            PUBLIC,
            PRIVATE,
            CLOSE
        }

        /// <summary>
        /// A mutable pair of league and division that the setters change in place. Serialize writes
        /// the same "league" and "division" keys that the JSON constructor reads, so a serialized
        /// instance can be rebuilt from its own output.
        /// </summary>
        public class GuildRequirements
        {
            private League.League m_League;
            private int m_Division;

            public GuildRequirements(League.League league, int division)
            {
                m_League = league;
                m_Division = division;
            }

            public GuildRequirements(SimpleJSONExt.JSONClass json)
            {
                // The league string is parsed into the League enum through EnumHelper, and the
                // division is read as an integer.
                m_League = EnumHelper.ParseEnum<DorsaLor.League.League>(json["league"]);
                m_Division = json["division"].AsInt;
            }

            public int GetDivision()
            {
                return m_Division;
            }

            public League.League GetLeague()
            {
                return m_League;
            }

            public void SetDivision(int division)
            {
                m_Division = division;
            }

            public void SetLeague(League.League league)
            {
                m_League = league;
            }

            public SimpleJSONExt.JSONClass Serialize()
            {
                return new SimpleJSONExt.JSONClass()
                {
                    ["league"] = StringBuffer.GetStringFromEnum(m_League),
                    ["division"] = {AsInt = m_Division}
                };
            }
        }
    }
}
