/*
 * Holds one guild member's state as the client sees it: ratings, rank, last-viewed level and rank,
 * league and division, badge, last online time and guild experience. It is filled from server JSON
 * through Update or from explicit values. Experience is nested three deep: GuildMemberExpInfo
 * wraps an ExpInfo, which keeps running base and bonus totals plus a DailyExpInfo array whose
 * index 0 is the current refresh day. Every experience gain first passes through CalcExp, which
 * may promote the rank and turn the gain into adjusted amounts. ExpInfo.ExpGained then applies
 * that result to the totals and to today's entry.
 */
using System;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.League;
using GuildRankInfo = CommonParameters.GuildsInfo.GuildRankInfo;

namespace DorsaLor.Guild
{
    public class GuildMemberInfo
    {
        private Rating m_Pvp;
        private Rating m_Pve;
        /// <summary>
        /// Starts at the shared default rank. It is replaced only by a rank found in
        /// public.guild.rank, by a constructor argument, or by a promotion in CalcExp.
        /// </summary>
        private GuildRankInfo.Rank m_Rank = GuildRankInfo.DEFAULT_RANK;
        private string m_Id;
        private string m_Name;
        private long m_LastOnline;
        private GuildMemberExpInfo m_ExpInfo;
        private League.League m_League;
        private int m_Division;
        /// <summary>
        /// -1 marks that no level has been recorded yet, and IsViewedLevel relies on this sentinel,
        /// so any other stored value, including 0, counts as viewed.
        /// </summary>
        private int m_LastViewedLevel = -1;
        private GuildRankInfo.Rank m_LastViewedRank;
        private BadgeData m_Badge;

        public GuildMemberInfo(SimpleJSONExt.JSONClass data)
        {
            Update(data);
        }

        /// <summary>
        /// League and division are copied only when league info is given and its division is
        /// nonzero. Otherwise they keep their defaults: the League enum's default value and
        /// division 0.
        /// </summary>
        public GuildMemberInfo(string id, SimpleJSONExt.JSONClass exp, GuildRankInfo.Rank rank, Rating pvp, Rating pve,
            PlayerLeagueInfo myLeagueInfo, BadgeData badge)
        {
            m_Id = id;
            m_ExpInfo = new GuildMemberExpInfo(exp);
            m_Pvp = pvp;
            m_Pve = pve;
            m_Rank = rank;

            if (myLeagueInfo != null && myLeagueInfo.GetDivision() != 0)
            {
                m_Division = myLeagueInfo.GetDivision();
                m_League = myLeagueInfo.GetLeague();
            }

            m_Badge = badge;
        }

        /// <summary>
        /// Runs the shorter constructor first, then sets the name and the last-viewed level and
        /// rank from ll and lr.
        /// </summary>
        public GuildMemberInfo(string id, string name, SimpleJSONExt.JSONClass exp, GuildRankInfo.Rank rank,
            Rating pvp, Rating pve,
            PlayerLeagueInfo myLeagueInfo, GuildRankInfo.Rank lr, int ll, BadgeData badge
        ) : this(id, exp, rank, pvp, pve, myLeagueInfo, badge)
        {
            m_LastViewedLevel = ll;
            m_LastViewedRank = lr;
            m_Name = name;
        }

        public BadgeData GetBadgeInfo()
        {
            return m_Badge;
        }

