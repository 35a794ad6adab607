/*
 * Toggle that tints its back, icon and header graphics, each multiplied by a per-graphic colour
 * that subclasses may set. Icon and header show at full colour when on and at half otherwise;
 * locking through SwitchToggle dims them with the non-interactive colour.
 */
namespace UnityEngine.UI
{
    public class CommonToggle : ComplexToggle
    {
        public Graphic m_Back, m_GIcon, m_GHeader;

        protected Color m_BackColor = FENNOVO.GUIColors.DEFAULT, m_IconColor = FENNOVO.GUIColors.DEFAULT, m_HeaderColor = FENNOVO.GUIColors.DEFAULT;

        protected override bool SwitchHighlight(bool on)
        {
            // Recolours only when the base reports that the highlight was handled.
            if(!base.SwitchHighlight(on)) return false;
            m_Back.color = (on)?(FENNOVO.GUIColors.HALF_DEFAULT*m_BackColor):(FENNOVO.GUIColors.DEFAULT * m_BackColor);
            if(m_GIcon != null) m_GIcon.color = (on)?(FENNOVO.GUIColors.HALF_DEFAULT*m_IconColor):((isOn)?(FENNOVO.GUIColors.DEFAULT * m_IconColor):(FENNOVO.GUIColors.HALF_DEFAULT * m_IconColor));
            if(m_GHeader != null) m_GHeader.color = (on)?(FENNOVO.GUIColors.HALF_DEFAULT*m_HeaderColor):((isOn)?(FENNOVO.GUIColors.DEFAULT * m_HeaderColor):(FENNOVO.GUIColors.HALF_DEFAULT * m_HeaderColor));
            return true;
        }
        protected override void SetContent()
        {
            if(m_GIcon != null) m_GIcon.color = (isOn)?(FENNOVO.GUIColors.DEFAULT * m_IconColor):(FENNOVO.GUIColors.HALF_DEFAULT * m_IconColor);
            if(m_GHeader != null) m_GHeader.color = (isOn)?(FENNOVO.GUIColors.DEFAULT * m_HeaderColor):(FENNOVO.GUIColors.HALF_DEFAULT * m_HeaderColor);
        }
        
        public override bool SwitchToggle(bool off, bool force = false)
        {
            // Base returns false when the lock state is unchanged and not forced, so the colours
            // are then left alone.
            if(!base.SwitchToggle(off, force)) return false;
            // Only an off toggle is recoloured. Inside this branch isOn is false, so unlocking
            // gives the icon and header their half tint.
            if(!isOn)
            {
                m_Back.color = (off)?(FENNOVO.GUIColors.NON_INTER * m_BackColor):( FENNOVO.GUIColors.DEFAULT * m_BackColor);
                if(m_GIcon != null) m_GIcon.color = (off)?(FENNOVO.GUIColors.NON_INTER * m_IconColor):((isOn)?(FENNOVO.GUIColors.DEFAULT * m_IconColor):(FENNOVO.GUIColors.HALF_DEFAULT * m_IconColor));
                if(m_GHeader != null) m_GHeader.color = (off)?(FENNOVO.GUIColors.NON_INTER * m_HeaderColor):((isOn)?(FENNOVO.GUIColors.DEFAULT * m_HeaderColor):(FENNOVO.GUIColors.HALF_DEFAULT * m_HeaderColor));
            }
            return true;
        }
    }
}
