/*
 * Runs a purchase dialog in three modes chosen by the GiveData overload: a promo offer that shows
 * a price and buys on confirm, a shop purchase that shows the bought amount, and a queue of
 * fulfilled or refunded in-app items shown one after another. Each overload prepares the purchase
 * fields and then assigns State, whose setter redraws header, button text, message, background and
 * animations. The OK button drives the queue: the first queued item asks the request manager to
 * fulfill in-apps, and the fulfilled callback then advances to the next item or closes. Closing or
 * hiding clears the purchase and resets State to None without a redraw.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSONExt;

namespace FENNOVO
{
    public class GUICanvasReceivePurchase : GUICanvasDialogBox
    {
        public Text m_Header;
        public Text m_Message;
        public CommonButton m_BtnEscape;
        public TextButton m_BtnOpen;
        public Text m_Amount;
        public Image m_PurchaseImage;
        public Text m_Hint;
        public Text m_Price;

        private enum WinState
        {
            None,
            ShopPurchase,
            TwitchPurchase,
            Refund,
            PromoPurchase
        }

        /// <summary>
        /// Setting State to anything but None redraws the window at once, so callers fill the
        /// purchase fields before assigning it. None is set only on close and leaves the UI as it
        /// was.
        /// </summary>
        private WinState State
        {
            get { return m_WinState; }
            set
            {
                m_WinState = value;
                if (m_WinState != WinState.None)
                    UpdateUI_New();
            }
        }

        private WinState m_WinState;

        private string m_Congrat;
        private string m_BuyTwitch;
        private string m_Claim;
        private string m_Ok;
        private string m_TwitchMessage;
        private string m_RefMessage;
        private string m_RefHeader;
        private string c_PromoPurchase;
        private string c_PromoFromStreamer;
        private Button m_BackgroundTemp;

        const float m_ResAnimScale = 0.45f;

        /// <summary>
        /// Screen-relative anchors for the crystal animation in ShowResAnimation: the shop anchor
        /// is used when the purchase came from the shop, the default one for everything else.
        /// </summary>
        private readonly Vector2 m_DefaultAnimScrPos = new Vector2(0.94f, 0.68f);
        private readonly Vector2 m_ShopAnimScrPos = new Vector2(0.75f, 0.95f);

        /// <summary>
        /// Multiplier applied in SetPurchase when the first-time bonus holds.
        /// </summary>
        static int m_BonusCoef = 2;

        void UpdateUI_New()
        {
            switch (State)
            {
                case WinState.PromoPurchase:
                    {
                        m_Header.text = c_PromoPurchase;
                        m_BtnOpen.SetText(LocalizationManager.c_Buy_Common);
                        SetMessage(c_PromoFromStreamer);
                        break;
                    }
                case WinState.TwitchPurchase:
                    {
                        m_Header.text = m_Congrat;
                        m_BtnOpen.SetText(m_Claim);
                        SetMessage(m_TwitchMessage);
                        break;
                    }
                case WinState.ShopPurchase:
                    {
                        m_Header.text = m_Congrat;
                        m_BtnOpen.SetText(m_Claim);
                        SetMessage(null);
                        break;
                    }
                case WinState.Refund:
                    {
                        m_Header.text = m_RefHeader;
                        m_BtnOpen.SetText(m_Ok);
                        SetMessage(m_RefMessage);
                        break;
                    }
            }

            // Escape is hidden only for shop purchases, and only refunds get the red header and
            // the saved background. The gem animation plays for shop and Twitch purchases but not
            // for promo offers or refunds.
            bool isShopState = State == WinState.ShopPurchase;
            m_BtnEscape.Hide(isShopState);
            bool isRefundState = State == WinState.Refund;
            SetHeaderColor(isRefundState);
            SetBackground(isRefundState);

            bool isPromoState = State == WinState.PromoPurchase;
            SwitchPromoHint(isPromoState);
            if (!isPromoState && !isRefundState)
                ShowGemBuyAnimation();
        }

        private void SetMessage(string message)
        {
            // A null or empty message hides the message text, which is how shop purchases end up
            // showing no message.
            if (string.IsNullOrEmpty(message))
            {
                m_Message.gameObject.SetActive(false);
                return;
            }

            m_Message.gameObject.SetActive(true);
            m_Message.text = message;
        }

        private void SetHeaderColor(bool isRefund)
        {
            m_Header.color = isRefund ? GUIColors.RED_COLOR : GUIColors.HEADER_COLOR;
        }

        private void SetBackground(bool isRefund)
        {
            // m_BackgroundTemp holds the background captured in Awake; refunds restore it and
            // every other state sets the field to null.
            m_Background = isRefund ? m_BackgroundTemp : null;
        }

        private void SwitchPromoHint(bool showHint)
        {
            m_Hint.gameObject.SetActive(showHint);
   
        }

        protected override void Awake()
        {
            m_WType = GUICanvasWindow.WindowType.ReceivePurchase;
            base.Awake();
            RefreshStore();
            m_BtnEscape.m_OnBtnClickClbck += OnBtnExit;
            // The background is saved after base.Awake and before any State change, so
            // SetBackground can restore it after a non-refund state has set it to null.
            m_BackgroundTemp = m_Background;
            m_BtnOpen.m_OnBtnClickClbck += OnBtnOk;
            // The fulfill callback advances the queue after the request sent from OnBtnOk, and
            // market refreshes update a promo price on screen.
            GUIEventManager.m_OnInAppsFulFilledClbck += OnInAppsFulFilledClbck;
            ShopParameters.OnMarketRefreshed += RefreshInAppProducts;
        }

        public override void Localize()
        {
            m_TwitchMessage = LocalizationManager.GetLocalization("win_rp_tw");
            m_RefMessage = LocalizationManager.GetLocalization("win_rp_ref");
            m_RefHeader = LocalizationManager.GetLocalization("win_rp_sr");
            m_Congrat = LocalizationManager.c_Gratz;
            m_Claim = LocalizationManager.GetLocalization("w_claim");
            m_Ok = LocalizationManager.GetLocalization("win_ok");
            c_PromoPurchase = LocalizationManager.GetLocalization("win_rp_pp");
            c_PromoFromStreamer = LocalizationManager.GetLocalization("win_rp_ps");
            m_Hint.text = LocalizationManager.GetLocalization("win_rp_ph");
        }

        void RefreshStore()
        {
            ShopParameters.RefreshStoreProducts();
        }

        void RefreshInAppProducts()
        {
            // Price updates matter only while a promo offer is on screen, because only the promo
            // overload makes m_Price visible.
            if (Hidden) return;
            if (State != WinState.PromoPurchase) return;

            UpdatePurchasePrice();
        }

        void UpdatePurchasePrice()
        {

            if (m_Price.gameObject.activeSelf && m_Purchase != null)
            {
                // A price not yet loaded from the store shows "..." until a later market refresh
                // fills it.
                m_Price.text = m_Purchase.m_PriceAndCurrency == null ? "..." : m_Purchase.m_PriceAndCurrency;
                m_Price.color = GUIColors.CASH_RES;
            }
        }

        #region imp for many purchase

        /// <summary>
        /// Queue of purchases still to show, each mapped to a status string; entries are removed as
        /// they are shown.
        /// </summary>
        Dictionary<ShopParameters.InAppPurchase, string> m_ItemsToShow;
        bool m_IsFromShop;
        /// <summary>
        /// Number of queue items shown so far; the values 0 and 1 both count as the first item for
        /// isFirstItem.
        /// </summary>
        int m_ShowCount;
        readonly UnityEngine.Vector3 m_TempPos;
        ShopParameters.InAppPurchase m_Purchase;
        string m_PromoPurchaseCode, m_PromoPurchaseGroup;

        void SetItemsToShow(Dictionary<ShopParameters.InAppPurchase, string> items)
        {
            m_ItemsToShow = items;
        }

        public void GiveData(ShopParameters.InAppPurchase appPurchase, string code, string group)
        {
            m_IsFromShop = false;
            m_ShowCount = 0;
            m_Purchase = appPurchase;
            m_PromoPurchaseCode = code;
            m_PromoPurchaseGroup = group;
            SetItemsToShow(null);
            // Promo offers show the store price and skip the first-purchase bonus check.
            // m_Purchase is kept so the OK button can buy it with the stored code and group.
            SetPurchase(appPurchase, false, true);
            State = WinState.PromoPurchase;
        }

        public void GiveData(ShopParameters.InAppPurchase appPurchase)
        {
            // A shop purchase is ignored while the window shows a Twitch item or a refund, so it
            // can't replace an item of the queue.
            if (isTwitchRelated()) return;

            m_IsFromShop = true;
            m_ShowCount = 0;
            SetItemsToShow(null);
            SetPurchase(appPurchase, true, false);
            State = WinState.ShopPurchase;
        }

        public void GiveData(Dictionary<ShopParameters.InAppPurchase, string> items)
        {
            m_IsFromShop = false;
            m_ShowCount = 0;
            SetItemsToShow(items);
            // Shows the first item at once. An empty or null dictionary shows nothing and leaves
            // State unchanged.
            ShowNextItem();
        }

        KeyValuePair<ShopParameters.InAppPurchase, string> GetItemToShow()
        {
            KeyValuePair<ShopParameters.InAppPurchase, string> ret = new KeyValuePair<ShopParameters.InAppPurchase, string>();
            // Returns a default pair, whose Key is null, when nothing is left; callers test Key
            // for null.
            if (!IsAnythingLeftToShow()) return ret;

            KeyValuePair<ShopParameters.InAppPurchase, string> itToShow = m_ItemsToShow.FirstOrDefault();
            if (itToShow.Key == null) return ret;

            // Removing the shown entry is what moves the queue forward, so each item is shown
            // once.
            m_ItemsToShow.Remove(itToShow.Key); 

            return itToShow;
        }

        bool IsAnythingLeftToShow()
        {
            if (m_ItemsToShow == null || m_ItemsToShow.Count < 1) return false;
            return true;
        }

        bool ShowNextItem()
        {
            KeyValuePair<ShopParameters.InAppPurchase, string> itToShow = GetItemToShow();
            if (itToShow.Key == null) return false;

            // The count rises before State is set, so the first item shown makes m_ShowCount 1 and
            // isFirstItem is true while that item is on screen.
            m_ShowCount++;
            SetPurchase(itToShow.Key, false, false);
            // Only the status FULFILL counts as a received purchase; any other string shows the
            // item as a refund.
            State = (itToShow.Value == "FULFILL") ? WinState.TwitchPurchase : WinState.Refund;
            return true;
        }

        void SetPurchase(ShopParameters.InAppPurchase purchase, bool checkBonus, bool showPrice)
        {
            if (purchase == null) return;

            bool isDouble = false;

            if (checkBonus)
            {
                PlayerStatistics playerStatistics = GameManager.GetGameManager().m_LandLord.PlayerStatistics;
                // The bonus applies only when a first-time amount is set, statistics exist, and
                // they show exactly one purchase of the original ID.
                isDouble = purchase.m_AmountToBuyFirstTime.HasValue() && playerStatistics != null && playerStatistics.GetAllInappPurchasesCount(purchase.m_PurchaseId_Original) == 1;
            }

            // With a base amount of 100 and the bonus, m_BonusCoef 2 shows 200; without the bonus
            // it shows 100.
            int amount = isDouble ? purchase.GetOriginalAmountToBuy().m_Value * m_BonusCoef : purchase.GetOriginalAmountToBuy().m_Value;
            m_Amount.text = amount.ToString();
            m_PurchaseImage.sprite = GUIPool.m_Instance.GetStorePurchaseImage(purchase.m_PurchaseName);

            if (showPrice)
            {
                m_Price.gameObject.SetActive(true);
                m_Price.text = purchase.m_PriceAndCurrency == null ? "..." : purchase.m_PriceAndCurrency;
            }
            else
            {
                m_Price.gameObject.SetActive(false);
            }
        }

        void ShowResAnimation()
        {
            // Refunds grant nothing, so they get no crystal animation.
            if (State == WinState.Refund) return;

            GameObject go;

            if (m_IsFromShop)
            {
                go = GUI3DWorld.CreateResourceAnimation(PriceType.Crystals, m_ShopAnimScrPos, m_ResAnimScale);
            }
            else
            {
                go = GUI3DWorld.CreateResourceAnimation(PriceType.Crystals, m_DefaultAnimScrPos, m_ResAnimScale);
            }

            if (go != null)
            {
                Transform trs = go.transform;
                UnityEngine.Vector3 localAngles = trs.localEulerAngles;
                localAngles.y = 0;
                // The tilt follows the anchor: 45 degrees around z for the shop placement and 25
                // otherwise, with the y rotation cleared.
                localAngles.z = m_IsFromShop ? 45 : 25;
                trs.localEulerAngles = localAngles;
            }
        }

        void ShowGemBuyAnimation()
        {
            GUI3DWorld.CreateGemsBuyAnimation(new Vector2(0.5f, 0.4f), 0.35f);
        }

        bool isFirstItem()
        {
            // True for the first queued item, and also before any item is shown, since a count of
            // 0 passes too.
            return m_ShowCount <= 1;
        }

        bool isBuySomething()
        {
            return State == WinState.ShopPurchase || State == WinState.TwitchPurchase;
        }

        bool isTwitchRelated()
        {
            return State == WinState.TwitchPurchase || State == WinState.Refund;
        }

        protected void OnBtnOk(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    // A promo confirm shows the wait overlay, starts the store purchase with its
                    // code and group, logs the click and returns without closing the window.
                    if (State == WinState.PromoPurchase)
                    {
                        if (m_Purchase != null)
                        {
                            GUIManager.m_Instance.SwitchWaitWithTimer(true);
                            ShopParameters.BuyItem(m_Purchase.m_PurchaseId, m_PromoPurchaseCode, m_PromoPurchaseGroup);

                            AnalyticsEvents.InAppButtonClicked(m_Purchase.m_PurchaseId);
                        }
                        return;
                    }

                    if (isBuySomething())
                    {
                        // Shop purchases animate crystals at once. For queued Twitch items, the
                        // first one's animation is left to the fulfilled callback, so only later
                        // items animate here.
                        if (State == WinState.ShopPurchase)
                        {
                            ShowResAnimation();
                            GUIEventManager.OnForceCrystalAnimationClbck();
                        }
                        else
                        {
                            if (!isFirstItem())
                                ShowResAnimation();
                        }
                    }

                    if (State != WinState.ShopPurchase)
                    {
                        // The first queued item sends the fulfill request and shows the wait
                        // overlay; OnInAppsFulFilledClbck then turns the wait off and advances.
                        // Later items advance or close directly, since the fulfill has already
                        // run.
                        if (isFirstItem())
                        {
                            GameManager.GetGameManager().m_RequestManager.FulFillInApps(null);
                            GUIManager.m_Instance.SwitchWait(true, true);
                        }
                        else
                        {
                            if (IsAnythingLeftToShow())
                            {
                                ShowNextItem();
                            }
                            else
                            {
                                CloseAndOpenPrev(true);
                            }
                        }
                    }
                    else
                    {
                        // Shop purchases close right after their animation.
                        CloseAndOpenPrev(true);
                    }
                }
            }, true);
        }

        void OnInAppsFulFilledClbck(Dictionary<ShopParameters.InAppPurchase, string> items)
        {
            GUIManager.m_Instance.SwitchWait(false, true);
            Debug.LogError("OnInAppsFulFilledClbck " + items);

            // Refunds get no animation. Any other state, including the first Twitch item, animates
            // here once the fulfill callback fires.
            if (State != WinState.Refund)
            {
                ShowResAnimation();
            }

            if (IsAnythingLeftToShow())
            {
                ShowNextItem();
            }
            else
            {
                CloseAndOpenPrev(true);
            }
        }

        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();
            ClearPurchase();
            // Set after ClearPurchase; None skips the redraw in the State setter.
            State = WinState.None;
        }

        void ClearPurchase()
        {
            m_Purchase = null;
            m_PromoPurchaseCode = null;
            m_PromoPurchaseGroup = null;
        }

        #endregion

        protected void OnBtnExit(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    // Escape closes only while the first item is showing; later queued items can
                    // be left only through OK.
                    if (isFirstItem())
                    {
                        CloseAndOpenPrev(true);
                    }
                }
            }, true);
        }
    }
}
