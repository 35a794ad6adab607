/*
 * Counts chests gained since the task began. The player's chest total is recorded as a baseline at
 * construction and restored from "startedamount" on Update. Progress is the current total minus
 * that baseline, capped at Required.
 */
using System;
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskGetChests : TaskGet
    {
        public int StartedAmount { get; protected set; }

        public TaskGetChests(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) : base(info, status, playerInfo, subscriber)
        {
            // Needs PlayerStatistics to be present when the task is built. GetAmountGotten, by
            // contrast, checks it for null.
            StartedAmount = PlayerInfo.PlayerStatistics.GetChestsGotten();
        }

        public override int GetAmountGotten()
        {
            var pi = PlayerInfo;
            if (pi != null)
            {
                var ps = pi.PlayerStatistics;
                if (ps != null)
                {
                    // Example: baseline 10, current 13, Required 5 gives min(3, 5) = 3.
                    var curAmount = ps.GetChestsGotten();

                    return Math.Min(curAmount - StartedAmount, Info.Required);
                }
            }
            // With no player or statistics the task reports 0 gotten.
            return 0;
        }

        public override void Update(JSONClass data)
        {
            base.Update(data);
            // Overwrites the constructor's baseline with the saved one; a missing key reads as 0.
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
