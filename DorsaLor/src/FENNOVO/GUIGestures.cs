/*
 * Shows on-screen feedback for recognised touch gestures. Taps place a pooled world-space tap
 * effect, and every other gesture type plays the matching IcoGesture animation. SetParent attaches
 * or detaches the overlay and stops any running animations.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENNOVO
{ 
    public class GUIGestures : MonoBehaviour
    {
        public List<IcoGesture> m_Gestures;
        public RectTransform m_RTransform;

        public void SetParent(Transform parent)
        {
            // The second argument is true only when detaching, so a detached overlay keeps its
            // world position and an attached one keeps its local layout.
            m_RTransform.SetParent(parent, parent == null);
            if (parent != null)
            {
                // Moving it to the first sibling draws it behind the parent's other UI children.
                m_RTransform.SetAsFirstSibling();
                HideAll();
            }

            gameObject.SetActive(parent != null);
        }

        public void ShowGesture(GameGestures.GestureTouch touch)
        {
            if (touch.type == GameGestures.GestureType.Tap || touch.type == GameGestures.GestureType.TapTwoFingers)
            {
                var effect = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.TapEffect);

                // With no pooled tap effect available, the tap shows nothing.
                if (effect == null) return;

                var effTransform = effect.transform;

                effTransform.position = GUIManager.m_MyGameManager.m_PhysicsManager.GetProjectionOfThePoint(touch.GetFirstPoint());
                // The effect's up axis is set to point against gravity at the projected point. The
                // next line then lifts it 1.5 units along that axis.
                effTransform.up = -GUIManager.m_MyGameManager.m_PhysicsManager.GetGravityForPosition(effTransform.position);

                effTransform.position += effTransform.up * 1.5f;
            }
            else
            {
                // Uses the first IcoGesture whose type matches; a gesture type with no entry shows
                // nothing.
                var gesture = m_Gestures.Find(x => x.GestureType == touch.type);

                if (gesture != null)
                    gesture.StartAnimation(touch);
            }
        }
        private void OnDisable()
        {
            HideAll();
        }

        private void HideAll()
        {
            for (int i = 0; i < m_Gestures.Count; i++)
                m_Gestures[i].StopAnimation();
        }
    }
}
