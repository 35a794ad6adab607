/*
 * Keeps the timing state of a scroll task quest: when it was last stamped, the time left before it
 * is ready, and the resets used on the current refresh day. Completion, reward collection, SpeedUp
 * and incoming JSON set LastUpdated, and TimeLeft and NeedReset measure from it. Update and
 * Serialize round-trip the same keys.
 */
using SimpleJSONExt;
using DorsaLor.Info;

namespace DorsaLor.Quests.Info.ScrollTask
{
    public class ScrollQuestBase : QuestBase
    {
        /// <summary>
        /// Seconds in a day; NeedReset compares the elapsed server time with it.
        /// </summary>
        private static int RESET_TIME = 60 * 60 * 24; // day

        public long LastUpdated { get; private set; }

        public int LastResetDay { get; private set; }

        public int TodayResets { get; private set; }

        public ScrollQuestBase(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber) : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// Backdates LastUpdated by the group's Time plus one hour. With Time 4 and no reduction,
        /// TimeLeft becomes 14400 - 18000 = -3600.
        /// </summary>
        public void SpeedUp()
        {
            LastUpdated = ServerTime.GetServerTime() - (((ScrollTaskCommonInfo)QuestInfo).Group.Time + 1) * 60 * 60;
        }

        /// <summary>
        /// Time in hours, less the guild reduction, is converted to seconds, then the seconds since
        /// LastUpdated are subtracted. Time 8, reduction 2 and 3600 elapsed give 21600 - 3600 =
        /// 18000.
        /// </summary>
        public int TimeLeft
        {
            get { return (int)((((ScrollTaskCommonInfo)QuestInfo).Group.Time - GetSummaryReductionTime()) * 60 * 60 - (ServerTime.GetServerTime() - LastUpdated)); }
        }

        /// <summary>
        /// Zero without a guild. Otherwise it is the guild's summed bonus for its level and this
        /// task's group, which TimeLeft counts as hours.
        /// </summary>
        private int GetSummaryReductionTime()
        {
            if (PlayerInfo.Guild == null)
            {
                return 0;
            }

            return CommonParameters.GetGuildsInfo().GetBonusesInfo().GetSummaryBonus(CommonParameters.GuildsInfo.GuildBonusesInfo.GuildBonusInfo.GuildBonus.ScrollTaskTimeLeft, PlayerInfo.Guild.GetLevel(), ((ScrollTaskCommonInfo)QuestInfo).Group.Group);
        }

        public bool NeedReset()
        {
            return ServerTime.GetServerTime() - LastUpdated >= RESET_TIME;
        }

        public override bool CheckAutoComplete()
        {
            bool result = base.CheckAutoComplete();
            if (result)
            {
                return true;
            }

            // A quest that is in progress and has no tasks completes itself.
            if (Tasks.Count == 0 && Status == QuestStatus.InProgress)
            {
                QuestCompleted();
                return true;
            }
            return false;
        }

        public override void QuestCompleted()
        {
            LastUpdated = ServerTime.GetServerTime();
            base.QuestCompleted();
        }

        public override void RewardTaken(long time)
        {
            LastUpdated = time;
            base.RewardTaken(time);
        }

        public override QuestBase Update(JSONClass data)
        {
            base.Update(data);

            // With neither key, LastUpdated keeps its old value.
            if (data.ContainsKey("update"))
            {
                LastUpdated = data["update"].AsLong;
            }
            else if (data.ContainsKey("t"))
            {
                LastUpdated = data["t"].AsLong;
            }

            LastResetDay = data.ContainsKey("lrday") ? data["lrday"].AsInt : 0;

            var currentDay = ServerTime.GetCurrentUTCRefreshDay();
            // A stored day of 100 and a current day of 101 give LastResetDay 101 and TodayResets
            // 0.
            if (currentDay != LastResetDay)
            {
                LastResetDay = currentDay;
                TodayResets = 0;
            }
            else
            {
                TodayResets = data.ContainsKey("resets") ? data["resets"].AsInt : 0;
            }
            
            return this;
        }

        public bool CanReset()
        {
            // With a cap of 3, counts 0 to 2 allow a reset and 3 does not.
            return TodayResets < CommonParameters.GetQuestsInfo().GetTasksInfo().GetMaxResetsPerDayPerTask();
        }

        public void SetResetsInfo(int day, int attempts)
        {
            TodayResets = attempts;
            LastResetDay = day;
        }

        public override JSONClass Serialize()
        {
            var result = base.Serialize();
            result["update"].AsLong = LastUpdated;
            result["lrday"].AsInt = LastResetDay;
            result["resets"].AsInt = TodayResets;
            return result;
        }
    }
}
