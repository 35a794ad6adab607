/*
 * A graph point that takes its key, position, radii and walkability from a wrapped
 * OriginalHexGraphPoint. It keeps its own neighbour list and a weight counter. The weight starts
 * at MAX_WEIGHT; DecWeight lowers it by KOEF_STEP and ResetWeight restores it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora
{
    public class GraphPointWithWeight : IGraphPoint
    {
        /// <summary>
        /// Static and writable, so a change affects every point at its next reset, not its current
        /// weight.
        /// </summary>
        public static int MAX_WEIGHT = 8;
        private static int KOEF_STEP = 1;

        private readonly OriginalHexGraphPoint m_Point;
        private int m_Weight;

        /// <summary>
        /// Separate from the wrapped point's relations; filled only by ReInitRelations.
        /// </summary>
        protected List<IGraphPoint> m_Relations;

        public GraphPointWithWeight(OriginalHexGraphPoint point)
        {
            m_Weight = MAX_WEIGHT;
            m_Point = point;
            m_Relations = new List<IGraphPoint>();
        }

        public int GetKey()
        {
            return m_Point.GetKey();
        }

        public float GetWeight()
        {
            return m_Weight;
        }

        /// <summary>
        /// Removes only the first neighbour with this key; does nothing if none matches.
        /// </summary>
        public void RemoveReleation(int key)
        {
            for (int i = 0; i < m_Relations.Count; i++)
            {
                if (m_Relations[i].GetKey() == key)
                {
                    m_Relations.RemoveAt(i);
                    break;
                }
            }
        }

        public virtual bool IsWalkable()
        {
            return m_Point.IsWalkable();
        }

        /// <summary>
        /// Both setters are empty: walkability here is always read from the wrapped point, so
        /// changes have to be made on that point.
        /// </summary>
        public void SetWalkable(bool walkable)
        {
        }

        public void SetFullyWalkable(bool fullyWalkable)
        {
        }

        public virtual bool IsFullyWalkable()
        {
            return m_Point.IsFullyWalkable();
        }

        /// <summary>
        /// Has no lower bound: nine calls starting from 8 leave the weight at -1.
        /// </summary>
        public void DecWeight()
        {
            m_Weight -= KOEF_STEP;
        }

        public void ResetWeight()
        {
            m_Weight = MAX_WEIGHT;
        }

        public virtual Vector3 GetPosition()
        {
            return m_Point.GetPosition();
        }

        public List<IGraphPoint> GetRelations()
        {
            return m_Relations;
        }

        public virtual float GetRadius()
        {
            return m_Point.GetRadius();
        }

        /// <summary>
        /// Copies the given points into this point's own list; unlike OriginalHexGraphPoint,
        /// walkability is not updated from them.
        /// </summary>
        public void ReInitRelations(List<IGraphPoint> points)
        {
            m_Relations.Clear();
            m_Relations.AddRange(points);
        }

        public virtual float GetSphere_r()
        {
            return m_Point.GetSphere_r();
        }
    }
}
