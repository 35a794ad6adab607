/*
 * Lane geometry for mob behaviour trees. On construction each path of the building manager's hex
 * grid becomes a Lane of world positions and the segments joining them. Nodes reach the lanes
 * through the ILaneContext methods, each of which checks the lane index and answers with a
 * sentinel (-1, false, or the unchanged point) when it is out of range. Direction along a lane is
 * not fixed: GetNextPointOnLane and IsPointReached both pick the neighbouring point closer to the
 * mob tag's enemy base, so a lane can be walked either way.
 */
namespace DorsaLor.AI
{
    using UnityEngine;
    using System.Collections.Generic;

    public sealed class MobContext : IContext, ILaneContext
    {
        /// <summary>
        /// One entry per hex grid path, added in path order, so a lane index is also an index into
        /// the grid's path list.
        /// </summary>
        private List<Lane> m_Lanes;

        /// <summary>
        /// Created once with the context, so every node ticking against this context writes into
        /// the same Tracer.
        /// </summary>
        private Tracer m_Tracer = new Tracer();

        public MobContext(GameManager gameManager)
        {
            var hexGridSphereWithSkirts = gameManager.m_BuildingManager.m_HexGrid;
            if (hexGridSphereWithSkirts != null && hexGridSphereWithSkirts.m_AllPaths != null)
            {
                this.m_Lanes = new List<Lane>(hexGridSphereWithSkirts.m_AllPaths.Count);
                foreach (var currentPath in hexGridSphereWithSkirts.m_AllPaths)
                {
                    this.m_Lanes.Add(new Lane(gameManager, currentPath.m_Path));
                }
            }
        }

        public Tracer Tracer
        {
            get { return this.m_Tracer; }
        }

        /// <summary>
        /// Copies the world position of one lane point into point. Returns false, with point set to
        /// the zero vector, when either index is out of range.
        /// </summary>
        public bool GetPointOnLane(int laneIndex, int pointIndex, out Vector3 point)
        {
            if (laneIndex >= 0 && laneIndex < this.m_Lanes.Count)
            {
                Lane lane = this.m_Lanes[laneIndex];
                if (pointIndex >= 0 && pointIndex < lane.Count)
                {
                    point = lane[pointIndex];
                    return true;
                }
            }

            point = default(Vector3);
            return false;
        }

        public int GetNearestPointOnLane(int laneIndex, Vector3 point)
        {
            if (laneIndex >= 0 && laneIndex < this.m_Lanes.Count)
            {
                return this.m_Lanes[laneIndex].GetClosetPoint(point);
            }

            return -1;
        }

        public float GetDistanceToPointOnLane(int laneIndex, int pointIndex, Vector3 point)
        {
            if (laneIndex >= 0 && laneIndex < this.m_Lanes.Count)
            {
                return this.m_Lanes[laneIndex].DistaceToPoint(pointIndex, point);
            }

            return -1f;
        }

        /// <summary>
        /// For an unknown lane the current index comes back unchanged, so the mob keeps its current
        /// point.
        /// </summary>
        public int GetNextPointOnLane(BaseObject.MobTag mobTag, int laneIndex, int pointOnLane)
        {
            if (laneIndex >= 0 && laneIndex < this.m_Lanes.Count)
            {
                return this.m_Lanes[laneIndex].GetNextPoint(mobTag, pointOnLane);
            }

            return pointOnLane;
        }

        public float GetDistanceToLane(int laneIndex, Vector3 point)
        {
            if (laneIndex >= 0 && laneIndex < this.m_Lanes.Count)
            {
                return this.m_Lanes[laneIndex].GetDistanceToLane(point);
            }

            return -1f;
        }

        public bool IsPointReached(BaseObject.MobTag mobTag, int laneIndex, int pointIndex, Vector3 point)
        {
            if (laneIndex >= 0 && laneIndex < this.m_Lanes.Count)
            {
                return this.m_Lanes[laneIndex].IsPointReached(mobTag, pointIndex, point);
            }

            return false;
        }

