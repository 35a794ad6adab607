/*
 * Moves a bot partway toward a game player and then gives control back. SetMovementTarget grows a
 * set of graph points outward from the bot's own point. It keeps walkable points within 85 degrees
 * of the bot-to-player direction and within 15 units of the player. The bot heads for a random one
 * of these in a 4-unit sphere, or for a 1 to 4 unit ring around the player when none qualify.
 * FixedUpdate advances the move and switches to WaitingStrategy when the player is gone or dead,
 * the move completes, or 8 seconds pass.
 */
using System;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class FollowPlayerStrategy : Strategy
    {
        #region Settings

        public static string Name
        {
            get { return typeof(FollowPlayerStrategy).Name; }
        }

        /// <summary>
        /// Longest time in seconds that one follow move may last before the bot goes back to
        /// waiting.
        /// </summary>
        private static float REFRESH_TIME = 8f;

        #endregion

        private float m_FromLastRefresh;
        /// <summary>
        /// Squared radius: 225 is 15 squared, so points must lie within 15 units of the player.
        /// </summary>
        private const float FOLLOW_SPHERE_RADIUS_2 = 225f;

        public FollowPlayerStrategy(DorsaLor.Mobs.Welrora.ArenaLogic.ArenaLogic logic) : base(logic)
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

            GamePlayer target = GetTarget() as GamePlayer;
            if (target == null || target.IsDead())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            // This strategy moves only once. Arrival or the 8 s timeout returns the bot to
            // WaitingStrategy instead of planning a new point.
            if (NeedRefreshPos() || GetMoveSensor().MovementCompleted(true, 1f))
            {
                m_FromLastRefresh = 0;
                GetMoveSensor().Reset();
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            GetMoveSensor().FixedUpdateObject(delta);
            return false;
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
        /// Depth-first flood fill into the shared list. Points already in the list (matched by
        /// GetKey) are not added or expanded again, so each point is added at most once and the
        /// recursion ends.
        /// </summary>
        private void GetAvailablePoints(IGraphPoint point, Vector3 target, Vector3 myPos, Vector3 direction, System.Collections.Generic.List<IGraphPoint> points)
        {
            var relations = point.GetRelations();
            for (var i = 0; i < relations.Count; i++)
            {
                var newPoint = relations[i];

                if (!newPoint.IsFullyWalkable()) //если граф йойнт неходовой- сразу идем дальше
                {
                    continue;
                }

                // The angle is always measured from the bot's own position, not from the point
                // being expanded, so all points stay in one 85 degree cone ahead of the bot.
                if (Vector3.Angle((newPoint.GetPosition() - myPos), direction) < 85f)
                {
                    if ((newPoint.GetPosition() - target).sqrMagnitude <= FOLLOW_SPHERE_RADIUS_2) //проверяем, что данная точка в зоне следовения
                    {
                        bool isContains = false;
                        // Linear scan for a duplicate key, so the cost grows with the square of
                        // the number of points found.
                        for (var k = 0; k < points.Count; k++)
                        {
                            if (points[k].GetKey() == newPoint.GetKey())
                            {
                                isContains = true;
                                break;
                            }
                        }

                        if (!isContains)
                        {
                            points.Add(newPoint); //если нет - добавляем в список допустимых точек
                            GetAvailablePoints(newPoint, target, myPos, direction, points); //и ищем доступные точки за доступной точкой : )
                        }
                    }
                }
            }
        }

        private void SetMovementTarget()
        {
            var target = GetTarget() as BaseObject;
            if (target != null)
            {
                var pos = GetBot().GetMyLocalPosition();
                var dir = target.GetLocalPosition() - pos;

                var allAvailablePoints = new System.Collections.Generic.List<IGraphPoint>();

                var myPoint = GetMoveSensor().GetGPSensor().FindMyGP();
                // Without a graph point under the bot there is nothing to search, so it stops and
                // waits.
                if (myPoint == null)
                {
                    GetMoveSensor().Reset();
                    SwitchStrategy(WaitingStrategy.Name);
                    return;
                }

                GetAvailablePoints(myPoint, target.GetLocalPosition(), pos, dir, allAvailablePoints);

                if (allAvailablePoints.Count == 0)
                {
                    //если нет доступных точек - бежим напропалую
                    GetMoveSensor().SetPreMoveTarget(
                        new MoveSensor.BagelTarget(target.GetLocalPosition(), 1f, 4f)).FixedUpdateObject(0);
                }
                else
                {
                    // Integer Range excludes the upper bound, so any index in the list can be
                    // chosen.
                    IGraphPoint point = allAvailablePoints[UnityEngine.Random.Range(0, allAvailablePoints.Count)];

                    GetMoveSensor().SetPreMoveTarget(
                        new MoveSensor.SphereTarget(point.GetPosition(), 4f)).FixedUpdateObject(0);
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
