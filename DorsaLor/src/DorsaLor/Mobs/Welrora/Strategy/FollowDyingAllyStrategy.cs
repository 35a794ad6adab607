/*
 * Leads the bot to a dead ally and queues a resurrection once the ally is within spell radius. The
 * target must be a GamePlayer that is dead but not fully dead. The resurrection spell must exist
 * and be ready, and SpellLogic must allow a cast. Any failed check resets movement and switches to
 * waiting, except a blocked cast, which only waits. A 5-second timer, zeroed only when a
 * resurrection is queued, also sends the bot back to waiting if it has not reached the ally.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class FollowDyingAllyStrategy : Strategy
    {
        public FollowDyingAllyStrategy(ArenaLogic.ArenaLogic logic)
            : base(logic)
        {
        }

        /// <summary>
        /// Counts only steps that pass the base check, because it advances after base.FixedUpdate
        /// returns false.
        /// </summary>
        private float m_FromLastRefresh;
        private static float REFRESH_TIME = 5f;

        public static string Name => typeof (FollowDyingAllyStrategy).Name;

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            m_FromLastRefresh += delta;
            //запущены проверки на бая + на состояние спелла. это чтобы меньше делать проверок на дистанцию до союзника
            var target = GetTarget() as GamePlayer;
            if (target == null)
            {
                ResetAndChangeStrategy();
                return true;
            }
            // Leaves when the ally is alive again or has fully died.
            if (!target.IsDead() || target.IsDeadFully())
            {
                ResetAndChangeStrategy();
                return true;
            }
            //если спелл в кд!
            var logic = GetSpellLogic();
            // Returns before NeedRefreshPos, so time spent blocked still counts toward the 5
            // seconds but cannot trigger the switch.
            if (!logic.CanCast())
            {
                return true;
            }
            if (NeedRefreshPos())
            {
                ResetAndChangeStrategy();
                return true;
            }

            var spell = logic.GetSpell(SpellType.Resurrection) as SpellResurrection;
            if (spell == null)
            {
                ResetAndChangeStrategy();
                return true;
            }
            if (!spell.IsSpellReady())
            {
                ResetAndChangeStrategy();
                return true;
            }
            // Squared distance against the squared radius; strictly inside counts.
            if ((target.GetLocalPosition() - GetBot().GetMyLocalPosition()).sqrMagnitude < spell.GetRadiusSqr())
            {
                m_FromLastRefresh = 0;
                var meta = new System.Collections.Generic.Dictionary<string, object>();
                // The key SpellLogic reads for the resurrection target.
                meta.Add("ally", target);
                logic.AddSpell(spell, meta);
                // Stops movement so the bot stands still for the cast.
                GetMoveSensor().Reset();
            }
            else
            {
                GetMoveSensor().FixedUpdateObject(delta);
            }

            return false;
        }

        private void ResetAndChangeStrategy()
        {
            m_FromLastRefresh = 0;
            GetMoveSensor().Reset();
            SwitchStrategy(WaitingStrategy.Name);
        }

        private bool NeedRefreshPos()
        {
            return m_FromLastRefresh >= REFRESH_TIME;
        }

        public override void Start()
        {
            base.Start();
            SetMovementTarget();
        }

        public override void Resume()
        {
            base.Resume();
            SetMovementTarget();
        }

        private void SetMovementTarget()
        {
            var target = GetTarget() as BaseObject;
            if (target != null)
            {
                // Goal is a sphere of radius 3 around the ally's position at the moment the target
                // is set; it does not follow later movement.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.SphereTarget(target.GetLocalPosition(), 3f))
                    .FixedUpdateObject(0);
            }
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            SetMovementTarget();
        }
    }
}
