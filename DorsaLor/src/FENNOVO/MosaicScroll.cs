/*
 * Snaps a horizontal ScrollRect of fixed pages to the nearest page and keeps a row of page toggles
 * in step. Start records the design page width and fires m_OnInitClbck. TryInit then stores the
 * parent that supplies the available width, and Setup sizes and places the pages, stretches the
 * content, samples one content position per page and wires each toggle to GoToScreen. The drag
 * handlers time a swipe in Update frames and either step one page or lerp to the closest sampled
 * position. Update runs the lerp and refreshes the current page, and SwitchScroll freezes all of
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace FENNOVO
{
    public class MosaicScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public RectTransform m_Canvas;
        public ScrollRect m_ScrollRect;
        public RectTransform m_Content;
        public RectTransform[] m_Pages;
        public CommonToggle[] m_Switches;

        /// <summary>
        /// Setup overwrites border and displacement from the parent width; these initial values
        /// matter only before it runs.
        /// </summary>
        private float m_Border = 50.0f;
        private float m_Displacement = 10.0f;
        private float m_IniPageWidth;
        private float m_ActualPageWidth;
        private float m_ActualHalfPageWidth;
        private ICanParentScale m_Parent;

        private bool m_Locked;
        private int m_PageCount;
        private Vector3[] m_Positions;
        private int m_CurrentScreen;
        private bool m_Lerp;
        private Vector3 m_LerpTarget;
        private Vector3 m_StartDragPosition;
        private int m_FastSwipeCounter;
        private bool m_FastSwipe;
        /// <summary>
        /// A swipe is fast when it ends within 30 Update frames of its start and moves the content
        /// more than m_FastSwipeThreshold units horizontally.
        /// </summary>
        private int m_FastSwipeTarget = 30;
        private bool m_FastSwipeTimer = true;
        private float m_FastSwipeThreshold = 100;
        private float m_TransitionSpeed = 7.5f;

        public UnityEngine.Events.UnityAction m_OnInitClbck;

        [System.NonSerialized]
        public bool m_Started;
        
        private void OnInit()
        {
            if( m_OnInitClbck != null )
            {
                m_OnInitClbck.Invoke();
            }
        }

        void Start()
        {
            // The first page's width serves as the design width for all pages, so m_Pages needs at
            // least one entry.
            m_IniPageWidth = m_Pages[0].sizeDelta.x; 
            m_PageCount = m_Pages.Length;
            m_Positions = new Vector3[m_PageCount];
            m_Started = true;
            OnInit();
        }

        public bool isInitialized()
        {
            return m_Started;
        }
        /// <summary>
        /// Ignored until Start has run, so call it from m_OnInitClbck or later; Setup reads the
        /// parent width through the value stored here.
        /// </summary>
        public void TryInit(ICanParentScale parent)
        {
            if( !isInitialized() )
            {
                return;
            }
            m_Parent = parent;
        }

        public void Setup()
        {
            if( !isInitialized() )
            {
                return;
            }
            // ratePW is the share of the parent width one page leaves free. Example: parent 1000,
            // page 600 gives ratePW 0.4. On a wide screen (height/width under 0.7) the page grows
            // by 5% of that slack to 620, the border is the other 95% halved, 190, and the gap is
            // half the border, 95. Otherwise the page stays 600, with border 200 and gap 100.
            float ratePW = 1.0f - m_IniPageWidth / m_Parent.GetWidth();
            if( ( (float)Screen.height/(float)Screen.width ) < 0.7f )
            { 
                m_ActualPageWidth = m_IniPageWidth + ratePW * 0.05f * m_Parent.GetWidth();
                m_ActualHalfPageWidth = m_ActualPageWidth / 2.0f;
                m_Border = m_Parent.GetWidth() * ( ratePW * 0.95f ) / 2.0f;
                m_Displacement = m_Border / 2.0f;
            }
            else 
            {
                m_ActualPageWidth = m_IniPageWidth; 
                m_ActualHalfPageWidth = m_ActualPageWidth / 2.0f;
                m_Border = m_Parent.GetWidth() * ratePW / 2.0f;
                m_Displacement = m_Border / 2.0f;
            }

            for (int i = 0; i < m_Pages.Length; i++)
            {
                m_Pages[i].sizeDelta = new Vector2(m_ActualPageWidth, m_Pages[i].sizeDelta.y);
                // Each page is centred at border + half width + i*(gap + width); with the
                // wide-screen numbers, page 0 sits at 500, the middle of the 1000-wide parent, and
                // page 1 at 1215.
                m_Pages[i].anchoredPosition = new Vector2(m_Border + m_ActualHalfPageWidth + i * (m_Displacement + m_ActualPageWidth), m_Pages[i].anchoredPosition.y);
            }
            // The content is widened by its excess over the parent: three wide-screen pages give
            // 2*190 + 3*620 + 2*95 = 2430, so offsetMax.x becomes 1430.
            float wholeSizeContent = m_Border * 2 + m_ActualPageWidth * m_Pages.Length + m_Displacement * (m_Pages.Length - 1);
            float wDiff = wholeSizeContent - m_Parent.GetWidth();
            m_Content.offsetMin = new Vector2(0, 0);
            m_Content.offsetMax = new Vector2(wDiff, 0);
            // Setting horizontalNormalizedPosition moves the content at once, so each page's
            // resting localPosition is read right after, at 0, 1/(n-1), … 1; these samples are the
            // only snap targets.
            for (int i = 0; i < m_PageCount; i++)
            {
                m_ScrollRect.horizontalNormalizedPosition = (float)i / (float)(m_PageCount - 1);
                m_Positions[i] = m_Content.localPosition;
            }
            m_ScrollRect.horizontalNormalizedPosition = 0.0f;
            m_CurrentScreen = 0;
            // Starts on page 0 with its toggle on; m_Switches needs at least as many entries as
            // there are pages, and each toggle's click index goes to GoToScreen.
            m_Switches[0].isOn = true;

            for (int i = 0; i < m_PageCount; i++)
            {
                m_Switches[i].Init(i);
                m_Switches[i].m_OnClickClbck += GoToScreen;
            }
        }

        /// <summary>
        /// Recomputes the same width, border and gap as the start of Setup from the current parent
        /// width, without resizing the pages or the content.
        /// </summary>
        private void StretchScrollContent()
        {
            float ratePW = 1.0f - m_IniPageWidth / m_Parent.GetWidth();
            if( ( (float)Screen.height/(float)Screen.width ) < 0.7f )
            { 
                m_ActualPageWidth = m_IniPageWidth + ratePW * 0.05f * m_Parent.GetWidth();
                m_ActualHalfPageWidth = m_ActualPageWidth / 2.0f;
                m_Border = m_Parent.GetWidth() * ( ratePW * 0.95f ) / 2.0f;
                m_Displacement = m_Border / 2.0f;
            }
            else 
            {
                m_ActualPageWidth = m_IniPageWidth; 
                m_ActualHalfPageWidth = m_ActualPageWidth / 2.0f;
                m_Border = m_Parent.GetWidth() * ratePW / 2.0f;
                m_Displacement = m_Border / 2.0f;
            }
        }
        private void SetupPages()
        {
            m_PageCount = m_Pages.Length;
            m_Positions = new Vector3[m_PageCount];
            for (int i = 0; i < m_PageCount; i++)
            {
                m_ScrollRect.horizontalNormalizedPosition = (float)i / (float)(m_PageCount - 1);
                m_Positions[i] = m_Content.localPosition;
            }
            m_ScrollRect.horizontalNormalizedPosition = 0.0f;
            m_CurrentScreen = 0;
            m_Switches[0].isOn = true;

            for (int i = 0; i < m_PageCount; i++)
            {
                m_Switches[i].Init(i);
                m_Switches[i].m_OnClickClbck += GoToScreen;
            }
        }

        /// <summary>
        /// Out-of-range indices are ignored; Update sets the current page later, once the content
        /// is within 10 units of the target.
        /// </summary>
        private void GoToScreen(int index)
        {
            if (index <= m_PageCount - 1 && index >= 0)
            {
                m_Lerp = true;
                m_LerpTarget = m_Positions[index];
            }
        }
        private void SwitchToNext()
        {
            // Steps one page right from m_CurrentScreen, stopping at the last page, and turns that
            // page's toggle on at once while the content is still moving.
            if (m_CurrentScreen >= m_PageCount - 1)
            {
                return;
            }
            int prevPage = m_CurrentScreen + 1;
            m_Lerp = true;
            m_LerpTarget = m_Positions[prevPage];

            m_Switches[prevPage].isOn = true;
        }
        private void SwitchToPrev()
        {
            // Mirror of SwitchToNext: stops at page 0, moves one page left and turns that page's
            // toggle on at once.
            if (m_CurrentScreen <= 0)
            {
                return;
            }
            int afterPage = m_CurrentScreen - 1;
            m_Lerp = true;
            m_LerpTarget = m_Positions[m_CurrentScreen - 1];

            m_Switches[afterPage].isOn = true;
        }

        private bool isVector3Close(Vector3 a, Vector3 b, float tolerance)
        {
            if (Mathf.Abs(a.x - b.x) < tolerance &&
                Mathf.Abs(a.y - b.y) < tolerance &&
                Mathf.Abs(a.y - b.y) < tolerance)
            {
                return true;
            }
            return false;
        }
        private Vector3 FindClosestFrom()
        {
            // Linear search over the samples with a strict comparison, so the first of two equally
            // close positions wins; with no samples it returns Vector3.zero.
            Vector3 closestTo = Vector3.zero;
            float distance = Mathf.Infinity;

            foreach (Vector3 item in m_Positions)
            {
                if (Vector3.Distance(m_Content.localPosition, item) < distance)
                {
                    distance = Vector3.Distance(m_Content.localPosition, item);
                    closestTo = item;
                }
            }

            return closestTo;
        }

        private int GetPageForPosition(Vector3 pos)
        {
            for (int i = 0; i < m_Positions.Length; i++)
            {
                // Exact equality holds because callers pass values taken from m_Positions; any
                // other position falls back to page 0.
                if (m_Positions[i] == pos)
                {
                    return i;
                }
            }
            return 0;
        }
        private int CurrentScreen()
        {
            Vector3 closestVec = FindClosestFrom();
            return (m_CurrentScreen = GetPageForPosition(closestVec));
        }

        private void Update()
        {
            if( m_Locked )
            {
                return;
            }
            if (m_Lerp)
            {
                // Moves 7.5 * deltaTime of the remaining distance each frame, about 12.5% at 60
                // fps, so the motion eases out; the lerp ends within 0.05 units, and from within
                // 10 units the current page is taken from the nearest sample.
                m_Content.localPosition = Vector3.Lerp(m_Content.localPosition, m_LerpTarget, m_TransitionSpeed * Time.deltaTime);
                if (isVector3Close(m_Content.localPosition, m_LerpTarget, 0.05f))
                {
                    m_Lerp = false;
                }
                if (Vector3.Distance(m_Content.localPosition, m_LerpTarget) < 10.0f)
                {
                    CurrentScreen();
                }
            }
            // The swipe frame counter runs on every unlocked frame; OnEndDrag stops it and
            // OnBeginDrag resets it to zero.
            if (m_FastSwipeTimer)
            {
                m_FastSwipeCounter++;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if( m_Locked )
            {
                return;
            }
            m_StartDragPosition = m_Content.localPosition;
            m_FastSwipeCounter = 0;
            m_FastSwipeTimer = true;
            // Records where the drag began and which page is nearest, the base that SwitchToNext
            // and SwitchToPrev step from.
            CurrentScreen();
        }
        public void OnDrag(PointerEventData eventData)
        {
            if( m_Locked )
            {
                return;
            }
            m_Lerp = false;
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if( m_Locked )
            {
                return;
            }
            m_FastSwipe = false;
            m_FastSwipeTimer = false;
            // Example: the content moves from x 0 to x -150 in 20 frames; 20 <= 30 and 150 > 100,
            // so it is a fast swipe, and because 0 - (-150) > 0 it goes to the next page. A slower
            // or shorter drag snaps to the nearest page instead.
            if (m_FastSwipeCounter <= m_FastSwipeTarget)
            {
                if (Mathf.Abs(m_StartDragPosition.x - m_Content.localPosition.x) > m_FastSwipeThreshold)
                {
                    m_FastSwipe = true;
                }
            }

            if (m_FastSwipe)
            {
                if (m_StartDragPosition.x - m_Content.localPosition.x > 0.0f)
                {
                    SwitchToNext();
                }
                else
                {
                    SwitchToPrev();
                }
            }
            else
            {
                // The nearest sample becomes the lerp target and the current page at the same
                // time, and its toggle is turned on.
                m_Lerp = true;
                m_LerpTarget = FindClosestFrom();
                m_CurrentScreen = GetPageForPosition(m_LerpTarget);
                m_Switches[m_CurrentScreen].isOn = true;
            }
        }


        /// <summary>
        /// Locking makes Update and the drag handlers return early, so a lerp in progress freezes
        /// in place, and disabling the ScrollRect stops manual scrolling.
        /// </summary>
        public void SwitchScroll(bool off)
        {
            m_Locked = off;
            m_ScrollRect.enabled = !off;
        }
    }
}
