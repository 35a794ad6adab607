using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using DorsaLor.Info;
using SimpleJSONExt;
using UnityEngine.Purchasing;

#if USE_FACEBOOK
using Facebook.Unity;
#endif
using DorsaLor.Network.API;

namespace FENNOVO
{
    public class WayHelper3D : UnityEngine.MonoBehaviour
    {
        Transform m_ArrowsTransform;
        Transform m_WayPointTransform;

        BaseObject m_Object;
        Transform m_Goal;

        Vector3 m_Point;

        PhysicsManager m_PhysicsManager;

        float m_Distance;
        Vector3 m_Direction;
        public void StartAnimation(BaseObject bobject, Vector3 point)
        {
            m_Object = bobject;
            m_Goal = null;
            m_Point = point;

            m_PhysicsManager = bobject.m_MyGameManager.m_PhysicsManager;

            if (m_ArrowsTransform == null)
            {
                var arrowsPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.TutorialArrows, true);
                m_ArrowsTransform = arrowsPrefab.transform;
            }
            m_ArrowsTransform.gameObject.SetActive(true);
            LocateArrows(bobject.GetLocalPosition(), point);


            if (m_WayPointTransform == null)
            {
                GameObject waypoint = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.TutorialRing, true);
                m_WayPointTransform = waypoint.transform;
            }
            m_WayPointTransform.gameObject.SetActive(true);
            LocateWayPoint();


            enabled = true;
        }

        public void StartAnimation(BaseObject bobject, Transform goal)
        {
            m_Object = bobject;
            m_Goal = goal;

            m_PhysicsManager = bobject.m_MyGameManager.m_PhysicsManager;

            if (m_ArrowsTransform == null)
            {
                var arrowsPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.TutorialArrows, true);
                m_ArrowsTransform = arrowsPrefab.transform;
            }
            m_ArrowsTransform.gameObject.SetActive(true);
            LocateArrows(bobject.GetLocalPosition(), m_Goal.localPosition);

            enabled = true;
        }


        void Update()
        {
            if (m_Goal != null)
            {
                m_Point = m_Goal.localPosition;
            }
            LocateArrows(m_Object.GetLocalPosition(), m_Point);
        }

        public void StopAnimation()
        {
            if (m_ArrowsTransform != null)
            {
                m_ArrowsTransform.gameObject.SetActive(false);
            }

            if (m_WayPointTransform != null)
            {
                m_WayPointTransform.gameObject.SetActive(false);
            }

            enabled = false;
        }

        void LocateArrows(Vector3 from, Vector3 to)
        {
            m_Direction = to - from;
            m_Direction.Normalize();

            Vector3 offsetPosition = from + m_Direction * m_Distance;

            offsetPosition = m_PhysicsManager.GetPointOnSurface(offsetPosition, 0.1f);

            Vector3 up = -m_PhysicsManager.GetGravityForPosition(offsetPosition);
            m_Direction = PhysicsManager.GetLookVectorProjection(to - offsetPosition, up);

            m_ArrowsTransform.localPosition = offsetPosition;
            m_ArrowsTransform.localRotation = Quaternion.LookRotation(m_Direction, up);
        }

        void LocateWayPoint()
        {
            Vector3 up = -m_PhysicsManager.GetGravityForPosition(m_Point);

            m_WayPointTransform.localPosition = m_Point;
            m_WayPointTransform.localRotation = Quaternion.LookRotation(-m_Direction, up);

            m_PhysicsManager.PutStaticObjectOnTheSurface(m_WayPointTransform, 0f);
        }
  }
}
