/*
 * Weighted graph point whose step cost is fixed at construction: 1 if the wrapped point was fully
 * walkable, else 2.
 */
using UnityEngine;


namespace DorsaLor.Mobs.Welrora
{
    public class HexGraphPoint : GraphPointWithWeight
    {
        private int m_Cost = 1;

        public HexGraphPoint(OriginalHexGraphPoint point) : base(point)
        {
            m_Cost = point.IsFullyWalkable() ? 1 : 2;
        }

        public int GetCost()
        {
            return m_Cost;
        }
    }
}
