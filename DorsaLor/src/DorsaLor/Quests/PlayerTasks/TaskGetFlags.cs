/*
 * Tracks arena flag captures made after the task was created. The constructor stores the player's
 * current capture count in StartedAmount, and GetAmountGotten reports how far the count has grown
 * since then, capped at the required amount. Serialize and Update save and restore that baseline
 * under "startedamount", so after a reload progress is still measured from the original starting
 * point.
 */
using System;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;
using DorsaLor;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskGetFlags : TaskGet
    {
        // Constructors

        public TaskGetFlags(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) :
                base(info, status, playerInfo, subscriber)
        {
            StartedAmount = PlayerInfo.PlayerStatistics.GetArenaFlagCaptured(null);
        }

        public int StartedAmount { get; protected set; }

        // Public methods

        public override int GetAmountGotten()
        {
            var amount = 0;

            if (PlayerInfo != null && PlayerInfo.PlayerStatistics != null)
            {
                var amoutGotten = PlayerInfo.PlayerStatistics.GetArenaFlagCaptured(null);
                // For example, a baseline of 10 and a current count of 13 with Required 5 gives
                // min(3, 5) = 3.
                amount = Math.Min(amoutGotten - StartedAmount, Info.Required);
            }

            return amount;
        }

        public override void Update(JSONClass data)
        {
            base.Update(data);
            StartedAmount = data["startedamount"].AsInt;
        }

        public override JSONClass Serialize()
        {
            var node = base.Serialize();
            node["startedamount"].AsInt = StartedAmount;
            return node;
        }
    }
}
