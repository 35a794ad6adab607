/*
 * Tracks damage dealt since the task began. The player's lifetime damage total, either for one
 * hero type or for all heroes, is recorded as a baseline at construction. Progress is then the
 * difference from that baseline, capped at Required. The baseline is saved and restored under
 * "startedamount", so a reloaded task keeps counting from its first start.
 */
using System;
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskDamageDealt : TaskGet
    {
        /// <summary>
        /// Baseline damage total. It is set at construction and then replaced by the saved value
        /// when Update runs.
        /// </summary>
        public int StartedAmount { get; protected set; }

        public TaskDamageDealt(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) : base(info, status, playerInfo, subscriber)
        {
            // Needs Info to be a GetDamageDealtTaskInfo and PlayerStatistics to be present,
            // because GetAmount dereferences both.
            StartedAmount = GetAmount(Info as GetDamageDealtTaskInfo);
        }

        /// <summary>
        /// Passes the hero type only when the task is limited to a specific hero; otherwise it
        /// passes a null hero to get the total for all heroes.
        /// </summary>
        private int GetAmount(GetDamageDealtTaskInfo i)
        {
            if (i.WithSpecificHero)
            {
                return PlayerInfo.PlayerStatistics.GetAllDamageDealt(true, true, i.HeroType);
            }
            return PlayerInfo.PlayerStatistics.GetAllDamageDealt(true, true, (string) null);
        }

        public override int GetAmountGotten()
        {
            var pi = PlayerInfo;
            if (pi != null)
            {
                var ps = pi.PlayerStatistics;
                if (ps != null)
                {
                    var curAmount = GetAmount(Info as GetDamageDealtTaskInfo);

                    // Example: baseline 1200, current 1500, Required 200 gives min(300, 200) =
                    // 200.
                    return Math.Min(curAmount - StartedAmount, Info.Required);
                }
            }
            return 0;
        }

        public override void Update(JSONClass data)
        {
            base.Update(data);
            // Replaces the baseline taken in the constructor. A missing key reads as 0, which
            // would count the whole lifetime total.
            StartedAmount = data["startedamount"].AsInt;
        }

        public override JSONClass Serialize()
        {
            var data = base.Serialize();

            data["startedamount"].AsInt = StartedAmount;

            return data;
        }

        public override void ClearInfo()
        {

            base.ClearInfo();
        }
    }
}
