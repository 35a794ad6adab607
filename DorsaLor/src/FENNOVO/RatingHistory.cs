/*
 * A client-side cache of leaderboard data. It is split by rating type, by list (the top list or
 * the list around the player's own position), and by the current player id. SendRequest throttles
 * requests by keeping a server-time stamp per key and asking again only once c_UpdateTime has
 * passed. Answers arrive through GUIEventManager events, are stored under the same key and
 * announced with OnRatingHistoryAnswer, while error answers are dropped silently. GuildDelete
 * drops the around-guild list, and ClearData wipes everything when the logged-in player id
 * changes.
 */
using DorsaLor.Network.API;
using System.Collections.Generic;
using DorsaLor.Network.Redis;

namespace FENNOVO
{
    public class RatingHistory
    {
        //region CONSTANTS

        public enum RatingType
        {
            /// <summary>
            /// SendRequest and the parsers handle only Guilds and Players; the other values still
            /// produce keys but never get requested data.
            /// </summary>
            PlayerPVP,
            GuildPVP,
            PlayerPVE,
            GuildPVE,

            Guilds,
            Players,

            Count
        }

        /// <summary>
        /// The around-position requests receive c_MyPosMin and c_MyPosMax, and the top lists are
        /// requested with c_TopMax entries.
        /// </summary>
        static int c_MyPosMin = 10;
        static int c_MyPosMax = 10;
        static int c_TopMax = 4;
        /// <summary>
        /// This is compared with differences of ServerTime.GetServerTime(), so it is in that
        /// clock's units.
        /// </summary>
        static long c_UpdateTime = 11;

        //endregion
        //region PRIVATE FIELDS

        private Dictionary<string, SimpleJSONExt.JSONArray> m_ServerData;
        private Dictionary<string, long> m_DataTimers;
        private string m_PlayerId = string.Empty;

        //endregion

        public RatingHistory()
        {
            m_ServerData = new Dictionary<string, SimpleJSONExt.JSONArray>();
            m_DataTimers = new Dictionary<string, long>();
            GUIEventManager.m_OnTopPlayerResultsClbck += TopPlayerResults;
            GUIEventManager.m_OnPlayerAroundResultsClbck += PlayerAroundResults;
            GUIEventManager.m_OnTopGuildResultsClbck += TopGuildResults;
            GUIEventManager.m_OnGuildAroundResultsClbck += GuildAroundResults;
            GUIEventManager.m_OnGuildDeleteClbck += GuildDelete;
            m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
        }

        //region METHODS

        public SimpleJSONExt.JSONArray GiveHistory(RatingType type, bool top)
        {
            string key = GetDataKey(type, top);

            if(!m_ServerData.ContainsKey(key))
            {
                // An unknown key is added with a null value, so callers receive null until an
                // answer has been stored.
                m_ServerData.Add(key, null);
            }

            return m_ServerData[key];
        }

