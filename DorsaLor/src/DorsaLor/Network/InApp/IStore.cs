/*
 * In-app purchase contract: IInAppItem describes one product with its id, price and currency text,
 * and IStore initializes from ShopParameters.InAppPurchase entries, starts consumable or
 * non-consumable purchases by id, and takes a listener for each purchase outcome. Each
 * Set...Listener method returns the store, so registrations chain.
 */
using System;
using System.Collections.Generic;

namespace DorsaLor.Network.InApp
{
    public interface IInAppItem
    {
        string CurrencyCode { get; set; }
        string MarketPriceAndCurrency { get; set; }
        float Price { get; set; }
        string ProductId { get; set; }

        void Print();
    }

    public interface IStore
    {
        bool IsInitialized();
        void Init(List<ShopParameters.InAppPurchase> inApps);
        void BuyConsumable(string id);
        void BuyConsumable(string id, string code, string group);
        void BuyNonConsumable(string id);

        IStore Instance { get; }
        IStore SetOnPremiumInAppPurchaseSuccededListener(Action<string, string, string, string> listener);
        IStore SetOnInAppPurchaseSuccededListener(Action<string, string> listener);
        IStore SetOnInAppPurchaseStartedListener(Action<string> listener);
        IStore SetOnInAppPurchaseCancelledListener(Action<string> listener);
        IStore SetOnItemsRefreshListener(Action<List<IInAppItem>> listener);
        IStore SetOnInAppPurchaseFailedListener(Action<string, string> listener);
    }
}
