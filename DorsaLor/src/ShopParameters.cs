using UnityEngine;
using System;
using System.Collections.Generic;
using FENNOVO;
using SimpleJSONExt;
using System.Linq;
using System.Globalization;
using DorsaLor.League;
using DorsaLor.Network.InApp;
using DorsaLor.Shop;
using DorsaLor.Shop.Events;
using DorsaLor.Info;

public class ShopParameters
{
    public class ProductPurchase
    {
        public string m_PurchaseName;
        public string m_PurchaseId_Original;
        public string m_PurchaseId;
        public string m_PriceAndCurrency;
        public float m_Price;
        protected Price _AmountToBuy;
        public Price m_AmountToBuyFirstTime;
        public string m_Description;
        public int m_ItemIntId;
        public int m_CountLimit;
        public ProductPurchase m_BonusSubstitution;
        public bool m_AvailableToBuy = true;

        public ProductPurchase() { }

        public ProductPurchase(ProductPurchase item)
        {
            m_PurchaseName = item.m_PurchaseName;
            m_PurchaseId = item.m_PurchaseId;
            m_PurchaseId_Original = item.m_PurchaseId_Original;

            m_CountLimit = item.m_CountLimit;
            m_PriceAndCurrency = item.m_PriceAndCurrency;
            m_Price = item.m_Price;
            _AmountToBuy = item._AmountToBuy;
            m_Description = item.m_Description;

            m_ItemIntId = item.m_ItemIntId;
            m_AvailableToBuy = item.m_AvailableToBuy;
        }

        private Price m_AmountToBuy
        {
            get
            {
                UpdateResourcesAmount();
                return _AmountToBuy;
            }
            set { _AmountToBuy = value; }
        }

        public void SetAmountToBuy(Price p)
        {
            m_AmountToBuy = p;
        }

        public Price GetOriginalAmountToBuy()
        {
            return m_AmountToBuy;
        }

        public bool CanPurchase(PlayerStatistics stat)
        {
            return m_CountLimit == 0 || stat.GetAllInappPurchasesCount(m_PurchaseId_Original) < m_CountLimit;
        }

        public ProductPurchase GetPurchaseSubstitution(PlayerStatistics stat)
        {
            if (m_BonusSubstitution != null && m_BonusSubstitution.CanPurchase(stat))
            {
                return m_BonusSubstitution;
            }

            return null;
        }

        public bool IsBonusAvailable(PlayerStatistics stat)
        {
            return m_AmountToBuyFirstTime.HasValue() && stat != null &&
                   stat.GetAllInappPurchasesCount(m_PurchaseId_Original) == 0;
        }

        public Price GetAmountToBuyWithAllBonuses(PlayerStatistics stat)
        {
            if (IsBonusAvailable(stat))
            {
                return m_AmountToBuyFirstTime;
            }

            return m_AmountToBuy;
        }

        protected virtual void UpdateResourcesAmount() { }

        public virtual bool ShowCrystals()
        {
            return true;
        }
    }

    public class InAppPurchase : ProductPurchase
    {
        public enum InAppType
        {
            Crystals,
            Bundle
        }

        private InAppType m_InAppType;

        public string m_CurrencyCode;

        public InAppPurchase(InAppType type)
        {
            m_InAppType = type;
        }

        public InAppPurchase(InAppPurchase item) : base(item)
        {
            m_InAppType = item.m_InAppType;
            m_CurrencyCode = item.m_CurrencyCode;
        }

        public override bool ShowCrystals()
        {
            return false;
        }

        public InAppType GetInAppType()
        {
            return m_InAppType;
        }
    }

    public class InAppBundlePurchase
    {
    }

    public class ChestPurchase : ProductPurchase
    {
        public int m_ChestId;
    }

    public class ResourcesPurchase : ProductPurchase
    {
        public int m_PercentageOfStorage = 0;

        public override bool ShowCrystals()
        {
            return true;
        }

        protected override void UpdateResourcesAmount()
        {
            var count = 0;
            var max = 0;
            switch (_AmountToBuy.m_Type)
            {
                case PriceType.Magic:
                    if (GameManager.GetGameManager().m_LandLord != null)
                    {
                        count = GameManager.GetGameManager().m_LandLord.Magic;
                        max = GameManager.GetGameManager().m_LandLord.MagicMax;
                    }
                    break;
            }

            if (m_PercentageOfStorage == 100)
            {
                _AmountToBuy.m_Value = max - count;
            }
            else
            {
                _AmountToBuy.m_Value = (int)(m_PercentageOfStorage * 0.01f * max);
                if (_AmountToBuy.m_Value > max - count)
                {
                    _AmountToBuy.m_Value = 0;
                }
            }

            m_PriceAndCurrency = CommonParameters.GetPriceForResources(_AmountToBuy.m_Value).ToString();
        }
    }

    private class ItemPriceParams
    {
        public Price m_Price;
        public int m_RatingRequired;
    }

    public class ShopBundle
    {
        private readonly string m_Name;
        private readonly string m_EventName;
        private readonly string m_InAppName;
        private readonly List<ShopBundleItem> m_Items;
        private readonly int m_Discount;

        public ShopBundle(JSONClass data, string eventName)
        {
            m_Items = new List<ShopBundleItem>();

            m_Name = (string)data["text"];
            m_EventName = eventName;
            var param = data["params"].AsObject;
            m_InAppName = (string)param["name"];
            m_Discount = param.ContainsKey("discount") ? param["discount"].AsInt : 0;
            var bundleArr = data["levels"].AsArray;
            for (var i = 0; i < bundleArr.Count; i++)
            {
                m_Items.Add(new ShopBundleItem(bundleArr[i].AsObject));
            }
        }

