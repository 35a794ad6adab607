using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Horizontal row of shop buttons (buildings or planet skins) taken from the prefab buffer.
    /// Each Setup returns the previous buttons and gives every new one to m_OnSubscribeClbck with
    /// its index.
    /// </summary>
    public class BuildShopScroll : MonoBehaviour
    {
        public ScrollRect m_ScrollRect;
        public RectTransform m_RTrsContent;
        public float m_Border = 0f;
        public float m_Displacement = 0f;

        public UnityAction m_OnInitClbck;
        public UnityAction<GameObject, int> m_OnSubscribeClbck;

        private List<GameObject> m_Elements = new List<GameObject>();
        private ICanParentScale m_Parent;

        private bool m_Started = false;

        private Vector2 m_VTemp;

        private void OnInit()
        {
            if (m_OnInitClbck != null)
                m_OnInitClbck();
        }

        private void OnSubscribe(GameObject gobj, int index)
        {
            if (m_OnSubscribeClbck != null)
                m_OnSubscribeClbck(gobj, index);
        }

        void Start()
        {
            m_Started = true;
            OnInit();
        }

        public bool isInitialized()
        {
            return m_Started;
        }

        public void TryInit(ICanParentScale parent)
        {
            m_Parent = parent;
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

                gobj.transform.SetParent(m_RTrsContent, false);
                m_Elements.Add(gobj);
                OnSubscribe(gobj, i);
            }

            UpdateElementPositions();
        }

        /// <summary>
        /// Left to right from m_Border, m_Displacement apart, starting scrolled to the left.
        /// </summary>
        private void UpdateElementPositions()
        {
            float x = m_Border;
            for (int i = 0; i < m_Elements.Count; i++)
            {
                RectTransform rt = m_Elements[i].transform as RectTransform;
                m_VTemp = rt.anchoredPosition;
                m_VTemp.x = x + rt.sizeDelta.x / 2f;
                rt.anchoredPosition = m_VTemp;
                x += rt.sizeDelta.x + m_Displacement;
            }

            float width = m_Parent != null ? m_Parent.GetWidth() : 0f;
            m_RTrsContent.offsetMin = new Vector2(0, 0);
            m_RTrsContent.offsetMax = new Vector2(Mathf.Max(0f, x + m_Border - m_Displacement - width), 0);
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
        }
    }
}
