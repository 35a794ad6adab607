/*
 * Button that shows a planet texture icon chosen by grid type and radius, and dims that icon when
 * switched off. PreAwake saves the icon's starting color so UpdateVisual can either restore it or
 * multiply it by NON_INTER.
 */
using FENNOVO;

namespace UnityEngine.UI
{
    public class GridTexButton : ComplexButton
    {
        public Image m_Ico;
        public HexGridSphere.GridType m_GType;

        private Color m_IcoColor;

        protected override void PreAwake()
        {
            base.PreAwake();
            if (m_Ico != null) { m_IcoColor = m_Ico.color; }
        }

        protected override void SetInfo(params object[] obj)
        {
            if (obj == null) { return; }

            // The arguments have a fixed order: obj[0] a boxed GridType, then obj[1] the radius
            // string; both casts are unchecked.
            m_GType = (HexGridSphere.GridType)obj[0];
            string radius = (string)obj[1];

            this.m_Ico.sprite = GUIPool.m_Instance.GetPlanetTextureIcon(m_GType, radius);
        }

        protected override void UpdateVisual()
        {
            switch (BtnState)
            {
                case ButtonState.Normal:
                case ButtonState.BlockedForTutorial:
                    if (m_Ico != null) { m_Ico.color = m_IcoColor; }
                    break;
                case ButtonState.SwitchedOff:
                case ButtonState.SwitchedAndBlocked:
                    if (m_Ico != null) { m_Ico.color = m_IcoColor * GUIColors.NON_INTER; }
                    break;
            }
        }
    }
}