        public void SendRequest(RatingType rtype)
        {
            string tkey = GetDataKey(rtype, true);
            string mkey = GetDataKey(rtype, false);

            bool tupd = false;
            bool mupd = false;

            // The guild-around list is requested only when the player belongs to a guild.
            bool hasGuild = (GUIManager.m_MyGameManager.m_LandLord.Guild != null);

            // A new key is stamped 0, so its first request is sent right away.
            if (!m_DataTimers.ContainsKey(tkey))
            {
                m_DataTimers.Add(tkey, 0);
            }

            if (!m_DataTimers.ContainsKey(mkey))
            {
                m_DataTimers.Add(mkey, 0);
            }

            // tupd and mupd mean "still fresh, skip". Example: stamped at 1000, a call at 1005
            // gives 5 < 11 and is skipped, while a call at 1011 gives 11, which is not less than
            // 11, so a request is sent.
            if (ServerTime.GetServerTime() - m_DataTimers[tkey] < c_UpdateTime)
            {
                tupd = true;
            }

            if (ServerTime.GetServerTime() - m_DataTimers[mkey] < c_UpdateTime)
            {
                mupd = true;
            }

            switch (rtype)
            {
                case RatingType.Guilds:
                    if (!tupd)
                    {
                        GUIManager.m_MyGameManager.m_RequestManager.GetTopGuilds(c_TopMax, null);
                        // The stamp is set when the request is sent, not when it is answered, so
                        // an unanswered request blocks another one until the window passes.
                        m_DataTimers[tkey] = ServerTime.GetServerTime();
                    }

                    if (!mupd && hasGuild)
                    {
                        GUIManager.m_MyGameManager.m_RequestManager.GetGuildsAround(c_MyPosMin, c_MyPosMax, null);
                        m_DataTimers[mkey] = ServerTime.GetServerTime();
                    }
                    break;
                case RatingType.Players:
                    if (!tupd)
                    {
                        // The player lists are always requested with the Pve rating type.
                        GUIManager.m_MyGameManager.m_RequestManager.GetTopPlayers(RedisApi.RatingType.Pve, c_TopMax, null);
                        m_DataTimers[tkey] = ServerTime.GetServerTime();
                    }

                    if (!mupd)
                    {
                        GUIManager.m_MyGameManager.m_RequestManager.GetPlayersAround(RedisApi.RatingType.Pve, c_MyPosMin, c_MyPosMax, (BaseRequest.EventCallback)null);
                        m_DataTimers[mkey] = ServerTime.GetServerTime();
                    }

                    break;
            }
        }
        //endregion
        //region EVENT HANDLERS
        private void TopPlayerResults(SimpleJSONExt.JSONClass json)
        {
            ParseRTypeData(json, true, RatingType.Players);
        }
        private void PlayerAroundResults(SimpleJSONExt.JSONClass json)
        {
            ParseRTypeData(json, false, RatingType.Players);
        }
        private void TopGuildResults(SimpleJSONExt.JSONClass json)
        {
            ParseRTypeData(json, true, RatingType.Guilds);
        }
        private void GuildAroundResults(SimpleJSONExt.JSONClass json)
        {
            ParseRTypeData(json, false, RatingType.Guilds);
        }

        private void ParseRTypeData(SimpleJSONExt.JSONClass json, bool top, RatingType rtype)
        {
            bool error = false;
            // The error flag is read before json is replaced by its "value" object; SetRatingData
            // then discards error answers without raising the event.
            if(json["status"] == "error") 
                error = true;
            json = json["value"].AsObject;

            // This picks the array name inside "value": "chars" for players and "guilds" for
            // everything else.
            string storageKey = "guilds";
            switch(rtype)
            {
                case RatingType.Guilds:
                    storageKey = "guilds";
                    break;
                case RatingType.Players:
                    storageKey = "chars";
                    break;
                default:
                    storageKey = "guilds";
                    break;
            }

            SetRatingData(rtype, top, error, json, storageKey);
        }
        
        private void SetRatingData(RatingType type, bool top, bool error, SimpleJSONExt.JSONClass json, string cst)
        {
            if (!error)
            {
                string key = GetDataKey(type, top);

                if (!m_ServerData.ContainsKey(key))
                {
                    m_ServerData.Add(key, null);
                }

                // The stored array replaces the previous one as a whole, with no merge.
                m_ServerData[key] = json[cst].AsArray;
                GUIEventManager.OnRatingHistoryAnswer(type);
            }
        }
        private void GuildDelete()
        {
            string key = GetDataKey(RatingType.Guilds, false);
            // The timer key is removed too, so the next SendRequest fetches at once, and the event
            // lets open views redraw without the old data.
            m_ServerData.Remove(key);
            m_DataTimers.Remove(key);
            GUIEventManager.OnRatingHistoryAnswer(RatingType.Guilds);
        }

        public void ClearData()
        {
            // The id comparison ignores case, and the cache is kept if the same player logs in
            // again.
            if(!string.Equals(m_PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId, System.StringComparison.OrdinalIgnoreCase))
            {
                m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
                m_ServerData.Clear();
                m_DataTimers.Clear();
            }
        }
        //endregion
        //region PRIVATE METHODS

        private string GetDataKey(RatingType rtype, bool top)
        {
            // The key is rtype*2, plus 1 for the around list, followed by the player id. Guilds
            // (4) give "8" or "9" and Players (5) give "10" or "11", then the id, so another
            // player never hits these entries.
            return (((int)rtype * 2 + (top ? 0 : 1))).ToString() + GUIManager.m_MyGameManager.m_LandLord.PlayerId;
        }

        //endregion

    }
}
