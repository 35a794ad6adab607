/*
 * Builds a horizontal strip of entries on top of ComplexScroll. Setup resizes m_List to exactly
 * count entries by instantiating missing ones or destroying the surplus, then rebuilds the list of
 * updatable entries and reports each entry. UpdateElementPositions lays the entries out left to
 * right, widens the content to fit and scrolls back to the left end.
 */
using System.Collections.Generic;
using UnityEngine;
namespace FENNOVO
{
    public class TalentScroll : ComplexScroll
    {
        private List<RectTransform> m_ToDestroy;

        private Vector2 m_VTemp;
        protected override void Awake()
        {
            m_ToDestroy = new List<RectTransform>();
        }

        public override void Setup(int count, PrefabUnsorted type, float iniContentDisp = 0)
        {
            base.Setup(count, type, iniContentDisp);
            if (!isInitialized())
                return;

            // The initial content displacement becomes the left margin, and entries are spaced 30
            // units apart.
            m_Border = m_IniContDisp;
            m_Displacement = 30f;

            m_ToDestroy.Clear();
            // Surplus entries at the end are collected first and destroyed after the growth step;
            // with 5 entries and count 3, entries 4 and 3 are removed.
            if (m_List.Count > count)
            {
                for (int i = m_List.Count - 1; i >= 0; i--)
                {
                    if (i >= count)
                        m_ToDestroy.Add(m_List[i]);
                    else break;
                }
            }

            if (m_List.Count < count)
            {
                for (int i = m_List.Count; i < count; i++)
                {
                    GameObject prefab = PrefabManager.LoadUnsortedPrefab(type) as GameObject;
                    GameObject GObj = GameObject.Instantiate(prefab);
                    RectTransform temp = GObj.GetComponent<RectTransform>();

                    temp.SetParent(m_RTrsContent, false);

                    m_List.Add(temp);
                    // Each new entry is announced with its index in m_List.
                    OnSetupItemSubscription(temp, m_List.Count - 1);
                }
            }

            if (m_ToDestroy != null)
            {
                for (int i = m_ToDestroy.Count - 1; i >= 0; i--)
                {
                    m_List.Remove(m_ToDestroy[i]);
                    Destroy(m_ToDestroy[i].gameObject);
                }
                m_ToDestroy.Clear();
            }

            // Only entries with an IUpdateble component are kept for updates.
            m_ToUpdate.Clear();
            IUpdateble updObj = null;
            for (int i = 0; i < m_List.Count; i++)
            {
                updObj = m_List[i].gameObject.GetComponent<IUpdateble>();
                if (updObj != null)
                    m_ToUpdate.Add(updObj);

                OnElementChange(m_List[i], i);
            }
        }

        public override void UpdateElementPositions()
        {
            float value = 0;
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i == 0)
                {
                    // Each entry keeps the previous entry's y, so all of them follow the first
                    // one. x starts at m_Border and advances by the previous width plus the gap.
                    m_VTemp = m_List[i].anchoredPosition;
                    m_VTemp.x = m_Border;
                }
                else
                {
                    m_VTemp = m_List[i - 1].anchoredPosition;
                    m_VTemp.x += m_List[i - 1].sizeDelta.x + m_Displacement;
                }

                value += m_List[i].sizeDelta.x;
                m_List[i].anchoredPosition = m_VTemp;
            }

            // Example: border 20, three 200-wide entries and gap 30 give x 20, 250, 480 and a
            // strip of 680, so in a 600-wide parent offsetMax.x is 80.
            float findResult = m_Border + value + (m_List.Count - 1) * m_Displacement;
            float negativeOffset = findResult - m_Parent.GetWidth();

            m_RTrsContent.offsetMin = new Vector2(0, 0);
            m_RTrsContent.offsetMax = new Vector2(negativeOffset, 0);
            m_ScrollRect.horizontalNormalizedPosition = 0;
        }

        public override void Tutorial()
        {
        }
    }
}
