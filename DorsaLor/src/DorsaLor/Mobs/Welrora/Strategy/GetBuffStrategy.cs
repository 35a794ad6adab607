/*
 * Moves the bot toward a map buff that has been set as its target. SetTarget points the move
 * sensor at the buff's position. Each fixed tick then does one of three things. It keeps stepping
 * toward the buff, or it hands control to the waiting strategy when the buff is too far away. If
 * the buff is disabled, inactive or a health buff wanted by a weaker ally, it returns to the
 * previous strategy.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class GetBuffStrategy : Strategy
    {
        public static string Name { get { return typeof(GetBuffStrategy).Name; } }

        /// <summary>
        /// This is compared against a squared distance, so the real cutoff radius is about 8.76
        /// units (the square root of 76.8).
        /// </summary>
        private const float MAX_APPROACH_SQR_DISTANCE = 76.8f;

        public GetBuffStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            MapBuff buff = GetTarget() as MapBuff;

            if (buff != null)
            {
                // A health buff is also abandoned when the vision sensor reports a visible ally
                // with lower health.
                if ( !buff.Enabled || !buff.IsObjectActive() || (buff.GetBuffType() == BuffType.BuffAddHP && GetVisionSensor().HasVisibleAlliesBesideWithLowerHealth())) 
                 {
                    GetMoveSensor().Reset();
                    // Passing true asks the arena logic to go back to the previous strategy rather
                    // than to a named one.
                    m_Logic.SwitchStrategy(true);

                    return false;
                }

                // The squared distance avoids a square root, so it must only be compared with
                // squared constants.
                float dist = (GetBot().GetMyLocalPosition() - buff.GetLocalPosition()).sqrMagnitude;

                if (dist > MAX_APPROACH_SQR_DISTANCE)
                {
                    GetMoveSensor().Reset();
                    SwitchStrategy(WaitingStrategy.Name);
                }
                else
                {
                    GetMoveSensor().FixedUpdateObject(delta);
                }
            }
            else
            {
                GetMoveSensor().Reset();
                m_Logic.SwitchStrategy(true);

                return false;
            }

            return true;
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);

            if (GetTarget() != null)
            {
                // A zero-delta update runs right after the point target is set.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(((MapBuff)GetTarget()).GetLocalPosition())).FixedUpdateObject(0);
            }
        }

        public override string GetName()
        {
            return Name;
        }
    }
}
