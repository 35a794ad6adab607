/*
 * Counts planet attack wins toward the task's required amount, either overall or for one hero
 * type. When Total is set the baseline is zero, so wins already recorded before the task existed
 * also count. Progress adds Offset to the gotten amount and caps it at Required, and the baseline
 * is saved and restored as "startedamount".
 */
using System;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;
using DorsaLor;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskWinInPlanetAttack : TaskBase
    {
        // Constructors

        public TaskWinInPlanetAttack(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) :
                base(info, status, playerInfo, subscriber)
        {
            var i = Info as WinInPlanetAttackTaskInfo;

            // For example, a Total task for a player with 7 wins and Required 5 starts at full
            // progress of 5. Otherwise only wins made after creation count.
            if (i.Total == true)
            {
                StartedAmount = 0;
            }
            else
            {
                StartedAmount = i.WithSpecificHero ?
                                PlayerInfo.PlayerStatistics.GetPlanetAttackWin(i.HeroType) :
                                PlayerInfo.PlayerStatistics.GetPlanetAttackWin();
            }
        }

        public int StartedAmount { get; protected set; }

        // Public properties

        public override int Progress
        {
            get
            {
                return Mathf.Min(GetAmountGotten() + Offset, Info.Required);
            }
        }

        public int GetAmountGotten()
        {
            var amount = 0;

            if (PlayerInfo != null && PlayerInfo.PlayerStatistics != null)
            {
                var i = Info as WinInPlanetAttackTaskInfo;
                // This must use the same hero filter as the constructor, so that the baseline and
                // the current value are comparable.
                var amoutGotten = i.WithSpecificHero ? PlayerInfo.PlayerStatistics.GetPlanetAttackWin(i.HeroType) :
                                                       PlayerInfo.PlayerStatistics.GetPlanetAttackWin();
                amount = Math.Min(amoutGotten - StartedAmount, Info.Required);
            }

            return amount;
        }

        public override void Update(JSONClass data)
        {
            base.Update(data);
            // The saved baseline replaces whatever the constructor computed.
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