        /// <summary>
        /// Compares the current rank's threshold with the stored total plus the gain. When the
        /// threshold is reached, it promotes by one rank through SetRank, so the member's rank
        /// changes here, and pays the threshold out of the totals. A base gain pays from stored
        /// bonus first, then from base. Example: threshold 100, base 50, bonus 30, base gain 40
        /// gives bexp -30 and exp 40 - (100 - 30) = -30. That leaves base 20 and bonus 0, which is
        /// the 20 surplus. Only Rank, Exp and BExp are reassigned after construction.
        /// </summary>
        private GainExpResult CalcExp(int expGot, int bexpGot)
        {
            var result = new GainExpResult(expGot, bexpGot, expGot, bexpGot, m_Rank);

            // Threshold data is taken for the rank held before any promotion.
            var guildInfo = CommonParameters.GetGuildsInfo().GetRank(m_Rank);

            if (guildInfo.GetExpToNextRank() <=
                m_ExpInfo.GetExpInfo().GetTotalExp() + expGot + bexpGot)
            {
                var next = CommonParameters.GetGuildsInfo().GetNextRank(m_Rank);
                SetRank(next);
                result.Rank = next;
                if (expGot > 0)
                {
                    bexpGot = -Mathf.Min(guildInfo.GetExpToNextRank(), m_ExpInfo.GetExpInfo().GetBonusExp());
                    expGot -= guildInfo.GetExpToNextRank() + bexpGot;
                }
                else
                {
                    // A bonus gain pays from stored base first, then from bonus. Example:
                    // threshold 100, base 60, bonus 20, gain 50 gives exp -60 and bexp 50 - (100 -
                    // 60) = 10, so the totals end at base 0 and bonus 30.
                    expGot = -Mathf.Min(guildInfo.GetExpToNextRank(), m_ExpInfo.GetExpInfo().GetBaseExp());
                    bexpGot -= guildInfo.GetExpToNextRank() + expGot;
                }
            }

            // Overwrites the rank set above with the member's current rank, which is either the
            // promoted rank or the unchanged one. At most one rank step happens per call.
            result.Rank = m_Rank;
            result.Exp = expGot;
            result.BExp = bexpGot;
            return result;
        }


        public bool IsViewedLevel()
        {
            return !(m_LastViewedLevel == -1);
        }

        /// <summary>
        /// The rank is compared before and after CalcExp because CalcExp already applies the
        /// promotion. On a change the game manager is told and the new rank is stored as last
        /// viewed, and only then is the gain recorded.
        /// </summary>
        public GainExpResult BonusExpGained(PlayerInfo info, int exp)
        {
            var oldRank = m_Rank;
            var toReturn = CalcExp(0, exp);
            if (oldRank != toReturn.Rank)
            {
                info.GameManager.OnUpdateLastViewedGuildRank(toReturn.Rank);
                UpdateLastViewedGuildRank(toReturn.Rank);
            }
            m_ExpInfo.GetExpInfo().ExpGained(toReturn);
            return toReturn;
        }

        public GainExpResult BaseExpGained(PlayerInfo info, int exp)
        {
            var oldRank = m_Rank;
            var toReturn = CalcExp(exp, 0);
            if (oldRank != toReturn.Rank)
            {
                info.GameManager.OnUpdateLastViewedGuildRank(toReturn.Rank);
                UpdateLastViewedGuildRank(toReturn.Rank);
            }
            m_ExpInfo.GetExpInfo().ExpGained(toReturn);

            return toReturn;
        }

        /// <summary>
        /// Same gain path as the PlayerInfo overload, but a promotion is neither reported to a game
        /// manager nor stored as the last-viewed rank.
        /// </summary>
        public GainExpResult BonusExpGained(int exp)
        {
            var result = CalcExp(0, exp);
            m_ExpInfo.GetExpInfo().ExpGained(result);
            return result;
        }

        public GainExpResult BaseExpGained(int exp)
        {
            var result = CalcExp(exp, 0);
            m_ExpInfo.GetExpInfo().ExpGained(result);
            return result;
        }

        public void UpdateLastViewedGuildLevel(int level)
        {
            m_LastViewedLevel = level;
        }

        public void UpdateLastViewedGuildRank(GuildRankInfo.Rank rank)
        {
            m_LastViewedRank = rank;
        }

