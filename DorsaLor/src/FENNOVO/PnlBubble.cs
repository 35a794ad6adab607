using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Base of the bubble panels (actions, popup, invites, talent learning): a content box with a
	/// header, attached to a window and placed next to the element it was opened for. A touch or
	/// drag on the background closes it.
	/// </summary>
	public class PnlBubble : MonoBehaviour, IAttachable, ILocalizable
	{
		public RectTransform	m_RTransform;
		public RectTransform	m_Content;
		public Text				m_Header;
		public PnlBack			m_Background;

		protected ICanParentScale	m_Parent;
		/// <summary>
		/// The element the bubble was last placed at.
		/// </summary>
		protected RectTransform		m_RtrsToAttach;

		protected bool m_Hidden = true;

		public bool Hidden
		{
			get { return m_Hidden; }
		}

		/// <summary>
		/// Subclasses prepare what Localize reads before calling this.
		/// </summary>
		protected virtual void Awake()
		{
			if (m_RTransform == null) m_RTransform = transform as RectTransform;
			if (m_Background != null)
			{
				m_Background.onClick.AddListener(BackTouchClbck);
				m_Background.m_OnBeginDragClbck += BackTouchClbck;
				m_Background.m_OnDragClbck += BackTouchClbck;
				m_Background.m_OnEndDragClbck += BackTouchClbck;
			}
			Localize();
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		public virtual void Localize()
		{
		}

		#region IAttachable implementation
		/// <summary>
		/// Moves the bubble into the window, on top of its content. It stays closed until shown.
		/// </summary>
		public virtual void SetParent(ICanParentScale parent)
		{
			if (m_Parent != parent && m_Parent != null)
			{
				m_Parent.RemoveAttachable(this);
			}

			m_Parent = parent;
			m_Parent.AddAttachable(this);

			m_RTransform.SetParent(m_Parent.GetRTransform(), false);
			m_RTransform.SetAsLastSibling();

			Hide(true, false, true, true);
		}

		public void ForceHide(ICanParentScale parent)
		{
			// Only the current parent may hide it.
			if (m_Parent != parent)
				return;

			Hide(true);
		}
		#endregion

		/// <summary>
		/// The animate flag is not read. With hideSubWindows the bubbles opened inside this one close
		/// too; forceHide applies the state even when the bubble already has it.
		/// </summary>
		public virtual void Hide(bool hide = true, bool animate = false, bool hideSubWindows = true, bool forceHide = false)
		{
			if (m_Hidden == hide && !forceHide)
				return;

			m_Hidden = hide;

			if (hide && hideSubWindows && m_Content != null)
			{
				PnlBubble[] subs = m_Content.GetComponentsInChildren<PnlBubble>(true);
				for (int i = 0; i < subs.Length; i++)
				{
					if (subs[i] != this) subs[i].Hide(true, animate, true, forceHide);
				}
			}

			gameObject.SetActive(!hide);
		}

		protected virtual void BackTouchClbck()
		{
			Hide(true);
		}

		/// <summary>
		/// Puts the content at the element's position.
		/// </summary>
		protected virtual void SetPosition(RectTransform rtrs)
		{
			m_RtrsToAttach = rtrs;
			m_Content.position = rtrs.position;
		}
	}
}
