/*
 * Shows one hero skin slot with a lock, a tick, a highlight and an optional discount badge.
 * SetInfo loads the skin sprite from the hero's asset bundle and dims the icon for locked skins.
 * SwitchButton recolours the back and icon once the base switch succeeds, and keeps locked skins
 * dim.
 */
using FENNOVO;
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>
    /// Window which is used in skins slot window
    /// </summary>
    public class SkinSlotButton : CommonButton
    {
        public GameObject m_Highlight;
        public Image m_IcoSkin;
        public GameObject m_Lock;
        public GameObject m_Tick;

        [Header("Discount")]
        public GameObject m_GrDiscount;
        public RectTransform m_RtrsDiscount;
        public Text m_DiscountAmount;

        [NonSerialized]
        public string m_Skin;
        private bool m_LockedSkin;

        public void SetInfo(global::HeroType type, string skin, bool locked, bool current, bool selected, bool discount = false, int discValue = 0)
        {
            m_LockedSkin = locked;
            m_Skin = skin;
            m_Icon.color = m_LockedSkin ? GUIColors.NON_INTER : GUIColors.DEFAULT;
            // The sprite name is 'skin_' followed by the skin, or by the hero type's enum string
            // when the skin is null or empty.
            m_IcoSkin.sprite = GUIPool.m_Instance.GetSpriteFromBundle(StringBuffer.GetHeroAssets(type), "skin_" + (string.IsNullOrEmpty(skin) ? StringBuffer.GetStringFromEnum(type) : skin));
            m_Lock.SetActive(m_LockedSkin);
            m_Tick.SetActive(current);
            SelectSkin(selected);
            // The discount badge shows only for a locked skin offered at a discount; every other
            // case hides it.
            if (locked)//если скин для покупки - включаем размер 
            {
                if (discount)//если эта покупка по акции - включаем размер с акцией
                {
                    m_GrDiscount.SetActive(true);
                    // A discount of 25 shows '-25%'.
                    m_DiscountAmount.text = StringBuffer.GetConcatString("-", discValue.ToString(), "%");
                }
                else//иначе - просто размер - без акции
                {
                    m_GrDiscount.SetActive(false);
                }
            }
            else//если не для покупки - выключаем вообще оба размера
            {
                m_GrDiscount.SetActive(false);
            }
        }

        public override bool SwitchButton(bool off, bool force = false)
        {
            var res = base.SwitchButton(off, force);
            // When the base switch reports failure, the colours are left untouched.
            if (!res)
            {
                return res;
            }

            if (m_Back != null)
            {
                m_Back.color = off ? GUIColors.NON_INTER : GUIColors.DEFAULT;
            }
            if (m_Icon != null)
            {
                // Even when switched on, a locked skin keeps the NON_INTER colour.
                m_Icon.color = off ? GUIColors.NON_INTER : m_LockedSkin ? GUIColors.NON_INTER : GUIColors.DEFAULT;
            }

            return res;
        }

        public void SelectSkin(bool selected)
        {
            m_Highlight.SetActive(selected);
        }
    }
}
