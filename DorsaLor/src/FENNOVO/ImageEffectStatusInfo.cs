/*
 * An EffectStatusInfo that tints its image in the friend or enemy color, reports itself as first
 * in order, and shows or hides the image together with the base element.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{ 
    public class ImageEffectStatusInfo : EffectStatusInfo
    {
        public Image m_StatusImage = null;

        protected override void SetData()
        {
            m_StatusImage.color = IsFriendly ? GUIColors.FRIEND : GUIColors.ENEMY;
        }

        protected override bool IsFirstInOrder()
        {
            return true;
        }

        public override void Hide(bool hide)
        {
            base.Hide(hide);

            m_StatusImage.ShowElement(!hide);
        }
    }
}
