// Stand-in for the Unity engine's UnityEngine.UI.ScrollRect (the engine can't be had here): the normalized
// scroll position is worked out from the content's and the view's rectangles and moves the content; a drag moves
// the content by the pointer's delta. No inertia or elasticity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		private RectTransform m_Content;
		[SerializeField]
		private RectTransform m_Viewport;
		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public float scrollSensitivity { get; set; } = 1f;

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
		}

		/// <summary>
		/// 0 with the content's left edge at the view's left edge, 1 with the right edges together.
		/// </summary>
		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		/// <summary>
		/// 0 with the content's bottom edge at the view's bottom edge, 1 with the top edges together.
		/// </summary>
		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		private RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
		}

		// The content's extent along the axis, in the view's space.
		private void GetBounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
		{
			Rect view = viewRect.rect;
			viewMin = axis == 0 ? view.xMin : view.yMin;
			viewSize = axis == 0 ? view.width : view.height;
			Vector3[] corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			float min = float.MaxValue, max = float.MinValue;
			foreach (Vector3 corner in corners)
			{
				Vector3 local = viewRect.InverseTransformPoint(corner);
				float v = axis == 0 ? local.x : local.y;
				min = Mathf.Min(min, v);
				max = Mathf.Max(max, v);
			}
			contentMin = min;
			contentSize = max - min;
		}

		private float GetNormalizedPosition(int axis)
		{
			if (m_Content == null)
				return 0f;
			float viewMin, viewSize, contentMin, contentSize;
			GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
			if (contentSize <= viewSize)
				return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		private void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null)
				return;
			float viewMin, viewSize, contentMin, contentSize;
			GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
			float wantedMin = viewMin - value * (contentSize - viewSize);
			Vector3 worldShift = viewRect.TransformVector(axis == 0 ? new Vector3(wantedMin - contentMin, 0f, 0f) : new Vector3(0f, wantedMin - contentMin, 0f));
			MoveContent(worldShift);
		}

		private void MoveContent(Vector3 worldShift)
		{
			if (worldShift == Vector3.zero)
				return;
			m_Content.position = m_Content.position + worldShift;
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || m_Content == null || !IsActive())
				return;
			Vector3 shift = new Vector3(eventData.delta.x, eventData.delta.y, 0f);
			Canvas canvas = GetComponentInParent<Canvas>();
			if (canvas != null)
				shift /= canvas.scaleFactor;
			MoveContent(viewRect.TransformVector(shift));
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}
	}
}
