/*
 * Holds the bot around a territory flag. Each tick it sets a ring target inside the flag's sphere
 * collider and steps toward it. It returns to waiting when there is no flag target, or when the
 * protect time has run out with no enemy in sight.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class ProtectPointStrategy : Strategy
    {
        public static string Name { get { return typeof(ProtectPointStrategy).Name; } }

        private float MAX_PROTECT_TIME = 5f;

        public ProtectPointStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
            // This overrides the base MAX_TIME, so IsOvertime turns true 5 s after Start.
            MAX_TIME = MAX_PROTECT_TIME;
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            TerritoryFlag flag = GetTarget() as TerritoryFlag;

            if (flag != null)
            {
                // While an enemy is visible, the bot stays past the time limit.
                if (!GetVisionSensor().HasVisibleEnemy() && IsOvertime())
                {
                    SwitchStrategy(WaitingStrategy.Name);
                    return false;
                }

                // The ring spans 20% to 70% of the collider radius; with radius 10 the bot keeps 2
                // to 7 units from the flag. A new BagelTarget is set on every tick.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget(flag.GetLocalPosition(), flag.GetComponent<SphereCollider>().radius * 0.2f, flag.GetComponent<SphereCollider>().radius * 0.7f)).FixedUpdateObject(delta);
            }
            else
            {
                SwitchStrategy(WaitingStrategy.Name);

                return false;
            }

            return true;
        }

        public override string GetName()
        {
            return Name;
        }
    }
}
