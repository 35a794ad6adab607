/*
 * Base for page windows. It gives several GUICanvasWindow hooks empty bodies, so their base
 * behaviour does not run, and it defers scale handling: SetRecalcScale marks a pending change only
 * when m_Awaken is set, and the next ScaleChange applies it once, then calls UpdateUIAfteScale.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace FENNOVO
{
    public class GUICanvasPage : GUICanvasWindow
    {
	    public BookmarkManager m_Manager;
	    private bool m_RecalcScale;
		
        protected override void InitAttachables()
        {
        }

	    public override void ScaleChange()
	    {
		    // With no pending request, scale changes are ignored. Clearing the flag afterwards
		    // means each request is applied once.
		    if(m_RecalcScale)
		    {
				base.ScaleChange();
			    UpdateUIAfteScale();
			    m_RecalcScale = false;
		    }
	    }

	    protected virtual void UpdateUIAfteScale()
	    {
	    }

	    public void SetRecalcScale()
	    {
		    if(m_Awaken)
		    {
				m_RecalcScale = true;
		    }
	    }

		protected override void OnEnable()
		{
		}

		public virtual void UpdateContent()
		{
		}
		
        protected override void ShowNotify()
        {
        }

        protected override void OnBeforeAnyCloseOrHide()
        {
        }

        protected override void OnBeforeSetInActive()
        {
        }

        protected override void OnBeforeAnyFakeHide()
        {
        }
        
        protected override void OnDisable()
        {
        }
    }
}
