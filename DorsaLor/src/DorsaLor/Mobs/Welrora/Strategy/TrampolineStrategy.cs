/*
 * Walks the bot to a trampoline's take-off position and ends the strategy once the walk is done or
 * the bot has landed. SetTarget sets the point target and ticks the sensor once. FixedUpdate
 * advances the movement until one of the end conditions holds. It then resets the sensor and hands
 * control back through m_Logic.SwitchStrategy(true). There is no timeout of its own, because
 * MAX_TIME is never assigned here.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class TrampolineStrategy : Strategy
    {
        public static string Name { get { return typeof(TrampolineStrategy).Name; } }

        public TrampolineStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            Vector3 pos = GetBot().GetMyLocalPosition();

            ArenaTrampoline tramp = GetTarget() as ArenaTrampoline;

            if (tramp != null)
            {
                // Done when the walk to the pad finishes or the bot is within 0.5 of the landing
                // point. The bot then returns to its previous strategy.
                if (GetMoveSensor().MovementCompleted(true, 1f) || Vector3.Distance(pos, tramp.GetToPosition()) <= 0.5f)
                {
                    GetMoveSensor().Reset();
                    // After a normal finish FixedUpdate returns false. The missing-target branch
                    // below returns true instead.
                    m_Logic.SwitchStrategy(true);
                }
                else
                {
                    GetMoveSensor().FixedUpdateObject(delta);
                }
            }
            else
            {
                // With no trampoline target there is nothing to walk to, so the strategy gives up
                // at once.
                GetMoveSensor().Reset();
                m_Logic.SwitchStrategy(true);

                return true;
            }

            return false;
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);

            // Any non-null target that is not an ArenaTrampoline throws InvalidCastException at
            // the cast below.
            if (GetTarget() != null)
            {
                // Target must be an ArenaTrampoline. The bot walks to the pad's from-position.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(((ArenaTrampoline)GetTarget()).GetFromPosition())).FixedUpdateObject(0);
            }
        }

        public override string GetName()
        {
            return Name;
        }
    }
}
