using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Full-size background behind a bubble or list: a click (onClick) or any drag on it is passed
	/// to the owner, which closes itself.
	/// </summary>
	public class PnlBack : Button, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public UnityAction m_OnBeginDragClbck;
		public UnityAction m_OnDragClbck;
		public UnityAction m_OnEndDragClbck;

		[System.NonSerialized]
		public bool m_Hidden;

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (m_OnBeginDragClbck != null) m_OnBeginDragClbck();
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (m_OnDragClbck != null) m_OnDragClbck();
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (m_OnEndDragClbck != null) m_OnEndDragClbck();
		}

		public void Hide(bool hide)
		{
			m_Hidden = hide;
			gameObject.SetActive(!hide);
		}
	}
}
