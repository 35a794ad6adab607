/*
 * Hexagon ComplexButton whose overrides add visuals to the base state changes: a shadow while
 * pressed, a half-tone icon while highlighted, and, when switched off, a dimmed header and icon, a
 * visible lock and a hidden panel. Two graphics, m_Left and m_Right, are toggled together as
 * raycast targets when switching or blocking for the tutorial.
 */
namespace UnityEngine.UI
{
    public class HexButton : ComplexButton
    {
        public Text m_Header;
        public Graphic m_Icon;
        public GameObject m_Panel;
        public GameObject m_Shadow;
        public GameObject m_Lock;
        
        [Header("Raycast")]
        public Graphic m_Left;
        public Graphic m_Right;

        #region Overrides

        protected override void Awake()
        {
            base.Awake();
            SwitchPressed(false);
        }
        
        protected override void SwitchPressed(bool pressed)
        {
            m_Shadow.SetActive(pressed);
        }

        protected override bool SwitchHighlight(bool on)
        {
            // Recolors only when the base accepted the change, and returns that false so
            // subclasses skip their own work as well.
            if (!base.SwitchHighlight(on)) { return false; }
            m_Icon.color = on ? FENNOVO.GUIColors.HALF_DEFAULT : FENNOVO.GUIColors.DEFAULT;

            return true;
        }

        public override bool SwitchButton(bool off, bool force = false)
        {
            if (!base.SwitchButton(off, force)) { return false; }

            m_Left.raycastTarget = !off;
            m_Right.raycastTarget = !off;

            m_Header.color = off ? FENNOVO.GUIColors.NON_INTERACTABLE_HDR : FENNOVO.GUIColors.DEFAULT;
            m_Icon.color = off ? FENNOVO.GUIColors.NON_INTER : FENNOVO.GUIColors.DEFAULT;

            m_Lock.SetActive(off);
            m_Panel.SetActive(!off);

            return true;
        }

        public override void BlockForTutorial(bool off)
        {
            if (m_Locked) { return; }

            base.BlockForTutorial(off);
            m_Left.raycastTarget = !off;
            m_Right.raycastTarget = !off;
        }
        #endregion
    }
}
