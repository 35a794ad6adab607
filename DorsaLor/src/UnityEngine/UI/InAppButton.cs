/*
 * Shop hex tile that shows one ShopParameters.ProductPurchase and passes it to m_OnBtnClickCbck on
 * a left click. SetInfo stores the product and branches on its runtime type. Chests show a
 * localized name and a crystal price for the player's league. In-app purchases show a store price
 * in cash color without the price icon. Any other product shows its amount and price string.
 * Refresh redraws in-app prices, and RefreshInfo redraws the state and affordability of all other
 * products.
 */
using DorsaLor.Info;

namespace UnityEngine.UI
{
    public class InAppButton : HexButton
    {
        /// <summary>
        /// Receives the stored product, not the button, and is checked for null before each call.
        /// </summary>
        public UnityEngine.Events.UnityAction<ShopParameters.ProductPurchase> m_OnBtnClickCbck;

        public Image m_AmountIcon;
        public Image m_ImgIcon;
        public GameObject m_PriceIcon;
        public Text m_Price;
        public Text m_MostPop;
        public GameObject m_GrAmount;

        private ShopParameters.ProductPurchase m_Product;
        public ShopParameters.ProductPurchase Product { get { return m_Product; } }

        #region Functions

        protected virtual void OnClick()
        {
            if (m_OnBtnClickCbck != null) { m_OnBtnClickCbck(m_Product); }
        }
        #endregion

        #region Overrides

