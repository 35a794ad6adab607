/*
 * A panel that persists across scenes and holds a forum button. It attaches only to Explore,
 * PreArena or Planet windows. SetParent moves its registration from the old parent to the new one
 * and places its RectTransform under the new parent as the first sibling. It then passes the
 * parent to the button and shows the panel. ForceHide acts only for the current parent, and hiding
 * the panel also hides the button.
 */
using UnityEngine;
using UnityEngine.UI;
using FENNOVO;

namespace FENNOVO
{
	public class PnlForumMessage : MonoBehaviour, IAttachable, IUpdateble
	{
		public RectTransform m_RTransform;

		private ICanParentScale m_Parent;

		public ForumButton m_BtnForum;

		private bool m_Started = false;
		private bool m_Visible = false;
		private bool m_Hidden = true;

		private void Awake()
		{
			DontDestroyOnLoad( gameObject );
		}

		void Start ()
		{
			m_Started = true;
		}

		void OnEnable()
		{
			m_Visible = true;
		}

		#region IUpdateble implementation
		public virtual bool isInitialized()
		{
			return m_Started;
		}

		public virtual bool isUpdateAllowed()
		{
			return isInitialized() && m_Visible;
		}

		/// <summary>
		/// Forwards the tick to the button, gated by the button's own check rather than by this
		/// panel's.
		/// </summary>
		public virtual void UpdateObject( float time )
		{
			if (m_BtnForum.isUpdateAllowed ()) {
				m_BtnForum.UpdateObject(time);
			}
		}
		#endregion

		#region IAttachable implementation

		public void SetParent(ICanParentScale parent)
		{
			
			if (parent.GetWinType() != GUICanvasWindow.WindowType.Explore &&
			    parent.GetWinType() != GUICanvasWindow.WindowType.PreArena &&
				parent.GetWinType() != GUICanvasWindow.WindowType.Planet)
			{
				return;
			}
			
			if(m_Parent != parent && m_Parent!=null)
			{
				m_Parent.RemoveAttachable (this);
			}

			m_Parent = parent;

			m_Parent.AddAttachable (this);

			m_RTransform.SetParent(m_Parent.GetRTransform(), false);
			// As the first sibling, the panel draws behind the parent's other children.
			m_RTransform.SetAsFirstSibling ();

			m_BtnForum.SetParent(m_Parent);

			Hide (false, false);
		}
		#endregion



		#region IHideable implementation
		public void Hide(bool hide, bool animate = false)
		{
			if(m_Hidden == hide)
				return;

			m_Hidden = hide;

			if (m_Hidden) {
				m_BtnForum.Hide(true);

			}

				
			gameObject.SetActive (!hide);
		
		}

		public void ForceHide( ICanParentScale parent )
		{
			if(m_Parent != parent)
				return;

			Hide (true); 
		}
		#endregion

		void OnDisable()
		{
			m_Visible = false;
		}
	}
}
