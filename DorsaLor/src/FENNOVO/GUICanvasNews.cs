/*
 * Page of window type News whose only content is a localized header and message. UpdateContent is
 * empty, so a refresh changes nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasNews : GUICanvasPage
    {
	    public Text m_Header;
	    public Text m_Message;
	    
	    public GUICanvasNews()
	    { }

        protected override void Awake()
        {
            m_WType = WindowType.News;
            base.Awake();
        }

        public override void Localize()
        {
	        m_Header.text = LocalizationManager.GetLocalization("win_a_h");
			m_Message.text = LocalizationManager.GetLocalization("win_a_m");
        }

        public override void UpdateContent()
        {
        }
    }
}
