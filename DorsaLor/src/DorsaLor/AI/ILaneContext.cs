/*
 * Lane queries, each naming a lane by index and points on it by point index: positions, nearest
 * points, distances, the next point for a MobTag and whether a point is reached.
 */
namespace DorsaLor.AI
{
    public interface ILaneContext
    {
        bool GetPointOnLane(int laneIndex, int pointIndex, out UnityEngine.Vector3 point);

        int GetNearestPointOnLane(int laneIndex, UnityEngine.Vector3 point);

        float GetDistanceToPointOnLane(int laneIndex, int pointIndex, UnityEngine.Vector3 point);

        float GetDistanceToLane(int laneIndex, UnityEngine.Vector3 point);

        int GetNextPointOnLane(BaseObject.MobTag mobTag, int laneIndex, int pointOnLane);

        bool IsPointReached(BaseObject.MobTag mobTag, int laneIndex, int pointIndex, UnityEngine.Vector3 point);
    }
}
