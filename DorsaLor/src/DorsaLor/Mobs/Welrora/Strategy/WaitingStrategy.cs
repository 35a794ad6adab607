/*
 * Base waiting strategy that adds nothing to the inherited per-tick step; WaitingGoblinStrategy
 * falls back to it by name.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingStrategy : Strategy
    {
        public WaitingStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public new static string Name => nameof(WaitingStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
                return true;

            return false;
        }

        /// <summary>
        /// Fighting is allowed by default; subclasses narrow it, for example while their own flag
        /// lies dropped nearby.
        /// </summary>
        protected virtual bool CanSwitchToFight()
        {
            return true;
        }
    }
}
