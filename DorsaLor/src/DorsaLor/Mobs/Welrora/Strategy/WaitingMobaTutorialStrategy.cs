/*
 * Tutorial MOBA decision step. After the shared waiting step, it sends the bot to walk around the
 * nearest visible tower reported by MobaLogic. With no visible tower, it returns false and makes
 * no switch.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingMobaTutorialStrategy : WaitingStrategy
    {
        public WaitingMobaTutorialStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public new static string Name => nameof(WaitingMobaStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
                return true;

            var enemyTower = GetNearestVisibleTower();
            if (enemyTower == null)
            {
                return false;
            }

            SwitchStrategy(WalkingAroundBuildingStrategy.Name).SetTarget(enemyTower);

            return true;
        }

        /// <summary>
        /// Requires m_Logic to be a MobaLogic; the cast throws otherwise.
        /// </summary>
        private MOBA_Tower GetNearestVisibleTower()
        {
            return ((MobaLogic) m_Logic).GetNearestVisibleTower();
        }
    }
}
