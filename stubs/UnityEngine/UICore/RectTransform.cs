// Stand-in for the Unity engine's RectTransform (the engine can't be had here): keeps the anchors, pivot and
// size set on it and works out the rect from the parent's rect. The anchored position is read from and
// written to the local position, so both stay in step. A root screen-space canvas has the screen's size.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin
		{
			get { return IsScreenCanvas() ? Vector2.zero : m_AnchorMin; }
			set { SetLayout(value, m_AnchorMax, m_SizeDelta, anchoredPosition); }
		}

		public Vector2 anchorMax
		{
			get { return IsScreenCanvas() ? Vector2.zero : m_AnchorMax; }
			set { SetLayout(m_AnchorMin, value, m_SizeDelta, anchoredPosition); }
		}

		public Vector2 sizeDelta
		{
			get { return IsScreenCanvas() ? ScreenCanvasSize() : m_SizeDelta; }
			set { SetLayout(m_AnchorMin, m_AnchorMax, value, anchoredPosition); }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set
			{
				Vector2 pos = anchoredPosition;
				m_Pivot = value;
				anchoredPosition = pos;
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 local = localPosition;
				Vector2 reference = AnchorReference();
				return new Vector2(local.x - reference.x, local.y - reference.y);
			}
			set
			{
				Vector2 reference = AnchorReference();
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
			}
		}

		/// <summary>
		/// The lower left corner's offset from the lower left anchor.
		/// </summary>
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				Vector2 pos = anchoredPosition + Vector2.Scale(offset, Vector2.one - m_Pivot);
				SetLayout(m_AnchorMin, m_AnchorMax, m_SizeDelta - offset, pos);
			}
		}

		/// <summary>
		/// The upper right corner's offset from the upper right anchor.
		/// </summary>
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				Vector2 pos = anchoredPosition + Vector2.Scale(offset, m_Pivot);
				SetLayout(m_AnchorMin, m_AnchorMax, m_SizeDelta + offset, pos);
			}
		}

		/// <summary>
		/// The rectangle in local space, around the pivot.
		/// </summary>
		public Rect rect
		{
			get
			{
				Vector2 size = Size();
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}

		private Rect ParentRect()
		{
			RectTransform parentRect = parent as RectTransform;
			return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
		}

		private Vector2 Size()
		{
			if (IsScreenCanvas())
				return ScreenCanvasSize();
			Rect p = ParentRect();
			return new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
		}

		// The canvas's size follows the screen, in canvas units.
		private bool IsScreenCanvas()
		{
			Canvas canvas = GetComponent<Canvas>();
			return canvas != null && canvas.renderMode != RenderMode.WorldSpace && (parent == null || parent.GetComponentInParent<Canvas>() == null);
		}

		private Vector2 ScreenCanvasSize()
		{
			float scale = GetComponent<Canvas>().scaleFactor;
			return new Vector2(Screen.width / scale, Screen.height / scale);
		}

		// The point in the parent's space that the anchored position is measured from.
		private Vector2 AnchorReference()
		{
			Rect p = ParentRect();
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(p.xMin + p.width * ax, p.yMin + p.height * ay);
		}

		private void SetLayout(Vector2 min, Vector2 max, Vector2 size, Vector2 pos)
		{
			Vector2 oldSize = Size();
			m_AnchorMin = min;
			m_AnchorMax = max;
			m_SizeDelta = size;
			anchoredPosition = pos;
			if (Size() != oldSize)
			{
				foreach (UIBehaviour ui in GetComponents<UIBehaviour>())
				{
					if (ui.isActiveAndEnabled)
						ui.SendRectTransformDimensionsChange();
				}
			}
		}
	}
}