        /// <summary>
        /// Merges server data: each field changes only when its key is present, so partial payloads
        /// keep earlier values. A public.name overrides a top-level name. When public is missing,
        /// last online and badge reset to 0, but rank and last-viewed values stay.
        /// </summary>
        public void Update(SimpleJSONExt.JSONClass data)
        {
            if (data.ContainsKey("PVP_Rating"))
            {
                m_Pvp = new Rating(data["PVP_Rating"]);
            }

            if (data.ContainsKey("World_Rating"))
            {
                m_Pve = new Rating(data["World_Rating"]);
            }

            if (data.ContainsKey("id"))
            {
                m_Id = data["id"];
            }

            if (data.ContainsKey("name"))
            {
                m_Name = data["name"];
            }

            var pub = data["public"].AsObject;

            if (pub != null)
            {
                if (pub.ContainsKey("name"))
                {
                    m_Name = pub["name"];
                }

                if (pub.ContainsKey("guild"))
                {
                    var guild = pub["guild"].AsObject;

                    if (guild.ContainsKey("ll"))
                        m_LastViewedLevel = guild["ll"].AsInt;

                    if (guild.ContainsKey("lr"))
                        m_LastViewedRank = EnumHelper.ParseEnum<GuildRankInfo.Rank>(guild["lr"]);
                }

                // Reads through data["public"], which is the same object as pub, and gives 0 when
                // the key is absent.
                m_LastOnline = pub.ContainsKey("last_online") ? data["public"]["last_online"].AsLong : 0;

                // The badge id comes from public.badgesInfo.active and falls back to 0 when either
                // level is missing.
                m_Badge = new BadgeData(pub.ContainsKey("badgesInfo") && pub["badgesInfo"].AsObject.ContainsKey("active")
                    ? pub["badgesInfo"]["active"].AsInt
                    : 0);

                if (pub.ContainsKey("guild") && pub["guild"].AsObject.ContainsKey("rank"))
                {
                    m_Rank = EnumHelper.ParseEnum<GuildRankInfo.Rank>(pub["guild"]["rank"]);
                }
            }
            else
            {
                m_LastOnline = 0;
                m_Badge = new BadgeData(0);
            }

            // Experience is built only on the first Update, and later calls never replace it even
            // if they carry guild.exp. Without guild.exp, the null input yields zero totals and a
            // single fresh day in history.
            if (m_ExpInfo == null)
            {
                m_ExpInfo = new GuildMemberExpInfo(pub != null && pub.ContainsKey("guild")
                                                   && pub["guild"].AsObject.ContainsKey("exp")
                    ? pub["guild"]["exp"].AsObject
                    : null);
            }

            // League name and division are both read from the same league object.
            if (data.ContainsKey("league"))
            {
                m_League = EnumHelper.ParseEnum<League.League>(data["league"]["name"]);
                m_Division = data["league"]["division"].AsInt;
            }
        }

        public int GetLastViewGuildLevel()
        {
            return m_LastViewedLevel;
        }

        public GuildRankInfo.Rank GetLastViewGuildRank()
        {
            return m_LastViewedRank;
        }

        public void SetRank(GuildRankInfo.Rank rank)
        {
            m_Rank = rank;
        }

        public DorsaLor.League.League GetLeague()
        {
            return m_League;
        }

        public int GetDivision()
        {
            return m_Division;
        }

        public GuildRankInfo.Rank GetRank()
        {
            return m_Rank;
        }

        public GuildMemberExpInfo.DailyExpInfo GetExpGottenToday()
        {
            return m_ExpInfo.GetExpInfo().GetDailyExp();
        }

        /// <summary>
        /// Counts the days elapsed in the week from the refresh date: Sunday gives 7, other days
        /// their DayOfWeek number (Monday is 1), capped by history length. Only the first wdays
        /// entries are checked, which relies on newest-first order, and each counts if its day is
        /// less than wdays before today. Example: Wednesday gives 3. With today 20 and history days
        /// 20, 19 and 17, the differences are 0, 1 and 3, so only the first two are summed.
        /// </summary>
        public int GetTotalExpInWeek()
        {
            var data = m_ExpInfo.GetExpInfo().GetHistory();
            DateTime date = ServerTime.GetUTCRefreshDate();
            int dayIndex = ServerTime.GetCurrentUTCRefreshDay();
            var wdays = Math.Min(data.Length,
                date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int) date.DayOfWeek);
            var total = 0;
            for (var i = 0; i < wdays; i++)
            {
                if (dayIndex - data[i].GetDay() < wdays)
                {
                    total += data[i].GetBaseExp() + data[i].GetBonusExp();
                }
            }

