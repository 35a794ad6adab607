/*
 * Makes a bot escort a walking mob by steering into a 3-unit sphere around it. Each step it
 * switches to WaitingStrategy if the mob is gone or dead. It hands the nearest living enemy tower
 * within 22 units to AttackTowerStrategy. Otherwise it aims again at the mob's current position
 * every 3 seconds or when movement completes. Start, Resume and SetTarget all set the movement
 * goal at once. A normal step returns true and a switch returns false.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class FollowGoblinStrategy : Strategy
    {
        #region Settings

        public static string Name
        {
            get { return typeof(FollowGoblinStrategy).Name; }
        }

        /// <summary>
        /// Seconds between new aims at the mob's current position, so the bot keeps up with a
        /// moving mob.
        /// </summary>
        private static float REFRESH_TIME = 3f;

        #endregion

        private float m_FromLastRefresh;

        public FollowGoblinStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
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

            MOBA_WalkingMob target = GetTarget() as MOBA_WalkingMob;
            if (target == null || target.IsDead())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return false;
            }

            // Checked before following, so a tower in range always takes priority over escorting.
            MOBA_Tower visibleEnemyTower = GetNearestVisibleTower();
            if (visibleEnemyTower != null)
            {
                SwitchStrategy(AttackTowerStrategy.Name).SetTarget(visibleEnemyTower);
                return false;
            }

            // The timer is reset only here, so arriving early also restarts the 3 s count.
            if (NeedRefreshPos() || GetMoveSensor().MovementCompleted(true, 1f))
            {
                m_FromLastRefresh = 0;
                SetMovementTarget();
            }

            GetMoveSensor().FixedUpdateObject(delta);
            return true;
        }

        /// <summary>
        /// Returns the closest living tower within 22 units, or null. Squared distances are
        /// compared against 484 (22 squared).
        /// </summary>
        private MOBA_Tower GetNearestVisibleTower()
        {
            // Throws InvalidCastException if the arena logic is not a MobaLogic.
            var towersMoba = ((MobaLogic) m_Logic).GetEnemyTowers();
            int towersCount = towersMoba.Count;
            if (towersCount == 0)
            {
                return null;
            }

            Vector3 pos = GetBot().GetMyLocalPosition();

            // The first tower is only a candidate if it is alive and within range. Otherwise temp
            // starts null and dist starts at 0.
            MOBA_Tower temp = towersMoba[0].IsDead() ? null : (towersMoba[0].GetLocalPosition() - pos).sqrMagnitude < 484 ? towersMoba[0] : null; //22*22 = 484 так быстрее
            float dist = temp != null ? (temp.GetLocalPosition() - pos).sqrMagnitude : 0;

            for (int i = 1; i < towersCount; i++)
            {
                if (towersMoba[i].IsDead())
                {
                    continue;
                }

                float tempDist = (towersMoba[i].GetLocalPosition() - pos).sqrMagnitude;
                // temp == null lets the first in-range tower win even though dist is 0. For
                // example, towers at squared distances 100 and 25 give the second one.
                if (temp == null || tempDist < dist)
                {
                    if (tempDist < 484 /*22*22*/)
                    {
                        dist = tempDist;
                        temp = towersMoba[i];
                    }
                }
            }

            return temp;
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
            var target = GetTarget() as MOBA_WalkingMob;
            if (target != null)
            {
                // FixedUpdateObject(0) starts the move without advancing time.
                GetMoveSensor().SetPreMoveTarget(
                    new MoveSensor.SphereTarget(target.GetLocalPosition(), 3f)).FixedUpdateObject(0);
            }
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            SetMovementTarget();
        }
    }
}