        /// <summary>
        /// Polyline for one path. m_Points holds the world positions of the path's cells in order,
        /// and m_Lines holds the segment from each point to the next, so n points give n - 1
        /// segments.
        /// </summary>
        private class Lane
        {
            private GameManager m_GameManager;

            private List<Vector3> m_Points;

            private List<Line> m_Lines;

            public Lane(GameManager gameMangaer, List<int> points)
            {
                this.m_GameManager = gameMangaer;
                this.m_Points = new List<Vector3>(points.Count);
                foreach (var point in points)
                {
                    // Each path entry is a cell index that the building manager converts to a
                    // world position.
                    this.m_Points.Add(gameMangaer.m_BuildingManager.GetPosition(point));
                }

                this.m_Lines = new List<Line>(points.Count - 1);
                for (int i = 1; i < this.m_Points.Count; i++)
                {
                    this.m_Lines.Add(new Line()
                    {
                        m_Start = this.m_Points[i - 1],
                        m_End = this.m_Points[i]
                    });
                }
            }

            public int Count
            {
                get { return this.m_Points.Count; }
            }

            public Vector3 this[int index]
            {
                get { return this.m_Points[index]; }
            }

            /// <summary>
            /// Compares squared distances, which rank points the same as true distances without a
            /// square root. The strict less-than keeps the first of equally near points, and an
            /// empty lane returns -1.
            /// </summary>
            public int GetClosetPoint(Vector3 point)
            {
                float currentDistance = float.MaxValue;
                int nearestPoint = -1;

                for (int i = 0; i < this.m_Points.Count; i++)
                {
                    float distace = Vector3.SqrMagnitude(point - this.m_Points[i]);
                    if (distace < currentDistance)
                    {
                        currentDistance = distace;
                        nearestPoint = i;
                    }
                }

                return nearestPoint;
            }

            public float DistaceToPoint(int pointOnLane, Vector3 point)
            {
                if (pointOnLane >= 0 && pointOnLane < this.m_Points.Count)
                {
                    return Vector3.Distance(point, this.m_Points[pointOnLane]);
                }

                return -1f;
            }

            /// <summary>
            /// Returns the smallest distance from point to any segment, measured to the closest
            /// point on each segment rather than to its ends. With fewer than two points there are
            /// no segments, and float.MaxValue is returned.
            /// </summary>
            public float GetDistanceToLane(Vector3 point)
            {
                float currentDistance = float.MaxValue;

                for (int i = 0; i < this.m_Lines.Count; i++)
                {
                    float distace = this.m_Lines[i].GetDistanceFrom(point);
                    if (distace < currentDistance)
                    {
                        currentDistance = distace;
                    }
                }

                return currentDistance;
            }

            /// <summary>
            /// Steps one point toward the enemy base of mobTag by comparing the previous and next
            /// points' squared distances to it. Example: points at x = 0, 10, 20 and base at x = 30
            /// with pointOnLane 1 give prevDist 900 and nextDist 100, so 2 is returned. At the
            /// first point prevDist stays float.MaxValue and the step is forward; at the last point
            /// nextDist does, so the step is back. Ties step forward.
            /// </summary>
            public int GetNextPoint(BaseObject.MobTag mobTag, int pointOnLane)
            {
                BuildingManagerArena bm = this.m_GameManager.m_BuildingManager as BuildingManagerArena;
                if (bm != null)
                {
                    Vector3 bl = bm.GetEnemyBaseLocation(mobTag);

                    float prevDist = float.MaxValue;
                    float nextDist = float.MaxValue;

                    if (pointOnLane > 0)
                    {
                        Vector3 p0 = this.m_Points[pointOnLane - 1];
                        prevDist = Vector3.SqrMagnitude(p0 - bl);
                    }

                    if (pointOnLane < this.m_Points.Count - 1)
                    {
                        Vector3 p1 = this.m_Points[pointOnLane + 1];
                        nextDist = Vector3.SqrMagnitude(p1 - bl);
                    }

                    if (prevDist < nextDist)
                    {
                        return pointOnLane - 1;
                    }

                    return pointOnLane + 1;
                }

                // Without a BuildingManagerArena there is no base to aim at, so the index is
                // returned unchanged.
                return pointOnLane;
            }