            return total;
        }

        /// <summary>
        /// Only today's base experience counts toward the cap, and bonus experience is ignored. The
        /// cap belongs to the current rank.
        /// </summary>
        public bool IsDailyBaseExpCapReached()
        {
            var info = GetExpGottenToday();
            var guild = CommonParameters.GetGuildsInfo().GetRank(m_Rank);
            return info.GetBaseExp() >= guild.GetMaxExpGivePerDay();
        }

        public GuildMemberExpInfo GetExpInfo()
        {
            return m_ExpInfo;
        }

        public string GetId()
        {
            return m_Id;
        }

        public string GetName()
        {
            return m_Name;
        }

        public Rating GetPveRating()
        {
            return m_Pve;
        }

        public Rating GetPvpRating()
        {
            return m_Pvp;
        }

        public long GetLastOnline()
        {
            return m_LastOnline;
        }

        /// <summary>
        /// Stores the refresh day in JSON as "updateday" so that, on load, ExpInfo can tell whether
        /// the stored history comes from an earlier day.
        /// </summary>
        public class GuildMemberExpInfo
        {
            private readonly int m_LastUpdateDay;

            private readonly ExpInfo m_ExpInfo;

            public GuildMemberExpInfo(SimpleJSONExt.JSONClass data)
            {
                if (data == null)
                {
                    m_LastUpdateDay = 0;
                    m_ExpInfo = new ExpInfo(null, m_LastUpdateDay);
                }
                else
                {
                    m_LastUpdateDay = data.ContainsKey("updateday") ? data["updateday"].AsInt : 0;

                    m_ExpInfo = new ExpInfo(data, m_LastUpdateDay);
                }

                // Overwrites the loaded day after ExpInfo has used it, so Serialize writes the
                // refresh day that was current at construction.
                m_LastUpdateDay = ServerTime.GetCurrentUTCRefreshDay();
            }

            /// <summary>
            /// Adds updateday to the ExpInfo JSON so the result can be passed back into this
            /// constructor.
            /// </summary>
            public SimpleJSONExt.JSONClass Serialize()
            {
                var info = m_ExpInfo.Serialize();
                info["updateday"].AsInt = m_LastUpdateDay;
                return info;
            }

            public ExpInfo GetExpInfo()
            {
                return m_ExpInfo;
            }

            public class DailyExpInfo
            {
                private int m_Base;
                private int m_Bonus;
                private int m_Day;

                /// <summary>
                /// Null input logs an error and gives zeros with day 0. A missing "day" key falls
                /// back to the current refresh day rather than 0.
                /// </summary>
                public DailyExpInfo(SimpleJSONExt.JSONClass data)
                {
                    if (data == null)
                    {
                        Debug.LogError("DailyExpInfo: data is null");
                    }
                    if (data == null)
                    {
                        m_Base = 0;
                        m_Bonus = 0;
                        m_Day = 0;
                    }
                    else
                    {
                        m_Base = data["base"].AsInt;
                        m_Bonus = data["bonus"].AsInt;
                        m_Day = data.ContainsKey("day") ? data["day"].AsInt : ServerTime.GetCurrentUTCRefreshDay();
                    }
                }

                /// <summary>
                /// The day is set to the current refresh day here.
                /// </summary>
                public DailyExpInfo()
                {
                    m_Base = 0;
                    m_Bonus = 0;
                    m_Day = ServerTime.GetCurrentUTCRefreshDay();
                }

                public int GetBonusExp()
                {
                    return m_Bonus;
                }

                public int GetBaseExp()
                {
                    return m_Base;
                }

                public int GetDay()
                {
                    return m_Day;
                }

                public void AddBaseExp(int exp)
                {
                    m_Base += exp;
                }

