/*
 * A toggle that acts as a tab. Switching it on shows its page and reports the open by index;
 * switching it off reports the close and hides the page. The header text is tinted for the locked,
 * on and off states. Init must run first to capture the base colors and store the index passed to
 * the callbacks.
 */
using FENNOVO;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Bookmark : CommonToggle
    {
        public GUICanvasPage m_Window;
        public Text m_Header;

        public UnityAction<int> m_OnBookmarkOpenClbck;
        public UnityAction<int> m_OnBookmarkCloseClbck;

        [System.NonSerialized]
        public int m_Index;

        /// <summary>
        /// Cleared by InitColors so the base colors are captured only once.
        /// </summary>
        protected bool m_InitColors = true;

        protected void OnBookmarkOpen(int index)
        {
            if (m_OnBookmarkOpenClbck != null)
            {
                m_OnBookmarkOpenClbck(index);
            }
        }

        protected void OnBookmarkClose(int index)
        {
            if (m_OnBookmarkCloseClbck != null)
            {
                m_OnBookmarkCloseClbck(index);
            }
        }

        public override void Init(int index)
        {
            InitColors();
            m_Index = index;
            SetHeaderColor();
        }

        protected void InitColors()
        {
            if (!m_InitColors)
            {
                return;
            }

            Image img = m_Back as Image;
            if (img != null)
            {
                m_BackColor = img.color;
            }

            img = m_GIcon as Image;
            if (img != null)
            {
                m_IconColor = img.color;
            }

            Text txt = m_GHeader as Text;
            if (txt != null)
            {
                // The header's base color is the default color rather than the one read from the
                // component.
                m_HeaderColor = GUIColors.DEFAULT;
            }

            m_InitColors = false;
        }

        protected override void ValueChanged(bool value)
        {
            // On open, the page is shown before listeners hear of it; on close, listeners hear
            // first and the page is hidden after.
            if (value)
            {
                if (m_Window != null)
                {
                    m_Window.Show(null, false, GUICanvasWindow.WindowType.Unknown);
                }
                OnBookmarkOpen(m_Index);
            }
            else
            {
                OnBookmarkClose(m_Index);
                if (m_Window != null)
                {
                    m_Window.Hide(false);
                }
            }

            SetHeaderColor();
        }

        /// <summary>
        /// When the toggle is already on, setting isOn would raise no change, so the open callback
        /// is called directly and listeners still react.
        /// </summary>
        public void OpenBookmark()
        {
            if (!isOn)
            {
                isOn = true;
            }
            else
            {
                OnBookmarkOpen(m_Index);
            }
        }

        public void SetText(string text)
        {
            if (m_Header != null)
            {
                m_Header.text = text;
            }
        }

        protected void SetHeaderColor()
        {
            if (m_Header != null)
            {
                // Locked takes precedence over on or off, and each tint is multiplied by the
                // captured base header color.
                m_Header.color = m_Locked ? GUIColors.NON_INTER * m_HeaderColor : isOn ? GUIColors.DEFAULT * m_HeaderColor : GUIColors.HALF_DEFAULT * m_HeaderColor;
            }
        }

        public void CloseBookmark()
        {
            isOn = false;
        }
    }
}
