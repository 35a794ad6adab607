/*
 * Follows a target object until the bot is within its comfortable distance of it. The move target
 * is a sphere of radius 3 around the target's position. It is set on Start, Resume and SetTarget,
 * and refreshed every three seconds or whenever the last move finishes. The bot returns to waiting
 * when the target is missing or dead, or once it is close enough.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class TutorialFollowPlayerStrategy : Strategy
    {
        /// <summary>
        /// Seconds between forced refreshes of the sphere target, counted in m_FromLastRefresh.
        /// </summary>
        private static float REFRESH_TIME = 3f;

        public static string Name { get { return typeof(TutorialFollowPlayerStrategy).Name; } }

        float m_FromLastRefresh;

        public TutorialFollowPlayerStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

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

            BaseObject target = GetTarget() as BaseObject;
            // A dead target, or one that isn't a BaseObject, ends following right away.
            if (target == null || target.IsDead())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            // Refreshing rebuilds the sphere from the target's current position. A finished move
            // also clears the refresh timer.
            if (NeedRefreshPos() || GetMoveSensor().MovementCompleted(true, 1f))
            {
                m_FromLastRefresh = 0f;
                SetMovementTarget();
            }

            // This runs after the refresh, so when the bot is close enough the new target is
            // dropped by the reset in the same tick.
            var distance = GetBot().GetComfortableDistanceFromTarget();
            if (Vector3.Distance(GetBot().GetMyLocalPosition(), target.GetLocalPosition()) <= distance)
            {
                GetMoveSensor().Reset();
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            GetMoveSensor().FixedUpdateObject(delta);

            return false;
        }

        private bool NeedRefreshPos()
        {
            return this.m_FromLastRefresh >= REFRESH_TIME;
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
            BaseObject target = GetTarget() as BaseObject;

            if (target != null)
            {
                // The sphere is built from the target's position at call time and stays fixed
                // until the next refresh.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.SphereTarget(target.GetLocalPosition(), 3f)).FixedUpdateObject(0);
            }
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);

            SetMovementTarget();
        }
    }
}
