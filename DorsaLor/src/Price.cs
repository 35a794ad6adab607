/*
 * Holds a cost made of entries, each a resource or item type with an id and an amount, plus a time
 * value. PriceFromJson fills the list from known JSON keys in a fixed order. The first entry backs
 * the m_Value and m_Type shortcuts, and ToJson writes only the Magic, Crystals and Unics amounts
 * back. A default Price has a null list, which HasValue reports as no value.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
public struct Price
{
    /// <summary>
    /// One cost entry. m_Id tells stones apart (0 to 3 from the stn_ keys) and holds the id for
    /// items; it is 0 for currencies.
    /// </summary>
    public struct OnePrice
    {
        public PriceType m_Type;
        public int m_Id;
        public int m_Count;

        public override string ToString()
        {
            // On a struct, base.ToString() yields the type name, so the text starts with that name
            // followed by the Type, Id and Count fields.
            string str = base.ToString();
            str += " Type=" + m_Type;
            str += " Id=" + m_Id;
            str += " Count=" + m_Count;
            return str;
        }
    }

    public List<OnePrice> m_PriceList;

    /// <summary>
    /// Amount of the first entry. The setter copies, edits and stores the struct back because the
    /// list indexer returns a copy, and both the getter and setter throw on an empty list.
    /// </summary>
    public int m_Value
    {
        get
        {
            return GetResourcesCount(0);
        }
        set
        {
            OnePrice op = m_PriceList[0];
            op.m_Count = value;
            m_PriceList[0] = op;
        }
    }

    public PriceType m_Type
    {
        get
        {
            return GetPriceType(0);
        }
    }

    /// <summary>
    /// Time value from the JSON time key, or 0 when that key is absent.
    /// </summary>
    public int m_Time;

    /// <summary>
    /// Starts with an empty list, so m_Value and m_Type throw until an entry is added.
    /// </summary>
    public Price(int time)
    {
        m_PriceList = new List<OnePrice>();
        m_Time = time;
    }

    public Price(PriceType type, int count)
    {
        m_PriceList = new List<OnePrice>();

        OnePrice op;
        op.m_Type = type;
        op.m_Id = 0;
        op.m_Count = count;

        m_PriceList.Add(op);
        m_Time = 0;
    }

    /// <summary>
    /// Returns the first Crystals entry's amount or 0. A second entry of the same type, such as
    /// Magic from both pricemagic and magic, is not counted here or in GetMagicCountInPrice.
    /// </summary>
    public int GetCrystalsCountInPrice()
    {
        for (int i = 0; i < m_PriceList.Count; ++i)
        {
            if (m_PriceList[i].m_Type == PriceType.Crystals)
            {
                return m_PriceList[i].m_Count;
            }
        }

        return 0;
    }
    public int GetMagicCountInPrice()
    {
        for (int i = 0; i < m_PriceList.Count; ++i)
        {
            if (m_PriceList[i].m_Type == PriceType.Magic)
            {
                return m_PriceList[i].m_Count;
            }
        }

        return 0;
    }
    public PriceType GetPriceType(int number)
    {
        return m_PriceList[number].m_Type;
    }

    /// <summary>
    /// Guards m_Value, m_Type and the indexed getters, which assume at least one entry.
    /// </summary>
    public bool HasValue()
    {
        return m_PriceList != null && m_PriceList.Count != 0;
    }

    public int GetResourcesCount(int number = 0)
    {
        return m_PriceList[number].m_Count;
    }

    /// <summary>
    /// Writes one key per Magic, Crystals or Unics entry, and a repeated type overwrites the
    /// earlier amount. Stone, Item and time are not written. Crystals are written after any
    /// discount, so reading them back without a discount key keeps the same amount.
    /// </summary>
    public JSONClass ToJson()
    {
        JSONClass json = new JSONClass();

        for (int i = 0; i < m_PriceList.Count; ++i)
        {
            switch (m_PriceList[i].m_Type)
            {
                case PriceType.Magic:
                    json["magic"].AsInt = m_PriceList[i].m_Count;
                    break;
                case PriceType.Crystals:
                    json["Crystals"].AsInt = m_PriceList[i].m_Count;
                    break;
                case PriceType.Unics:
                    json["Unics"].AsInt = m_PriceList[i].m_Count;
                    break;

            }
        }

        return json;
    }

    /// <summary>
    /// Entries are added in key order: pricemagic, magic, Unics, unicoins, Crystals, the four
    /// stones, then items. The first key present therefore decides m_Value and m_Type. Zero
    /// currency amounts are skipped unless allowZero is set, and zero stone amounts are skipped in
    /// every case.
    /// </summary>
    public static Price PriceFromJson(JSONClass json, bool allowZero = false)
    {
        Price price = new Price();
        price.m_PriceList = new List<OnePrice>();

        if (json.ContainsKey("pricemagic"))
        {
            if (allowZero || json["pricemagic"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Magic;
                op.m_Id = 0;
                op.m_Count = json["pricemagic"].AsInt;
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("magic"))
        {
            if (allowZero || json["magic"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Magic;
                op.m_Id = 0;
                op.m_Count = json["magic"].AsInt;
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("Unics"))
        {
            if (allowZero || json["Unics"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Unics;
                op.m_Id = 0;
                op.m_Count = json["Unics"].AsInt;
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("unicoins"))
        {
            if (allowZero || json["unicoins"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Unics;
                op.m_Id = 0;
                op.m_Count = json["unicoins"].AsInt;
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("Crystals"))
        {
            if (allowZero || json["Crystals"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Crystals;
                op.m_Id = 0;
                op.m_Count = json["Crystals"].AsInt;

                if (json.ContainsKey("discount"))
                {
                    int discount = Mathf.Clamp(json["discount"].AsInt, 0, 100);
                    // The discount is a percentage clamped to 0..100, and the result is rounded
                    // half up for positive amounts. For example, 99 at 50% gives 99 - 49.5 + 0.5 =
                    // 50, and 99 at 15% gives 84.65, which is truncated to 84.
                    op.m_Count = (int)(op.m_Count - op.m_Count / 100f * discount + 0.5f);
                }
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("stn_power"))
        {
            if (json["stn_power"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Stone;
                op.m_Id = 0;
                op.m_Count = json["stn_power"].AsInt;
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("stn_time"))
        {
            if (json["stn_time"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Stone;
                op.m_Id = 1;
                op.m_Count = json["stn_time"].AsInt;
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("stn_dark"))
        {
            if (json["stn_dark"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Stone;
                op.m_Id = 2;
                op.m_Count = json["stn_dark"].AsInt;
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("stn_friends"))
        {
            if (json["stn_friends"].AsInt != 0)
            {
                OnePrice op;
                op.m_Type = PriceType.Stone;
                op.m_Id = 3;
                op.m_Count = json["stn_friends"].AsInt;
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("items"))
        {
            // Items come as comma-separated id:count pairs; for example, 5:2,7:1 gives item 5 with
            // count 2 and item 7 with count 1. int.Parse throws on a part that is not numeric, and
            // a pair without a colon fails at itemAr[1].
            string str = json["items"];
            string[] itemsAr = str.Split(",".ToCharArray());
            for (int i = 0; i < itemsAr.Length; ++i)
            {
                string[] itemAr = itemsAr[i].Split(":".ToCharArray());
                OnePrice op;
                op.m_Type = PriceType.Item;
                op.m_Id = int.Parse(itemAr[0]);
                op.m_Count = int.Parse(itemAr[1]);
                price.m_PriceList.Add(op);
            }
        }

        if (json.ContainsKey("time"))
        {
            price.m_Time = json["time"].AsInt;
        }
        else
        {
            price.m_Time = 0;
        }

        return price;
    }
}
