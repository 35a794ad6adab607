/*
 * Chases the enemy flag after it has left its base. The target is a CapturingTarget wrapping an
 * ArenaFlag, and SetTarget aims at the capturing target's position. Each tick steps toward the
 * flag. It re-aims at the flag's current position whenever a move finishes or every three seconds,
 * and it returns to waiting once the flag is on base again.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class TakeAwayFlagStrategy : Strategy
    {
        public static string Name { get { return typeof(TakeAwayFlagStrategy).Name; } }

        /// <summary>
        /// Seconds between forced re-aims at the flag, counted in m_FromMoving.
        /// </summary>
        private const float MOVING_RESET_TIME = 3f;

        protected float m_FromMoving;

        public TakeAwayFlagStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            m_FromMoving += delta;

            // The target must be a CapturingTarget whose inner target is an ArenaFlag.
            ArenaFlag eFlag = (GetTarget() as CapturingTarget).GetTarget() as ArenaFlag;
            switch (eFlag.m_FlagState)
            {
                case ArenaFlag.FlagState.OnBase:
                    SwitchStrategy(WaitingStrategy.Name);
                    return true;
                case ArenaFlag.FlagState.Taken:
                case ArenaFlag.FlagState.Dropped:
                    if (!GetMoveSensor().MovementCompleted(true, 1f))
                    {
                        GetMoveSensor().FixedUpdateObject(delta);
                    }
                    else
                    {
                        GetMoveSensor().Reset();
                        GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(eFlag.GetLocalPosition())).FixedUpdateObject(delta);
                    }
                    break;
            }

            // The periodic re-aim only sets the new point; stepping toward it resumes on the next
            // tick. At a 0.02 s step this fires about every 150 ticks.
            if (m_FromMoving >= MOVING_RESET_TIME)
            {
                m_FromMoving = 0f;

                GetMoveSensor().Reset();
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(eFlag.GetLocalPosition()));
            }

            return false;
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            GetMoveSensor().Reset();
            GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget((target as CapturingTarget).GetLocalPosition()));
        }

        public override string GetName()
        {
            return Name;
        }
    }
}
