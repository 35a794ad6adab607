/*
 * A node of the hex walking graph, holding its key, position, two radii, walkability flags and
 * neighbour list. Its step cost is set once, in the constructor, from full walkability. Its weight
 * members do nothing, and GetWeight always returns 0. ReInitRelations replaces the neighbours and
 * can mark the point unwalkable when none of them is walkable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora
{
    public class OriginalHexGraphPoint : IGraphPoint
    {
        private int m_Key;
        protected List<IGraphPoint> m_Relations;

        private bool m_Walkabale;
        private bool m_FullyWalkable;

        /// <summary>
        /// Not updated by SetFullyWalkable, so it keeps the value computed when the point was
        /// built.
        /// </summary>
        private int m_Cost = 1;
        private Vector3 m_Pos;
        private float m_Sphere_r;
        private float m_Radius;

        public OriginalHexGraphPoint(int id, Vector3 pos, float r, float R, bool walkable, bool fullyWalkable)
        {
            m_Relations = new List<IGraphPoint>();

            m_Key = id;
            m_Walkabale = walkable;
            m_FullyWalkable = fullyWalkable;
            m_Sphere_r = r;
            m_Radius = R;
            m_Pos = pos;
            m_Cost = m_FullyWalkable ? 1 : 2;
        }

        public int GetKey()
        {
            return m_Key;
        }

        public int GetCost()
        {
            return m_Cost;
        }

        public Vector3 GetPosition()
        {
            return m_Pos;
        }

        public List<IGraphPoint> GetRelations()
        {
            return m_Relations;
        }

        /// <summary>
        /// Removes only the first neighbour with this key; if none matches, the list is unchanged.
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

        public float GetRadius()
        {
            return m_Radius;
        }

        public bool IsWalkable()
        {
            return m_Walkabale;
        }

        public void SetFullyWalkable(bool fullyWalkable)
        {
            m_FullyWalkable = fullyWalkable;
        }

        /// <summary>
        /// Sets the flag directly; this is the only way to make a point walkable again after
        /// ReInitRelations has cleared it.
        /// </summary>
        public void SetWalkable(bool walkable)
        {
            m_Walkabale = walkable;
        }

        public bool IsFullyWalkable()
        {
            return m_FullyWalkable;
        }

        public float GetSphere_r()
        {
            return m_Sphere_r;
        }

        public float GetWeight()
        {
            return 0;
        }

        public void ResetWeight()
        {
        }

        public void DecWeight()
        {
        }

        /// <summary>
        /// Neighbours are assigned before the check because the check reads them. All returns true
        /// on an empty list, so passing no neighbours also marks the point unwalkable; nothing here
        /// sets it walkable.
        /// </summary>
        public void ReInitRelations(List<IGraphPoint> points)
        {
            m_Relations.Clear();
            m_Relations.AddRange(points);

            if (m_Relations.All(p => !p.IsWalkable()))
            {
                m_Walkabale = false;
            }
        }
    }
}
