/*
 * Icon-and-text toggle whose data can carry a sprite, a header string and an optional animation
 * object. PreAwake saves the back, icon and header colours, and UpdateVisual restores them or dims
 * them with the non-interactive colour according to the toggle state. UpdateValueChange marks the
 * on state in one of two ways: it half-dims icon and header and enables the highlight, or, when an
 * animation object is attached, it shows that object in place of the icon. ClearForBuffer destroys
 * any attached animation object.
 */
namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class IcoTextToggle_New : ComplexToggle
    {
        public Image m_Back, m_Ico;
        public Text m_Header;
        public RectTransform m_RTrsAnimFrame;
        public Image m_Highlight;

        bool m_Animate;
        GameObject m_AnimObject;
        Color m_BackColor, m_IcoColor, m_HeaderColor;

        protected override void PreAwake()
        {
            base.PreAwake();
            // Captured before the first state update can recolour these graphics.
            if(m_Back != null) m_BackColor = m_Back.color;
            if(m_Ico != null) m_IcoColor = m_Ico.color;
            if(m_Header != null) m_HeaderColor = m_Header.color;
        }

        protected override void SetInfo(params object[] obj)
        {
            if(obj == null) return;
            // Entries are dispatched by runtime type, so their order is free. A later entry of the
            // same type overrides an earlier one, and null entries or other types are skipped.
            for(int i = 0; i < obj.Length; i++)
            {
                if(obj[i] is Sprite)
                {
                    SetInfo(obj[i] as Sprite);
                }
                else if(obj[i] is string)
                {
                    SetInfo(obj[i] as string);
                }
                else if(obj[i] is GameObject)
                {
                    SetInfo((GameObject)obj[i]);
                }
            }
        }
        void SetInfo(Sprite sprite)
        {
            if(m_Ico == null) return;
            m_Ico.sprite = sprite;
        }
        void SetInfo(string text)
        {
            if(m_Header == null) return;
            m_Header.text = text;
        }
        void SetInfo(GameObject obj)
        {
            if(obj == null)
            {
                ReleaseAnimData();
            }
            else
            {
                AttachAnimData(obj);
            }
        }
        
        protected override void UpdateVisual()
        {
            switch(TglState)
            {
                case ToggleState.Normal:
                case ToggleState.BlockedForTutorial:
                if(m_Back != null) m_Back.color = m_BackColor;
                if(m_Ico != null) m_Ico.color = m_IcoColor;
                if(m_Header != null) m_Header.color = m_HeaderColor;
                break;
                case ToggleState.SwitchedOff:
                case ToggleState.SwitchedAndBlocked:
                // Component-wise multiplication dims each saved colour by the non-interactive
                // colour.
                if(m_Back != null) m_Back.color = m_BackColor * FENNOVO.GUIColors.NON_INTER;
                if(m_Ico != null) m_Ico.color = m_IcoColor * FENNOVO.GUIColors.NON_INTER;
                if(m_Header != null) m_Header.color = m_HeaderColor * FENNOVO.GUIColors.NON_INTER;
                break;
            }
        }
        protected override void UpdateValueChange()
        {
            // These colours replace the ones UpdateVisual set; GiveData runs UpdateVisual before
            // this, so the value-change colours win there.
            if(!m_Animate)
            {
                if(m_Ico != null) m_Ico.color = (isOn)?(FENNOVO.GUIColors.DEFAULT):(FENNOVO.GUIColors.HALF_DEFAULT);
                if(m_Header != null) m_Header.color = (isOn)?(FENNOVO.GUIColors.DEFAULT):(FENNOVO.GUIColors.HALF_DEFAULT);
                if(m_Highlight != null) m_Highlight.enabled = isOn;
            }
            else
            {
                // While the toggle is on, the animation object stands in for the icon.
                if(m_Ico != null) m_Ico.gameObject.SetActive(!isOn);
                if(m_Header != null) m_Header.color = (isOn)?(FENNOVO.GUIColors.MYCOLOR):(FENNOVO.GUIColors.HEX_YELLOW);
                if(m_AnimObject != null) m_AnimObject.SetActive(isOn);
            }
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            ReleaseAnimData();
        }

        void AttachAnimData(GameObject obj)
        {
            m_AnimObject = obj;
            m_Animate = true;
            RectTransform rTrs = m_AnimObject.GetComponent<RectTransform>();
            // Parented without keeping its world position, and the zero offsets make it fill the
            // frame's anchor rectangle.
            rTrs.SetParent(m_RTrsAnimFrame, false);
            rTrs.offsetMin = Vector2.zero;
            rTrs.offsetMax = Vector2.zero;
        }
        void ReleaseAnimData()
        {
            if(m_AnimObject != null)
            {
                Destroy(m_AnimObject);
                m_AnimObject = null;
                m_Animate = false;
                // The icon is shown again because the animated on state may have hidden it.
                if(m_Ico != null) m_Ico.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Left empty, so locking and tutorial blocking change input only through the base state
        /// machine's UpdateInput.
        /// </summary>
        protected override void SwitchToggle_Old(bool off)
        {
        }

        protected override void TurnOffRaycastForTutorial(bool off)
        {
        }
    }
}
