/*
 * Lets a UI image be dragged by showing a copy of its sprite that follows the pointer. OnBeginDrag
 * finds the enclosing Canvas, creates an icon under it and picks the plane the icon moves on.
 * OnDrag moves the icon through SetDraggedPosition, and OnEndDrag destroys it. The icon and the
 * plane are kept in fields between these callbacks. The click and enter handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent( typeof( Image ) )]
public class DragMe : MonoBehaviour , IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerEnterHandler
{
	private GameObject m_DraggingIcon;
	private RectTransform m_DraggingPlane;

	public bool dragOnSurfaces = true;

	public void OnPointerEnter( PointerEventData eventData )
	{
	}

	public void OnPointerClick( PointerEventData eventData )
	{
	}

	public void OnBeginDrag( PointerEventData eventData )
	{
		Canvas canvas = FindInParents<Canvas>( gameObject );
		// Without a Canvas on this object or any parent, no icon is created and the drag shows
		// nothing.
		if ( canvas == null )
			return;

		m_DraggingIcon = new GameObject( "icon" );
		m_DraggingIcon.transform.SetParent( canvas.transform , false );
		// As the last sibling, the icon is drawn above the other children of the canvas.
		m_DraggingIcon.transform.SetAsLastSibling();

		Image image = m_DraggingIcon.AddComponent<Image>();
		m_DraggingIcon.AddComponent<IgnoreRaycast>();
		// The icon will be under the cursor.
		// We want it to be ignored by the event system.

		image.sprite = GetComponent<Image>().sprite;
		image.SetNativeSize();

		// When true, the icon lies on the UI surface under the pointer; otherwise it stays on the
		// canvas plane.
		if ( dragOnSurfaces )
			m_DraggingPlane = transform as RectTransform;
		else
			m_DraggingPlane = canvas.transform as RectTransform;

		SetDraggedPosition( eventData );
	}

	public void OnDrag( PointerEventData data )
	{
		if ( m_DraggingIcon != null )
			SetDraggedPosition( data );
	}

	private void SetDraggedPosition( PointerEventData data )
	{
		// Each move rechecks the object under the pointer, so the icon takes the plane and
		// rotation of the surface it is over.
		if ( dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null )
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;

		RectTransform rt = m_DraggingIcon.GetComponent<RectTransform>();
		Vector3 globalMousePos;
		// If the screen point can't be projected onto the plane, the icon keeps its last position.
		if ( RectTransformUtility.ScreenPointToWorldPointInRectangle( m_DraggingPlane,
			 data.position, data.pressEventCamera, out globalMousePos ) )
		{
			rt.position = globalMousePos;
			rt.rotation = m_DraggingPlane.rotation;
		}
	}

	public void OnEndDrag( PointerEventData eventData )
	{
		if ( m_DraggingIcon != null )
			Destroy( m_DraggingIcon );
	}

	/// <summary>
	/// Walks from the given object up through its parents and returns the first component of type
	/// T, or null when none has one or go is null.
	/// </summary>
	public static T FindInParents<T>( GameObject go ) where T : Component
	{
		if ( go == null )
			return null;

		var comp = go.GetComponent<T>();

		if ( comp != null )
			return comp;

		Transform t = go.transform.parent;
		while ( t != null && comp == null )
		{
			comp = t.gameObject.GetComponent<T>();
			t = t.parent;
		}
		return comp;
	}
}
