/*
 * CommonButton for choosing a mob. Awake fixes the header to GUICanvasArmy.m_Select followed by a
 * space, and SetInfo shows the weight and forces the switch state from blocked.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class MobSelButton : CommonButton
    {
        public Text m_Header;
        public Text m_MobWeight;
        public UnityAction<MobSelButton> m_OnClickClbck;

        #region Functions

        private void OnClick()
        {
            if (m_OnClickClbck != null) { m_OnClickClbck(this); }
        }

        #endregion

        #region Overrides

        protected override void Awake()
        {
            base.Awake();
            m_Header.text = FENNOVO.GUICanvasArmy.m_Select + " ";
        }

        public void SetInfo( int weight, bool blocked )
        {
            // A weight of 0 shows an empty label instead of "0".
            m_MobWeight.text = weight == 0 ? "" : weight.ToString();
            SwitchButton(blocked, true);
        }
        
        public override bool SwitchButton(bool off, bool force = false)
        {
            if (!base.SwitchButton(off, force)) { return false; }

            // Runs only when the base accepted the change; when off, it uses the DISABLE back
            // color and hides the icon and weight.
            m_Back.color = off ? FENNOVO.GUIColors.DISABLE : FENNOVO.GUIColors.ENABLE;

            m_Icon.gameObject.SetActive(!off);
            m_MobWeight.gameObject.SetActive(!off);

            return true;
        }
        #endregion
    }
}
