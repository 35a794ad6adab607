/*
 * Idle behaviour for a base mob. After the shared waiting step, it looks for a visible enemy and
 * either hands off to FollowPlayerStrategy to close the gap or halts movement when it is already
 * close enough. It also refuses to switch to fighting while the vision sensor reports its own flag
 * dropped beside it.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingBaseMobStrategy : WaitingStrategy
    {
        public WaitingBaseMobStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public new static string Name => nameof(WaitingBaseMobStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
                return true;

            var haveEnemyToRightDistance = GetVisionSensor().HasVisibleEnemy();
            if (haveEnemyToRightDistance)
            {
                var enemy = GetVisionSensor().GetNearestEnemy(true);
                float myDist = GetBot().GetComfortableDistanceFromTarget();
                void AssaultEnemy()
                {
                    SwitchStrategy(FollowPlayerStrategy.Name).SetTarget(enemy);
                }

                var distToEnemy = Vector3.Distance(GetBot().GetMyLocalPosition(), enemy.GetLocalPosition());
                // Compares against the bot's comfortable range. With a range of 6, an enemy at 10
                // triggers the follow switch, while one at 4 stops the bot in place and ends the
                // tick with true.
                if (distToEnemy > myDist)
                    AssaultEnemy();
                else
                {
                    GetMoveSensor().Reset();
                    return true;
                }
            }

            return false;
        }
        protected override bool CanSwitchToFight()
        {
            return base.CanSwitchToFight() && !IsMyFlagDroppedBeside();
        }
        public bool IsMyFlagDroppedBeside()
        {
            return GetVisionSensor().IsMyFlagDroppedBeside();
        }
    }
}
