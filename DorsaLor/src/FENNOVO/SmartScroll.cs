/*
 * Recycles a fixed pool of instantiated rows to show a vertical list that can be far longer than
 * the pool, stacking rows downward or upward depending on m_Down. Start caches the view height and
 * marks the component ready; TryInit sets the parent scale context, computes on-screen visibility
 * limits and destroys old rows. Setup instantiates enough rows to cover the view, binds them to
 * data indices 0 onward and lays them out. While scrolling, OnValueChanged uses BorderBreak to
 * move edge rows that left the view to the opposite end, shift the m_LowerBound..m_UpperBound
 * window and report new bindings, and DimensionChange restacks rows by real height.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace FENNOVO
{
    public class SmartScroll : MonoBehaviour
    {
        /// <summary>
        /// Space kept before the first row; together with m_Disp, the gap between rows, it feeds
        /// every position formula below.
        /// </summary>
        public float m_Border;
        public float m_Disp;
        public ScrollRect m_ScrollRect;
        public RectTransform m_RTrsScrollView;
        public RectTransform m_RTrsContent;
        /// <summary>
        /// True stacks rows with negative anchored y and keeps offsetMax fixed; false stacks them
        /// with positive y and keeps offsetMin fixed.
        /// </summary>
        public bool m_Down;

        /// <summary>
        /// Optional hooks; each private wrapper below checks for null, so unset callbacks are
        /// simply skipped.
        /// </summary>
        public UnityAction m_OnInitClbck;
        public UnityAction<GameObject, int> m_OnElementChangeClbck;
        public UnityAction<GameObject, int, bool> m_OnElementChangeForceClbck;
        public UnityAction<GameObject> m_OnSetupSubscriptionClbck;
        public UnityAction<float> m_OnScrollMoveClbck;

        /// <summary>
        /// Row height read from the prefab. It sets the provisional spacing and estimates the
        /// height of data items not currently bound to a row.
        /// </summary>
        private float m_BtnMinHeight;
        private float m_BtnMinHeightHalf;
        private float m_ContentMinHeight;
        /// <summary>
        /// Content offset last reported through OnScrollMove. Setup resets it to 0, and it changes
        /// only when the offset moves more than 5 units away from it.
        /// </summary>
        private float m_PrevYValue;
        private float m_PixelValue;

        /// <summary>
        /// Visibility limits in parent-scaled screen y, set by TryInit; BorderBreak compares row
        /// positions against them.
        /// </summary>
        private float m_TopVisMin;
        private float m_BottomVisMin;

        /// <summary>
        /// Total list height that the content offsets are sized to; DimensionChange recomputes it.
        /// </summary>
        private float m_ActualHeight;

        private int m_VisibleCount;
        /// <summary>
        /// Number of data items to show; when it reaches or exceeds the pool size, scrolling
        /// recycles rows.
        /// </summary>
        private int m_ActualCount;

        /// <summary>
        /// Inclusive range of data indices bound to pooled rows, with m_List[0] holding
        /// m_LowerBound.
        /// </summary>
        private int m_LowerBound;
        private int m_UpperBound;

        private static float c_Sensivity = 10f;
        public float m_TestScale = 3f;

        private bool m_Started;
        /// <summary>
        /// Set when the latest recycle moved a row to the front of m_List. DimensionChange then
        /// places rows relative to their successor instead of restacking from the top.
        /// </summary>
        private bool m_BackScrollStarted;

        /// <summary>
        /// Pairs a pooled row with its fitter and its list position. The fitter's size-change event
        /// is forwarded as this element's m_Index, so m_Index must match the element's slot in
        /// m_List.
        /// </summary>
        [System.Serializable]
        public class ListElement
        {
            public UnityAction<int> m_DimensionChange;
            public RectTransform m_RTransform;
            public GameObject m_GameObject;
            public CustomFitter m_Fitter;
            public int m_Index;
            /// <summary>
            /// Marks a row that a recycle moved to the front; DimensionChange reads it together
            /// with m_BackScrollStarted, and InternatlSetup clears it.
            /// </summary>
            public bool m_ReturningToTheTop;

            public ListElement(RectTransform rtrs, GameObject gobj, CustomFitter fitter, int index)
            {
                m_RTransform = rtrs;
                m_GameObject = gobj;
                m_Fitter = fitter;
                m_Index = index;

                // A row without a CustomFitter never triggers m_DimensionChange and keeps whatever
                // layout it was given.
                if (m_Fitter != null)
                    m_Fitter.m_OnDimensionChangeClbck += OnDimensionChange;
            }

            private void OnDimensionChange()
            {
                if (m_DimensionChange != null)
                    m_DimensionChange(m_Index);
            }

            /// <summary>
            /// Also renames the GameObject; index 3 becomes idx_3.
            /// </summary>
            public void SetIndex(int index)
            {
                m_Index = index;
                m_GameObject.name = "idx_" + m_Index.ToString();
            }
        }

        /// <summary>
        /// Pooled rows in display order; OnValueChanged rotates entries between the ends instead of
        /// creating new rows.
        /// </summary>
        public List<ListElement> m_List;

        private float m_IniContDisp;
        private float m_IniScrollTopDisp;
        private ICanParentScale m_Parent;

        /// <summary>
        /// View height cached at Start; TryInit's limits and PopulateScrollWithElements' fill test
        /// depend on it.
        /// </summary>
        private float m_ScrollLength;
        private float m_ScrollHalfLength;

        private void OnInit()
        {
            if (m_OnInitClbck != null)
                m_OnInitClbck();
        }

        private void OnElementChange(GameObject gobj, int index)
        {
            if (m_OnElementChangeClbck != null)
                m_OnElementChangeClbck(gobj, index);
        }

        private void OnElementChangeForce(GameObject gobj, int index, bool forceUpdate)
        {
            if (m_OnElementChangeForceClbck != null)
                m_OnElementChangeForceClbck(gobj, index, forceUpdate);
        }

        private void OnSetupItemSubscription(GameObject gobj)
        {
            if (m_OnSetupSubscriptionClbck != null)
                m_OnSetupSubscriptionClbck(gobj);
        }

        private void OnScrollMove(float offset)
        {
            if (m_OnScrollMoveClbck != null)
                m_OnScrollMoveClbck(offset);
        }

        /// <summary>
        /// This must run before TryInit and Setup, which both return early until m_Started is set.
        /// OnInit lets the owner begin that sequence.
        /// </summary>
        void Start()
        {
            if (m_ScrollRect == null)
                m_ScrollRect = gameObject.GetComponent<ScrollRect>();

            m_ScrollRect.scrollSensitivity = c_Sensivity;

            m_List = new List<ListElement>();

            m_ScrollLength = m_RTrsScrollView.rect.height;
            m_ScrollHalfLength = m_ScrollLength / 2;
            m_Started = true;

            OnInit();
        }

        public bool isInitialized()
        {
            return m_Started;
        }

        public void TryInit(ICanParentScale parent, float iniContentDisp = 0, int iniTopScrollDisp = 0)
        {
            if (!isInitialized())
                return;

            m_Parent = parent;
            m_IniContDisp = iniContentDisp;
            m_IniScrollTopDisp = iniTopScrollDisp;

           
            // The view's y is taken in screen space when the parent renders through a camera, and
            // as world y otherwise. It is then divided by the parent scale to match BorderBreak's
            // measurements. For example, y 600, half length 250 and top displacement 40 give
            // m_TopVisMin 810 and m_BottomVisMin 350.
            float yPos = m_RTrsScrollView.position.y;
            Canvas canvas = GUIManager.m_Instance.GetCanvasByType(m_Parent.GetCanvasType());
            if (m_Parent.isInCamera() && canvas != null && canvas.worldCamera != null)
                yPos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, m_RTrsScrollView.position).y;

            yPos /= m_Parent.GetScale();
            m_TopVisMin = yPos + (m_ScrollHalfLength - m_IniScrollTopDisp);
            m_BottomVisMin = yPos - m_ScrollHalfLength;

            // Destroying every row empties the pool, so the next Setup instantiates a fresh set
            // from its prefab.
            for (int i = m_List.Count - 1; i >= 0; i--)
                Destroy(m_List[i].m_GameObject);
            m_List.Clear();
        }

        public void Setup(int actualCount, PrefabUnsorted ptype, bool addScale = false)
        {
            GameObject prf = PrefabManager.LoadUnsortedPrefab(ptype) as GameObject;
            // If the prefab fails to load, the scroll is left untouched.
            if (prf == null)
                return;

            InternatlSetup(actualCount, prf, addScale);
        }

        public void Setup(int actualCount, PrfUIUnsortBuffered ptype, bool addScale = false)
        {
            GameObject prf = PrefabManager.LoadUnsortedPrefab(ptype) as GameObject;
            if (prf == null)
                return;

            InternatlSetup(actualCount, prf, addScale);
        }

        private void InternatlSetup(int actualCount, GameObject gobj, bool addScale = false)
        {
            if (!isInitialized())
                return;

            m_ActualCount = actualCount;

            float dispVal = 0;

            PopulateScrollWithElements(gobj, addScale);

            // Calling SetAsFirstSibling in ascending order leaves these rows in reverse sibling
            // order among themselves, with the last row first.
            for (int i = 0; i < m_List.Count; i++)
            {
                // Only the first m_ActualCount rows are shown; with 3 items and 6 rows, rows 3 to
                // 5 stay inactive.
                m_List[i].m_GameObject.SetActive(i < m_ActualCount);
                m_List[i].m_ReturningToTheTop = false;
                m_List[i].SetIndex(i);
                m_List[i].m_RTransform.SetAsFirstSibling();
                if (m_List[i].m_GameObject.activeSelf)
                {
                    OnElementChange(m_List[i].m_GameObject, i);
                    OnElementChangeForce(m_List[i].m_GameObject, i, true);
                    // Provisional spacing uses the prefab height. With border 10, gap 5, height
                    // 100 and no initial displacement, row 2 sits at 10 + 10 + 50 + 200 = 270, or
                    // -270 when m_Down. DimensionChange(0) then corrects this for real heights.
                    dispVal = m_Border + i * m_Disp + m_BtnMinHeight / 2f + i * m_BtnMinHeight + m_IniContDisp;
                    m_List[i].m_RTransform.anchoredPosition = new Vector2(0, m_Down ? -dispVal : dispVal);
                }
            }

            if (m_ActualCount > 0)
            {
                m_RTrsScrollView.gameObject.SetActive(true);
                // Resets the offset on the edge the rows stack from, returning the content to its
                // start; DimensionChange then sets the opposite offset.
                if (m_Down)
                    m_RTrsContent.offsetMax = new Vector2(0.0f, 0.0f);
                else
                    m_RTrsContent.offsetMin = new Vector2(0.0f, 0.0f);

                m_LowerBound = 0;
                // Binds data indices 0 up to the smaller of pool size and item count, minus one;
                // 50 items and 6 rows give 0..5.
                m_UpperBound = m_ActualCount > m_List.Count ? m_List.Count - 1 : m_ActualCount - 1;

                m_PrevYValue = 0.0f;
                m_BackScrollStarted = false;

                DimensionChange(0);
            }

            else
                m_RTrsScrollView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates rows only while the pool is empty, so repeated Setup calls reuse the existing
        /// rows and keep the first prefab's m_BtnMinHeight.
        /// </summary>
        private void PopulateScrollWithElements(GameObject prf, bool addScale = false)
        {
            if (m_List.Count == 0)
            {
                float anchoredPos = 0.0f;
                if (prf == null)
                    return;

                RectTransform temp = null;
                int index = 0;

                temp = prf.transform as RectTransform;
                m_BtnMinHeight = temp.sizeDelta.y;
                m_BtnMinHeightHalf = m_BtnMinHeight / 2;
                if (addScale)
                {
                    // With addScale, the reference height and each instance's height are divided
                    // by ScaleManager.m_ScaleAdditional.
                    m_BtnMinHeight = temp.sizeDelta.y / ScaleManager.m_ScaleAdditional;
                    m_BtnMinHeightHalf = m_BtnMinHeight / 2;
                }

                // Adds rows until the last one's provisional center passes the view length plus
                // half a row. For a 500 view, height 100, border 10 and gap 5, the centers run 60,
                // 165, 270, 375, 480, 585, so six rows are made. The do-while always creates at
                // least one row.
                do
                {
                    temp = null;
                    GameObject gobj;
                    gobj =  GameObject.Instantiate(prf);
                    temp = gobj.GetComponent<RectTransform>();
                    CustomFitter fitter = temp.GetComponent<CustomFitter>();

                    temp.SetParent(m_RTrsContent, false);

                    if (addScale)
                    {
                        temp.sizeDelta = new Vector2(temp.sizeDelta.x, temp.sizeDelta.y / ScaleManager.m_ScaleAdditional);
                    }

                    ListElement elem = new ListElement(temp, gobj, fitter, index);
                    // Size changes reported by this row's fitter restack the list from its current
                    // index.
                    elem.m_DimensionChange += DimensionChange;
                    m_List.Add(elem);
                    OnSetupItemSubscription(gobj);

                    anchoredPos = m_Border + index * m_Disp + m_BtnMinHeightHalf + index * m_BtnMinHeight;
                    index++;
                }
                while (anchoredPos <= m_ScrollLength + m_BtnMinHeight / 2);
            }
        }

        /// <summary>
        /// Restacks rows by their actual heights starting at index and resizes the content. Rows
        /// before index keep their positions. Each later row is placed half of both heights plus
        /// m_Disp beyond the previous row, so a row that grows pushes every row after it.
        /// </summary>
        private void DimensionChange(int index)
        {
            float anchoredPos = 0.0f;

            // After a recycle to the front, the row at index and the rows before it are placed
            // relative to their successor. Rows after index and the content size stay as they are.
            if (m_BackScrollStarted && m_List[index].m_ReturningToTheTop)
            {
                for (int i = index; i >= 0; i--)
                {
                    // When index is the last row, every iteration is skipped, since there is no
                    // next row to anchor to.
                    if (index == m_List.Count - 1)
                        continue;

                    if (m_Down)
                    {
                        // In m_Down mode the row goes above its successor, otherwise below it, by
                        // half of both heights plus the gap.
                        anchoredPos = m_List[i + 1].m_RTransform.anchoredPosition.y + (m_List[i + 1].m_RTransform.sizeDelta.y + m_List[i].m_RTransform.sizeDelta.y) / 2 + m_Disp;
                        m_List[i].m_RTransform.anchoredPosition = new Vector2(0, anchoredPos);

                    }
                    else
                    {
                        anchoredPos = m_List[i + 1].m_RTransform.anchoredPosition.y - (m_List[i + 1].m_RTransform.sizeDelta.y + m_List[i].m_RTransform.sizeDelta.y) / 2 - m_Disp;
                        m_List[i].m_RTransform.anchoredPosition = new Vector2(0, anchoredPos);
                    }
                }
                return;
            }

            for (int i = index; i < m_List.Count; i++)
            {
                if (i == 0)
                {
                    // The first row's near edge sits m_Border + m_IniContDisp from the content
                    // edge; height 80, border 10 and no initial displacement give y 50, or -50
                    // when m_Down.
                    if (m_Down)
                        anchoredPos = -m_Border - m_IniContDisp - m_List[i].m_RTransform.sizeDelta.y / 2;
                    else
                        anchoredPos = m_Border + m_IniContDisp + m_List[i].m_RTransform.sizeDelta.y / 2;
                }
                else
                {
                    // Each next row starts m_Disp past the previous row's far edge. For example, a
                    // previous row at -50 with height 80 and this row 120, gap 5, gives -50 - 100
                    // - 5 = -155.
                    if(m_Down)
                        anchoredPos = m_List[i - 1].m_RTransform.anchoredPosition.y - (m_List[i - 1].m_RTransform.sizeDelta.y + m_List[i].m_RTransform.sizeDelta.y) / 2 - m_Disp;
                    else
                        anchoredPos = m_List[i - 1].m_RTransform.anchoredPosition.y + (m_List[i - 1].m_RTransform.sizeDelta.y + m_List[i].m_RTransform.sizeDelta.y) / 2 + m_Disp;
                }


                m_List[i].m_RTransform.anchoredPosition = new Vector2(0, anchoredPos);
            }

            // With recycling, the height is the last pooled row's far edge plus room for unbound
            // items at the prefab height. For 50 items, upper bound 5, height 100 and gap 5, that
            // adds 44 × 105 = 4620.
            if (m_ActualCount >= m_List.Count)
            {
                if (m_List.Count > 0)
                {
                    float halfSizeY = m_List[m_List.Count - 1].m_RTransform.sizeDelta.y / 2;
                    if (m_Down)
                        m_ActualHeight = -(anchoredPos - halfSizeY);
                    else
                        m_ActualHeight = anchoredPos + halfSizeY;

                    m_ActualHeight += (m_ActualCount - m_UpperBound - 1) * (m_BtnMinHeight + m_Disp);
                }
            }
            else
            {
                // Without recycling, the height is the active rows' heights and the gaps between
                // them plus the leading border and initial displacement.
                int count = 0;
                float sizeOfElements = 0.0f;
                for (int i = 0; i < m_List.Count; i++)
                {
                    if (m_List[i].m_GameObject.activeSelf)
                    {
                        count++;
                        sizeOfElements += m_List[i].m_RTransform.sizeDelta.y;
                    }
                }
                m_ActualHeight = sizeOfElements + (count - 1) * m_Disp + m_Border + m_IniContDisp;
            }

            // Sets the opposite offset so offsetMax.y - offsetMin.y equals m_ActualHeight -
            // m_ScrollLength, which grows the content away from its fixed edge; a 700-high list in
            // a 500 view gives 200.
            float offsetVal = 0.0f;
            if (m_Down)
            {
                offsetVal = m_ScrollLength - m_ActualHeight + m_RTrsContent.offsetMax.y;
            }
            else
            {
                offsetVal = m_ActualHeight - m_ScrollLength + m_RTrsContent.offsetMin.y;
            }

            if (m_Down)
                m_RTrsContent.offsetMin = new Vector2(0.0f, offsetVal);
            else
                m_RTrsContent.offsetMax = new Vector2(0.0f, offsetVal);
        }

        public void CurrentBounds(out int min, out int max)
        {
            min = m_LowerBound;
            max = m_UpperBound;
        }

        public RectTransform GetFirstElement()
        {
            return isInitialized() && m_List.Count > 0 ? m_List[0].m_RTransform : null;
        }

        /// <summary>
        /// Reports that the row at elemInd now shows data index bound, with forceUpdate false,
        /// unlike the initial binding in InternatlSetup.
        /// </summary>
        private void NotifyWindow(int elemInd, int bound)
        {
            OnElementChange(m_List[elemInd].m_GameObject, bound);
            OnElementChangeForce(m_List[elemInd].m_GameObject, bound, false);
        }

        /// <summary>
        /// Keeps each ListElement's m_Index equal to its list slot after a rotation, which
        /// DimensionChange and the fitter callbacks depend on.
        /// </summary>
        private void ReApplyIndexes()
        {
            for (int i = 0; i < m_List.Count; i++)
                m_List[i].SetIndex(i);
        }

        /// <summary>
        /// Scroll-position handler. It reacts only once the content offset has moved more than 5
        /// units since the last report, so small moves add up until they cross that threshold.
        /// </summary>
        public void OnValueChanged(Vector2 value)
        {
            if (!m_Started)
                return;

            if (m_ActualCount >= m_List.Count)//if list of loaded/displayed items less then complete list
            {
                ListElement temp;
                // Reads the scroll position from the content offset on the edge the rows stack
                // from.
                m_PixelValue = m_Down ? m_RTrsContent.offsetMax.y : m_RTrsContent.offsetMin.y;
                if (m_PixelValue > m_PrevYValue + 5)
                {
                    // Recycles as many rows as have left the view, so a fast move past several
                    // rows is handled in one call.
                    while (BorderBreak(true))
                    {
                        if (m_Down)
                        {
                            // In m_Down mode moving forward, the top row left past m_TopVisMin, so
                            // it moves to the end and shows the index after the old upper bound.
                            temp = m_List[0];
                            m_List.RemoveAt(0);
                            m_List.Add(temp);
                            ReApplyIndexes();
                            m_LowerBound++; m_UpperBound++;
                            m_BackScrollStarted = false;
                            DimensionChange(m_List.Count - 1);
                            NotifyWindow(m_List.Count - 1, m_UpperBound);
                        }
                        else
                        {
                            // When an upward-growing list scrolls back, the last row moves to the
                            // front to show the index before the old lower bound and is placed
                            // relative to the row after it.
                            temp = m_List[m_List.Count - 1];
                            m_List.RemoveAt(m_List.Count - 1);
                            m_List.Insert(0, temp);
                            m_List[0].m_RTransform.SetAsLastSibling();
                            temp.m_ReturningToTheTop = true;
                            ReApplyIndexes();
                            m_LowerBound--; m_UpperBound--;
                            m_BackScrollStarted = true;
                            DimensionChange(0);
                            NotifyWindow(0, m_LowerBound);
                        }
                    }
                    // The delta is reported after recycling; offsets 120 then 132 report 12.
                    OnScrollMove(m_PixelValue - m_PrevYValue);
                    m_PrevYValue = m_PixelValue;
                }
                else if (m_PixelValue < m_PrevYValue - 5)
                {
                    while (BorderBreak(false))
                    {
                        if (m_Down)
                        {
                            // When m_Down scrolls back, the bottom row moves to the front for the
                            // index before the lower bound.
                            temp = m_List[m_List.Count - 1];
                            m_List.RemoveAt(m_List.Count - 1);
                            m_List.Insert(0, temp);
                            temp.m_ReturningToTheTop = true;
                            ReApplyIndexes();
                            m_LowerBound--; m_UpperBound--;
                            m_BackScrollStarted = true;
                            DimensionChange(0);
                            NotifyWindow(0, m_LowerBound);
                        }
                        else
                        {
                            // When an upward-growing list moves forward, the first row goes to the
                            // end for the index after the upper bound and is restacked from the
                            // row before it.
                            temp = m_List[0];
                            m_List.RemoveAt(0);
                            m_List.Add(temp);
                            m_List[m_List.Count - 1].m_RTransform.SetAsFirstSibling();
                            ReApplyIndexes();
                            m_LowerBound++; m_UpperBound++;
                            m_BackScrollStarted = false;
                            DimensionChange(m_List.Count - 1);
                            NotifyWindow(m_List.Count - 1, m_UpperBound);
                        }
                    }
                    OnScrollMove(m_PixelValue - m_PrevYValue);
                    m_PrevYValue = m_PixelValue;
                }
            }
            else
            {
                // With fewer items than rows, nothing is recycled and movement is only reported.
                m_PixelValue = m_Down ? m_RTrsContent.offsetMax.y : m_RTrsContent.offsetMin.y;
                if (m_PixelValue > m_PrevYValue + 5 || m_PixelValue < m_PrevYValue - 5)
                {
                    OnScrollMove(m_PixelValue - m_PrevYValue);
                    m_PrevYValue = m_PixelValue;
                }
            }
        }

        /// <summary>
        /// Tells whether the edge row that scrolling moves away from has passed a visibility limit
        /// by half its height, and whether more data exists beyond the bound it would shift to.
        /// Forward checks against m_TopVisMin plus half the height; backward checks against
        /// m_BottomVisMin minus half. For example, a limit of 900 and height 100 trigger once the
        /// row's y exceeds 950.
        /// </summary>
        private bool BorderBreak(bool forward)
        {
            bool topMin = true;
            float posToCheck = 0;
            float bordToCheck = 0f;
            bool boundsAllow = false;
            Vector3 checkVect = Vector3.zero;
            if (forward)
            {
                if (m_Down)
                {
                    posToCheck = m_List[0].m_RTransform.position.y;
                    checkVect = m_List[0].m_RTransform.position;
                    bordToCheck = m_TopVisMin + m_List[0].m_RTransform.sizeDelta.y / 2;
                    boundsAllow = m_UpperBound < m_ActualCount - 1;
                }
                else
                {
                    posToCheck = m_List[m_List.Count - 1].m_RTransform.position.y;
                    checkVect = m_List[m_List.Count - 1].m_RTransform.position;
                    bordToCheck = m_TopVisMin + m_List[m_List.Count - 1].m_RTransform.sizeDelta.y / 2;
                    boundsAllow = m_LowerBound > 0;
                }
            }
            else
            {
                if (m_Down)
                {
                    posToCheck = m_List[m_List.Count - 1].m_RTransform.position.y;
                    checkVect = m_List[m_List.Count - 1].m_RTransform.position;
                    bordToCheck = m_BottomVisMin - m_List[m_List.Count - 1].m_RTransform.sizeDelta.y / 2;
                    boundsAllow = m_LowerBound > 0;
                    topMin = false;
                }
                else
                {
                    posToCheck = m_List[0].m_RTransform.position.y;
                    checkVect = m_List[0].m_RTransform.position;
                    bordToCheck = m_BottomVisMin - m_List[0].m_RTransform.sizeDelta.y / 2;
                    boundsAllow = m_UpperBound < m_ActualCount - 1;
                    topMin = false;
                }
            }
            // Measures the row in the same space TryInit used for the limits: screen y under a
            // camera, world y otherwise, divided by the parent scale.
            Canvas canvas = GUIManager.m_Instance.GetCanvasByType(m_Parent.GetCanvasType());
            if (m_Parent.isInCamera() && canvas != null && canvas.worldCamera != null)
                posToCheck = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, checkVect).y;

            posToCheck /= m_Parent.GetScale();

            return (topMin ? posToCheck > bordToCheck : posToCheck < bordToCheck) && boundsAllow;
        }

        /// <summary>
        /// A data index maps to pool slot index - m_LowerBound. With lower bound 10, index 13
        /// notifies slot 3, and indices outside the bound window notify nothing.
        /// </summary>
        public void ForceElementToUpdate(int index)
        {
            int forceLogic = index - m_LowerBound;
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i == forceLogic)
                {
                    NotifyWindow(i, index);
                    break;
                }
            }
        }
    }
}
