/*
 * HexButton for a mob building that passes itself to m_OnClickClbck on every pointer click,
 * whatever the mouse button. It shows the total weight as weight/max: SetWeight(12, 20) gives
 * "12/20".
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class MobHouseButton : HexButton
    {
        public Image m_ImgIcon;
        public Text m_HouseLvl;
        public Text m_TotWeight;

        [NonSerialized]
        public BuildingType m_BType;

        public UnityAction<MobHouseButton> m_OnClickClbck;

        #region Functions

        private void OnClick()
        {
            if (m_OnClickClbck != null) { m_OnClickClbck(this); }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData); OnClick();
        }

        public void SetWeight(int weight, int maxWeight)
        {
            m_TotWeight.text = weight.ToString() + "/" + maxWeight;
        }
        #endregion
    }
}
