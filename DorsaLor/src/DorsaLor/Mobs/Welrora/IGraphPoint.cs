/*
 * A graph point keyed by an int, with a position, radius, related points, walkable flags and a
 * weight that can be reset or decremented.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora
{
    public interface IGraphPoint
    {
        Vector3 GetPosition();

        List<IGraphPoint> GetRelations();

        float GetRadius();

        bool IsWalkable();

        void SetWalkable(bool walkable);

        void SetFullyWalkable(bool fullyWalkable);

        bool IsFullyWalkable();

        void RemoveReleation(int targetPointKey);

        int GetKey();

        float GetWeight();

        void ResetWeight();

        void DecWeight();
    }
}