        public int GetDiscount()
        {
            return m_Discount;
        }

        public string GetName()
        {
            return m_Name;
        }

        public string GetInAppName()
        {
            return m_InAppName;
        }

        public string GetEventName()
        {
            return m_EventName;
        }

        public List<ShopBundleItem> GetItems()
        {
            return m_Items;
        }
    }

    public class ShopBundleItem
    {
        public enum ShopBundleItemType
        {
            None,
            Chest,
            Crystals,
            Skin,
            PlanetSkin,
            Magic,
            Badge,
            Builders,
            Hero,
            Unics
        }

        private readonly ShopBundleItemType m_ItemType;
        private readonly string m_Value;

        public ShopBundleItem(JSONClass data)
        {
            var param = data["params"].AsObject;
            var itemType = (string)param["bundleItemType"];
            m_ItemType = EnumHelper.ParseEnum<ShopBundleItemType>(itemType);
            switch (m_ItemType)
            {
                case ShopBundleItemType.None:
                    break;
                case ShopBundleItemType.Chest:
                    m_Value = (string)param["chest"];
                    break;
                case ShopBundleItemType.Skin:
                case ShopBundleItemType.PlanetSkin:
                    m_Value = (string)param["name"];
                    break;
                case ShopBundleItemType.Crystals:
                case ShopBundleItemType.Magic:
                case ShopBundleItemType.Unics:
                    m_Value = (string)param["count"];
                    break;
                case ShopBundleItemType.Hero:
                    m_Value = (string)param["heroclass"];
                    break;
                case ShopBundleItemType.Badge:
                    m_Value = (string)param["id"];
                    break;
                case ShopBundleItemType.Builders:
                    m_Value = (string)param["count"];
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public string GetValue()
        {
            return m_Value;
        }

        public ShopBundleItemType GetItemType()
        {
            return m_ItemType;
        }

    }

    public class SkinsChancesInfo
    {
        public class SkinsChanceLeagueInfo
        {
            private readonly League m_League;
            private readonly float m_UpChance;
            private readonly float m_StandChance;
            private readonly Dictionary<string, float> m_CommonInfo = new Dictionary<string, float>();

            public SkinsChanceLeagueInfo(League league, JSONClass data)
            {
                m_League = league;
                var info = data["levels"].AsArray;
                for (int i = 0; i < info.Count; i++)
                {
                    switch ((string)info[i]["text"])
                    {
                        case "up":
                            m_UpChance = info[i]["params"]["chance"].AsFloat;
                            break;
                        case "stand":
                            m_StandChance = info[i]["params"]["chance"].AsFloat;
                            break;
                        case "common":
                            var commons = info[i]["levels"].AsArray;
                            for (int j = 0; j < commons.Count; j++)
                            {
                                var chest = (string)commons[j]["text"];
                                var chance = commons[j]["params"]["chance"].AsFloat;
                                m_CommonInfo.Add(chest, chance);
                            }
                            break;
                    }
                }
            }

            public League GetLeague()
            {
                return m_League;
            }

            public float GetChanceForStand()
            {
                return m_StandChance;
            }

            public float GetChanceForUp()
            {
                return m_UpChance;
            }

            public float GetChanceForChest(string chestName)
            {
                if (!m_CommonInfo.ContainsKey(chestName)) return 0;
                return m_CommonInfo[chestName];
            }
        }

        private readonly Dictionary<int, SkinsChanceLeagueInfo> m_Chances = new Dictionary<int, SkinsChanceLeagueInfo>();
        private readonly float m_PremiumChance;
        private readonly int m_PremiumPriceIndicator;
        private readonly int m_RefundForGiftSkin;

        public SkinsChancesInfo(JSONClass data)
        {
            var param = data["params"].AsObject;
            m_PremiumChance = param["premium_chance"].AsFloat;
            m_PremiumPriceIndicator = param["premiumPriceIndicator"].AsInt;
            m_RefundForGiftSkin = param["refundForGiftSkin"].AsInt;
            var leaguesArr = data["levels"].AsArray;
            for (var i = 0; i < leaguesArr.Count; i++)
            {
                var leagueName = (string)leaguesArr[i]["text"];
                var league = EnumHelper.ParseEnum<League>(leagueName);
                m_Chances.Add((int)league, new SkinsChanceLeagueInfo(league, leaguesArr[i].AsObject));
            }
        }

        public float GetPremiumSkinDropChance()
        {
            return m_PremiumChance;
        }

        public int GetPremiumPriceIndicator()
        {
            return m_PremiumPriceIndicator;
        }

        public int GetRefundForGiftSkin()
        {
            return m_RefundForGiftSkin;
        }

        public SkinsChanceLeagueInfo GetSkinsInChestForLeague(League league)
        {
            return m_Chances[(int)league];
        }
    }

    public class EventBundlesInfo
    {
        public enum BundleType
        {
            StValentine,
            StarterPack
        }

        private readonly string m_Name;
        private readonly List<ShopBundle> m_Bundles;
        private readonly DateTime? m_From;
        private readonly DateTime? m_To;
        private readonly BundleType m_BundleType;

        public EventBundlesInfo(JSONClass data)
        {
            m_Bundles = new List<ShopBundle>();
            m_Name = (string)data["text"];
            var param = data["params"].AsObject;

            if (param.ContainsKey("bfrom"))
            {
                var hour = param.ContainsKey("bfrom_hour") ? param["bfrom_hour"].AsInt : 0;
                m_From = DateTime.ParseExact((string)param["bfrom"], "dd.MM.yyyy", CultureInfo.InvariantCulture);
                m_From = m_From.Value.AddHours((-1.0f * m_From.Value.Hour) + hour - 2);
            }

            if (param.ContainsKey("bto"))
            {
                var hour = param.ContainsKey("bto_hour") ? param["bto_hour"].AsInt : 0;
                m_To = DateTime.ParseExact((string)param["bto"], "dd.MM.yyyy", CultureInfo.InvariantCulture);
                m_To = m_To.Value.AddHours((-1.0f * m_To.Value.Hour) + hour + 2);
            }

            m_BundleType = EnumHelper.ParseEnum<BundleType>((string)param["bundleType"]);
            var bundlesArray = data["levels"].AsArray;
            for (int i = 0; i < bundlesArray.Count; i++)
            {
                m_Bundles.Add(new ShopBundle(bundlesArray[i].AsObject, m_Name));
            }
        }

        public BundleType GetBundleType()
        {
            return m_BundleType;
        }

        public string GetName()
        {
            return m_Name;
        }

        public List<ShopBundle> GetBundles()
        {
            return m_Bundles;
        }

        public DateTime? GetFrom()
        {
            return m_From;
        }

        public DateTime? GetTo()
        {
            return m_To;
        }

        public bool HasDateLimitations()
        {
            return m_From.HasValue && m_To.HasValue;
        }
    }

    public class BadgesInfo
    {
        private readonly BadgeInfo m_BaseBadge;
        private readonly List<BadgeInfo> m_Badges = new List<BadgeInfo>();

        public BadgesInfo(JSONClass data)
        {
            if ((JSONNode)data != null)
            {
                var levels = data["levels"].AsArray;
                for (int i = 0; i < levels.Count; i++)
                {
                    if (levels[i]["params"].AsObject.ContainsKey("id"))
                    {
                        BadgeInfo info = new BadgeInfo((string)levels[i]["text"], levels[i]["params"].AsObject);
                        m_Badges.Add(info);
                        if (info.IsBase())
                        {
                            m_BaseBadge = info;
                        }
                    }
                }

                if (m_BaseBadge == null)
                {
                    Debug.LogError("!!! Cant find default forl all badge");
                }
            }
        }

        public BadgeInfo BaseBadge
        {
            get { return m_BaseBadge; }
        }

        public bool IsDefault(int id)
        {
            for (int i = 0; i < m_Badges.Count; i++)
            {
                if (m_Badges[i].GetBadgeId() == id)
                {
                    return m_Badges[i].IsDefault();
                }
            }

            return false;
        }

        public BadgeInfo GetBadge(int id)
        {
            for (int i = 0; i < m_Badges.Count; i++)
            {
                if (m_Badges[i].GetBadgeId() == id)
                {
                    return m_Badges[i];
                }
            }

            return null;
        }

        public List<BadgeInfo> GetBadges()
        {
            return m_Badges;
        }

        public int GetRandomDefaultId()
        {
            List<int> defaults = new List<int>();
            for (int i = 0; i < m_Badges.Count; i++)
            {
                if (m_Badges[i].IsDefault())
                {
                    defaults.Add(m_Badges[i].GetBadgeId());
                }
            }

            return defaults[UnityEngine.Random.Range(0, defaults.Count)];
        }
    }

    public class BadgeInfo
    {
        private readonly string m_Name;
        private readonly bool m_Default;
        private readonly int m_Id;
        private readonly int m_Price;
        private readonly int m_Ai;
        private readonly bool m_Base;

        public BadgeInfo(string name, JSONClass data)
        {
            m_Name = name;
            m_Default = data.ContainsKey("default") && data["default"].AsInt == 1;
            m_Id = data["id"].AsInt;
            m_Price = data.ContainsKey("price") ? data["price"].AsInt : 0;
            m_Ai = data.ContainsKey("ai") ? data["ai"].AsInt : -1;
            m_Base = data.ContainsKey("base") && data["base"].AsInt == 1;
        }

        public bool HasAI()
        {
            return m_Ai != -1;
        }

        public bool HasPrice()
        {
            return m_Price != 0;
        }

        public string GetName()
        {
            return m_Name;
        }

        public bool IsDefault()
        {
            return m_Default;
        }

        public bool IsBase()
        {
            return m_Base;
        }

        public int GetBadgeId()
        {
            return m_Id;
        }

        public int GetPrice()
        {
            return m_Price;
        }

        public int GetAI()
        {
            return m_Ai;
        }

        public override string ToString()
        {
            return string.Format("BadgeInfo(Name={0} Default={1} Id={2} Price={3} AI={4})",
                m_Name, m_Default, m_Id, m_Price, m_Ai);
        }
    }

    public static List<InAppPurchase> m_AllInApps = new List<InAppPurchase>();
    public static List<ProductPurchase> m_AllProducts = new List<ProductPurchase>();
    private static Dictionary<TalentTreeType, Dictionary<int, JSONClass>> m_ShopJson;

    private static IStore m_Store;

    public static Action<string, string> OnInAppPurchaseSucceded = (a, b) => { };
    public static Action<string, string, string, string> OnInAppPurchaseSuccededWithCode = (a, b, c, d) => { };
    public static Action<string> OnInAppPurchaseStarted = (a) => { };
    public static Action<string> OnInAppPurchaseCancelled = (a) => { };
    public static Action OnMarketRefreshed = () => { };

    private static List<EventBundlesInfo> m_EventBundles;

    private static List<PlanetSkinInfo> s_PlanetSkins;

    public static List<PlanetSkinInfo> PlanetSkins
    {
        get { return s_PlanetSkins; }
    }

    private const string STARTER_PACK_BUNDLE_NAME = "StarterPack1";
    private static SkinsChancesInfo m_SkinsChancesInfo;

    public static EventBundlesInfo GetActiveEvent()
    {
        var now = ServerTime.GetUTCDate();
        for (int i = 0; i < m_EventBundles.Count; i++)
        {
            if (m_EventBundles[i].HasDateLimitations() &&
                (m_EventBundles[i].GetFrom() > now
                || m_EventBundles[i].GetTo() < now))
                continue;
            return m_EventBundles[i];
        }

        return null;
    }

    public static ShopBundle GetBundleInfoForChar(string itemName, HeroType type)
    {
        var now = ServerTime.GetUTCDate();
        var dict = GetAllSkins(type.ToString()).GetDictionary();
        for (int i = 0; i < m_EventBundles.Count; i++)
        {
            if (m_EventBundles[i].HasDateLimitations() &&
                (m_EventBundles[i].GetFrom() > now
                || m_EventBundles[i].GetTo() < now))
                continue;
            var arr = m_EventBundles[i].GetBundles();
            for (int j = 0; j < arr.Count; j++)
            {
                if (string.Equals(arr[j].GetInAppName(), itemName))
                {
                    var items = arr[j].GetItems();
                    for (int k = 0; k < items.Count; k++)
                    {
                        if (items[k].GetItemType() == ShopBundleItem.ShopBundleItemType.Skin
                            && dict.ContainsKey(items[k].GetValue()))
                        {
                            return arr[j];
                        }
                    }
                }
            }
        }

        return null;
    }

    public static ProductPurchase GetPurchaseByName(string name)
    {
        for (int i = 0; i < m_AllProducts.Count; i++)
        {
            if (string.Equals(name, m_AllProducts[i].m_PurchaseName))
            {
                return m_AllProducts[i];
            }
        }

        return null;
    }

    public static ShopBundle GetStarterPackBundle()
    {
        for (int i = 0; i < m_EventBundles.Count; i++)
        {
            if (m_EventBundles[i].GetBundleType() != EventBundlesInfo.BundleType.StarterPack)
            {
                continue;
            }

            var arr = m_EventBundles[i].GetBundles();
            for (var j = 0; j < arr.Count; j++)
            {
                if (string.Equals(arr[j].GetName(), STARTER_PACK_BUNDLE_NAME))
                {
                    return arr[j];
                }
            }
        }

        return null;
    }

    public static InAppPurchase GetStarterPackPurchase()
    {
        for (int i = 0; i < m_EventBundles.Count; i++)
        {
            if (m_EventBundles[i].GetBundleType() != EventBundlesInfo.BundleType.StarterPack)
            {
                continue;
            }

            var arr = m_EventBundles[i].GetBundles();
            for (var j = 0; j < arr.Count; j++)
            {
                if (string.Equals(arr[j].GetName(), STARTER_PACK_BUNDLE_NAME))
                {
                    var bundle = arr[j];
                    for (var k = 0; k < m_AllInApps.Count; k++)
                    {
                        if (string.Equals(m_AllInApps[k].m_PurchaseName, bundle.GetInAppName()))
                        {
                            return m_AllInApps[k];
                        }
                    }
                }
            }
        }

        return null;
    }

    public static ShopBundle GetBundleByName(string bundleName)
    {
        var now = ServerTime.GetUTCDate();
        for (int i = 0; i < m_EventBundles.Count; i++)
        {
            if (m_EventBundles[i].HasDateLimitations() &&
                (m_EventBundles[i].GetFrom() > now
                || m_EventBundles[i].GetTo() < now))
                continue;
            var arr = m_EventBundles[i].GetBundles();
            for (int j = 0; j < arr.Count; j++)
            {
                if (string.Equals(arr[j].GetName(), bundleName))
                {
                    return arr[j];
                }
            }
        }

        return null;
    }

    public static SkinsChancesInfo GetSkinsChancesInfo()
    {
        return m_SkinsChancesInfo;
    }

    public static InAppPurchase GetPurchase(string id)
    {
        foreach (var product in m_AllInApps)
        {
            if (string.Equals(product.m_PurchaseId, id))
            {
                return product;
            }
        }

        return null;
    }

    public static Dictionary<int, JSONClass> GetItemListForHero(HeroType hero)
    {
        if (m_ShopJson == null)
        {
            return null;
        }

        TalentTreeType type = TalentsManager.GetTalentTypeFromHeroType(hero);
        if (m_ShopJson.ContainsKey(type))
        {
            return m_ShopJson[type];
        }

        return null;
    }

    public static JSONClass GetItemForHero(HeroType hero, int itemId)
    {
        if (m_ShopJson == null)
        {
            return null;
        }

        TalentTreeType type = TalentsManager.GetTalentTypeFromHeroType(hero);
        if (m_ShopJson.ContainsKey(type))
        {
            var dict = m_ShopJson[type];
            if (dict.ContainsKey(itemId))
            {
                return dict[itemId];
            }
        }

        return null;
    }

    public static Price GetPvPPriceValue(JSONClass json)
    {
        string item = (string)json["pvp_i"];
        if (m_ShopPrices.ContainsKey(item))
        {
            return m_ShopPrices[item].m_Price;
        }

        return new Price(0);
    }

    public static int GetPvPParentItem(JSONClass json)
    {
        if (json.ContainsKey("parent"))
        {
            return json["parent"].AsInt;
        }

        return 0;
    }

    public static int GetPvPItemRatingRequired(JSONClass json)
    {
        string item = (string)json["pvp_i"];
        if (m_ShopPrices.ContainsKey(item))
        {
            return m_ShopPrices[item].m_RatingRequired;
        }

        return 0;
    }

    private static Dictionary<string, ItemPriceParams> m_ShopPrices;

    public static JSONClass GetSkinParams(string heroStr, string skin)
    {
        if (!m_Skins.ContainsKey(heroStr))
            return null;
        var dict = m_Skins[heroStr].AsObject;
        if (!dict.ContainsKey(skin))
            return null;
        return dict[skin].AsObject;
    }

    public static string GetSpellsSkin(HeroType heroType, string skin)
    {
        if (string.IsNullOrEmpty(skin))
            return null;
        var heroClass = StringBuffer.GetStringFromEnum(heroType);
        if (!m_Skins.ContainsKey(heroClass))
            return null;
        var dict = m_Skins[heroClass].AsObject;
        if (!dict.ContainsKey(skin))
            return null;
        var node = dict[skin].AsObject;
        if (!node.ContainsKey("skin"))
            return null;
        return (string)node["skin"];
    }

    private static JSONClass m_Skins;

    public static JSONClass GetAllSkins(string heroStr)
    {
        if (!m_Skins.ContainsKey(heroStr))
            return null;
        return m_Skins[heroStr].AsObject;
    }

    public static JSONClass GetAllSkins()
    {
        return m_Skins;
    }

    public static PlanetSkinInfo GetPlanetSkinByName(string skin)
    {
        return s_PlanetSkins == null
            ? PlanetSkinInfo.DefaultPlanetSkin
            : s_PlanetSkins.FirstOrDefault(info => info.Name.Equals(skin)) ??
              PlanetSkinInfo.DefaultPlanetSkin;
    }

    private static JSONClass m_BadgesColors;
    private static BadgesInfo m_Badges;
    public static JSONClass m_Shields;

    public static JSONClass GetBadgesColors()
    {
        return m_BadgesColors == null ? null : m_BadgesColors.AsObject;
    }

    public static BadgesInfo GetBadges()
    {
        return m_Badges == null ? null : m_Badges;
    }


    private static string RemoveSubstring(string id, string substring)
    {
        if (id.Contains(substring))
        {
            id = id.Substring(0, id.IndexOf(substring, StringComparison.Ordinal));
        }

        return id;
    }

    private static string RemoveAllInAppPlatformSubstrings(string id)
    {
        id = RemoveSubstring(id, ".apt.android");
        id = RemoveSubstring(id, ".android");
        id = RemoveSubstring(id, ".steam");
        id = RemoveSubstring(id, ".mac");
        return id;
    }

    public static InAppPurchase GetInAppPurchase(string id)
    {
        id = RemoveAllInAppPlatformSubstrings(id);
        foreach (var product in m_AllInApps)
        {
            if (product.m_PurchaseId_Original == id) //simple equals don't work because id can contain '.android' or '.mac' at the end
            {
                return product;
            }
        }

        return null;
    }

    public static string GetRealInAppId(string id)
    {
        id += ".android";
        return id;
    }

    public static void InitShop(JSONClass json)
    {
        m_Store = StoreBase.Instance;
        OnInAppPurchaseSucceded = OnInAppPurchased;
        OnInAppPurchaseSuccededWithCode = OnPremiumInAppPurchased;
        OnMarketRefreshed = RefreshInAppProducts;

        m_Store
            .SetOnInAppPurchaseSuccededListener(OnMarketPurchase)
            .SetOnPremiumInAppPurchaseSuccededListener(OnMarketPremiumPurchase)
            .SetOnInAppPurchaseCancelledListener(OnMarketPurchaseCancelled)
            .SetOnInAppPurchaseStartedListener(OnMarketPurchaseStarted)
            .SetOnItemsRefreshListener(OnMarketItemsRefreshFinished);

        m_ShopJson = new ConcurrentDictionary<TalentTreeType, Dictionary<int, JSONClass>>();

        m_ShopPrices = new ConcurrentDictionary<string, ItemPriceParams>();
        m_EventBundles = new ConcurrentList<EventBundlesInfo>();
        m_AllInApps.Clear();
        m_AllProducts.Clear();

        //InApps ==================================================================
        if (json.ContainsKey("InApps"))
        {
            JSONArray crystalsArray = json["InApps"]["levels"].AsArray;
            for (int i = 0; i < crystalsArray.Count; i++)
            {
                JSONClass crParamsJson = crystalsArray[i]["params"].AsObject;

                string purchaseId = (string)crParamsJson["inapptype"];
                InAppPurchase.InAppType type = EnumHelper.ParseEnum<InAppPurchase.InAppType>(purchaseId);
                InAppPurchase inApp = new InAppPurchase(type);
                inApp.m_PurchaseId_Original = (string)crParamsJson["id"];
                inApp.m_PurchaseId = GetRealInAppId(inApp.m_PurchaseId_Original);
                if (crParamsJson.ContainsKey("currency_code"))
                {
                    inApp.m_CurrencyCode = (string)crParamsJson["currency_code"];
                }

                if (crParamsJson.ContainsKey("inapp_price"))
                {
                    inApp.m_Price = crParamsJson["inapp_price"].AsFloat;
                }

                if (crParamsJson.ContainsKey("count"))
                {
                    inApp.m_CountLimit = crParamsJson["count"].AsInt;
                }

                if (crParamsJson.ContainsKey("description"))
                {
                    inApp.m_Description = (string)crParamsJson["description"];
                }

                if (crParamsJson.ContainsKey("inapp_int_id"))
                {
                    inApp.m_ItemIntId = crParamsJson["inapp_int_id"].AsInt;
                }

                inApp.m_PurchaseName = (string)crystalsArray[i]["text"];
                switch (type)
                {
                    case InAppPurchase.InAppType.Crystals:
                        inApp.SetAmountToBuy(Price.PriceFromJson(crParamsJson));
                        if (crParamsJson.ContainsKey("first"))
                        {
                            inApp.m_AmountToBuyFirstTime = new Price(PriceType.Crystals, crParamsJson["first"].AsInt);
                        }

                        break;
                    case InAppPurchase.InAppType.Bundle:
                        break;
                }

                m_AllInApps.Add(inApp);

                if (inApp.GetInAppType() == InAppPurchase.InAppType.Crystals)
                {
                    inApp.m_AvailableToBuy = !crParamsJson.ContainsKey("enable") || crParamsJson["enable"].AsInt != 0;

                    m_AllProducts.Add(inApp);
                }
            }

            for (var i = 0; i < m_AllInApps.Count; i++)
            {
                JSONClass crParamsJson = crystalsArray[i]["params"].AsObject;
                if (crParamsJson.ContainsKey("inapp_name"))
                {
                    m_AllInApps[i].m_BonusSubstitution =
                        ShopParameters.GetInAppPurchase((string)crParamsJson["inapp_name"]);
                }
            }
        }

        // ResourcesShop======================================================================
        if (json.ContainsKey("ResourcesShop"))
        {
            JSONArray resArray = json["ResourcesShop"]["levels"].AsArray;
            for (int i = 0; i < resArray.Count; i++)
            {
                ResourcesPurchase purchase = new ResourcesPurchase();
                purchase.m_PurchaseName = (string)resArray[i]["text"];
                purchase.m_PurchaseId = purchase.m_PurchaseName + "_Magic";
                purchase.SetAmountToBuy(new Price(PriceType.Magic, 0));
                purchase.m_PercentageOfStorage = resArray[i]["params"]["count"].AsInt;
                m_AllProducts.Add(purchase);
            }
        }

        if (json.ContainsKey("Shields"))
        {
            m_Shields = new JSONClass();
            var shields = json["Shields"]["levels"].AsArray;
            for (var i = 0; i < shields.Count; i++)
            {
                m_Shields[(string)shields[i]["text"]] = shields[i]["params"];
            }
        }

        if (json.ContainsKey("Skins"))
        {
            m_Skins = new JSONClass();
            var skins = json["Skins"]["levels"].AsArray;
            for (var i = 0; i < skins.Count; i++)
            {
                if (skins[i]["params"].AsObject.ContainsKey("enable") && skins[i]["params"]["enable"].AsInt == 1)
                {
                    m_Skins[(string)skins[i]["params"]["herotype"]].AsObject[(string)skins[i]["text"]] =
                        skins[i]["params"];
                }
            }
        }

        if (json.ContainsKey("BadgeColors"))
        {
            m_BadgesColors = new JSONClass();
            var badges = json["BadgeColors"]["levels"].AsArray;
            for (var i = 0; i < badges.Count; i++)
            {
                if (badges[i]["params"].AsObject.ContainsKey("id") && badges[i]["params"].AsObject.ContainsKey("color"))
                {
                    m_BadgesColors[(string)badges[i]["text"]] = badges[i]["params"];
                }
            }
        }

        if (json.ContainsKey("Badges"))
        {
            m_Badges = new BadgesInfo(json["Badges"].AsObject);
        }
        else
        {
            m_Badges = new BadgesInfo(null);
        }

        //Events ==================================================================
        if (json.ContainsKey("Events"))
        {
            EventsManager.Init(json["Events"]["levels"].AsArray);
        }

        //PlanetSkins ==============================================================
        if (json.ContainsKey("PlanetSkins"))
        {
            s_PlanetSkins = new List<PlanetSkinInfo> {PlanetSkinInfo.DefaultPlanetSkin};
            var skinsArray = json["PlanetSkins"]["levels"].AsArray;
            foreach (JSONNode node in skinsArray)
            {
                var info = new PlanetSkinInfo(node.AsObject);
                if (info.Enable)
                {
                    s_PlanetSkins.Add(info);
                }
            }
        }

        var dict = json.GetDictionary();
        foreach (var pair in dict)
        {
            if (pair.Key.Contains("PVPSet"))
            {
                var array = pair.Value["levels"].AsArray;
                if (string.Equals(pair.Key, "PVPSet_Prices"))
                {
                    for (int i = 0; i < array.Count; i++)
                    {
                        ItemPriceParams priceParams = new ItemPriceParams();
                        priceParams.m_Price = Price.PriceFromJson(array[i]["params"].AsObject);
                        priceParams.m_RatingRequired = array[i]["params"]["rating"].AsInt;
                        m_ShopPrices.Add((string)array[i]["text"], priceParams);
                    }
                }
                else
                {
                    string key = pair.Key.Replace("PVPSet_", string.Empty);
                    var heroType = EnumHelper.ParseEnum<TalentTreeType>(key);

                    Dictionary<int, JSONClass> itemList = new Dictionary<int, JSONClass>();
                    for (int i = 0; i < array.Count; i++)
                    {
                        var ai = array[i]["params"].AsObject;
                        if (!ai.ContainsKey("enable") || ai["enable"].AsInt != 0)
                        {
                            itemList.Add(array[i]["text"].AsInt, array[i]["params"].AsObject);
                        }
                    }

                    m_ShopJson.Add(heroType, itemList);
                }
            }
        }

        //Chests ======================================================================
        DropChests.Initialize(json["Chests"].AsObject);
        var chestsList = DropChests.GetChestsForShop();
        foreach (var chest in chestsList)
        {
            var p = new ChestPurchase();
            p.m_PurchaseName = chest.m_PurchaseName;
            p.m_PurchaseId = p.m_PurchaseName;
            p.m_PriceAndCurrency = chest.m_Price.m_Value.ToString();
            p.m_ChestId = chest.m_ChestId;
            p.m_AvailableToBuy = chest.m_AvailableToBuy;
            m_AllProducts.Add(p);
        }

        //Bundles =====================================================================
        if (json.ContainsKey("Bundles"))
        {
            var events = json["Bundles"]["levels"].AsArray;
            for (int i = 0; i < events.Count; i++)
            {
                var now = ServerTime.GetUTCDate();
                var b = new EventBundlesInfo(events[i].AsObject);
                if (b.HasDateLimitations() &&
                    (b.GetFrom() > now
                     || b.GetTo() < now))
                    continue;
                m_EventBundles.Add(b);
            }
        }

        //Other shit ==================================================================
        m_SkinsChancesInfo = new SkinsChancesInfo(json["SkinsChance"].AsObject);
    }

    public static void ReInitChests(League league)
    {
        var chestsList = DropChests.GetChestsForShop();
        var count = m_AllProducts.Count;
        for (int i = 0; i < count; i++)
        {
            var chestPurchase = m_AllProducts[i] as ChestPurchase;
            if (chestPurchase != null)
            {
                for (int j = 0, jc = chestsList.Count; j < jc; j++)
                {
                    if (string.Equals(chestsList[j].m_PurchaseName, chestPurchase.m_PurchaseName))
                    {
                        chestPurchase.m_PriceAndCurrency =
                            DropChests.GetPriceForChest(chestPurchase.m_ChestId, league).m_Value.ToString();
                        break;
                    }
                }
            }
        }
    }

    public static void BuyItem(string itemId)
    {
        m_Store.BuyConsumable(itemId);
    }

    public static void BuyItem(string itemId, string code, string group)
    {
        m_Store.BuyConsumable(itemId, code, group);
    }

    public static void RefreshStoreProducts()
    {
        if (m_Store == null)
        {
            return;
        }

        Debug.Log("Store.Initialized = " + m_Store.IsInitialized());
        if (!m_Store.IsInitialized())
        {
            m_Store.Init(m_AllInApps);
        }
    }

    public static void RefreshInAppProducts()
    {
        int purchases = PlayerPrefs.GetInt(InAppArr, 0);
        if (purchases != 0)
        {
            for (int i = 0; i < purchases; i++)
            {
                var id = PlayerPrefs.GetString(InAppId + i);
                var receipt = PlayerPrefs.GetString(InAppReceipt + i);
                var guid = PlayerPrefs.GetString(InAppGuid + i);
                if (PlayerPrefs.HasKey(InAppCode + i) && PlayerPrefs.HasKey(InAppGroup + i))
                {
                    Purchase(id, receipt, guid, PlayerPrefs.GetString(InAppCode + i),
                        PlayerPrefs.GetString(InAppGroup + i));
                }
                else
                {
                    Purchase(id, receipt, guid);
                }
            }
        }
    }

    private static void Purchase(string id, string receipt, string guid, string code = null, string group = null)
    {
        var store = InAppValidationApi.Store.apple;
#if UNITY_ANDROID
        store = InAppValidationApi.Store.google;
#endif
        if (GameManager.GetGameManager() == null || GameManager.GetGameManager().m_LandLord == null)
            return;
        var purchase = GetPurchase(id);
        if (purchase == null)
        {
            Debug.LogErrorFormat("Purchase: product {0} is null", id);
            return;
        }

        var landlord = GameManager.GetGameManager().m_LandLord;
        switch (purchase.GetInAppType())
        {
            case InAppPurchase.InAppType.Crystals:
                GUIManager.m_Instance.SwitchWait(true, true);
                var crystals = purchase.GetAmountToBuyWithAllBonuses(landlord.PlayerStatistics).m_Value;
                if (string.IsNullOrEmpty(code))
                    GameManager.GetGameManager().m_RequestManager.AskToBuyCrystals(landlord.CurChar, id, receipt, guid,
                        store, request =>
                        {
                            if (request.m_Status == RequestStatus.Success)
                                landlord.AddCrystals(crystals);
                            InAppPurchaseConfirmed(request);
                        });
                else
                    GameManager.GetGameManager().m_RequestManager.AskToBuyPremiumCrystals(landlord.CurChar, id, receipt,
                        guid, code, group, store, request =>
                        {
                            if (request.m_Status == RequestStatus.Success)
                                landlord.AddCrystals(crystals);
                            InAppPurchaseConfirmed(request);
                        });
                break;
            case InAppPurchase.InAppType.Bundle:
                var bundle = GetBundleInfoForChar(purchase.m_PurchaseName, landlord.GetCurrentCharacter().GetPublicInfo().HeroType);
                if (bundle == null)
                {
                    Debug.LogError("Purchase: no bundle for this inapp => " + purchase.m_PurchaseName);
                    return;
                }

                GUIManager.m_Instance.SwitchWait(true, true);
                GameManager.GetGameManager().m_RequestManager.AskToBuyBundle(landlord.CurChar, id, bundle.GetName(),
                    receipt, guid, store, InAppPurchaseConfirmed);
                break;
        }
    }

    private static void InAppPurchaseConfirmed(BaseRequest request)
    {
        GUIManager.m_Instance.SwitchWait(false, true);
        if (request.m_Status == RequestStatus.Success)
        {
            RemovePurchase((string)request.m_Request["guid"]);
        }
        else if (request.m_Responce["error"].AsInt == 147)
        {
            RemovePurchase((string)request.m_Request["guid"]);
        }
    }

    private static void OnPremiumInAppPurchased(string id, string receipt, string code, string group)
    {
        var guid = System.Guid.NewGuid().ToString();
        SavePurchase(id, receipt, guid, code, group);
        Purchase(id, receipt, guid, code, group);
    }

    private static void OnInAppPurchased(string id, string receipt)
    {
        var guid = System.Guid.NewGuid().ToString();
        SavePurchase(id, receipt, guid);
        Purchase(id, receipt, guid);
    }

    private const string ReceiptBase64 = "receiptBase64";

    private const string InAppArr = "all_inapps";
    private const string InAppId = "id_";
    private const string InAppReceipt = "rec_";
    private const string InAppGuid = "guid_";
    private const string InAppCode = "code_";
    private const string InAppGroup = "group_";

    private static void RemovePurchase(string guid)
    {
        int purchases = PlayerPrefs.GetInt(InAppArr, 0);
        for (int i = 0; i < purchases; i++)
        {
            var key = InAppGuid + i;
            if (PlayerPrefs.HasKey(key))
            {
                var getStr = PlayerPrefs.GetString(key);
                if (string.Equals(getStr, guid))
                {
                    for (int j = i; j < purchases - 1; j++)
                    {
                        if (PlayerPrefs.HasKey(InAppCode + (j + 1)))
                        {
                            PlayerPrefs.SetString(InAppCode + (j),
                                PlayerPrefs.GetString(InAppCode + (j + 1)));
                        }

                        if (PlayerPrefs.HasKey(InAppGroup + (j + 1)))
                        {
                            PlayerPrefs.SetString(InAppGroup + (j),
                                PlayerPrefs.GetString(InAppGroup + (j + 1)));
                        }

                        PlayerPrefs.SetString(InAppGuid + (j), PlayerPrefs.GetString(InAppGuid + (j + 1)));
                        PlayerPrefs.SetString(InAppId + (j), PlayerPrefs.GetString(InAppId + (j + 1)));
                        PlayerPrefs.SetString(InAppReceipt + (j), PlayerPrefs.GetString(InAppReceipt + (j + 1)));
                    }

                    purchases--;
                    PlayerPrefs.SetInt(InAppArr, purchases);
                    PlayerPrefs.DeleteKey(InAppGuid + purchases);
                    PlayerPrefs.DeleteKey(InAppId + purchases);
                    PlayerPrefs.DeleteKey(InAppReceipt + purchases);
                    if (PlayerPrefs.HasKey(InAppCode + purchases))
                        PlayerPrefs.DeleteKey(InAppCode + purchases);
                    if (PlayerPrefs.HasKey(InAppGroup + purchases))
                        PlayerPrefs.DeleteKey(InAppGroup + purchases);
                    break;
                }
            }
        }
    }

    private static void SavePurchase(string id, string receipt, string guid, string code, string group)
    {
        int p = PlayerPrefs.GetInt(InAppArr, 0);
        PlayerPrefs.SetString(InAppId + p, id);
        PlayerPrefs.SetString(InAppReceipt + p, receipt);
        PlayerPrefs.SetString(InAppGuid + p, guid);
        PlayerPrefs.SetString(InAppCode + p, code);
        if (!string.IsNullOrEmpty(group))
            PlayerPrefs.SetString(InAppGroup + p, group);
        p++;
        PlayerPrefs.SetInt(InAppArr, p);
    }

    private static void SavePurchase(string id, string receipt, string guid)
    {
        int p = PlayerPrefs.GetInt(InAppArr, 0);
        PlayerPrefs.SetString(InAppId + p, id);
        PlayerPrefs.SetString(InAppReceipt + p, receipt);
        PlayerPrefs.SetString(InAppGuid + p, guid);
        p++;
        PlayerPrefs.SetInt(InAppArr, p);
    }

    private static void OnMarketPremiumPurchase(string itemId, string receipt, string code, string group)
    {
        Debug.LogError("OnMarketPremiumPurchase>>item = " + itemId + " with code " + code + " of " + group);
        if (OnInAppPurchaseSuccededWithCode != null)
        {
            OnInAppPurchaseSuccededWithCode(itemId, receipt, code, group);
        }
    }

    private static void OnMarketPurchase(string itemId, string receipt)
    {
        Debug.LogError("OnMarketPurchase>>item = " + itemId);
        if (OnInAppPurchaseSucceded != null)
        {
            OnInAppPurchaseSucceded(itemId, receipt);
        }
    }

    private static void OnMarketPurchaseCancelled(string itemId)
    {
        Debug.LogError(">>OnMarketPurchaseCancelled = " + itemId);
        if (OnInAppPurchaseCancelled != null)
        {
            OnInAppPurchaseCancelled(itemId);
        }
    }

    private static void OnMarketPurchaseStarted(string itemId)
    {
        Debug.LogError(">>OnMarketPurchaseStarted = " + itemId);
        if (OnInAppPurchaseStarted != null)
        {
            OnInAppPurchaseStarted(itemId);
        }
    }

    private static void OnMarketItemsRefreshStarted()
    {
        Debug.Log(">>OnMarketItemsRefreshStarted");
    }

    private static void OnMarketItemsRefreshFailed(string error)
    {
        Debug.Log(">>OnMarketItemsRefreshFailed " + error);
    }

    private static void OnMarketItemsRefreshFinished(List<IInAppItem> items)
    {
        Debug.Log(">>OnMarketItemsRefreshFinished " + items.Count);

        items.ForEach(item =>
        {
            var product = GetPurchase(item.ProductId);
            if (product == null)
                return;
            product.m_CurrencyCode = item.CurrencyCode;
            product.m_PriceAndCurrency = item.MarketPriceAndCurrency;
            product.m_Price = item.Price;
        });

        if (OnMarketRefreshed != null)
        {
            OnMarketRefreshed();
        }
    }
}
