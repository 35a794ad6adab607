/*
 * Abstract wandering behaviour that moves a mob between walkable neighbours of a hex chosen by the
 * subclass, and gives up after a fixed time. FixedUpdate lets the base strategy act first. It then
 * switches to the waiting strategy once eight seconds have built up or no target is set, and
 * otherwise picks a new destination whenever the move sensor reports arrival or none is set.
 * GetNewPoint falls back to a random offset near the bot when its own hex is unknown or no
 * neighbour qualifies. SetTarget and Resume restart the timer and clear the destination.
 */
using UnityEngine;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public abstract class WalkingAroundStrategy : Strategy
    {
        /// <summary>
        /// Total seconds of wandering before control passes to the waiting strategy; reaching this
        /// value always ends this strategy.
        /// </summary>
        private const float CHECK_PERIOD = 8.0f;

        /// <summary>
        /// Time spent wandering; SetTarget and Resume set it back to zero.
        /// </summary>
        private float m_FromLastCheck = 0.0f;

        /// <summary>
        /// Index of the hex whose neighbours are wandered, passed to the GP sensor's GetHex.
        /// </summary>
        protected abstract int GetTargetIndex();

        public WalkingAroundStrategy(ArenaLogic.ArenaLogic logic) : base(logic) { }

        private Vector3 m_CurrentPoint = Vector3.zero;

        public override string GetName()
        {
            return Name;
        }

        public static string Name
        {
            get
            {
                // Gives the abstract base's type name, which GetName returns for every subclass
                // that doesn't override it.
                return typeof(WalkingAroundStrategy).Name;
            }
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
            {
                return true;
            }

            m_FromLastCheck += deltaTime;

            // A null target ends wandering on the first tick; otherwise, with 0.02 s ticks, the
            // eight-second limit is reached after 400 ticks.
            if (m_FromLastCheck >= CHECK_PERIOD || GetTarget() == null)
            {
                m_FromLastCheck = 0.0f;
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            // Arrival, as judged by the sensor with arguments false and 1.0, or an unset
            // destination triggers a new point.
            if (GetMoveSensor().MovementCompleted(false, 1.0f) ||
                m_CurrentPoint == Vector3.zero)
            {
                m_CurrentPoint = GetNewPoint();
                // Resetting before assigning the new target and making one FixedUpdateObject call
                // starts the move within this tick.
                GetMoveSensor().Reset();
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(m_CurrentPoint))
                               .FixedUpdateObject(deltaTime);
            }
            return false;
        }

        protected Vector3 GetNewPoint()
        {
            int target    = GetTargetIndex();
            var myTarget  = GetMoveSensor().GetGPSensor().GetHex(target);
            var myp       = (HexGraphPoint)GetMoveSensor().GetGPSensor().FindMyGP();

            var myPosition = GetBot().GetMyLocalPosition();

            if (myp == null)
            {
                // If the bot's hex is unknown, x and z are each shifted by between -2 and 4 units
                // and y is kept.
                return new Vector3(myPosition.x + Random.Range(-0.5f, 1.0f) * 4,
                                            myPosition.y,
                                            myPosition.z + Random.Range(-0.5f, 1.0f) * 4);
            }

            var n_points  = new List<IGraphPoint>();
            var relations = myTarget.GetRelations();
            for (int i = 0, to = relations.Count; i < to; i++)
            {
                // The reference comparison leaves out the bot's current hex so that it never picks
                // the hex it already stands on.
                if (relations[i].IsFullyWalkable() && (object)relations[i] != (object)myp)
                {
                    n_points.Add(relations[i]);
                }
            }

            if (n_points.Count == 0)
            {
                return new Vector3(myPosition.x + Random.Range(-0.5f, 1.0f) * 4,
                                            myPosition.y,
                                            myPosition.z + Random.Range(-0.5f, 1.0f) * 4);
            }

            // The integer Random.Range excludes Count, so the index is always valid.
            int point = Random.Range(0, n_points.Count);
            return n_points[point].GetPosition();
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            // Clearing the destination and timer makes the next tick pick a point at once and
            // allows a full eight seconds of wandering.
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
