/*
 * Button inside a scroll list that either scrolls the list or is dragged out of it. OnBeginDrag
 * decides from the first drag delta: a steep upward or purely vertical move locks the button into
 * dragging, and any other move passes the begin, drag and end events to c_ScrollRect. While
 * dragged, the button is moved under the canvas, follows the pointer with its grab offset kept,
 * and raises the cross-border event while at or above m_BtnBorderY. On end it goes back under
 * c_CntTransform. The canvas, scroll rect and content transforms must be set before a drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FENNOVO;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Button))]
	public class CustomButton : MonoBehaviour , IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
	{
		[System.NonSerialized]
		public RectTransform c_CanvasTransform;
		[System.NonSerialized]
		public ScrollRect c_ScrollRect;
		[System.NonSerialized]
		public RectTransform c_CntTransform;
		[System.NonSerialized]
		public float m_BtnBorderY;

		private IgnoreRaycast m_Raycast;
		private bool m_LockScroll;
		/// <summary>
		/// Offset from the pointer's world point to the button position at drag start, so the
		/// button keeps the spot where it was grabbed.
		/// </summary>
		private Vector3 m_PivotDisp;

		private event GUIEventManager.GUIEventWithGObjPrm m_OnBtnStartDragClbck;
		private event GUIEventManager.GUIEventWithGObjPrm m_OnBtnEndDragClbck;
		private event GUIEventManager.GUIEventWithGObjPrm m_OnBtnCrossBorder;

		public void AddBtnStartDragListener( GUIEventManager.GUIEventWithGObjPrm ev )
		{
			m_OnBtnStartDragClbck += ev;
		}

		public void AddBtnEndDragListener( GUIEventManager.GUIEventWithGObjPrm ev )
		{
			m_OnBtnEndDragClbck += ev;
		}

		public void AddBtnCrossBorderListener( GUIEventManager.GUIEventWithGObjPrm ev )
		{
			m_OnBtnCrossBorder += ev;
		}

		private void OnBtnStartDrag()
		{
			if ( m_OnBtnStartDragClbck != null )
				m_OnBtnStartDragClbck( gameObject );
		}

		private void OnBtnEndDrag()
		{
			if ( m_OnBtnEndDragClbck != null )
				m_OnBtnEndDragClbck( null );
		}

		private void OnBtnCrossBorder()
		{
			if ( m_OnBtnCrossBorder != null )
				m_OnBtnCrossBorder( null );
		}

		private RectTransform m_RTransform;

		private void Awake()
		{
			m_RTransform = transform as RectTransform;
			// The default border is half the screen height. It is set here, before a caller that
			// instantiates the button can replace it.
			m_BtnBorderY = Screen.height * 0.5f;
		}

		void Start()
		{
			m_Raycast = gameObject.GetComponent<IgnoreRaycast>();
			if ( m_Raycast != null )
				m_Raycast.m_IgnoreRaycast = false;
		}

		public void OnBeginDrag( PointerEventData data )
		{
			// With no horizontal movement the drag locks; otherwise the ratio of vertical to
			// horizontal delta decides. A delta of (10, 3) gives 0.3 and locks, and (10, 1) gives
			// 0.1 and scrolls. Downward moves give a negative ratio and scroll.
			if ( !( data.delta.x < 0 || data.delta.x > 0 ) )
				m_LockScroll = true;
			else
				if ( data.delta.y / Mathf.Abs( data.delta.x ) > 0.2f )
					m_LockScroll = true;

			if ( !m_LockScroll )
				ExecuteEvents.beginDragHandler( c_ScrollRect, data );
			else
			{
				OnBtnStartDrag();

				// Keeping its world position while it moves under the canvas lets the button draw
				// above the list without jumping on screen.
				m_RTransform.SetParent( c_CanvasTransform, true );
				m_RTransform.SetAsLastSibling();
				if ( m_Raycast != null )
					m_Raycast.m_IgnoreRaycast = true;

				Vector3 pos;
				if ( RectTransformUtility.ScreenPointToWorldPointInRectangle( c_CanvasTransform, data.position, data.pressEventCamera, out pos ) )
					m_PivotDisp = m_RTransform.position - pos;

				SetDraggedPosition( data );
			}
		}

		public void OnDrag( PointerEventData data )
		{
			if ( m_LockScroll )
				SetDraggedPosition( data );
			else
				ExecuteEvents.dragHandler( c_ScrollRect, data );
		}

		private void SetDraggedPosition( PointerEventData data )
		{
			Vector3 pos;
			if ( RectTransformUtility.ScreenPointToWorldPointInRectangle( c_CanvasTransform, data.position, data.pressEventCamera, out pos ) )
			{
				// The event fires on every drag update while the button is at or above the border,
				// not once per crossing.
				if ( pos.y >= m_BtnBorderY )
					OnBtnCrossBorder();
				m_RTransform.position = pos + m_PivotDisp;
			}
		}

		public void OnEndDrag( PointerEventData data )
		{
			if ( !m_LockScroll )
				ExecuteEvents.endDragHandler( c_ScrollRect, data );
			else
			{
				// With worldPositionStays false, the button keeps the local position it had under
				// the canvas and becomes the last child of the content.
				m_RTransform.SetParent( c_CntTransform, false );
				m_RTransform.SetAsLastSibling();
				if ( m_Raycast != null )
					m_Raycast.m_IgnoreRaycast = false;

				// OnBeginDrag only ever sets the lock, so clearing it here lets the next drag
				// decide again.
				m_LockScroll = false;

				OnBtnEndDrag();
			}
		}

		public void OnDrop( PointerEventData data )
		{ }
	}
}
