/*
 * Counts PvP kills made since the task was created, optionally filtered by the player's hero type,
 * the enemy's hero type, or both. The constructor and GetAmountGotten call the same GetAmount
 * selector, so the baseline and each later reading use one filter. The baseline is saved and
 * restored as "startedamount" through Serialize and Update.
 */
using System;
using SimpleJSONExt;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskGetKills : TaskGet
    {
        // Constructors

        public TaskGetKills(BaseTaskInfo info, TaskStatus status, DorsaLor.Info.PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) :
                base(info, status, playerInfo, subscriber)
        {
            StartedAmount = GetAmount(Info as GetKillsTaskInfo);
        }

        public int StartedAmount { get; protected set; }

        // Private methods

        private int GetAmount(GetKillsTaskInfo i)
        {
            // There are four cases. Both filters use the two-argument GetTotalPVPKills, the own
            // hero alone uses GetTotalPVPKillsByHero, the enemy alone uses the one-argument
            // GetTotalPVPKills, and no filter uses the overall total.
            return i.WithSpecificHero ?
                   i.WithSpecificEnemyHero ?
                   PlayerInfo.PlayerStatistics.GetTotalPVPKills(i.HeroType, i.EnemyHeroType) :
                   PlayerInfo.PlayerStatistics.GetTotalPVPKillsByHero(i.HeroType) :
                   i.WithSpecificEnemyHero ?
                   PlayerInfo.PlayerStatistics.GetTotalPVPKills(i.EnemyHeroType) :
                   PlayerInfo.PlayerStatistics.GetTotalPVPKills();
        }

        // Public methods

        public override int GetAmountGotten()
        {
            var amount = 0;

            if (PlayerInfo != null && PlayerInfo.PlayerStatistics != null)
            {
                var amountGotten = GetAmount(Info as GetKillsTaskInfo);
                // For example, a baseline of 3 and a current count of 8 with Required 4 gives
                // min(5, 4) = 4.
                amount = Math.Min(amountGotten - StartedAmount, Info.Required);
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
