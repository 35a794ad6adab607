/*
 * Connects the shop to the billing service through one shared instance. Init sends the in-app ids
 * to FetchProducts, and its callback fills the item list and marks the store initialized.
 * Purchases are refused until that callback has run. Each purchase result goes to whichever
 * listener the setters last stored. A failure goes through Failed, which tells both the failed and
 * the cancelled listeners.
 */
using System;
using System.Collections.Generic;
using Billing;
using UnityEngine;

namespace DorsaLor.Network.InApp
{
    /// <summary>
    /// The app store behind the shop. Init asks the store for the in-apps' market prices; a
    /// purchase is reported started, then succeeded with the store's receipt, or cancelled (and
    /// failed, with the reason) when the store answers it unpaid. Nothing is credited here: the
    /// receipt goes to the game server for validation.
    /// </summary>
    public class StoreBase : IStore
    {
        public const string c_Unpaid = "unpaid";
        public const string c_NotInitialized = "store_not_initialized";

        /// <summary>
        /// Created on the first read of Instance, and the same object is returned after that.
        /// </summary>
        private static StoreBase m_Instance;

        /// <summary>
        /// Set only inside the FetchProducts callback, so it stays false until the products have
        /// come back.
        /// </summary>
        private bool m_Initialized;
        private readonly List<IInAppItem> m_Items = new List<IInAppItem>();

        private Action<string, string, string, string> m_OnPremiumSucceded;
        private Action<string, string> m_OnSucceded;
        private Action<string> m_OnStarted;
        private Action<string> m_OnCancelled;
        private Action<List<IInAppItem>> m_OnItemsRefresh;
        private Action<string, string> m_OnFailed;

        public static StoreBase Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new StoreBase();
                }
                return m_Instance;
            }
        }

        IStore IStore.Instance
        {
            get { return Instance; }
        }

        public bool IsInitialized()
        {
            return m_Initialized;
        }

        public void Init(List<ShopParameters.InAppPurchase> inApps)
        {
            List<string> ids = new List<string>();
            foreach (ShopParameters.InAppPurchase inApp in inApps)
            {
                ids.Add(inApp.m_PurchaseId);
            }
            BillingService.FetchProducts(ids, products =>
            {
                // Each answer replaces the whole list, so a second Init does not duplicate items.
                // The refresh listener gets a copy, not the list itself.
                m_Items.Clear();
                foreach (StoreProduct product in products)
                {
                    m_Items.Add(new InAppItem(product.id, product.price, product.currencyCode, product.priceText));
                }
                m_Initialized = true;
                if (m_OnItemsRefresh != null)
                {
                    m_OnItemsRefresh(new List<IInAppItem>(m_Items));
                }
            });
        }

        public void BuyConsumable(string id)
        {
            BuyConsumable(id, null, null);
        }

        /// <summary>
        /// A purchase with a promo code reports success to the premium listener with the code and
        /// its group.
        /// </summary>
        public void BuyConsumable(string id, string code, string group)
        {
            // Before the products have loaded, the purchase fails with c_NotInitialized at once
            // and the started listener is never called.
            if (!m_Initialized)
            {
                Failed(id, c_NotInitialized);
                return;
            }
            if (m_OnStarted != null)
            {
                m_OnStarted(id);
            }
            BillingService.Purchase(id, (answer, receipt) =>
            {
                // Any answer other than Paid, or a paid answer with an empty receipt, counts as
                // unpaid.
                if (answer != PurchaseAnswer.Paid || string.IsNullOrEmpty(receipt))
                {
                    Failed(id, c_Unpaid);
                }
                else if (code != null && m_OnPremiumSucceded != null)
                {
                    m_OnPremiumSucceded(id, receipt, code, group);
                }
                else if (m_OnSucceded != null)
                {
                    m_OnSucceded(id, receipt);
                }
            });
        }

        public void BuyNonConsumable(string id)
        {
            // Goes through the consumable path with no code, so success always reaches the plain
            // listener.
            BuyConsumable(id);
        }

        private void Failed(string id, string reason)
        {
            Debug.Log("Store: " + id + " not bought: " + reason);
            // The failed listener is called first with the reason, then the cancelled listener
            // with the id alone.
            if (m_OnFailed != null)
            {
                m_OnFailed(id, reason);
            }
            if (m_OnCancelled != null)
            {
                m_OnCancelled(id);
            }
        }

        /// <summary>
        /// Each setter replaces the stored listener, so only one listener per event is kept, and
        /// returns the store so the calls can be chained.
        /// </summary>
        public IStore SetOnPremiumInAppPurchaseSuccededListener(Action<string, string, string, string> listener)
        {
            m_OnPremiumSucceded = listener;
            return this;
        }

        public IStore SetOnInAppPurchaseSuccededListener(Action<string, string> listener)
        {
            m_OnSucceded = listener;
            return this;
        }

        public IStore SetOnInAppPurchaseStartedListener(Action<string> listener)
        {
            m_OnStarted = listener;
            return this;
        }

        public IStore SetOnInAppPurchaseCancelledListener(Action<string> listener)
        {
            m_OnCancelled = listener;
            return this;
        }

        public IStore SetOnItemsRefreshListener(Action<List<IInAppItem>> listener)
        {
            m_OnItemsRefresh = listener;
            return this;
        }

        public IStore SetOnInAppPurchaseFailedListener(Action<string, string> listener)
        {
            m_OnFailed = listener;
            return this;
        }

        /// <summary>
        /// Holds the product values exactly as the billing service returned them.
        /// </summary>
        private class InAppItem : IInAppItem
        {
            public string CurrencyCode { get; set; }
            public string MarketPriceAndCurrency { get; set; }
            public float Price { get; set; }
            public string ProductId { get; set; }

            public InAppItem(string id, float price, string currencyCode, string priceText)
            {
                ProductId = id;
                Price = price;
                CurrencyCode = currencyCode;
                MarketPriceAndCurrency = priceText;
            }

            public void Print()
            {
                Debug.Log(ProductId + ": " + MarketPriceAndCurrency);
            }
        }
    }
}
