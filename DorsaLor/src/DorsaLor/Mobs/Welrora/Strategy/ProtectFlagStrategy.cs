/*
 * Guards the enemy flag's surroundings while that flag is taken and the bot's own flag is still at
 * base. The arena logic must be a CaptureLogic, because it is cast directly. Each tick may end
 * early while an enemy is visible. Otherwise the bot re-aims at its own flag every two seconds and
 * then branches on the enemy flag state. When the enemy flag is at base or dropped, or the bot's
 * own flag is dropped or taken, the bot goes back to waiting. Otherwise it keeps moving and, once
 * a move ends, takes up a ring around the enemy flag.
 */
using System;
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class ProtectFlagStrategy : Strategy
    {
        public static string Name { get { return typeof(ProtectFlagStrategy).Name; } }

        /// <summary>
        /// Seconds between forced re-aims at the bot's own flag, counted in m_CurrentPointTime.
        /// </summary>
        private const float RESET_TIME = 2f;

        /// <summary>
        /// Inner and outer radii of the ring (BagelTarget) around the flag inside which the bot
        /// takes position.
        /// </summary>
        private const float PROTECT_FROM_RARIUS = 1.5f;
        private const float PROTECT_TO_RARIUS = 5f;

        private float m_CurrentPointTime;

        public ProtectFlagStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
            this.m_CurrentPointTime = 0f;
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            if (GetVisionSensor().HasVisibleEnemy())
            {
                // Integer Range excludes its upper bound, so rnd is 0 to 3. The tick therefore
                // ends here in three of four cases while an enemy is in sight.
                int rnd = UnityEngine.Random.Range(0, 4);

                if (rnd < 3)
                {
                    return true;
                }
            }

            // The timer only advances on ticks that get this far, so ticks cut short by a visible
            // enemy don't count toward RESET_TIME.
            m_CurrentPointTime += delta;
            CaptureLogic logic = (CaptureLogic)m_Logic;

            ArenaFlag eFlag = logic.EnemyFlag.GetTarget() as ArenaFlag;
            ArenaFlag myFlag = logic.MyFlag.GetTarget() as ArenaFlag;

            if (m_CurrentPointTime >= RESET_TIME)
            {
                m_CurrentPointTime = 0f;

                GetMoveSensor().Reset();
                // This only sets the pending target. Stepping toward it happens in the Taken
                // branch below.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(myFlag.GetLocalPosition()));
            }

            switch (eFlag.m_FlagState)
            {
                case ArenaFlag.FlagState.OnBase:
                case ArenaFlag.FlagState.Dropped:
                    SwitchStrategy(WaitingStrategy.Name);
                    return false;
                case ArenaFlag.FlagState.Taken:
                    if (myFlag.m_FlagState == ArenaFlag.FlagState.Dropped || myFlag.m_FlagState == ArenaFlag.FlagState.Taken)
                    {
                        SwitchStrategy(WaitingStrategy.Name);
                        return true;
                    }
                    // Until the current move finishes the sensor keeps stepping. After that, a
                    // fresh ring around the enemy flag's current position replaces it.
                    if (! GetMoveSensor().MovementCompleted(false, 1f))
                    {
                        GetMoveSensor().FixedUpdateObject(delta);
                    }
                    else
                    {
                        GetMoveSensor().Reset();
                        GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget(eFlag.GetLocalPosition(), PROTECT_FROM_RARIUS, PROTECT_TO_RARIUS)).FixedUpdateObject(delta);
                    }
                    break;
            }

            return false;
        }
        
        public override void SetTarget(object target)
        {
            base.SetTarget(target);

            if (GetTarget() != null)
            {
                GetMoveSensor().Reset();
                // The ring is centred on the given CapturingTarget's position and replaces any
                // earlier move.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget((target as CapturingTarget).GetLocalPosition(), PROTECT_FROM_RARIUS, PROTECT_TO_RARIUS)).FixedUpdateObject(0);
            }
        }

        public override string GetName()
        {
            return Name;
        }
    }
}
