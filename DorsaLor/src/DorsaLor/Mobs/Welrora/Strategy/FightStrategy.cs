/*
 * Fights one enemy and hands footwork to a nested movement pattern. Each step it gives up to
 * WaitingStrategy after 8 s in battle. When the current target is gone, dead or out of sight, it
 * takes the nearest visible enemy, preferring players. Every 1.5 s it casts against obstacles
 * toward the target and, if blocked, passes the target to WaitingStrategy. A melee or graph-point
 * pattern is built when none exists or the current one was flagged by Reset. Its FixedUpdate picks
 * a new point when the point's time runs out or movement completes.
 */
using System;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class FightStrategy : Strategy
    {
        #region Settings

        public static string Name
        {
            get { return typeof(FightStrategy).Name; }
        }


        private const float TIME_RESET_STATE = 8f;
        private const float ENEMY_VISION_CHECK_PERIOD = 1.5f;

        #endregion

        /// <summary>
        /// Seconds since the last obstacle cast.
        /// </summary>
        private float m_FromLastCheck = 0;
        /// <summary>
        /// Seconds in battle. It is only cleared at the 8 s limit, so it is not restarted when the
        /// target changes.
        /// </summary>
        private float m_InBatle = 0f;

        private FightStrategyBase m_Strategy;

        public FightStrategy(DorsaLor.Mobs.Welrora.ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            m_InBatle += delta;
            m_FromLastCheck += delta;
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            // Leaves the fight after 8 s of accumulated battle time and drops the pattern, so the
            // next fight builds a new one.
            if (m_InBatle >= TIME_RESET_STATE)
            {
                SwitchStrategy(WaitingStrategy.Name);
                m_InBatle = 0f;
                m_Strategy = null;
                return true;
            }

            BaseObject target = GetTarget() as BaseObject;
            // A target that is not a BaseObject is treated as missing and replaced.
            if (target == null || target.IsDead() || !GetVisionSensor().IsEnemyVisible(target.GetLocalPosition()))
            {
                // May return null, which sets a null target and is handled by the check below.
                target = GetVisionSensor().GetNearestEnemyPrioritizePlayers();
                SetTarget(target);
                if (m_Strategy != null)
                {
                    // Patterns keep their own target reference, so flagging one forces a rebuild
                    // below, bound to the new target.
                    m_Strategy.Reset();
                }
            }

            if (target == null)
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            if (m_FromLastCheck >= ENEMY_VISION_CHECK_PERIOD)
            {
                m_FromLastCheck = 0f;
                // Casts from the bot along the unnormalised vector to the target, using the bot's
                // mob tag and game manager.
                bool blockedByObstacles = VisionSensor.CastAgainstAllObstacles(
                    GetBot().GetMyLocalPosition(),
                    target.GetLocalPosition() - GetBot().GetMyLocalPosition(),
                    GetBot().GetMobTag(),
                    GetBot().GetGameManager());

                if (blockedByObstacles)
                {
                    // The target is handed over, so the waiting strategy knows whom it lost sight
                    // of.
                    SwitchStrategy(WaitingStrategy.Name).SetTarget(target);
                    return true;
                }
            }

            if (m_Strategy == null || m_Strategy.NeedReset())
            {
                if (IsMelee())
                {
                    // IsMelee comes from the base Strategy and decides which footwork pattern is
                    // used.
                    m_Strategy = new MeleeFightStrategy(target, GetBot(), GetMoveSensor());
                }
                else
                {
                    m_Strategy = new GPFightStrategy(target, GetBot(), GetMoveSensor());
                }

                // Stops the old pattern's movement so the new pattern starts from a clean move
                // sensor.
                GetMoveSensor().Reset();
            }
            m_Strategy.FixedUpdate(delta);

            return false;
        }

        public override string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Ranged footwork: moves to a low-weight walkable graph neighbour that does not point far
        /// away from the target, then adds a random offset.
        /// </summary>
        private class GPFightStrategy : FightStrategyBase
        {
            /// <summary>
            /// 2.443461 radians is about 140 degrees, the widest allowed angle between the
            /// direction to a neighbour and the direction to the target.
            /// </summary>
            private readonly float CONE_ANGLE = 2.443461f;
            private static readonly float TIME_FOR_POINT = 3f;

            public GPFightStrategy(BaseObject target, IBot bot, MoveSensor moveSensor) : base(target, bot, moveSensor)
            {
            }

            protected override Vector3 GetNewPoint()
            {
                // Throws InvalidCastException if the found graph point is not a HexGraphPoint. A
                // null result takes the random fallback below.
                HexGraphPoint currentGP = (HexGraphPoint) m_MoveSensor.GetGPSensor().FindMyGP();
                Vector3 botPos = m_Bot.GetMyLocalPosition();
                if (currentGP == null)
                {
                    // Range(-0.5, 1) times 4 gives an offset from -2 to 4 per axis, so it leans
                    // toward positive x and z.
                    return new Vector3(botPos.x + (UnityEngine.Random.Range(-0.5f, 1f)) * 4f,
                        botPos.y,
                        botPos.z + (UnityEngine.Random.Range(-0.5f, 1f)) * 4f);
                }

                Vector3 toTarget = m_Target.GetLocalPosition() - botPos;

                //далее находим доступные за углом графпоинты
                var relations = currentGP.GetRelations();

                var availablePoints = new System.Collections.Generic.List<IGraphPoint>();

                for (int i = 0, n = relations.Count; i < n; i++)
                {
                    var point = relations[i];

                    if (!point.IsFullyWalkable())
                    {
                        continue;
                    }

                    var toPoint = point.GetPosition() - botPos;

                    // Acos returns radians, so it is compared with CONE_ANGLE directly. If the bot
                    // stands on the target or on the point, the division is by zero and gives NaN,
                    // the comparison is false, and the point is skipped.
                    if (point.IsFullyWalkable() &&
                        Math.Acos(Vector3.Dot(toPoint, toTarget) /
                                  (Vector3.Distance(point.GetPosition(), botPos) *
                                   toTarget.magnitude)) < CONE_ANGLE)
                    {
                        availablePoints.Add(point);
                    }
                }

                HexGraphPoint nextGP = null;
                for (int i = 0, n = availablePoints.Count; i < n; i++)
                {
                    var point = (HexGraphPoint) availablePoints[i];

                    // With >= the lowest weight wins and ties go to the later neighbour.
                    if (nextGP == null || nextGP.GetWeight() >= point.GetWeight())
                    {
                        nextGP = point;
                    }
                }

                // If no neighbour passes, the bot moves around its own graph point.
                if (nextGP == null)
                {
                    nextGP = currentGP;
                }

                Vector3 result = nextGP.GetPosition();

                // The offset scales with the graph point's sphere radius: -0.5r to r on each
                // horizontal axis.
                return new Vector3(result.x + (UnityEngine.Random.Range(-0.5f, 1f)) * (nextGP.GetSphere_r()),
                    result.y,
                    result.z + (UnityEngine.Random.Range(-0.5f, 1f)) * (nextGP.GetSphere_r()));
            }

            protected override float GetTimeForPoint()
            {
                return TIME_FOR_POINT;
            }
        }

        /// <summary>
        /// Melee footwork: turns the bot-to-target vector left or right about the vertical axis and
        /// moves to that point.
        /// </summary>
        private class MeleeFightStrategy : FightStrategyBase
        {
            private static readonly float TIME_FOR_POINT = 2f;
            private static readonly float TARGET_SIZE = 4f;
            /// <summary>
            /// Sine of 78 degrees. It is used as the ratio fed to Asin when the target is closer
            /// than TARGET_SIZE, which gives a 78 degree turn.
            /// </summary>
            private static readonly float SIN_ANGLE = Mathf.Sin(78f / (180f / Mathf.PI));

            public MeleeFightStrategy(BaseObject target, IBot bot, MoveSensor moveSensor) : base(target, bot, moveSensor)
            {
            }

            protected override Vector3 GetNewPoint()
            {
                Vector3 botPos = m_Bot.GetMyLocalPosition();
                Vector3 toTarget = m_Target.GetLocalPosition() - botPos;
                float toTargetLength = toTarget.magnitude;

                // When the bot is within 4 units, the vector is doubled so the point lands beyond
                // the target instead of at the bot's side.
                if (TARGET_SIZE > toTargetLength)
                {
                    toTarget *= 2f;
                }

                // At distance d of 4 or more, the ratio is 4/d. For d = 8, Asin(0.5) is 30
                // degrees, so the point is 8 units away and 30 degrees off the line to the target,
                // on one side or the other.
                float cos = (TARGET_SIZE <= toTargetLength) ? TARGET_SIZE / toTargetLength : SIN_ANGLE;
                float angle = Mathf.Asin(cos) * 57.29578f /*Быстрый перевод из радиан в градусы*/;

                // Integer Range(0, 2) returns 0 or 1, which picks the side of the turn at random.
                Vector3 newPoint =
                    Quaternion.Euler(0, angle * (UnityEngine.Random.Range(0, 2) == 1 ? 1 : -1), 0) * toTarget;
                return botPos + newPoint;
            }

            protected override float GetTimeForPoint()
            {
                return TIME_FOR_POINT;
            }
        }

        /// <summary>
        /// Shared footwork loop: holds the target, bot and move sensor, plus the current point and
        /// the time spent on it. Subclasses supply the point and its time limit.
        /// </summary>
        private abstract class FightStrategyBase
        {
            protected Vector3 m_CurPoint;
            protected float m_TimeFromLast;
            protected BaseObject m_Target;
            protected IBot m_Bot;
            protected MoveSensor m_MoveSensor;
            protected bool m_NeedReset;

            public FightStrategyBase(BaseObject target, IBot bot, MoveSensor moveSensor)
            {
                m_Target = target;
                m_Bot = bot;
                m_MoveSensor = moveSensor;
                m_NeedReset = false;
            }

            protected abstract Vector3 GetNewPoint();
            protected abstract float GetTimeForPoint();

            public void Reset()
            {
                m_NeedReset = true;
            }

            public virtual void FixedUpdate(float delta)
            {
                // A timer under 0.01 counts as fresh, so the first call plans a point at once.
                // Otherwise a new point comes after the subclass time limit or when movement
                // completes.
                if (Math.Abs(m_TimeFromLast) < 0.01f || m_TimeFromLast >= GetTimeForPoint() || m_MoveSensor.MovementCompleted(false, 1f))
                {
                    m_NeedReset = false;
                    m_CurPoint = GetNewPoint();
                    m_TimeFromLast = 0f;
                    m_MoveSensor.Reset();
                    // Starts the move toward the new point at once, then the timer counts from
                    // zero.
                    m_MoveSensor.SetPreMoveTarget(new MoveSensor.PointTarget(m_CurPoint))
                        .FixedUpdateObject(delta);
                }

                m_TimeFromLast += delta;
            }

            public virtual bool NeedReset()
            {
                // True after Reset until the next planned point, and it tells FightStrategy to
                // build a new pattern.
                return m_NeedReset;
            }
        }
    }
}
