/*
 * Holds the client-side view of one player's guild: its identity, level, experience split into
 * base and bonus pools, requirements and member list, merged from server JSON and kept in step
 * with the game manager and GUI events. InitGuildInfo is the entry point. A short record (no
 * "chars" key) fills only id, name and type, seeds the member list with the owning player and
 * marks the state Initial, which then triggers a throttled full request. A full record goes
 * through SetGuildInfo, which merges members, removes those the server no longer lists and marks
 * the state Completed. Experience awards come from shared CommonParameters configuration and are
 * capped by the rank's daily limit, and each gain may raise the level by one step.
 */
namespace DorsaLor.Guild
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    using League;
    using Info;

    public class Guild
    {
        /// <summary>
        /// Minimum gap between guild info requests; CanUpdateInfo and UpdateInformation compare it
        /// against ServerTime minus LastUpdateTime.
        /// </summary>
        private const long UpdateTime = 3;  // sec

        /// <summary>
        /// Owner of this guild view, set by InitGuildInfo and read by every member lookup, GUI
        /// check and manager notification, so InitGuildInfo must run before the other calls.
        /// </summary>
        private PlayerInfo m_PlayerInfo;
        /// <summary>
        /// Moves from None to Initial on a short record and to Completed on a full one; SetState
        /// never leaves Completed.
        /// </summary>
        private GuildInfoState m_State = GuildInfoState.None;

        private string m_GuildId;               // Guild ID
        private string m_Name;                  // Guild Name
        private string m_Description;           // Guild Description
        private long m_Created;                 // Guild creation date
        private string m_GuildMaster;           // Guild Master ID

        private GuildApi.GuildType m_GuildType;  // Guild Type
        private int m_Score;                     // Guild Score

        // Level and experience
        private int m_Level;
        /// <summary>
        /// Base experience towards the next level; LevelUp spends it before m_BonusExp, and
        /// CheckLevelUp compares their sum against the threshold.
        /// </summary>
        private int m_Exp;
        private int m_BonusExp;
        private int m_Logo;

        /// <summary>
        /// Created lazily by InitGuildInfo or SetGuildInfo and null until one of them runs.
        /// </summary>
        private List<GuildMemberInfo> m_Members;

        // Requirements
        private GuildApi.GuildRequirements m_GuildRequirements;

        // Last Time
        private long LastUpdateTime;    // Last update time in Unix seconds

        public Guild()
        { }

        /// <summary>
        /// Finds the owner's entry by exact ordinal id match and returns null when no member
        /// matches, so callers that use the result need the owner to be listed.
        /// </summary>
        public GuildMemberInfo GetMyInfo()
        {
            for (int i = 0; i < m_Members.Count; i++)
            {
                if (string.Equals(m_Members[i].GetId(), m_PlayerInfo.PlayerId))
                {
                    return m_Members[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Adds to the base pool, then may raise the level by at most one step through
        /// CheckLevelUp.
        /// </summary>
        public void BaseExpGained(int exp)
        {
            m_Exp += exp;
            CheckLevelUp();
        }

        /// <summary>
        /// Same as BaseExpGained but for the bonus pool; both pools count toward the level
        /// threshold.
        /// </summary>
        public void BonusExpGained(int exp)
        {
            m_BonusExp += exp;
            CheckLevelUp();
        }

        /// <summary>
        /// Looks up the requirement for the current level and levels up once if base plus bonus
        /// reaches it; any surplus beyond one level waits for the next gain. Example: needed 100,
        /// base 80, bonus 50 gives a total of 130, so LevelUp(100) runs and leaves base 0 and bonus
        /// 30. If there is no level info for the current level, nothing changes.
        /// </summary>
        private void CheckLevelUp()
        {
            int expirience = GetTotalExpirience();
            CommonParameters.GuildsInfo.GuildLevelUpsInfo.GuildLevelUpInfo levelInfo = CommonParameters.GetGuildsInfo().GetLevelUpsInfo().GetLevelUpInfo(GetLevel());
            if (levelInfo != null && expirience >= levelInfo.GetExpNeededForNextLevel())
            {
                LevelUp(levelInfo.GetExpNeededForNextLevel());
            }
        }

        /// <summary>
        /// Share of exp attributed to the party bonus: exp minus exp divided by the party
        /// coefficient, truncated and floored at 0. Example: exp 100 with coefficient 1.25 gives
        /// 100 - 80 = 20; a coefficient of 1 gives 0.
        /// </summary>
        public int GetPartyExpPartForArena(int exp, int guildMembers = 1)
        {
            CommonParameters.GuildsInfo gi = CommonParameters.GetGuildsInfo();
            return Math.Max(0, (int)(exp - (exp / gi.GetCommonInfo().GetPartyBonusInfo().GetBonus(guildMembers))));
        }

        /// <summary>
        /// Counterpart of GetPartyExpPartForArena: exp divided by the party coefficient, converted
        /// with ElementBase.RoundFloat and floored at 0, e.g. 100 / 1.25 = 80.
        /// </summary>
        public int GetBaseExpPartForArena(int exp, int guildMembers = 1)
        {
            CommonParameters.GuildsInfo gi = CommonParameters.GetGuildsInfo();
            return Math.Max(0, ElementBase.RoundFloat(exp / gi.GetCommonInfo().GetPartyBonusInfo().GetBonus(guildMembers)));
        }

        /// <summary>
        /// Picks the configured arena reward for the result, with a flawless victory paying as a
        /// win. It scales the reward by the party and rank coefficients and caps it by what the
        /// rank may still give today. Example: reward 10, party 1.5 and rank 2 give 30; with a
        /// daily limit of 100 and 90 base exp already gained, the cap is 10, so 10 is returned.
        /// </summary>
        public int GetExpForArena(ArenaResult result, int guildMembers = 1)
        {
            GuildMemberInfo gmi = GetMyInfo();
            CommonParameters.GuildsInfo gi = CommonParameters.GetGuildsInfo();
            int expForWin = 0;
            // A result without a case keeps expForWin at 0 and so earns nothing.
            switch (result)
            {
                case ArenaResult.FlawlessVictory:
                case ArenaResult.Won:
                    expForWin = gi.GetCommonInfo().GetArenaInfo().GetExpForWin();
                    break;

                case ArenaResult.Lost:
                    expForWin = gi.GetCommonInfo().GetArenaInfo().GetExpForLose();
                    break;

                case ArenaResult.Draw:
                    expForWin = gi.GetCommonInfo().GetArenaInfo().GetExpForDraw();
                    break;
            }

            float partyCoef = gi.GetCommonInfo().GetPartyBonusInfo().GetBonus(guildMembers);
            CommonParameters.GuildsInfo.GuildRankInfo ri = gi.GetRank(gmi.GetRank());
            float rankCoef = ri.GetCoefficient();
            float maxExpPerDay = ri.GetMaxExpGivePerDay();
            // Only the base part of today's gains counts against the daily limit.
            int totalExpGottenToday = gmi.GetExpGottenToday().GetBaseExp();
            // The remaining allowance is floored at 0 before the min, and the cast truncates the
            // scaled reward toward zero.
            int expQuantityForAchievement = (int)Math.Min(expForWin * partyCoef * rankCoef, Math.Max(maxExpPerDay - totalExpGottenToday, 0));

            return expQuantityForAchievement;
        }

        /// <summary>
        /// Same scheme as GetExpForArena but without a party coefficient: the win or loss reward
        /// times the rank coefficient, capped by the rank's remaining daily allowance.
        /// </summary>
        public int GetExpForPlanetAttack(bool win)
        {
            GuildMemberInfo gmi = GetMyInfo();
            CommonParameters.GuildsInfo gi = CommonParameters.GetGuildsInfo();
            int expParam = win ? gi.GetCommonInfo().GetPlanetAttackInfo().GetExpForWin() : gi.GetCommonInfo().GetPlanetAttackInfo().GetExpForLose();
            CommonParameters.GuildsInfo.GuildRankInfo ri = gi.GetRank(gmi.GetRank());
            float rankCoef = ri.GetCoefficient();
            float maxExpPerDay = ri.GetMaxExpGivePerDay();
            int totalExpGottenToday = gmi.GetExpGottenToday().GetBaseExp();
            int expQuantityForAchievement = (int)Math.Min(rankCoef * expParam, Math.Max(maxExpPerDay - totalExpGottenToday, 0));

            return expQuantityForAchievement;
        }

        public string GetGuildId()
        {
            return m_GuildId;
        }

        public string GetGuildName()
        {
            return m_Name;
        }

        public int GetGuilLogo()
        {
            return m_Logo;
        }

        public GuildApi.GuildType GetGuildType()
        {
            return m_GuildType;
        }

        public int GetLevel()
        {
            return m_Level;
        }

        /// <summary>
        /// Spends the threshold from base experience first and takes only the shortfall from bonus;
        /// base 80, bonus 50 and needed 100 give base 0 and bonus 30. CheckLevelUp calls it only
        /// when the total covers the threshold, so on that path bonus stays non-negative. The
        /// manager is told of the change, and the new level is recorded as viewed on the owner's
        /// member entry.
        /// </summary>
        public void LevelUp(int needed)
        {
            m_Level++;
            int oldExp = m_Exp;
            m_Exp = Mathf.Max(0, m_Exp - needed);
            m_BonusExp -= Mathf.Max(0, needed - oldExp);
            m_PlayerInfo.GameManager.OnGuildChanged(m_PlayerInfo);
            m_PlayerInfo.GameManager.OnUpdateLastViewedGuildLevel(m_Level);
            UpdateLastViewedGuildLevel(m_Level);
        }

        public List<GuildMemberInfo> GetMembers()
        {
            return m_Members;
        }

        public GuildApi.GuildRequirements GetGuildRequirements()
        {
            return m_GuildRequirements;
        }

        public int GetBaseExpirience()
        {
            return m_Exp;
        }

        public int GetBonusExpirience()
        {
            return m_BonusExp;
        }

        public int GetTotalExpirience()
        {
            return m_BonusExp + m_Exp;
        }

        public string GetGuildMaster()
        {
            return m_GuildMaster;
        }

        public string GetGuildDescription()
        {
            return m_Description;
        }

        public int GetGuildScore()
        {
            return m_Score;
        }

        #region Logic for Guilds

        /// <summary>
        /// Completed is terminal: once a full record has been merged, a later short record cannot
        /// send the state back to Initial.
        /// </summary>
        private void SetState(GuildInfoState state)
        {
            if (m_State != GuildInfoState.Completed)
                m_State = state;
        }

        /// <summary>
        /// Initial means only id, name and type are known from a short record; Completed means a
        /// full record with members has been merged.
        /// </summary>
        public enum GuildInfoState
        {
            None = 0,
            Initial = 1,
            Completed = 2
        }

        /// <summary>
        /// Accepts a payload either wrapped in "data" or bare. A "chars" key marks a full record;
        /// otherwise the short form is read. Passing fullUpdate as false suppresses the GUI event
        /// and the follow-up request.
        /// </summary>
        public void InitGuildInfo(SimpleJSONExt.JSONClass json, PlayerInfo playerInfo, bool fullUpdate = true)
        {
            if (json == null)
            {
                Debug.LogError(">> InitGuildInfo: json is null");
                return;
            }

            // Set before either branch because SetGuildInfo and the member seeding both read the
            // owner's id and manager.
            m_PlayerInfo = playerInfo;

            if (json.ContainsKey("data"))
            {
                json = json["data"].AsObject;
            }

            if (json.ContainsKey("chars"))
            {
                SetGuildInfo(json);
            }
            else
            {
                // A short record may use guildId/guildName/guildType or id/name/type; the
                // guild-prefixed key wins when both are present.
                m_GuildId = (string)(json.ContainsKey("guildId")
                                        ? json["guildId"]
                                        : json["id"]);
                m_Name = (string)(json.ContainsKey("guildName")
                                    ? json["guildName"]
                                    : json["name"]);
                m_GuildType = (GuildApi.GuildType)(json.ContainsKey("guildType")
                                                    ? json["guildType"].AsInt
                                                    : json["type"].AsInt);

                if (json.ContainsKey("requirements"))
                    m_GuildRequirements = new GuildApi.GuildRequirements(json["requirements"].AsObject);

                // Has no effect if a full record was already merged.
                SetState(GuildInfoState.Initial);

                if (m_Members == null)
                    m_Members = new List<GuildMemberInfo>();

                // Initialize member
                if (m_Members.Count == 0)
                {
                    // Seeds the list only when it is empty, adding the owner alone, built from the
                    // owner's ratings and league plus the rank, exp and badge data in the record;
                    // an existing list is left as is. An empty PlayerId falls back to an id
                    // derived from the first character key.
                    string playerId = m_PlayerInfo.PlayerId;
                    if (string.IsNullOrEmpty(playerId))
                        playerId = Network.Utils.GetPlayerId(m_PlayerInfo.GetCharacters().First().Key);

                    // Uses the active badge from badgesInfo.active, or 0 when either key is
                    // missing.
                    int badge = json.ContainsKey("badgesInfo") && json["badgesInfo"].AsObject.ContainsKey("active")
                                    ? json["badgesInfo"]["active"].AsInt
                                    : 0; 

                    // A missing rank or lr falls back to DEFAULT_RANK, a missing ll to -1 and a
                    // missing exp to null.
                    m_Members.Add(new GuildMemberInfo(playerId,
                                                    m_PlayerInfo.m_PlayerName,
                                                    json.ContainsKey("exp")
                                                        ? json["exp"].AsObject
                                                        : null,
                                                    json.ContainsKey("rank")
                                                        ? EnumHelper.ParseEnum<CommonParameters.GuildsInfo.GuildRankInfo.Rank>((string)json["rank"])
                                                        : CommonParameters.GuildsInfo.GuildRankInfo.DEFAULT_RANK,
                                                    m_PlayerInfo.GetPvpRating(),
                                                    m_PlayerInfo.GetWorldRating(),
                                                    m_PlayerInfo.GetLeagueInfo(),
                                                    json.ContainsKey("lr")
                                                        ? EnumHelper.ParseEnum<CommonParameters.GuildsInfo.GuildRankInfo.Rank>((string)json["lr"])
                                                        : CommonParameters.GuildsInfo.GuildRankInfo.DEFAULT_RANK,
                                                    json.ContainsKey("ll")
                                                        ? json["ll"].AsInt
                                                        : -1,
                                                    new BadgeData(badge)));

                }
            }

            // Only the locally owned player triggers GUI work. While the state is still Initial, a
            // full-info request follows, which UpdateInformation skips if the last request was
            // under UpdateTime seconds ago.
            if (fullUpdate && m_PlayerInfo.IsPlayerMine())
            {
                GUIEventManager.OnGuildInit();
                if (m_State == GuildInfoState.Initial)
                    UpdateInformation();
            }
        }

        /// <summary>
        /// Detaches the guild from the owner and strips "guild" from the owner's public info; the
        /// GUI is notified only for the local player. The member list and the fields of this object
        /// are left as they are.
        /// </summary>
        public void DeleteGuild()
        {
            Debug.LogError("DeleteGuild for " + m_PlayerInfo.PlayerId);

            m_PlayerInfo.Guild = null;

            if (m_PlayerInfo.IsPlayerMine())
            {
                GUIEventManager.OnGuildDelete();
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_g_d"), FENNOVO.GUICanvasMessage.Kind.Warning);
            }

            SimpleJSONExt.JSONClass payerPublicInfo = m_PlayerInfo.GetPublicInfo();
            if (payerPublicInfo != null)
                payerPublicInfo.Remove("guild");
        }

        /// <summary>
        /// Both viewed-state setters act on the owner's entry found by GetMyInfo.
        /// </summary>
        public void UpdateLastViewedGuildLevel(int level)
        {
            GetMyInfo().UpdateLastViewedGuildLevel(level);
        }

        public void UpdateLastViewedGuildRank(CommonParameters.GuildsInfo.GuildRankInfo.Rank rank)
        {
            GetMyInfo().UpdateLastViewedGuildRank(rank);
        }

        /// <summary>
        /// Removing the owner deletes the whole guild view; any other id removes just the first
        /// matching member, with a GUI notice and message only for the local player. Nothing
        /// happens before a guild id is known or when the id is not listed.
        /// </summary>
        public void PlayerWasRemoved(string playerId)
        {
            if (string.Equals(playerId, m_PlayerInfo.PlayerId))
            {
                DeleteGuild();
            }
            else
            {
                if (m_GuildId == null)
                    return;

                if (m_Members != null)
                {
                    for (int i = 0; i < m_Members.Count; i++)
                    {
                        if (string.Equals(m_Members[i].GetId(), playerId))
                        {
                            if (m_PlayerInfo.IsPlayerMine())
                            {
                                GUIEventManager.OnGuildMemberRemove(playerId);
                                GUIEventManager.OnMessageShow(String.Format(LocalizationManager.GetLocalization("scm_g_cl"), m_Members[i].GetName()), FENNOVO.GUICanvasMessage.Kind.Warning);
                            }

                            m_Members.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// IsMember signals that the action is allowed. Leaving (own id) is allowed unless the
        /// owner is the guild master; removing someone else is allowed only for the guild master,
        /// and the target's membership is not checked here.
        /// </summary>
        public InstanceErrors CanYouKickPerson(string playerId)
        {
            if (m_GuildId == null)
                return InstanceErrors.NoGuildInfo;

            // leave
            if (string.Equals(playerId, m_PlayerInfo.PlayerId))
            {
                if (string.Equals(m_GuildMaster, m_PlayerInfo.PlayerId))
                    return InstanceErrors.GuildMasterCannotLeave;
                else
                    return InstanceErrors.IsMember;
            }

            // remove
            if (string.Equals(m_GuildMaster, m_PlayerInfo.PlayerId))
                return InstanceErrors.IsMember;
            else
                return InstanceErrors.YouAreNotGuildMaster;
        }

        /// <summary>
        /// Returns false until a guild id is known, even if m_GuildMaster already matches.
        /// </summary>
        public bool AreYouGuildMaster()
        {
            if (m_GuildId == null)
                return false;

            return string.Equals(m_GuildMaster, m_PlayerInfo.PlayerId);
        }

        /// <summary>
        /// Applies a full record. guildDescr, guildMaster, guildType, requirements and chars are
        /// read unconditionally, while score, l, exp, bexp and logo default to 0, 1, 0, 0 and 0.
        /// Members are merged by id, entries the server no longer lists are removed, and the state
        /// is marked Completed before the manager is notified.
        /// </summary>
        private void SetGuildInfo(SimpleJSONExt.JSONClass data)
        {
            m_Description = (string)data["guildDescr"];
            m_GuildMaster = (string)data["guildMaster"];
            m_GuildType = (GuildApi.GuildType)data["guildType"].AsInt;

            m_GuildId = (string)(data.ContainsKey("guildId")
                                    ? data["guildId"]
                                    : data["id"]);
            m_Name = (string)(data.ContainsKey("guildName") 
                                ? data["guildName"]
                                : data["name"]);

            m_Score = data.ContainsKey("score")
                            ? data["score"].AsInt
                            : 0;

            m_GuildRequirements = new GuildApi.GuildRequirements(data["requirements"].AsObject);

            m_Level = data.ContainsKey("l")
                        ? data["l"].AsInt
                        : 1;
            m_Exp = data.ContainsKey("exp")
                        ? data["exp"].AsInt
                        : 0;
            m_BonusExp = data.ContainsKey("bexp") 
                            ? data["bexp"].AsInt
                            : 0;
            m_Logo = data.ContainsKey("logo")
                        ? data["logo"].AsInt
                        : 0;

            if (m_Members == null)
                m_Members = new List<GuildMemberInfo>();

            // First pass: each listed member is updated in place or appended as a new object,
            // rather than the list being rebuilt.
            SimpleJSONExt.JSONArray members = data["chars"].AsArray;
            for (int i = 0; i < members.Count; i++)
            {
                GuildMemberInfo member = null;
                // Search member
                for (int p = 0; p < m_Members.Count; p++)
                {
                    if (string.Equals((string)members[i]["id"], m_Members[p].GetId()))
                    {
                        member = m_Members[p];
                        break;
                    }
                }

                // Update or add
                if (member == null)
                {
                    member = new GuildMemberInfo(members[i].AsObject);
                    m_Members.Add(member);
                }
                else
                {
                    member.Update(members[i].AsObject);
                }

                // Check item
                if (string.Equals(member.GetId(), m_PlayerInfo.PlayerId))
                {
                    // For the owner's entry, an unviewed level is first set to the current level,
                    // so a fresh entry raises no level notice. Any rank or level that differs from
                    // the last viewed one is then pushed to the manager and stored.
                    if (!member.IsViewedLevel())
                        member.UpdateLastViewedGuildLevel(m_Level);

                    if (member.GetRank() != member.GetLastViewGuildRank())
                    {
                        m_PlayerInfo.GameManager.OnUpdateLastViewedGuildRank(member.GetRank());
                        UpdateLastViewedGuildRank(member.GetRank());
                    }

                    if (m_Level != member.GetLastViewGuildLevel())
                    {
                        m_PlayerInfo.GameManager.OnUpdateLastViewedGuildLevel(m_Level);
                        UpdateLastViewedGuildLevel(m_Level);
                    }
                }
            }

            // Second pass: members missing from the server list go through PlayerWasRemoved. The
            // index steps back only if the list shrank. For the owner it does not shrink, because
            // DeleteGuild leaves the list intact, so the loop moves on.
            for (int i = 0; i < m_Members.Count; i++)
            {
                bool l_Founded = false;

                for (int a = 0; a < members.Count; a++)
                {
                    if (string.Equals(m_Members[i].GetId(), (string)members[a]["id"]))
                    {
                        l_Founded = true;
                        break;
                    }
                }

                if (!l_Founded)
                {
                    int countBefore = m_Members.Count;
                    PlayerWasRemoved(m_Members[i].GetId());
                    if (m_Members.Count < countBefore)
                        i--;
                }
            }

            SetState(GuildInfoState.Completed);
            m_PlayerInfo.GameManager.OnGuildChanged(m_PlayerInfo);
        }

        /// <summary>
        /// Merges a loaded full record, then checks whether the owner is still a member; null input
        /// is ignored.
        /// </summary>
        public void GuildInfoWasLoaded(SimpleJSONExt.JSONClass json)
        {
            if (json != null)
            {
                // Captured before the merge, so a guild already dropped inside SetGuildInfo (owner
                // missing from chars) returns early instead of reaching DeleteGuild again.
                bool hadGuild = m_PlayerInfo.Guild != null;
                SetGuildInfo(json);
                // The merge may already have dropped the guild.
                if (hadGuild && m_PlayerInfo.Guild == null)
                    return;

                // If we on vertualy has kicked
                bool isRemoved = true;
                // The owner counts as removed when the merged list holds no entry with the owner's
                // id.
                if (m_Members != null)
                {
                    for (int i = 0; i < m_Members.Count; i++)
                    {
                        if (string.Equals(m_Members[i].GetId(), m_PlayerInfo.PlayerId))
                        {
                            isRemoved = false;
                            break;
                        }
                    }
                }

                if (isRemoved)
                {
                    DeleteGuild();
                }
                else
                {
                    if (m_PlayerInfo.IsPlayerMine())
                        GUIEventManager.OnGuildInfoLoad();
                }
            }
        }

        /// <summary>
        /// True when at least UpdateTime seconds of server time have passed since the last request;
        /// LastUpdateTime starts at 0, so the first check passes.
        /// </summary>
        public bool CanUpdateInfo()
        {
            long unixTime = ServerTime.GetServerTime();
            return (unixTime - LastUpdateTime) >= UpdateTime;
        }

        /// <summary>
        /// Exact-match membership test; returns false before a guild id or member list exists.
        /// </summary>
        public bool CheckUserInGuild(string playerId)
        {
            bool inGuild = false;
            if (m_GuildId != null && m_Members != null)
            {
                for (int i = 0; i < m_Members.Count; i++)
                {
                    if (string.Equals(m_Members[i].GetId(), playerId))
                    {
                        inGuild = true;
                        break;
                    }
                }
            }
            return inGuild;
        }

        /// <summary>
        /// Needs both a guild id and a merged full record; a short record alone is not enough.
        /// </summary>
        public bool WasInited()
        {
            return m_GuildId != null
                    && m_State == GuildInfoState.Completed;
        }

        /// <summary>
        /// Execute request to server to update Guild information
        /// </summary>
        public long UpdateInformation()
        {
            // Returns the seconds left before another request is allowed, or 0 after sending one.
            // Example: with the last request at 100, a call at 101 gives 3 - 1 = 2 and sends
            // nothing; at 103 delta is 0 and the request goes out.
            long serverTime = ServerTime.GetServerTime();
            long delta = ((long)UpdateTime) - (serverTime - LastUpdateTime);
            if (delta > 0)
            {
                return delta;
            }

            // The timestamp is taken before the request, so calls within the next UpdateTime
            // seconds are refused whether or not the response has arrived.
            LastUpdateTime = serverTime;
            m_PlayerInfo.RequestManager.GetGuildInfo();
            return 0;
        }

        /// <summary>
        /// Changes only local state. It creates the requirements object if none exists, otherwise
        /// updates league and division in place, then replaces description and type; no request is
        /// issued here.
        /// </summary>
        public void UpdateGuildRequirements(DorsaLor.League.League league, int division, string description, GuildApi.GuildType type)
        {
            if (m_GuildRequirements == null)
                m_GuildRequirements = new GuildApi.GuildRequirements(league, division);
            else
            {
                m_GuildRequirements.SetLeague(league);
                m_GuildRequirements.SetDivision(division);
            }

            m_Description = description;
            m_GuildType = type;
            if (m_PlayerInfo.IsPlayerMine())
                GUIEventManager.OnGuildInfoLoad();
        }

        /// <summary>
        /// Unlike the other id lookups here, this one ignores case; it returns null when the id is
        /// absent or before a guild id is known.
        /// </summary>
        public string GetGuildMateNameById(string playerId)
        {
            if (m_GuildId != null && m_Members != null)
            {
                for (int i = 0; i < m_Members.Count; i++)
                {
                    if (string.Equals(playerId, m_Members[i].GetId(), StringComparison.OrdinalIgnoreCase))
                        return m_Members[i].GetName();
                }
            }
            return null;
        }

        #endregion
    }

}
