/*
 * Turns one downloaded statistics document into two lists of TopItem rows: the "tops" array, and
 * the array nested under "leaders" inside "leaders". A null document yields two empty lists. A
 * document with no leader rows gets one generated placeholder row instead, so its leader list is
 * never empty.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSONExt;
using DorsaLor.Guild;
using DorsaLor.Scripts;
using UnityEngine;
using UnityEngine.Events;
using DorsaLor.Network.Statistics;
using Random = UnityEngine.Random;

namespace DorsaLor.Network.Statistics
{
    public class Top
    {
        private List<TopItem> m_Tops = new List<TopItem>();
        private List<TopItem> m_Leaders = new List<TopItem>();

        public Top(JSONClass stat)
        {
            m_Tops.Clear();

            // Returning here skips the placeholder below. Top(null) therefore has no leaders, and
            // Tops uses it both before a load finishes and for a failed download.
            if (stat == null)
            {
                return;
            }

            if (stat.ContainsKey("tops"))
            {
                var tops = stat["tops"].AsArray;
                for (var i = 0; i < tops.Count; i++)
                {
                    m_Tops.Add(new TopItem(tops[i].AsObject));
                }
            }

            if (stat.ContainsKey("leaders"))
            {
                if (stat["leaders"].AsObject.ContainsKey("leaders"))
                {
                    var leadrs = stat["leaders"]["leaders"].AsArray;

                    for (var i = 0; i < leadrs.Count; i++)
                    {
                        m_Leaders.Add(new TopItem(leadrs[i].AsObject));
                    }
                }
            }

            // The placeholder has value 1, a name with a random number from 0 to 9999 appended,
            // and every meta counter set to 1.
            if(m_Leaders.Count == 0)
            {
                JSONClass data = new JSONClass();
                data["value"].AsInt = 1;
                data["id"] = "1_1";
                data["name"] = "Unnyman" + Random.Range(0, 10000);
                data["badgeId"].AsInt = 0;
                data["region"] = "eu-west";
                data["meta"]["pm_dmg"].AsInt = 1;
                data["meta"]["kills"].AsInt = 1;
                data["meta"]["pvp_sup"].AsInt = 1;
                data["meta"]["deaths"].AsInt = 1;
                data["meta"]["pm_dmg_b"].AsInt = 1;
                data["meta"]["pm_dmg_m"].AsInt = 1;
                data["meta"]["pm_dmg_sum"].AsInt = 1;
                data["meta"]["pm_heal"].AsInt = 1;
                data["meta"]["wins"].AsInt = 1;
                data["meta"]["loses"].AsInt = 1;
                m_Leaders.Add(new TopItem(data));
            }
        }

        /// <summary>
        /// Both getters return the live lists, not copies.
        /// </summary>
        public List<TopItem> GetTops()
        {
            return m_Tops;
        }

        public List<TopItem> GetLeaders()
        {
            return m_Leaders;
        }
    }
}
