/*
 * ComplexButton with an optional background, icon and header, each null-checked before use.
 * SetInfo fills the icon and header from a mixed argument list, and UpdateVisual tints them by
 * state. PreAwake saves each starting color: Normal and tutorial-blocked states restore it, and
 * switched-off states multiply it by NON_INTER. The old switch and tutorial raycast hooks are
 * empty overrides, so only the colors react to state.
 */
using FENNOVO;

namespace UnityEngine.UI
{
    public class IcoTextButton_New : ComplexButton
    {
        public Image m_Back;
        public Image m_Ico;
        public Text m_Header;
      
        private Color m_BackColor;
        private Color m_IcoColor;
        private Color m_HeaderColor;

        protected override void PreAwake()
        {
            base.PreAwake();

            if (m_Back != null) { m_BackColor = m_Back.color; }
            if (m_Ico != null) { m_IcoColor = m_Ico.color; }
            if (m_Header != null) { m_HeaderColor = m_Header.color; }
        }

        protected override void SetInfo(params object[] obj)
        {
            if (obj == null) { return; }

            // Takes one or two items and dispatches each by type: a Sprite sets the icon and a
            // string sets the header, so ("OK", icon) and (icon, "OK") give the same result. Other
            // types, null items, and lists of zero or three or more items are ignored.
            if (obj.Length > 0 && obj.Length < 3)
            {
                for (int i = 0; i < obj.Length; ++i)
                {
                    if (obj[i] is Sprite) { SetInfo(obj[i] as Sprite); }
                    else if (obj[i] is string) { SetInfo(obj[i] as string); }
                }
            }
        }

        private void SetInfo(Sprite sprite)
        {
            if (m_Ico == null) { return; }

            m_Ico.sprite = sprite;
        }

        private void SetInfo(string text)
        {
            if (m_Header == null) { return; }

            m_Header.text = text;
        }

        protected override void UpdateVisual()
        {
            switch (BtnState)
            {
                case ButtonState.Normal:
                case ButtonState.BlockedForTutorial:
                    if (m_Back != null) { m_Back.color = m_BackColor; }
                    if (m_Ico != null) { m_Ico.color = m_IcoColor; }
                    if (m_Header != null) { m_Header.color = m_HeaderColor; }
                    break;
                case ButtonState.SwitchedOff:
                case ButtonState.SwitchedAndBlocked:
                    if (m_Back != null) { m_Back.color = m_BackColor * GUIColors.NON_INTER; }
                    if (m_Ico != null) { m_Ico.color = m_IcoColor * GUIColors.NON_INTER; }
                    if (m_Header != null) { m_Header.color = m_HeaderColor * GUIColors.NON_INTER; }
                    break;
            }
        }

        protected override void SwitchButton_Old(bool off)
        {

        }

        protected override void TurnOffRaycastForTutorial(bool off)
        {

        }
    }
}
