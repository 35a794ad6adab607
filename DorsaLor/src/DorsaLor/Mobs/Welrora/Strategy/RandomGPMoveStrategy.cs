/*
 * Wanders the bot across the move sensor's hex graph points while watching for enemies. With no
 * target, it picks one with FindNewPoint. Otherwise, every 1.5 s it looks for the nearest enemy,
 * preferring players, and switches to FightStrategy when nothing blocks the line to it. When the
 * current move is done, it picks a new point. Fully walkable points are approached as exact
 * points; other points as a ring between their sphere radius and their radius. FindNewPoint also
 * updates the graph sensor's weights for each point it returns.
 */
using System;
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class RandomGPMoveStrategy : Strategy
    {
        public static string Name { get { return typeof(RandomGPMoveStrategy).Name; } }

        /// <summary>
        /// Seconds between enemy checks, counted in m_FromLastCheck.
        /// </summary>
        private const float ENEMY_CHECK_PERIOD = 1.5f;

        private float m_FromLastCheck;

        public RandomGPMoveStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            // The timer grows before the reset test, so time also accumulates on ticks that end
            // early or pick a first target.
            m_FromLastCheck += delta;

            if (ShouldReset())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            if (GetTarget() == null)
            {
                IGraphPoint _new = FindNewPoint();
                if (_new == null)
                {
                    SwitchStrategy(WaitingStrategy.Name);
                    return true;
                }

                SetTarget(_new);
                HexGraphPoint gP = GetTarget() as HexGraphPoint;
                if (gP.IsFullyWalkable())
                {
                    GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(gP.GetPosition())).FixedUpdateObject(0);
                }
                else
                {
                    GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget(gP.GetPosition(), gP.GetSphere_r(), gP.GetRadius())).FixedUpdateObject(0);
                }
            }
            else
            {
                if (m_FromLastCheck >= ENEMY_CHECK_PERIOD)
                {
                    m_FromLastCheck = 0f;

                    BaseObject enemy = GetVisionSensor().GetNearestEnemyPrioritizePlayers();

                    if (enemy != null)
                    {
                        // The ray runs from the bot along the vector to the enemy. A true result
                        // means an obstacle is in the way, so a fight only starts over a clear
                        // line.
                        bool obst = DorsaLor.Mobs.Welrora.Sensor.VisionSensor.CastAgainstAllObstacles(GetBot().GetMyLocalPosition(), enemy.GetLocalPosition() - GetBot().GetMyLocalPosition(), GetBot().GetMobTag(), GetBot().GetGameManager());
                        if (!obst)
                        {
                            // SwitchStrategy returns the new strategy, so the enemy is handed to
                            // it directly.
                            SwitchStrategy(FightStrategy.Name).SetTarget(enemy);

                            return true;
                        }
                    }
                }

                if (GetMoveSensor().MovementCompleted(true, 1f))
                {
                    IGraphPoint _new = FindNewPoint();
                    if (_new == null)
                    {
                        SwitchStrategy(WaitingStrategy.Name);
                        return true;
                    }
                    // If the same point comes back, the current target and move are kept and the
                    // sensor simply keeps stepping.
                    if (_new != GetTarget())
                    {
                        SetTarget(_new);
                        HexGraphPoint gP = GetTarget() as HexGraphPoint;
                        if (gP.IsFullyWalkable())
                        {
                            GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(gP.GetPosition())).FixedUpdateObject(0);
                        }
                        else
                        {
                            GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget(gP.GetPosition(), gP.GetSphere_r(), gP.GetRadius())).FixedUpdateObject(0);
                        }
                    }
                }
                GetMoveSensor().FixedUpdateObject(delta);
            }

            return false;
        }

        /// <summary>
        /// Picks the next wander point in stages. It starts from the nearest fully walkable point
        /// and moves to that point's heaviest walkable neighbour. If the bot is already inside that
        /// point's radius, it looks at a neighbour of it instead. Finally it picks at random among
        /// equal-weight candidates that lie ahead of the bot. It returns null when no walkable
        /// point is found.
        /// </summary>
        private IGraphPoint FindNewPoint()
        {
            System.Collections.Generic.List<HexGraphPoint> points = GetMoveSensor().GetGPoints();
            IGraphPoint target = null;

            Vector3 myPos = GetBot().GetMyLocalPosition();

            float distance = -1;
            // The scan starts at index 1, so the list's first point is never a candidate. Points
            // that aren't fully walkable are skipped.
            for (int i = 1; i < points.Count; i++)
            {
                if (!points[i].IsFullyWalkable())
                {
                    continue;
                }

                float newDist = Vector3.Distance(myPos, points[i].GetPosition());

                // The first candidate seeds both target and distance, so the next test only
                // replaces it with a strictly closer point.
                if (target == null)
                {
                    target = points[i];
                    distance = newDist;
                }

                if (distance < 0 || newDist < distance)
                {
                    target = points[i];
                    distance = newDist;
                }
            }

            if (target == null)
            {
                Debug.LogError("FindNewPoint: target is null");
                return null;
            }

            // Both start at the nearest point. The neighbours of targetSecondBest supply the
            // equal-weight alternatives below.
            IGraphPoint targetFirstBest = target;
            IGraphPoint targetSecondBest = target;

            System.Collections.Generic.List<IGraphPoint> walkableVariants = new System.Collections.Generic.List<IGraphPoint>();

            for (int i = 0; i < target.GetRelations().Count; i++)
            {
                IGraphPoint graphP = target.GetRelations()[i];
                // A strictly greater weight is required, so on ties the earlier point stays. If no
                // neighbour is heavier, the nearest point itself is kept.
                if (graphP.IsFullyWalkable() && graphP.GetWeight() > targetFirstBest.GetWeight())
                {
                    targetFirstBest = graphP;
                }
            }

            target = targetFirstBest;

            // The bot is already inside the best point's radius, so a neighbour of it is sought
            // instead.
            if (Vector3.Distance(target.GetPosition(), myPos) < target.GetRadius())
            {
                // Setting targetSecondBest here makes the alternatives below come from the best
                // point's neighbours instead of the nearest point's.
                targetSecondBest = target;
                if (target.GetRelations().Count > 0)
                {
                    // The search starts from a random neighbour and moves up to any walkable
                    // neighbour of higher weight. The result is only used if it is walkable;
                    // otherwise target stays unchanged.
                    IGraphPoint rndTarget = target.GetRelations()[UnityEngine.Random.Range(0, target.GetRelations().Count)];
                    for (int i = 0; i < target.GetRelations().Count; i++)
                    {
                        IGraphPoint graphP = target.GetRelations()[i];
                        if (graphP.IsFullyWalkable() && graphP.GetWeight() > rndTarget.GetWeight())
                        {
                            rndTarget = graphP;
                        }
                    }

                    if (rndTarget.IsFullyWalkable())
                    {
                        target = rndTarget;
                    }

                }
            }

            walkableVariants.Add(target);
            for (int j = 0; j < targetSecondBest.GetRelations().Count; j++)
            {
                IGraphPoint graphP = targetSecondBest.GetRelations()[j];
                // Neighbours within 0.01 of the chosen weight count as equal alternatives. A
                // target weight of 0.50 admits neighbours weighing about 0.49 to 0.51.
                if (graphP.IsFullyWalkable() && Mathf.Abs(target.GetWeight() - graphP.GetWeight()) <= 0.01)
                {
                    walkableVariants.Add(graphP);
                }
            }

            Vector3 direction = target.GetPosition() - myPos;

            // Candidates are sorted by their angle from the direction toward the chosen target,
            // smallest first, so the points ahead lead the list.
            walkableVariants.Sort((IGraphPoint x, IGraphPoint y) => Vector3.Angle(x.GetPosition() - myPos, direction).CompareTo(Vector3.Angle(y.GetPosition() - myPos, direction)));

            int count = 0;
            for (int k = 0; k < walkableVariants.Count; k++)
            {
                if (Vector3.Angle(walkableVariants[k].GetPosition() - myPos, direction) < 90f)
                {
                    count++;
                }
            }

            // After sorting, the count points under 90° sit at the front, so Range(0, count) picks
            // only among them. For example, 4 variants with 2 ahead gives index 0 or 1. With none
            // ahead, any variant may be picked.
            if (count == 0)
            {
                target = walkableVariants[UnityEngine.Random.Range(0, walkableVariants.Count)];
            }
            else
            {
                target = walkableVariants[UnityEngine.Random.Range(0, count)];
            }

            // The chosen point is cast to GraphPointWithWeight so its weights can be updated
            // before it is returned; FindNewPoint ranks points by these weights.
            GetMoveSensor().GetGPSensor().UpdateWeights((GraphPointWithWeight)target);

            return target;
        }

        public override void Resume()
        {
            base.Resume();

            // After a resume the move target is issued again, with the same point-or-ring rule
            // used when a target is set.
            if (GetTarget() != null)
            {
                HexGraphPoint gP = GetTarget() as HexGraphPoint;
                if (gP.IsFullyWalkable())
                {
                    GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(gP.GetPosition())).FixedUpdateObject(0);
                }
                else
                {
                    GetMoveSensor().SetPreMoveTarget(new MoveSensor.BagelTarget(gP.GetPosition(), gP.GetSphere_r(), gP.GetRadius())).FixedUpdateObject(0);
                }
            }
        }

        public override string GetName()
        {
            return Name;
        }
    }
}
