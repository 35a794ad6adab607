/*
 * Keeps a mob wandering between walkable hex cells next to the train station hex until an active
 * cart reports that it is moving, and then hands control to the waiting strategy. FixedUpdate lets
 * the base strategy act first. It then checks the carts each time two seconds of tick time have
 * built up, and in every tick it picks a new destination when the move sensor reports arrival or
 * no destination is set. GetNewPoint draws that destination from the station hex's walkable
 * neighbours and falls back to a random offset near the bot. SetTarget and Resume clear the
 * destination and the timer, so the next tick picks a fresh point and starts a full check
 * interval.
 */
using UnityEngine;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WalkingAroundStationStrategy : Strategy
    {
        /// <summary>
        /// Seconds of accumulated deltaTime between cart status checks; between checks only
        /// movement is updated.
        /// </summary>
        private const float CHECK_PERIOD = 2.0f;

        /// <summary>
        /// Time since the last cart check; each check, SetTarget and Resume set it back to zero.
        /// </summary>
        private float m_FromLastCheck = 0.0f;

        public WalkingAroundStationStrategy(ArenaLogic.ArenaLogic logic) : base(logic) { }

        /// <summary>
        /// Vector3.zero marks "no destination" and makes FixedUpdate choose one on its next tick.
        /// </summary>
        private Vector3 m_CurrentPoint = Vector3.zero;

        public override string GetName()
        {
            return Name;
        }

        public static string Name
        {
            get
            {
                return typeof(WalkingAroundStationStrategy).Name;
            }
        }

        /// <summary>
        /// Returns true as soon as the base returns true or a switch to the waiting strategy is
        /// made, and false while wandering goes on.
        /// </summary>
        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
            {
                return true;
            }

            m_FromLastCheck += deltaTime;
            // Example: with 0.02 s ticks a check runs about every 100 ticks; the counter is set to
            // zero rather than reduced, so time past 2.0 is dropped.
            if (m_FromLastCheck >= CHECK_PERIOD)
            {
                m_FromLastCheck = 0.0f;

                // The logic given to the constructor must be a TrainLogic, or this cast throws
                // InvalidCastException.
                var trainLogic = (ArenaLogic.TrainLogic)m_Logic;

                var allPoints = trainLogic.GetObjects();
                for (int i = 0, to = allPoints.Count; i < to; i++)
                {
                    // Inactive objects are skipped, and the first active cart found in Moving
                    // status ends the wandering.
                    if (allPoints[i].IsActive() &&
                        (allPoints[i].GetTarget() as Train_Cart).GetStatus() == StationCenterLogic.TrainStatus.Moving)
                    {
                        SwitchStrategy(WaitingStrategy.Name);
                        return true;
                    }
                }
            }

            // A new point is chosen on arrival, as judged by the sensor with arguments false and
            // 1.0, or when no destination is set, as on the first tick after SetTarget or Resume.
            if (GetMoveSensor().MovementCompleted(false, 1.0f) ||
                m_CurrentPoint == Vector3.zero)
            {
                m_CurrentPoint = GetNewPoint();
                // The sensor is reset before the new target is assigned, and one FixedUpdateObject
                // call starts the move within this same tick.
                GetMoveSensor().Reset();
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(m_CurrentPoint))
                               .FixedUpdateObject(deltaTime);
            }
            return false;
        }

        /// <summary>
        /// Picks a random walkable neighbour of the station hex other than the bot's own hex and
        /// returns that neighbour's position.
        /// </summary>
        protected Vector3 GetNewPoint()
        {
            var trainLogic = (ArenaLogic.TrainLogic)m_Logic;
            var station    = trainLogic.GetStation();
            var stationp   = GetMoveSensor().GetGPSensor().GetHex(station.GetArenaIndex());
            var myp        = (HexGraphPoint)GetMoveSensor().GetGPSensor().FindMyGP();

            var myPosition = GetBot().GetMyLocalPosition();

            // If the bot's hex can't be found, x and z are each shifted by Random.Range(-0.5, 1.0)
            // * 4, which is between -2 and 4 units, and y is kept.
            if (myp == null)
            {
                return new Vector3(myPosition.x + Random.Range(-0.5f, 1.0f) * 4,
                                            myPosition.y,
                                            myPosition.z + Random.Range(-0.5f, 1.0f) * 4);
            }

            var n_points  = new List<IGraphPoint>();
            var relations = stationp.GetRelations();
            for (int i = 0, to = relations.Count; i < to; i++)
            {
                // Comparing as object is a reference check, so the bot's current hex is left out
                // even if equality operators are overloaded.
                if (relations[i].IsFullyWalkable() && (object)relations[i] != (object)myp)
                {
                    n_points.Add(relations[i]);
                }
            }

            // If no neighbour qualifies, the same random offset near the bot is used.
            if (n_points.Count == 0)
            {
                return new Vector3(myPosition.x + Random.Range(-0.5f, 1.0f) * 4,
                                            myPosition.y,
                                            myPosition.z + Random.Range(-0.5f, 1.0f) * 4);
            }

            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Count-1.
            int point = Random.Range(0, n_points.Count);
            return n_points[point].GetPosition();
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            m_CurrentPoint = Vector3.zero;
            m_FromLastCheck = 0.0f;
        }

        public override void Resume()
        {
            base.Resume();
            m_CurrentPoint  = Vector3.zero;
            m_FromLastCheck = 0.0f;
        }
    }
}