                public void AddBonusExp(int exp)
                {
                    m_Bonus += exp;
                }

                public int Sum()
                {
                    return m_Bonus + m_Base;
                }

                /// <summary>
                /// Writes the same three keys the JSON constructor reads.
                /// </summary>
                public SimpleJSONExt.JSONClass Serialize()
                {
                    var data = new SimpleJSONExt.JSONClass()
                    {
                        ["base"] = {AsInt = m_Base},
                        ["bonus"] = {AsInt = m_Bonus},
                        ["day"] = {AsInt = m_Day}
                    };
                    return data;
                }
            }

            /// <summary>
            /// Keeps lifetime base and bonus totals separately from the per-day history. The totals
            /// can fall after a promotion because ExpGained adds the negative amounts produced by
            /// CalcExp.
            /// </summary>
            public class ExpInfo
            {
                private int m_BaseExp;
                private int m_BonusExp;
                private readonly DailyExpInfo[] m_History;

                /// <summary>
                /// When the stored day differs from the current refresh day, the array is one
                /// longer, the stored entries shift up by one, and a fresh entry for today goes at
                /// index 0. Otherwise the entries are copied in place. Example: three stored
                /// entries, stored day 41 and today 42 give four entries, a new one followed by the
                /// three old ones. Without a history key, the history holds only a fresh entry.
                /// </summary>
                public ExpInfo(SimpleJSONExt.JSONClass data, int day)
                {
                    var utcDay = ServerTime.GetCurrentUTCRefreshDay();
                    m_BaseExp = data != null && data.ContainsKey("exp") ? data["exp"].AsInt : 0;
                    m_BonusExp = data != null && data.ContainsKey("bexp") ? data["bexp"].AsInt : 0;
                    if (data != null && data.ContainsKey("history"))
                    {
                        var history = data["history"].AsArray;
                        m_History = new DailyExpInfo[utcDay == day ? history.Count : history.Count + 1];
                        var add = utcDay == day ? 0 : 1;
                        for (int i = 0, s = history.Count; i < s; i++)
                        {
                            m_History[i + add] = new DailyExpInfo(history[i].AsObject);
                        }

                        if (utcDay != day)
                        {
                            m_History[0] = new DailyExpInfo();
                        }
                    }
                    else
                    {
                        m_History = new DailyExpInfo[1];
                        m_History[0] = new DailyExpInfo();
                    }
                }

                public DailyExpInfo[] GetHistory()
                {
                    return m_History;
                }

                public int GetTotalExp()
                {
                    return m_BaseExp + m_BonusExp;
                }

                public int GetBaseExp()
                {
                    return m_BaseExp;
                }

                public int GetBonusExp()
                {
                    return m_BonusExp;
                }

                /// <summary>
                /// Index 0 holds today's entry, as arranged by the constructor.
                /// </summary>
                public DailyExpInfo GetDailyExp()
                {
                    return m_History[0];
                }

                /// <summary>
                /// The totals take Exp and BExp, which CalcExp may have made negative to pay for a
                /// promotion. Today's entry takes the separate history amounts.
                /// </summary>
                public void ExpGained(GainExpResult result)
                {
                    m_BonusExp += result.BExp;
                    m_BaseExp += result.Exp;

                    m_History[0].AddBonusExp(result.HistoryBExp);
                    m_History[0].AddBaseExp(result.HistoryExp);
                }

                /// <summary>
                /// Writes the history in array order, newest first, matching what the constructor
                /// reads back.
                /// </summary>
                public SimpleJSONExt.JSONClass Serialize()
                {
                    var data = new SimpleJSONExt.JSONClass()
                    {
                        ["exp"] = {AsInt = m_BaseExp},
                        ["bexp"] = {AsInt = m_BonusExp}
                    };

                    var array = new SimpleJSONExt.JSONArray();
                    for (int i = 0; i < m_History.Length; i++)
                    {
                        array.Add(m_History[i].Serialize());
                    }

                    data["history"] = array;
                    
                    return data;
                }
            }
        }
    }
}
