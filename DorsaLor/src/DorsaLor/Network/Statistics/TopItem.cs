/*
 * Reads one table row: the ranked "value", the player's details from the same object, and an
 * optional "meta" object whose entries are each read as an integer into a name-to-number map. Rows
 * without "meta" keep an empty map.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.UI;

namespace DorsaLor.Network.Statistics
{
    public class TopItem
    {
        private readonly PlayerMeta m_PlayerMeta;
        private readonly int m_Value;
        private readonly Dictionary<string, int> m_Meta = new Dictionary<string, int>();

        public TopItem(JSONClass data)
        {
            m_Value = data["value"].AsInt;
            m_PlayerMeta = new PlayerMeta(data);
            if (data.ContainsKey("meta"))
            {
                var dict = data["meta"].AsObject.GetDictionary();
                foreach (var kvp in dict)
                {
                    m_Meta.Add(kvp.Key, kvp.Value.AsInt);
                }
            }
        }

        public Dictionary<string, int> GetMetaInfo()
        {
            return m_Meta;
        }

        public PlayerMeta GetPlyerMeta()
        {
            return m_PlayerMeta;
        }

        public int GetValue()
        {
            return m_Value;
        }
    }
}
