/*
 * Inventory slot button that shows an item's image, level and stack count from an ItemNewSlot, and
 * records the slot index it was given. PreAwake keeps the icon's original color so UpdateVisual
 * can restore it, or dim it by NON_INTER when switched off. The old switch and tutorial raycast
 * hooks are empty overrides.
 */
namespace UnityEngine.UI
{
    public class InventItemButton : ComplexButton
    {
        #region Vars
        public Image m_Ico;
        public FENNOVO.SimpleCounter m_Amount;
        public FENNOVO.SimpleCounter m_Level;
        public int m_ItemSlotNumber;

        /// <summary>
        /// Shared threshold passed with every stack count to m_Amount.SetCounter in this class.
        /// </summary>
        private static int c_MinAmounToShow = 2;

        private Color m_IcoColor;

        #endregion

        #region Overrides

        protected override void PreAwake()
        {
            base.PreAwake();
            if (m_Ico != null) { m_IcoColor = m_Ico.color; }
        }

        protected override void SetInfo(params object[] obj)
        {
            if (obj == null) { return; }
            
            // obj[0] can be null or a non-slot, and is then treated as empty, but obj[1] must be a
            // boxed int. An empty slot, or a slot without an item, hides the icon and sets level 0
            // and amount 0.
            ItemNewSlot itSlot = obj[0] as ItemNewSlot;
            m_ItemSlotNumber = (int)obj[1];
            ItemNew it = itSlot != null ? itSlot.m_Item : null;

            if (it != null)
            {
                SetIcon(it.GetItemImage());
                m_Level.SetCounter(it.GetItemLevel(), 1);

                m_Amount.SetCounter(itSlot.m_StacksCount, c_MinAmounToShow);
            }
            else
            {
                SetIcon(null);
                m_Level.SetCounter(0, 1);
                m_Amount.SetCounter(0, c_MinAmounToShow);
            }
        }

        private void SetIcon(Sprite sprite)
        {
            // A null sprite disables the Image, since an enabled Image with no sprite draws a
            // plain rectangle.
            if (sprite == null)
            {
                m_Ico.enabled = false;
            }
            else
            {
                m_Ico.enabled = true;
                m_Ico.sprite = sprite;
            }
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
                    if (m_Ico != null) { m_Ico.color = m_IcoColor * FENNOVO.GUIColors.NON_INTER; }
                    break;
            }
        }

        protected override void SwitchButton_Old(bool off)
        {

        }

        protected override void TurnOffRaycastForTutorial(bool off)
        {

        }

        #endregion
    }
}
