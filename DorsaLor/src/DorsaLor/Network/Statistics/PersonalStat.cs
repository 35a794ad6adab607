/*
 * Stores the player's own place in each statistics table. It reads one flat JSON object whose keys
 * are table paths and whose values are positions; null data leaves the map empty.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.UI;

namespace DorsaLor.Network.Statistics
{
    public class PersonalStat
    {
        private readonly Dictionary<string, int> m_Tops = new Dictionary<string, int>();
      
        public PersonalStat(JSONClass data)
        {
            if (data == null)
            {
                return;
            }

            var dict = data.GetDictionary();
            foreach (var kvp in dict)
            {
                m_Tops.Add(kvp.Key, kvp.Value.AsInt);
            }
        }

        public Dictionary<string, int> GetMyPosInTops()
        {
            return m_Tops;
        }

        public int GetPosition(string path)
        {
            // TryGetValue leaves pos at 0 for an unknown path, so 0 means "not ranked here";
            // IsInTop tells that apart from a real position.
            m_Tops.TryGetValue(path, out int pos);
            return pos;
        }

        public bool IsInTop(string path)
        {
            return m_Tops.ContainsKey(path);
        }
    }
}
