/*
 * Patrols a ring around a capturing point for a limited time. SetTarget and Resume aim the move
 * sensor at a ring between 10% and 50% of the point's radius. Each tick re-issues that ring once
 * the last move is done. After MAX_TIME the strategy leaves for waiting unless an enemy is
 * visible. Subclasses add their own exit test through ShouldReset, which is checked before
 * anything else.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class ProtectStrategy : Strategy
    {
        public static string Name { get { return typeof(ProtectStrategy).Name; } }

        private float MAX_PROTECT_TIME = 5f;

        public ProtectStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
            // This sets the base time limit used by IsOvertime to 5 s.
            MAX_TIME = MAX_PROTECT_TIME;
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            // ShouldReset is false in the base class; subclasses such as the train variant
            // override it.
            if (ShouldReset())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            CapturingTarget target = GetTarget() as CapturingTarget;

            if (target != null)
            {
                // Past the time limit the bot only stays while an enemy is visible. It then gets
                // one move step here and none from the else-if below, so it still steps once per
                // tick.
                if (IsOvertime())
                {
                    if (!GetVisionSensor().HasVisibleEnemy())
                    {
                        SwitchStrategy(WaitingStrategy.Name);
                        return true;
                    }
                    GetMoveSensor().FixedUpdateObject(delta);
                }
                if (GetMoveSensor().MovementCompleted(true, 1f))
                {
                    // For a point of radius 8 the ring runs from 0.8 to 4 units from the centre.
                    GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget(target.GetCapturingPointCenter(), target.GetCapturingPointRadius() * 0.1f, target.GetCapturingPointRadius() * 0.5f)).FixedUpdateObject(0);
                }
                else if (!IsOvertime())
                {
                    GetMoveSensor().FixedUpdateObject(delta);
                }
            }
            else
            {
                SwitchStrategy(WaitingStrategy.Name);

                return true;
            }

            return false;
        }

        public override string GetName()
        {
            return Name;
        }

        public override void Resume()
        {
            base.Resume();

            CapturingTarget target = GetTarget() as CapturingTarget;

            if (target != null)
            {
                // This is the same ring as in FixedUpdate but with the extra true argument, which
                // SetTarget also passes.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget(target.GetCapturingPointCenter(), target.GetCapturingPointRadius() * 0.1f, target.GetCapturingPointRadius() * 0.5f, true)).FixedUpdateObject(0);
            }
           
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);

            CapturingTarget capturing = GetTarget() as CapturingTarget;
            if (capturing != null)
            {
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget(capturing.GetCapturingPointCenter(), capturing.GetCapturingPointRadius() * 0.1f, capturing.GetCapturingPointRadius() * 0.5f, true)).FixedUpdateObject(0);
            }
        }
    }
}