        public override void Localize()
        {
            if(m_MostPop != null)
            {
                m_MostPop.text = LocalizationManager.GetLocalization("win_str_mp");
            }

            // Only chests get a localized header here; other products keep the text that SetInfo
            // wrote.
            if (m_Product is ShopParameters.ChestPurchase)
            {
                m_Header.text = LocalizationManager.GetLocalization(StringBuffer.GetStringFromEnum((PrefabManager.ChestType)((ShopParameters.ChestPurchase)m_Product).m_ChestId));
            }
        }

        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The base handler runs for every pointer button, but only the left button raises the
            // purchase callback.
            base.OnPointerClick(eventData); if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) { return; }
            OnClick();
        }

        public override bool SwitchButton(bool off, bool force = false)
        {
            if (!base.SwitchButton(off, force)) { return false; }

            m_GrAmount.SetActive(!off);
            
            return true;
        }
        #endregion

        public void SetInfo(ShopParameters.ProductPurchase product)
        {
            m_Product = product;
            // Chest is tested before in-app; any other product falls through to the generic
            // branch.
            ShopParameters.InAppPurchase ip = product as ShopParameters.InAppPurchase;
            ShopParameters.ChestPurchase cp = product as ShopParameters.ChestPurchase;

            if (cp != null)
                SetInfo(cp);
            else if (ip != null)
                SetInfo(ip);
            else
            {
                m_Header.text = m_Product.GetOriginalAmountToBuy().m_Value.ToString();
                m_AmountIcon.sprite = FENNOVO.GUIPool.m_Instance.GetResourceImage(m_Product.GetOriginalAmountToBuy().m_Type);

                m_ImgIcon.sprite = FENNOVO.GUIPool.m_Instance.GetStorePurchaseImage(m_Product.m_PurchaseName);
                m_Price.text = m_Product.m_PriceAndCurrency == null ? "..." : m_Product.m_PriceAndCurrency;
                // Switched off, passing force as true, when the amount to buy is 0 or less.
                SwitchButton(m_Product.GetOriginalAmountToBuy().m_Value <= 0, true);
                m_PriceIcon.gameObject.SetActive(true);

                int resCount = 0;
                // Recolors only when the price string parses as a whole number, which is read as a
                // crystal cost. For "150" with 120 crystals the text turns NENOUGH_RES, and with
                // 150 or more it turns DEFAULT. A non-numeric price keeps its current color.
                if (int.TryParse(m_Product.m_PriceAndCurrency, out resCount))
                {
                    if (FENNOVO.GUIManager.m_MyGameManager.m_LandLord.Crystals < resCount)
                        m_Price.color = FENNOVO.GUIColors.NENOUGH_RES;
                    else m_Price.color = FENNOVO.GUIColors.DEFAULT;
                }
            }
        }

        private void SetInfo(ShopParameters.ChestPurchase purchase)
        {
            m_Header.text = LocalizationManager.GetLocalization(StringBuffer.GetStringFromEnum((PrefabManager.ChestType)purchase.m_ChestId));
            m_ImgIcon.sprite = FENNOVO.GUIPool.m_Instance.GetStorePurchaseImage(purchase.m_PurchaseName);

            m_PriceIcon.gameObject.SetActive(true);
            if (purchase.m_PriceAndCurrency == null)
            {
                m_Price.text = "...";
            }
            else
            {
                // m_PriceAndCurrency only has to be non-null here. The number shown is the chest's
                // crystal price for the player's current league, compared with the crystals held.
                PlayerLeagueInfo info = FENNOVO.GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
                Price price = DropChests.GetPriceForChest(purchase.m_ChestId, info.GetLeague());
                m_Price.text = price.GetCrystalsCountInPrice().ToString();
                
                if (FENNOVO.GUIManager.m_MyGameManager.m_LandLord.Crystals < price.GetCrystalsCountInPrice())
                    m_Price.color = FENNOVO.GUIColors.NENOUGH_RES;
                else m_Price.color = FENNOVO.GUIColors.DEFAULT;
            }
        }

        protected virtual void SetInfo(ShopParameters.InAppPurchase purchase)
        {
            // Only resource in-apps show an amount and resource icon; other kinds get an empty
            // header and a hidden amount icon.
            if (purchase.GetInAppType() == InAppType.c_Resource)
            {
                m_Header.text = purchase.GetOriginalAmountToBuy().m_Value.ToString();
                m_AmountIcon.gameObject.SetActive(true);
                m_AmountIcon.sprite = FENNOVO.GUIPool.m_Instance.GetResourceImage(purchase.GetOriginalAmountToBuy().m_Type);
            }
            else
            {
                m_Header.text = string.Empty;
                m_AmountIcon.gameObject.SetActive(false);
            }

            m_ImgIcon.sprite = FENNOVO.GUIPool.m_Instance.GetStorePurchaseImage(purchase.m_PurchaseName);
            // Null or empty prices show "..." here, whereas the generic branch tests only for
            // null.
            m_Price.text = string.IsNullOrEmpty(purchase.m_PriceAndCurrency) ? "..." : purchase.m_PriceAndCurrency;

            if (purchase.GetInAppType() == InAppType.c_Resource)
                SwitchButton(purchase.GetOriginalAmountToBuy().m_Value <= 0, true);
            else SwitchButton(false, true);

            // In-app prices are shown as cash, without the crystal price icon.
            m_PriceIcon.gameObject.SetActive(false);
            m_Price.color = FENNOVO.GUIColors.CASH_RES;
        }

        public virtual void Refresh()
        {
            // Only in-app products update, picking up a price string that arrived after SetInfo.
            if (m_Product is ShopParameters.InAppPurchase)
                m_Price.text = string.IsNullOrEmpty(m_Product.m_PriceAndCurrency) ? "..." : m_Product.m_PriceAndCurrency;
        }

        public void RefreshInfo()
        {
            if (m_Product == null) { return; }
            if (m_Product is ShopParameters.InAppPurchase) { return; }
            // Resource purchases re-evaluate their switch state from the amount, this time passing
            // force as false.
            if (m_Product is ShopParameters.ResourcesPurchase) { SwitchButton(m_Product.GetOriginalAmountToBuy().m_Value <= 0, false); }

            int resCount = 0;
            if (int.TryParse(m_Product.m_PriceAndCurrency, out resCount))
            {
                // Chests keep the header and price text from SetInfo and only get the color update
                // below.
                if (!(m_Product is ShopParameters.ChestPurchase))
                {
                    m_Header.text = m_Product.GetOriginalAmountToBuy().m_Value.ToString();
                    m_Price.text = m_Product.m_PriceAndCurrency == null ? "..." : m_Product.m_PriceAndCurrency;
                }

                m_Price.color = FENNOVO.GUIManager.m_MyGameManager.m_LandLord.Crystals < resCount ? FENNOVO.GUIColors.NENOUGH_RES : FENNOVO.GUIColors.DEFAULT;
            }
        }
    }
}
