using System.Collections.Generic;
using DorsaLor.League;
using SimpleJSONExt;

/// <summary>
/// The chests of the shop config ("Chests") and the drops the server sends when a chest is
/// opened. Config: {"levels": [{"text": "Chest_1", "params": {"name": "...", "price": {...},
/// "Silver": {...}, "enable": 1}}]}: text is the chest's PrefabManager.ChestType name, name the
/// name quests and mails use for it, price its price (a league name gives that league its own),
/// enable 0 keeps it out of the shop.
/// Drop: {"chest": "Chest_1", "drops": [{"type": "Talent", "id": 5, "count": 2, "metas": {...}}]}.
/// </summary>
public static class DropChests
{
    public enum DropType
    {
        Talent,
        Crystals,
        Unicoins,
        Skin
    }

    public class OneDropInfo
    {
        public DropType m_Type;
        public int m_Id;
        public int m_Count;
        public JSONClass m_Metas;

        public OneDropInfo(JSONClass json)
        {
            m_Type = EnumHelper.ParseEnum<DropType>(json[JSONConstants.Type]);
            m_Id = json[JSONConstants.Id].AsInt;
            m_Count = json[JSONConstants.Count].AsInt;
            m_Metas = json[c_Metas] as JSONClass;
        }
    }

    public class DropInfo
    {
        public PrefabManager.ChestType m_ChestType;
        public OneDropInfo[] m_Drops;

        public DropInfo(JSONClass json)
        {
            m_ChestType = (PrefabManager.ChestType)GetIndexByName(json[JSONConstants.Chest]);
            JSONArray drops = json[c_Drops] as JSONArray;
            m_Drops = new OneDropInfo[drops == null ? 0 : drops.Count];
            for (int i = 0; i < m_Drops.Length; i++)
            {
                m_Drops[i] = new OneDropInfo(drops[i].AsObject);
            }
        }
    }

    public class ChestInfo
    {
        public int m_ChestId;
        public string m_Name;
        public string m_PurchaseName;
        public Price m_Price;
        public bool m_AvailableToBuy;
        public Dictionary<League, Price> m_LeaguePrices = new Dictionary<League, Price>();
    }

    private const string c_Metas = "metas";
    private const string c_Drops = "drops";

    private static readonly List<ChestInfo> m_Chests = new List<ChestInfo>();

    public static void Initialize(JSONClass json)
    {
        m_Chests.Clear();
        JSONArray levels = json == null ? null : json["levels"] as JSONArray;
        if (levels == null)
        {
            return;
        }
        for (int i = 0; i < levels.Count; i++)
        {
            string typeName = levels[i]["text"];
            JSONClass param = levels[i]["params"].AsObject;
            if (string.IsNullOrEmpty(typeName) || param == null || !System.Enum.IsDefined(typeof(PrefabManager.ChestType), typeName))
            {
                continue;
            }
            var chest = new ChestInfo();
            chest.m_ChestId = (int)EnumHelper.ParseEnum<PrefabManager.ChestType>(typeName);
            chest.m_PurchaseName = typeName;
            chest.m_Name = param.ContainsKey(JSONConstants.Name) ? (string)param[JSONConstants.Name] : typeName;
            chest.m_Price = Price.PriceFromJson(param[JSONConstants.Price].AsObject ?? new JSONClass());
            chest.m_AvailableToBuy = !param.ContainsKey("enable") || param["enable"].AsInt != 0;
            foreach (League league in System.Enum.GetValues(typeof(League)))
            {
                if (param.ContainsKey(league.ToString()))
                {
                    chest.m_LeaguePrices[league] = Price.PriceFromJson(param[league.ToString()].AsObject);
                }
            }
            m_Chests.Add(chest);
        }
    }

    public static List<ChestInfo> GetChestsForShop()
    {
        return m_Chests.FindAll(c => c.m_AvailableToBuy);
    }

    private static ChestInfo GetChest(int chestId)
    {
        return m_Chests.Find(c => c.m_ChestId == chestId);
    }

    /// <summary>
    /// The league's own price if it has one, else the chest's price; an unknown chest costs
    /// nothing.
    /// </summary>
    public static Price GetPriceForChest(int chestId, League league)
    {
        ChestInfo chest = GetChest(chestId);
        if (chest == null)
        {
            return new Price(PriceType.Crystals, 0);
        }
        Price price;
        return chest.m_LeaguePrices.TryGetValue(league, out price) ? price : chest.m_Price;
    }

    /// <summary>
    /// The chest's index (PrefabManager.ChestType) from the name quests and mails use, or from its
    /// type name; 0 (None) for an unknown name.
    /// </summary>
    public static int GetIndexByName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return 0;
        }
        ChestInfo chest = m_Chests.Find(c => string.Equals(c.m_Name, name));
        if (chest != null)
        {
            return chest.m_ChestId;
        }
        return System.Enum.IsDefined(typeof(PrefabManager.ChestType), name) ? (int)EnumHelper.ParseEnum<PrefabManager.ChestType>(name) : 0;
    }

    /// <summary>
    /// The name quests and mails use for the chest of that type name.
    /// </summary>
    public static string GetChestRealName(string typeName)
    {
        ChestInfo chest = m_Chests.Find(c => string.Equals(c.m_PurchaseName, typeName));
        return chest != null ? chest.m_Name : typeName;
    }
}
