/*
 * Holds the walking graph for an arena together with the arena objects, sorted by type. Points
 * arrive in one batch through AddPoints, which also decides whether the graph is complete; until
 * it is, GetPoints hands out an empty list. Plague-zone events later lower the walkability of
 * single points found by key, so AddPoints must run before them. Arena objects are kept in one
 * list per type, filled by SetArenaObject and read by GetObjects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DorsaLor.Mobs.Welrora
{
    public class GraphManager
    {
        /// <summary>
        /// Pairs an untyped object with a type tag; GetObject returns it as object, so the caller
        /// casts by the tag.
        /// </summary>
        public class ArenaObject
        {
            public enum ArenaObjectType
            {
                ArenaFlag,
                TerrytoryFlag,
                TrainStation
            }

            private object m_Object;
            private ArenaObjectType m_Type;

            public ArenaObject(object obj, ArenaObjectType type)
            {
                m_Type = type;
                m_Object = obj;
            }

            public ArenaObjectType GetObjType()
            {
                return m_Type;
            }

            public object GetObject()
            {
                return m_Object;
            }
        }

        private List<IGraphPoint> m_Points;
        private Dictionary<int, IGraphPoint> m_PointsDic;
        private bool m_CompleteInit;

        private Dictionary<ArenaObject.ArenaObjectType, List<ArenaObject>> m_ArenaObjects;

        /// <summary>
        /// A list is made for every enum value up front, so SetArenaObject and GetObjects can index
        /// by any type without a missing key; a new enum value needs its own line here.
        /// </summary>
        public GraphManager()
        {
            m_Points = new List<IGraphPoint>();
            m_ArenaObjects = new Dictionary<ArenaObject.ArenaObjectType, List<ArenaObject>>();
            m_ArenaObjects[ArenaObject.ArenaObjectType.ArenaFlag] = new List<ArenaObject>();
            m_ArenaObjects[ArenaObject.ArenaObjectType.TerrytoryFlag] = new List<ArenaObject>();
            m_ArenaObjects[ArenaObject.ArenaObjectType.TrainStation] = new List<ArenaObject>();
        }

        /// <summary>
        /// Marks the point with this key as not fully walkable. The dictionary indexer throws if
        /// the key is absent, and m_PointsDic is null until AddPoints has run.
        /// </summary>
        public void OnAddInProgressPlagueZone(HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt)
        {
            IGraphPoint point = m_PointsDic[pointInfoSkirt.m_MyKey];
            if (point == null)
            {
                Debug.LogError("OnAddInProgressPlagueZone: mo such point");
            }
            else
            {
                point.SetFullyWalkable(false);
            }
        }

        /// <summary>
        /// Same lookup as above, but clears the point's walkable flag instead.
        /// </summary>
        public void OnAddInfectedPlagueZone(HexGridSphereWithSkirts.PointInfoSkirt pointInfoSkirt)
        {
            IGraphPoint point = m_PointsDic[pointInfoSkirt.m_MyKey];
            if (point == null)
            {
                Debug.LogError("OnAddInfectedPlagueZone: mo such point");
            }
            else
            {
                point.SetWalkable(false);
            }
        }

        public void SetArenaObject(ArenaObject obj)
        {
            m_ArenaObjects[obj.GetObjType()].Add(obj);
        }

        public List<ArenaObject> GetObjects(ArenaObject.ArenaObjectType type)
        {
            return m_ArenaObjects[type];
        }

        /// <summary>
        /// Keeps only the latest dictionary for key lookups but appends its values to the list, so
        /// a second call leaves the list holding points from both calls.
        /// </summary>
        public void AddPoints(Dictionary<int, IGraphPoint> pointsDic)
        {
            m_PointsDic = pointsDic;
            m_Points.AddRange(pointsDic.Select(kvp => kvp.Value).ToList());
            CheckIfComplete();
        }

        public bool WasInit()
        {
            return m_CompleteInit;
        }

        /// <summary>
        /// Complete means every point has a non-null relation list and every neighbour is itself a
        /// stored point; an empty graph counts as complete. Contains scans the list, so the cost
        /// grows with points times neighbours times points.
        /// </summary>
        private void CheckIfComplete()
        {
            m_CompleteInit = !m_Points.Any(point => point.GetRelations() == null ||
                                                    point.GetRelations().Any(p => !m_Points.Contains(p)));
        }

        public List<IGraphPoint> GetPoints()
        {
            return m_CompleteInit ? m_Points : new List<IGraphPoint>();
        }
    }
}