            /// <summary>
            /// Decides the direction of travel with the same neighbour comparison as GetNextPoint.
            /// It then tests the position against the segment ending at pointOnLane: IsAhead when
            /// heading forward, IsBehind when heading back.
            /// </summary>
            public bool IsPointReached(BaseObject.MobTag mobTag, int pointOnLane, Vector3 point)
            {
                BuildingManagerArena bm = this.m_GameManager.m_BuildingManager as BuildingManagerArena;
                if (bm != null)
                {
                    Vector3 bl = bm.GetEnemyBaseLocation(mobTag);

                    float prevDist = float.MaxValue;
                    float nextDist = float.MaxValue;

                    if (pointOnLane > 0)
                    {
                        Vector3 p0 = this.m_Points[pointOnLane - 1];
                        prevDist = Vector3.SqrMagnitude(p0 - bl);
                    }

                    if (pointOnLane < this.m_Points.Count - 1)
                    {
                        Vector3 p1 = this.m_Points[pointOnLane + 1];
                        nextDist = Vector3.SqrMagnitude(p1 - bl);
                    }

                    if (prevDist < nextDist)
                    {
                        return this.IsBehind(pointOnLane, point);
                    }

                    return this.IsAhead(pointOnLane, point);
                }

                return false;
            }

            private bool IsAhead(int pointOnLane, Vector3 point)
            {
                // Segment pointOnLane - 1 runs from point pointOnLane - 1 to point pointOnLane;
                // the clamp maps point 0 to the first segment.
                int index = Mathf.Clamp(pointOnLane - 1, 0, this.m_Lines.Count - 1);
                return this.m_Lines[index].IsAhead(point);
            }

            private bool IsBehind(int pointOnLane, Vector3 point)
            {
                int index = Mathf.Clamp(pointOnLane - 1, 0, this.m_Lines.Count - 1);
                return this.m_Lines[index].IsBehind(point);
            }

            /// <summary>
            /// One straight piece of a lane. Its tests project a position onto the segment with a
            /// parameter t, where 0 is m_Start and 1 is m_End.
            /// </summary>
            private struct Line
            {
                public Vector3 m_Start;
                public Vector3 m_End;

                public Vector3 GetClosestPoint(Vector3 point)
                {
                    var pv = point - this.m_Start;
                    var lv = this.m_End - this.m_Start;
                    float lvSqr = lv.sqrMagnitude;
                    float d = Vector3.Dot(pv, lv);
                    // t is the projection onto the line through the segment, in units of segment
                    // length. Example: start (0,0,0), end (10,0,0) and point (4,3,0) give d = 40,
                    // lvSqr = 100 and t = 0.4, so the closest point is (4,0,0) and GetDistanceFrom
                    // returns 3.
                    float t = d / lvSqr;

                    if (t < 0.0f)
                    {
                        return this.m_Start;
                    }

                    if (t > 1.0f)
                    {
                        return this.m_End;
                    }

                    return this.m_Start + lv * t;
                }

                public float GetDistanceFrom(Vector3 point)
                {
                    Vector3 closestPoint = this.GetClosestPoint(point);

                    return Vector3.Distance(point, closestPoint);
                }

                public bool IsAhead(Vector3 point)
                {
                    var pv = point - this.m_Start;
                    var lv = this.m_End - this.m_Start;
                    float lvSqr = lv.sqrMagnitude;
                    float d = Vector3.Dot(pv, lv);
                    float t = d / lvSqr;

                    // True once the projection reaches or passes m_End; on the segment above,
                    // (10.5,0,0) has t = 1.05 and counts as ahead.
                    return t >= 1.0f;
                }

                public bool IsBehind(Vector3 point)
                {
                    var pv = point - this.m_Start;
                    var lv = this.m_End - this.m_Start;
                    float lvSqr = lv.sqrMagnitude;
                    float d = Vector3.Dot(pv, lv);
                    float t = d / lvSqr;

                    // True for any projection at or before m_End, including positions before
                    // m_Start.
                    return t <= 1.0f;
                }
            }
        }
    }
}
