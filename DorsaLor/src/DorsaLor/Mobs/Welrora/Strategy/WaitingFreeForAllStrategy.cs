/*
 * Free-for-all decision step. After the shared waiting step, a visible enemy is engaged half the
 * time, choosing the nearest and preferring players; otherwise the bot switches to random
 * movement. Both branches return false after switching. Fighting is blocked while the vision
 * sensor reports the bot's flag dropped beside it.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingFreeForAllStrategy : WaitingStrategy
    {
        public WaitingFreeForAllStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public new static string Name => nameof(WaitingFreeForAllStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
                return true;

            var haveEnemy = GetVisionSensor().HasVisibleEnemy();
            var rnd = Random.Range(0, 2);
            if (haveEnemy && rnd == 1)
            {
                SwitchStrategy(FightStrategy.Name)
                    .SetTarget(GetVisionSensor().GetNearestEnemyPrioritizePlayers());
            }
            else
            {
                // Also taken whenever no enemy is visible, so every tick that gets past the base
                // step leaves this strategy.
                SwitchStrategy(RandomGPMoveStrategy.Name);
            }

            return false;
        }
        protected override bool CanSwitchToFight()
        {
            return base.CanSwitchToFight()  && !IsMyFlagDroppedBeside();
        }
        public bool IsMyFlagDroppedBeside()
        {
            return GetVisionSensor().IsMyFlagDroppedBeside();
        }
    }
}
