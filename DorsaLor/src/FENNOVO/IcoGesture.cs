/*
 * Plays an animated gesture hint in the scene at the place a touch gesture was made. The hint sits
 * 20 units from the camera along the ray through the touch point. Swipe gestures are also turned
 * to follow the swipe direction.
 */
using UnityEngine;
using static GameGestures;

namespace FENNOVO
{
    public class IcoGesture : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Gesture;
        [SerializeField]
        private GestureType m_GType;
        [SerializeField]
        private RectTransform m_RTransform;
        [SerializeField]
        private Animator m_Animator;

        public GestureType GestureType
        {
            get { return m_GType; }
            private set { m_GType = value; }
        }

        public void StartAnimation(GestureTouch touch)
        {
            var ray = new Ray();

            // A swipe that starts from the person is centred on the gesture's middle point; every
            // other type uses the cast point.
            if (touch.type == GestureType.SwipeFromPerson)
            {
                ray = CameraTracker.m_Camera.ScreenPointToRay(touch.GetMiddlePoint());
            }
            else
            {
                ray = CameraTracker.m_Camera.ScreenPointToRay(touch.GetCastPoint());
            }

            // Places the hint on the camera ray at a fixed depth of 20 units rather than at a
            // physics hit.
            Vector3 hitPoint = ray.origin + ray.direction * 20.0f;

            // Only swipe types are rotated. The forward axis faces opposite the swipe, from the
            // first to the last point projected at the same depth. The up axis faces against
            // gravity at the hint position.
            if (touch.type == GestureType.Swipe || touch.type == GestureType.AnySwipe || touch.type == GestureType.SwipeFromPerson)
            {
                ray = CameraTracker.m_Camera.ScreenPointToRay(touch.GetFirstPoint());
                Vector3 first = ray.origin + ray.direction * 20.0f;

                ray = CameraTracker.m_Camera.ScreenPointToRay(touch.GetLastPoint());
                Vector3 last = ray.origin + ray.direction * 20.0f;

                var direction = (last - first).normalized;

                var rotation = Quaternion.LookRotation(-direction, -GameManager.GetGameManager().m_PhysicsManager.GetGravityForPosition(hitPoint));

                m_RTransform.rotation = rotation;
            }

            m_RTransform.position = hitPoint;
            gameObject.SetActive(true);

            // The "Open" trigger is set on every start, so a repeated gesture replays the
            // animation.
            m_Animator.SetTrigger("Open");
        }

        public void StopAnimation()
        {
            gameObject.SetActive(false);
        }
    }
}
