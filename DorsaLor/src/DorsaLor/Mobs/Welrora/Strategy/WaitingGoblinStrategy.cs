/*
 * Keeps a bot hovering at a capture point: it walks into the point's sphere, pauses, then walks
 * again, in a loop driven by m_WaitingState. Start, Resume and SetTarget restart the loop by
 * issuing a fresh move toward the point, and FixedUpdate advances it each tick. Once enough time
 * has accumulated, it looks for a living walking mob of its own team near the point and hands over
 * to FollowGoblinStrategy. A target that is not a CapturingTarget sends the bot back to
 * WaitingStrategy.
 */
using System;
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingGoblinStrategy : Strategy
    {
        /// <summary>
        /// Seconds of accumulated delta after which FixedUpdate starts checking for a teammate mob
        /// to follow.
        /// </summary>
        private static readonly float REFRESH_TIME = 2f;
        /// <summary>
        /// Seconds the bot stands still at the point before walking again.
        /// </summary>
        private static readonly float W8_TIME = 1.5f;

        /// <summary>
        /// Wating means moving toward the point; WatingAndWaiting means stopped while m_FromWaiting
        /// counts up to W8_TIME.
        /// </summary>
        enum WaitingGoblinState
        {
            None,
            Wating,
            WatingAndWaiting
        }

        private float m_FromLastRefresh;
        private WaitingGoblinState m_WaitingState;
        private float m_FromWaiting;

        public WaitingGoblinStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {

        }

        public new static string Name => nameof(WaitingGoblinStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
                return true;

            m_FromLastRefresh += delta;
            var target = GetTarget() as CapturingTarget;
            if (target == null)
            {
                SwitchStrategy(WaitingStrategy.Name);
                return false;
            }

            if (NeedRefreshPos())
            {
                GameMobBase nearestMob = null;
                var mobs = GetBot().GetMobs();
                // Takes the first matching mob in enumeration order that lies within 15 units of
                // the target, not the closest one.
                foreach (var mob in mobs)
                {
                    var walkingMob = mob.Value as MOBA_WalkingMob;
                    if (walkingMob != null && !walkingMob.IsDead()
                        &&  walkingMob.mobTag == GetBot().GetMobTag() &&
                        Vector3.Distance(target.GetLocalPosition(), walkingMob.GetLocalPosition()) <= 15)
                    {
                        nearestMob = walkingMob;
                        break;
                    }
                }

                if (nearestMob != null)
                {
                    SwitchStrategy(FollowGoblinStrategy.Name).SetTarget(nearestMob);
                    return false;
                }
            }

            // Cycle example: Wating walks until MovementCompleted, then SetMovementTarget(true)
            // resets the sensor and enters WatingAndWaiting. After 1.5 s it calls
            // SetMovementTarget(true) again, and because the state is already WatingAndWaiting, it
            // re-enters Wating with a new move.
            switch (m_WaitingState)
            {
                case WaitingGoblinState.None:
                    SetMovementTarget(true);
                    break;
                case WaitingGoblinState.Wating:
                    if (!GetMoveSensor().MovementCompleted(true, 1f))
                    {
                        GetMoveSensor().FixedUpdateObject(delta);
                    }
                    else
                    {
                        SetMovementTarget(true);
                    }

                    break;
                case WaitingGoblinState.WatingAndWaiting:
                    m_FromWaiting += delta;
                    if (m_FromWaiting >= W8_TIME)
                    {
                        SetMovementTarget(true);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Returns true on every path past the target and refresh checks, including while
            // paused.
            return true;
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

        /// <summary>
        /// With during false, it always restarts movement toward the point's sphere; with during
        /// true, it toggles between stopping and moving. Nothing happens without a CapturingTarget,
        /// so the state is left as it was.
        /// </summary>
        private void SetMovementTarget(bool during = false)
        {
            var target = GetTarget() as CapturingTarget;
            if (target != null)
            {
                if (!during)
                {
                    m_WaitingState = WaitingGoblinState.Wating;
                    m_FromWaiting = 0;
                    GetMoveSensor()
                        .SetPreMoveTarget(new MoveSensor.SphereTarget(target.GetCapturingPointCenter(),
                            target.GetCapturingPointRadius())).FixedUpdateObject(0);
                }
                else if (m_WaitingState != WaitingGoblinState.WatingAndWaiting)
                {
                    m_WaitingState = WaitingGoblinState.WatingAndWaiting;
                    // Zeroed on entering the pause so the W8_TIME wait counts from the moment the
                    // bot stops.
                    m_FromWaiting = 0;
                    GetMoveSensor().Reset();
                }
                else
                {
                    m_WaitingState = WaitingGoblinState.Wating;
                    GetMoveSensor()
                        .SetPreMoveTarget(new MoveSensor.SphereTarget(target.GetCapturingPointCenter(),
                            target.GetCapturingPointRadius())).FixedUpdateObject(0);
                }
            }
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            SetMovementTarget();
        }
    }
}
