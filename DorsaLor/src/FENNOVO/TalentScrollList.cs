/*
 * Lays out talent info cards in vertical columns, one list per talent row count from
 * TalentsManager, and forwards per-frame updates to the cards while enabled. Start allocates the
 * lists before raising m_OnInitClbck, so InitRow calls belong after that callback. InitRow returns
 * a column's old cards to the prefab buffer, fetches buffered instances and places them.
 * UpdateScrollPosition sizes the content to the longest column and scrolls to the top.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

namespace FENNOVO
{
    public class TalentScrollList: MonoBehaviour, IUpdateble
    {
        /// <summary>
        /// Fixed layout in content units: padding above and below the cards, and each card's cell
        /// width and height.
        /// </summary>
        private static float m_BorderUp = 140f;
        private static float m_BorderDown = 106f;

        private static float m_TalScrollInfoWidth = 177f;
        private static float m_TalScrollInfoHeight = 275f;

        public GUICanvasWindow m_Parent;
        public UnityEngine.UI.ScrollRect m_ScrollRect;
        public RectTransform m_RTrsContent;
        public RectTransform m_RTransform;

        public UnityAction m_OnInitClbck;
        public UnityAction<int, int, TalScrollInfo> m_OnSubscribeClbck;

        private List<List<TalScrollInfo>> m_Scrolls;

        private bool m_Started;
        /// <summary>
        /// Tracks OnEnable and OnDisable; UpdateObject runs only while enabled and after Start.
        /// </summary>
        private bool m_Visible;

        void OnInit()
        {
            if (m_OnInitClbck != null)
                m_OnInitClbck();
        }

        void OnSubscribe(int row, int index, TalScrollInfo info)
        {
            if (m_OnSubscribeClbck != null)
                m_OnSubscribeClbck(row, index, info);
        }

        void OnEnable()
        {
            m_Visible = true;
        }

        void Start()
        {
            InitScrolls();

            m_Started = true;
            OnInit();

        }

        private void InitScrolls()
        {
            m_Scrolls = new List<List<TalScrollInfo>>();
            for (int i = 0; i < TalentsManager.GetTalentRowsCount(); i++)
            {
                m_Scrolls.Add(new List<TalScrollInfo>());
            }
        }

        public void InitRow(int row, int count)
        {
            // Rows at or beyond the count created at Start are ignored.
            if (row >= m_Scrolls.Count)
                return;

            ClearElements(row);

            GameObject usablePrefab = null;

            RectTransform temp = null;
            TalScrollInfo scrollInfo = null;

            for (int i = 0; i < count; i++)
            {
                usablePrefab = PrefabManager.GetInstantiatedPrefab(PrfUIUnsortBuffered.TalScrollInfo);
                // A buffered instance may carry state from earlier use, so it is cleared before
                // reuse.
                IBufferable bufferable = usablePrefab.GetComponent<IBufferable>();
                if (bufferable != null)
                    bufferable.ClearForBuffer();

                temp = usablePrefab.GetComponent<RectTransform>();
                temp.SetParent(m_RTrsContent, false);

                // The row index picks the horizontal cell and i the vertical one. Row 2, card 1
                // sits at x 2 × 177 + 88.5 = 442.5 and y -(140 + 275 + 137.5) = -552.5.
                m_VTemp.x = row * m_TalScrollInfoWidth + m_TalScrollInfoWidth / 2f;
                m_VTemp.y = -(m_BorderUp + i * m_TalScrollInfoHeight + m_TalScrollInfoHeight / 2f);
                temp.anchoredPosition = m_VTemp;

                scrollInfo = usablePrefab.GetComponent<TalScrollInfo>();
                m_Scrolls[row].Add(scrollInfo);

                OnSubscribe(row, i, scrollInfo);
            }
        }

        private void ReturnTalScrollButtonToBuffer()
        {

        }

        public void SortRow(int row)
        {

        }

        private Vector2 m_VTemp;
        public void UpdateScrollPosition()
        {
            // Picks the row with the most cards; on a tie the first such row wins.
            int max = int.MinValue;
            int maxFrameIndex = 0;
            for (int i = 0; i < m_Scrolls.Count; i++)
            {
                if (m_Scrolls[i].Count > max)
                {
                    max = m_Scrolls[i].Count;
                    maxFrameIndex = i;
                }
            }

            float result = 0;
            // The height is that row's card heights plus the top border, raised to at least the
            // parent height, then plus the bottom border. Three 275-high cards in an 800-high
            // parent give 825 + 140 = 965, then 1071. offsetMax.y stretches the content by that
            // amount minus this transform's height.
            for (int i = 0; i < m_Scrolls[maxFrameIndex].Count; i++)
            {
                result +=  m_Scrolls[maxFrameIndex][i].m_RTransform.sizeDelta.y;
            }

            result += m_BorderUp;

            if(result < m_Parent.GetHeight())
                result =  m_Parent.GetHeight();

            result += m_BorderDown;

            m_RTrsContent.offsetMin = new Vector2(m_RTrsContent.offsetMin.x, 0f);
            m_RTrsContent.offsetMax = new Vector2(m_RTrsContent.offsetMax.x, result - m_RTransform.rect.height);
            m_ScrollRect.verticalNormalizedPosition = 1;
        }

        /// <summary>
        /// Returns the live list, so callers' changes affect later updates and clearing; rows at or
        /// past the count give null.
        /// </summary>
        public List<TalScrollInfo> GetScrollList(int row)
        {
            if (m_Scrolls.Count <= row)
                return null;

            return m_Scrolls[row];
        }

        public List<List<TalScrollInfo>> GetScrolls()
        {
            return m_Scrolls;
        }

        public bool isInitialized()
        {
            return m_Started;
        }

        public bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public void UpdateObject(float time)
        {
            if (!isUpdateAllowed())
                return;

            for (int i = 0; i < m_Scrolls.Count; i++)
            {
                for (int j = 0; j < m_Scrolls[i].Count; j++)
                {
                    m_Scrolls[i][j].UpdateObject(time);
                }
            }
        }

        public void ClearElements()
        {
            for (int i = 0; i < m_Scrolls.Count; i++)
            {
                ClearElements(i);
            }
        }

        private void ClearElements(int row)
        {
            if (m_Scrolls[row].Count > 0)
            {
                // Each card is cleared and handed back to PrefabsBuffer before the row list is
                // emptied.
                for (int i = m_Scrolls[row].Count - 1; i >= 0; i--)
                {
                    m_Scrolls[row][i].ClearForBuffer();
                    PrefabsBuffer.LetPrefabGo(m_Scrolls[row][i].gameObject, null, false);
                }
            }
            m_Scrolls[row].Clear();
        }

        void OnDisable()
        {
            m_Visible = false;
        }
    }
}
