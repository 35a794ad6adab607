/*
 * Counts arena wins since the task was created, with optional conditions on hero type and on
 * flawless and deathless wins. The constructor records a baseline through GetAmount, and
 * GetAmountGotten subtracts it from the current value. Progress then adds the base class Offset
 * and caps the result at Required. The baseline is saved and restored as "startedamount", so after
 * a reload progress continues from the original starting point.
 */
using System;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;
using DorsaLor;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskWinInArena : TaskBase
    {
        // Constructors

        public TaskWinInArena(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) :
                base(info, status, playerInfo, subscriber)
        {
            var i = Info as WinInArenaTaskInfo;
            StartedAmount = GetAmount(i);
        }

        public int StartedAmount { get; protected set; }

        // Private methods

        private int GetAmount(WinInArenaTaskInfo i)
        {
            // Three flags select one of eight statistics. WithSpecificHero chooses the hero-typed
            // overloads, and Flawless and Deathless together choose flawless-deathless, flawless,
            // deathless or plain wins.
            return i.WithSpecificHero ?
                   (i.Flawless ? (i.Deathless ? PlayerInfo.PlayerStatistics.GetArenaFlawlessDeathlessWins(i.HeroType) :
                   PlayerInfo.PlayerStatistics.GetArenaFlawlessWins(i.HeroType)) :
                   (i.Deathless ? PlayerInfo.PlayerStatistics.GetArenaDeathlessWins(i.HeroType) :
                   PlayerInfo.PlayerStatistics.GetArenaWins(i.HeroType))) :
                   (i.Flawless? (i.Deathless ? PlayerInfo.PlayerStatistics.GetArenaFlawlessDeathlessWins() :
                   PlayerInfo.PlayerStatistics.GetArenaFlawlessWins()) :
                   (i.Deathless ? PlayerInfo.PlayerStatistics.GetArenaDeathlessWins() :
                   PlayerInfo.PlayerStatistics.GetArenaWins()));
        }

        // Public properties

        public override void Init()
        {
            base.Init();
        }

        public override int Progress
        {
            get
            {
                // The value is capped twice: GetAmountGotten already limits it to Required, and
                // the sum with Offset is limited again. For example, 3 gotten plus an Offset of 2
                // with Required 4 gives 4.
                return Mathf.Min(GetAmountGotten() + Offset, Info.Required);
            }
        }

        public int GetAmountGotten()
        {
            var amount = 0;

            if (PlayerInfo != null && PlayerInfo.PlayerStatistics != null)
            {
                var i = Info as WinInArenaTaskInfo;
                var amoutGotten = GetAmount(i);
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
