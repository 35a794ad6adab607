/*
 * Keeps static catalogues of every enabled item, keyed by id, and of spell items, keyed by slot,
 * both filled by PrepareItems from a JSON object keyed by item id. The weights of the loaded items
 * add up to a total. PrepareDrop uses that total to split an approximate drop count among the
 * items, and it caches each split by the count requested.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemNewManager : MonoBehaviour
{
    private static float m_TotalWeight = 0;
    private static Dictionary<int, ItemNew> m_AllItems;
    private static Dictionary<int, Dictionary<int, int>> m_DropPerItems = new Dictionary<int, Dictionary<int, int>>();
    private static Dictionary<byte, ItemNew_Spell> m_SpellsPerSlot;

    public static ItemNew GetItemById(int id)
    {
        if (m_AllItems.ContainsKey(id))
            return m_AllItems[id];
        return null;
    }

    /// <summary>
    /// Each item gets round(weight × count / totalWeight), with at least 1. For example, with a
    /// total weight of 300 and a count of 20, an item of weight 25 gets (int)(1.67 + 0.5) = 2, and
    /// one of weight 5 gets (int)(0.33 + 0.5) = 0, which is then raised to 1.
    /// </summary>
    public static Dictionary<int, int> PrepareDrop(int approximateItemsCount)
    {
        if (m_DropPerItems.ContainsKey(approximateItemsCount))
            return m_DropPerItems[approximateItemsCount];

        Dictionary<int, int> result = new Dictionary<int, int>();
        float coef = approximateItemsCount / m_TotalWeight;
        foreach (var pair in m_AllItems)
        {
            int amountForDrop = Mathf.Max(1, (int)(pair.Value.m_Weight * coef + 0.5f));
            result.Add(pair.Key, amountForDrop);
        }
        m_DropPerItems.Add(approximateItemsCount, result);
        return result;
    }

    public static ItemNew_Spell GetSpellItemForSlot(byte slot)
    {
        // The dictionary indexer throws KeyNotFoundException for a slot that has no registered
        // spell.
        return m_SpellsPerSlot[slot];
    }

    public static short GetSpellLimitForSlot(byte slot)
    {
        return (short)m_SpellsPerSlot[slot].m_MaxStacksCount;
    }

    public static ushort GetSpellInitCountForSlot(byte slot)
    {
        return m_SpellsPerSlot[slot].m_StartValue;
    }

    public static void PrepareItems(SimpleJSONExt.JSONClass json)
    {
        // Replaces both catalogues and resets the total weight, so calling this again rebuilds
        // everything from the new JSON.
        m_AllItems = new Dictionary<int, ItemNew>();
        m_SpellsPerSlot = new Dictionary<byte, ItemNew_Spell>();
        m_TotalWeight = 0;
        foreach (var item in json)
        {
            var prms = item.Value["params"].AsObject;
            // An item is skipped only when "enable" is present and equal to 0; a missing key means
            // the item is enabled.
            if (prms.ContainsKey("enable") && prms["enable"].AsInt == 0)
                continue;
            ItemNew newItem = null;
            switch ((string) prms["class"])
            {
                case "ItemNew_Spell":
                    ItemNew_Spell spell = new ItemNew_Spell(prms);
                    // Dictionary.Add throws if two spells use the same slot number.
                    m_SpellsPerSlot.Add(spell.m_SlotNumber, spell);
                    newItem = spell;
                    break;
                case "ItemNew_Building":
                    newItem = new ItemNew_Building(prms);
                    break;
                case "ItemNew_BuffDamage":
                    newItem = new ItemNew_BuffDamage(prms);
                    break;
                case "ItemNew_BuffArmor":
                    newItem = new ItemNew_BuffArmor(prms);
                    break;
                case "ItemNew_BuffSpeed":
                    newItem = new ItemNew_BuffSpeed(prms);
                    break;
            }
            if (newItem == null)
            {
                Debug.LogError("No class for item " + prms.ToString());
                continue;
            }

            // The JSON key must parse as an integer to become the item id; when it doesn't, the
            // item is logged, skipped and does not add to the total weight.
            if (!int.TryParse(item.Key, out newItem.m_ItemId))
            {
                Debug.LogError("Wrong item id " + item.Key);
                continue;
            }

            m_TotalWeight += newItem.m_Weight;
            m_AllItems.Add(newItem.m_ItemId, newItem);
        }
    }
}
