/*
 * Fills a planet skin shop entry from a PlanetSkinInfo, where a null info stands for the default
 * skin. SetInfo compares the entry with the landlord's planet. Owned or default skins show a
 * confirm label, c_Ok if the skin is already applied and c_Switch otherwise. Unowned skins show
 * their crystal price, tinted when the player has too few crystals. It then loads the icon by skin
 * name and localizes the header.
 */
using FENNOVO;
using System;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Shop;

namespace UnityEngine.UI
{
    public class PlanetSkinButton : ComplexButton
    {
        public Text m_Header;
        public Text m_Price;
        public Text m_Confirm;
        public Image m_Icon;
        public GameObject m_Panel;

        private bool m_Current;
        private PlanetSkinInfo m_PlanetSkinInfo;
        /// <summary>
        /// Null when the entry was filled as the default skin.
        /// </summary>
        public PlanetSkinInfo PlanetSkinInfo { get { return m_PlanetSkinInfo; } }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetSkinNameLocalization(m_PlanetSkinInfo.Name);
        }

        protected override void SetInfo(params object[] obj)
        {
            if (obj == null || obj.Length < 1) return;

            m_PlanetSkinInfo = obj[0] as PlanetSkinInfo;
            if (m_PlanetSkinInfo == null)//ничего не таю - дефолтный вариант скина
            {
                // The default skin counts as applied when the planet's current skin name is null
                // or empty.
                m_Current = string.IsNullOrEmpty(GUIManager.m_MyGameManager.m_LandLord.PlanetInfo.CurrentSkin);

                m_Panel.SetActive(false);
                m_Confirm.gameObject.SetActive(true);
                m_Confirm.text = m_Current ? GUICanvasBuildShop.c_Ok : GUICanvasBuildShop.c_Switch;
            }
            else
            {
                bool has = GUIManager.m_MyGameManager.m_LandLord.PlanetInfo.HasSkin(m_PlanetSkinInfo.Name);//есть ли скин у игрока
                m_Current = string.Equals(GUIManager.m_MyGameManager.m_LandLord.PlanetInfo.CurrentSkin, m_PlanetSkinInfo.Name);//надат ли этот скин на планету в данный момент
                if (has)
                {
                    m_Panel.SetActive(false);
                    m_Confirm.gameObject.SetActive(true);
                    m_Confirm.text = m_Current ? GUICanvasBuildShop.c_Ok : GUICanvasBuildShop.c_Switch;
                }
                else
                {
                    int price = m_PlanetSkinInfo.Price.m_Value;
                    // A price of zero or less hides the price panel, but the price text is still
                    // written.
                    m_Panel.SetActive(price > 0);
                    m_Price.text = price.ToString();
                    // Example: a price of 500 with 499 crystals uses NENOUGH_RES, and with 500
                    // crystals it uses DEFAULT.
                    m_Price.color = (GUIManager.m_MyGameManager.m_LandLord.Crystals < price)
                       ? GUIColors.NENOUGH_RES
                       : GUIColors.DEFAULT;

                    m_Confirm.gameObject.SetActive(false);
                }
            }

            m_Icon.sprite = GUIPool.m_Instance.GetPlanetSkinButtonsIcon(m_PlanetSkinInfo.Name);
            Localize();
        }

        protected override void UpdateVisual()
        {
            // Every state leaves the look unchanged; the switch only lists the states.
            switch (BtnState)
            {
                case ButtonState.Normal:
                case ButtonState.BlockedForTutorial://если блокируется для туториала - выглядим, как нормальная кнопка, иначе игрок замесит телегу, мол - почему кнопки не работает
                    break;
                case ButtonState.SwitchedOff:
                case ButtonState.SwitchedAndBlocked:
                    break;
            }
        }
    }
}
