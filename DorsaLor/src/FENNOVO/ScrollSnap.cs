/*
 * Builds a horizontal strip of items from one prefab and snaps it page by page, where a page is a
 * group of m_VisibleElements items. Setup, once Start has run, clears the old items, creates total
 * copies, collects their tutorial blockers, sizes the content and samples one content position per
 * page, then samples again after the end of the frame. Movement comes from the prev/next buttons
 * or from drags, which either step one page on a fast swipe or lerp to the nearest sample. The
 * lerp and the swipe timer advance in UpdateObject, which receives the elapsed time as an argument
 * rather than from a Unity Update method.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#pragma warning disable 109

namespace FENNOVO
{
    public class ScrollSnap : MonoBehaviour,IBeginDragHandler, IEndDragHandler, IDragHandler, IUpdateble, ITutorialBlocker
    {
        [Space]
        public GameObject m_Group;
        public LayoutElement m_ScrollLayout;
        public RectTransform m_RTrsScroll;
        public ScrollRect m_ScrollRect;
        public RectTransform m_Content;
        public CommonButton m_BtnPrev;
        public CommonButton m_BtnNext;
        public GameObject m_Pagination;
        [Space]
        public float m_Border = 0;
        public float m_Displacement = 10.0f;
        protected List<RectTransform> m_Pages;
        protected List<Vector3> m_Positions;
        protected int m_TotalElements;
        protected int m_VisibleElements;
        protected int m_TotalPages;
        protected float m_ElemWidth;
        protected float m_HalfElemWidth;
        protected int m_CurrentPage;
        [SerializeField]
        private bool m_Lerp;
        private Vector3 m_LerpTarget;
        private Vector3 m_StartDragPosition;
        private bool m_FastSwipeTimer = true;
        public int m_FastSwipeCounter;
        /// <summary>
        /// A drag is a fast swipe when it ends within m_FastSwipeTarget UpdateObject calls of its
        /// start and moves more than m_FastSwipeThreshold units horizontally.
        /// </summary>
        public int m_FastSwipeTarget = 30;
        public float m_FastSwipeThreshold = 20;
        private bool m_FastSwipe;
        private float m_TransitionSpeed = 7.5f;

        [Space]
        public Graphic m_Center;


        [Space]
        public UnityEngine.Events.UnityAction m_OnInitClbck;
        /// <summary>
        /// Invoked once for each created item with its GameObject and index, so callers can hook
        /// per-item events during Setup.
        /// </summary>
        public UnityEngine.Events.UnityAction<GameObject, int> m_OnSetupSubscriptionClbck;

        private bool m_Started;
        private bool m_Visible;
        private bool m_SwitchedOff;
        private bool m_StartedDelayedCalcPos;
        private bool m_BlockScroll;

        private List<ITutorialBlocker> m_ToBlockInTutorial;

        

        #region INIT
        private void OnInit()
        {
            if( m_OnInitClbck != null )
            {
                m_OnInitClbck.Invoke();
            }
        }
        protected void OnSetupItemSubscription( GameObject gobj, int index )
        {
            if( m_OnSetupSubscriptionClbck != null )
            {
                m_OnSetupSubscriptionClbck.Invoke( gobj, index );
            }
        }
        protected virtual void Start()
        {
            m_Pages = new List<RectTransform>();
            m_Positions = new List<Vector3>();
            m_ToBlockInTutorial = new List<ITutorialBlocker>();
            m_BtnPrev.m_OnBtnClickClbck += SwitchToPrev;
            m_BtnNext.m_OnBtnClickClbck += SwitchToNext;
            // Border and gap are forced to 0 here, overriding the serialized values, so items sit
            // edge to edge.
            m_Border = 0;
            m_Displacement = 0;
            m_Started = true;
            OnInit();
        }
        private void OnEnable()
        {
            // m_Visible follows the component's enabled state and is one of the conditions in
            // isUpdateAllowed.
            m_Visible = true;
        }

        public virtual void Setup( int visible, int total, PrfUIUnsortBuffered prfType, bool horizon = true, bool forward = true )
        {
            if( !isInitialized() )
            {
                return;
            }
            // Previous items are destroyed first, so Setup can be called again with a new count or
            // prefab.
            Clear();
            if( total > 0 )
            {
                m_TotalElements = total;
                m_VisibleElements = visible;
                // Ceiling division: 7 items with 3 visible give 2 + 1 = 3 pages, and 6 with 3 give
                // 2; prev and next are hidden when there is at most one page.
                m_TotalPages = m_TotalElements / m_VisibleElements + ( m_TotalElements % m_VisibleElements > 0 ? 1 : 0 );
                m_BtnPrev.Hide( m_TotalPages <= 1 );
                m_BtnNext.Hide( m_TotalPages <= 1 );
                GameObject obj = PrefabManager.LoadUnsortedPrefab( prfType ) as GameObject; 
                // All items take the prefab's width; the loaded prefab is only read here, and each
                // item is a new instance of it.
                m_ElemWidth = obj.GetComponent<RectTransform>().sizeDelta.x; 
                m_HalfElemWidth = m_ElemWidth / 2.0f;
                GameObject go;
                RectTransform rt;
                m_ToBlockInTutorial.Clear();
                for (int i = 0; i < m_TotalElements; i++)
                {
                    go = Instantiate( obj );
                    rt = go.GetComponent<RectTransform>(); 
                    rt.SetParent( m_Content, false );
                    // With border and gap at zero, centres fall at half width + i*width: a width
                    // of 200 gives 100, 300, 500 and so on.
                    rt.anchoredPosition = new Vector2( m_Border + m_HalfElemWidth + i * ( m_Displacement + m_ElemWidth ), 0 );
                    m_Pages.Add( rt );
                    m_ToBlockInTutorial.Add( go.GetComponent<ITutorialBlocker>() );
                    OnSetupItemSubscription( go, i );
                }
                CalcVisiblePart();
            }
            else 
            {
                m_TotalElements = 0; 
                m_VisibleElements = 0;
                m_TotalPages = 0;
                m_BtnPrev.Hide( true );
                m_BtnNext.Hide( true );
            }
            // Dragging is blocked whenever every item fits at once; with total 0 both counts are
            // 0, so it is blocked then as well.
            BlockScroll( m_VisibleElements >= m_TotalElements );
        }
        public List<RectTransform> GetPages()
        {
            return m_Pages;
        }

        protected virtual void CalcVisiblePart()
        {
            // The content is widened by how far all items exceed the layout's min width: 7 items
            // of 200 against 600 give offsetMax.x 800.
            float wholeSizeContent = m_Border * 2 + m_ElemWidth * m_TotalElements + m_Displacement * ( m_TotalElements - 1 );
            float wDiff = wholeSizeContent - m_ScrollLayout.minWidth;
            m_Content.offsetMin = new Vector2( 0, 0 );
            m_Content.offsetMax = new Vector2( wDiff, 0 );
            CalcPositions();
            m_ScrollRect.horizontalNormalizedPosition = 0.0f;
            m_CurrentPage = 0;
            // A second sampling is scheduled after the end of the frame, at most once per Setup
            // and only while active, so the positions are read again after that frame.
            if( !m_StartedDelayedCalcPos && this.gameObject.activeInHierarchy )
            {
                m_StartedDelayedCalcPos = true;
                StartCoroutine( StartDelayedCalcPos() );
            }
        }
        private IEnumerator StartDelayedCalcPos()
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;

            CalcPositions();
            m_ScrollRect.horizontalNormalizedPosition = 0.0f;
            m_CurrentPage = 0;
            yield break;
        }
        private void CalcPositions()
        {
            m_Positions.Clear();
            // With at most one page no positions are kept; in that case Setup has blocked
            // dragging, because every item fits.
            if( m_TotalPages > 1 )
            {
                // When the items divide evenly, the stops are evenly spaced at i/(pages - 1).
                if( m_TotalElements % m_VisibleElements == 0 )
                {
                    for( int i = 0; i < m_TotalPages; i++ )
                    {
                        m_ScrollRect.horizontalNormalizedPosition = (float)i/(float)( m_TotalPages - 1 );
                        m_Positions.Add( m_Content.localPosition );
                    }
                }
                else 
                {
                    m_ScrollRect.horizontalNormalizedPosition = 0;
                    m_Positions.Add( m_Content.localPosition );
                    for( int i = 1; i <= m_TotalPages - 2; i++ )
                    {
                        // Otherwise the interior pages step by visible/(total - visible) of the
                        // scroll range and the last page is pinned to 1, overlapping the one
                        // before. Example: 7 items with 3 visible give stops 0, 0.75, 1; the range
                        // spans 4 item widths, so page 2 starts 3 items in and the last page shows
                        // items 4 to 6.
                        m_ScrollRect.horizontalNormalizedPosition = i * ( (float)m_VisibleElements / (float)( m_TotalElements - m_VisibleElements ) );
                        m_Positions.Add( m_Content.localPosition );
                    }
                    m_ScrollRect.horizontalNormalizedPosition = 1;
                    m_Positions.Add( m_Content.localPosition );
                }
            }
        }
        #endregion

        #region MOVEMENT
        /// <summary>
        /// The button argument is unused, so the drag code passes null; m_CurrentPage is updated
        /// later by UpdateObject near the target.
        /// </summary>
        protected void SwitchToNext( ComplexButton cbtn )
        {
            if( m_CurrentPage >= m_TotalPages - 1 )
            {
                return;
            }
            m_Lerp = true;
            m_LerpTarget = m_Positions[m_CurrentPage + 1];
        }
        protected void SwitchToPrev( ComplexButton cbtn )
        {
            if (m_CurrentPage <= 0)
            {
                return;
            }
            m_Lerp = true;
            m_LerpTarget = m_Positions[m_CurrentPage - 1];
        }

        private bool isVector3Close( Vector3 a, Vector3 b, float tolerance )
        {
            if( Mathf.Abs( a.x - b.x ) < tolerance &&
                Mathf.Abs( a.y - b.y ) < tolerance &&
                Mathf.Abs( a.y - b.y ) < tolerance )
            {
                return true;
            }
            return false;
        }
        private Vector3 FindClosestFrom()
        {
            Vector3 closestTo = Vector3.zero;
            float distance = Mathf.Infinity;
            foreach( Vector3 item in m_Positions )
            {
                if( Vector3.Distance( m_Content.localPosition, item ) < distance )
                {
                    distance = Vector3.Distance( m_Content.localPosition, item );
                    closestTo = item;
                }
            }
            return closestTo;
        }

        private int GetPageForPosition( Vector3 pos)
        {
            for( int i=0; i < m_Positions.Count; i++ )
            {
                if( m_Positions[i] == pos )
                {
                    return i;
                }
            }
            return 0;
        }
        private int CurrentScreen()
        {
            Vector3 closestVec = FindClosestFrom();
            return ( m_CurrentPage = GetPageForPosition( closestVec ) );
        }

        public virtual bool isInitialized()
        {
            return m_Started;
        }
        public virtual bool isUpdateAllowed()
        {
            // Updates are allowed only after Start, while the component is enabled, and while it
            // is not hidden through Hide.
            return isInitialized() && m_Visible && !m_SwitchedOff;
        }
        public virtual void UpdateObject( float time )
        {
            if( m_Lerp )
            {
                // The caller supplies the time step: at 1/60 the content moves 12.5% of the
                // remaining distance. The lerp ends within 0.05 units, and the current page is
                // taken from the nearest sample once within 10 units.
                m_Content.localPosition = Vector3.Lerp( m_Content.localPosition, m_LerpTarget, m_TransitionSpeed * time );
                if( isVector3Close( m_Content.localPosition, m_LerpTarget, 0.05f ) )
                {
                    m_Lerp = false;
                }
                if( Vector3.Distance( m_Content.localPosition, m_LerpTarget ) < 10.0f )
                {
                    CurrentScreen();
                }
            }
            // Counts UpdateObject calls since the last drag began; the fast-swipe test compares
            // this count, not seconds.
            if( m_FastSwipeTimer )
            {
                m_FastSwipeCounter ++;
            }
            
        }
        #endregion

        #region DRAGGING

        public void OnBeginDrag(PointerEventData eventData)
        {
            // While scrolling is blocked, all three drag handlers return at once and leave the
            // swipe state untouched.
            if( m_BlockScroll )
            {
                return;
            }
            m_StartDragPosition = m_Content.localPosition;
            m_FastSwipeCounter = 0;
            m_FastSwipeTimer = true;
            CurrentScreen();
        }
        public void OnDrag(PointerEventData eventData)
        {
            if( m_BlockScroll )
            {
                return;
            }
            m_Lerp = false;
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if( m_BlockScroll )
            {
                return;
            }
            m_FastSwipe = false;
            m_FastSwipeTimer = false;
            if( m_FastSwipeCounter <= m_FastSwipeTarget )
            {
                if( Mathf.Abs( m_StartDragPosition.x - m_Content.localPosition.x ) > m_FastSwipeThreshold )
                {
                    m_FastSwipe = true;
                }
            }

            if( m_FastSwipe )
            {
                // Content that moved left, with a start x greater than the end x, means the next
                // page.
                if( m_StartDragPosition.x - m_Content.localPosition.x > 0 )
                {
                    SwitchToNext( null );
                }
                else 
                {
                    SwitchToPrev( null );
                }
            }
            else 
            {
                // The snap target and the current page are set together from the nearest sample.
                m_Lerp = true;
                m_LerpTarget = FindClosestFrom();
                m_CurrentPage = GetPageForPosition( m_LerpTarget );
            }
        }
        #endregion


        /// <summary>
        /// Returns null for an out-of-range index instead of throwing.
        /// </summary>
        public GameObject GetPage( int index )
        {
            if( index < 0 || index >= m_Pages.Count )
            {
                return null;
            }
            return m_Pages[index].gameObject;
        }

        public void Hide( bool hide )
        {
            // Hiding deactivates the group and marks the scroll as switched off, which also stops
            // updates through isUpdateAllowed.
            m_Group.SetActive( !hide );
            m_SwitchedOff = hide;
        }
        protected void BlockScroll( bool block )
        {
            m_BlockScroll = block;
            m_ScrollRect.enabled = !block;
            // m_Center also stops taking raycasts while scrolling is blocked.
            m_Center.raycastTarget = !block;
        }
        #region CLEAR
        public virtual void BlockForTutorial( bool off )
        {
            // Forwards the flag to each item's ITutorialBlocker collected in Setup.
            for( int i = 0; i < m_ToBlockInTutorial.Count; i++ )
            {
                m_ToBlockInTutorial[i].BlockForTutorial( off );
            }
        }
        protected void Clear()
        {
            for( int i = 0; i < m_Pages.Count; i++ )
            {
                // Item objects are destroyed before the lists are cleared; the delay flag is reset
                // and coroutines stopped so a pending resampling for the old items cannot run.
                Destroy( m_Pages[i].gameObject );
            }
            m_Pages.Clear();
            m_Positions.Clear();
            m_StartedDelayedCalcPos = false;
            StopAllCoroutines();
        }
        private void OnDisable()
        {
            m_Visible = false;
            // Stopping coroutines cancels a pending delayed sampling; m_StartedDelayedCalcPos
            // stays set, so the sampling is scheduled again only after the next Clear.
            StopAllCoroutines();
        }
        #endregion
    }
}
