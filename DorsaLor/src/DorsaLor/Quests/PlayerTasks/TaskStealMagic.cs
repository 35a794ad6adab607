/*
 * Measures magic stolen since the task was created, either by one hero type or in total. The
 * constructor stores a baseline from the same GetAmount used later. GetAmountGotten returns the
 * current value minus that baseline, capped at Required, and the baseline is saved and restored as
 * "startedamount".
 */
using System;
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskStealMagic : TaskGet
    {
        // Constructors

        public TaskStealMagic(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) :
                base(info, status, playerInfo, subscriber)
        {
            // Info must be a StealMagicTaskInfo, because GetAmount reads its fields without a null
            // check.
            StartedAmount = GetAmount(info as StealMagicTaskInfo);
        }

        public int StartedAmount { get; protected set; }

        // Private methods

        private int GetAmount(StealMagicTaskInfo i)
        {
            return i.WithSpecificHero ? PlayerInfo.PlayerStatistics.GetStolenMagic(i.HeroType) :
                   PlayerInfo.PlayerStatistics.GetStolenMagic();
        }

        // Public methods

        public override int GetAmountGotten()
        {
            var amount = 0;

            if (PlayerInfo != null && PlayerInfo.PlayerStatistics != null)
            {
                var amoutGotten = GetAmount(Info as StealMagicTaskInfo);
                // For example, a baseline of 200 and a current value of 260 with Required 50 gives
                // min(60, 50) = 50.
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

        public override void ClearInfo()
        {
            base.ClearInfo();
        }
    }
}
