/*
 * Steers the bot away from a tower by heading for the capture point whose centre lies farthest
 * from it, and stops fleeing once time runs out, the tower is gone or dead, or the bot is out of
 * its attack radius. Start, Resume and SetTarget all recompute the destination through
 * SetMovementTarget, so the move sensor already has a target before FixedUpdate ticks it.
 * FixedUpdate returns true only while the bot is still fleeing. Every exit switches to
 * WaitingStrategy and returns false.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class RunAwayFromTurretStrategy : Strategy
    {
        public static string Name { get { return typeof(RunAwayFromTurretStrategy).Name; } }

        /// <summary>
        /// Copied into MAX_TIME, so fleeing lasts at most 3 seconds.
        /// </summary>
        private static float MAX_RUN_TIME = 3f;

        public RunAwayFromTurretStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
            MAX_TIME = MAX_RUN_TIME;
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

            // Overtime is checked first, so fleeing ends after MAX_TIME even if the tower is still
            // in range.
            if (IsOvertime())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return false;
            }

            MOBA_Tower turret = GetTarget() as MOBA_Tower;

            // A tower that dies mid-flight ends fleeing at once, because there is nothing left to
            // run from.
            if (turret == null || turret.IsDead())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return false;
            }

            // Leaves as soon as the bot is outside the tower's attack radius.
            if (Vector3.Distance(turret.GetLocalPosition(), GetBot().GetMyLocalPosition()) >= turret.GetAttackRadius())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return false;
            }

            // Only reached while the tower is alive and still in range, so the sensor keeps moving
            // toward the chosen capture point.
            GetMoveSensor().FixedUpdateObject(delta);
            return true;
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

        public override void SetTarget(object target)
        {
            base.SetTarget(target);

            SetMovementTarget();
        }

        /// <summary>
        /// Only valid under MobaLogic. Does nothing until the target is a MOBA_Tower.
        /// </summary>
        private void SetMovementTarget()
        {
            // The cast is unconditional. Under any other ArenaLogic type it throws
            // InvalidCastException, even before the target is checked.
            MobaLogic logic = (MobaLogic)m_Logic;
            MOBA_Tower turret = GetTarget() as MOBA_Tower;
            if (turret == null)
            {
                return;
            }

            Vector3 pos = turret.GetLocalPosition();

            System.Collections.Generic.List<CapturingTarget> places = logic.GetObjects();
            int size = places.Count;
            CapturingTarget target = null;
            // The starting value of 0 never matters, because the null check always takes the first
            // entry. For distances 10, 25, 25 the third point is chosen.
            float currDist = 0f;
            for (int i = 0; i < size; i++)
            {
                float dist = Vector3.Distance(pos, places[i].GetCapturingPointCenter());
                // Picks the capture point whose centre is farthest from the tower. The >= comparison
                // makes ties go to the later entry.
                if (target == null || dist >= currDist)
                {
                    target = places[i];
                    currDist = dist;
                }
            }

            if (target != null)
            {
                // The sensor is ticked once with a zero delta right after the new target is set,
                // as the other strategies do.
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(target.GetCapturingPointCenter())).FixedUpdateObject(0);
            }
            else
            {
                // Reached only when the logic returns no capture points, so there is nowhere to
                // flee to.
                SwitchStrategy(WaitingStrategy.Name);
                return;
            }
        }
    }
}
