using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FENNOVO
{
    /// <summary>
    /// Horizontal row of shop buttons (buildings or planet skins) taken from the prefab buffer.
    /// Each Setup returns the previous buttons and gives every new one to m_OnSubscribeClbck with
    /// its index.
    /// </summary>
    public class BuildShopScroll : ComplexScroll
    {
        public UnityAction<GameObject, int> m_OnSubscribeClbck;

        private List<GameObject> m_Elements = new List<GameObject>();

        private void OnSubscribe(GameObject gobj, int index)
        {
            if (m_OnSubscribeClbck != null)
                m_OnSubscribeClbck(gobj, index);
        }

        public void Setup(int count, PrfUIUnsortBuffered type)
        {
            ClearElements();

            for (int i = 0; i < count; i++)
            {
                GameObject gobj = PrefabManager.GetInstantiatedPrefab(type);
                if (gobj == null)
                    break;

                // A reused button may carry the state of its last page.
                IBufferable bufferable = gobj.GetComponent<IBufferable>();
                if (bufferable != null)
                    bufferable.ClearForBuffer();

                RectTransform rt = gobj.transform as RectTransform;
                rt.SetParent(m_RTrsContent, false);
                m_Elements.Add(gobj);
                m_List.Add(rt);
                OnSubscribe(gobj, i);
            }

            UpdateElementPositions();
            if (m_ScrollRect != null)
                m_ScrollRect.horizontalNormalizedPosition = 0;
        }

        public List<GameObject> GetElements()
        {
            return m_Elements;
        }

        /// <summary>
        /// Gives every button back to the buffer.
        /// </summary>
        public void ClearElements()
        {
            for (int i = m_Elements.Count - 1; i >= 0; i--)
            {
                PrefabsBuffer.LetPrefabGo(m_Elements[i]);
            }
            m_Elements.Clear();
            m_List.Clear();
        }
    }
}
