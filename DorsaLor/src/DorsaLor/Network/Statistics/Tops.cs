/*
 * Loads leaderboard tables and the player's personal ranking, and caches them in static fields for
 * the statistics cooldown. Each GetPath overload builds a table path from the general statistics
 * path, a base name and a lowercased suffix. The matching LoadTops overload passes that path to
 * SendRequest, which appends ".json" and has GameHelper fetch it. Results are cached per path in
 * TopMeta entries and handed to the caller's callback, either at once from the cache or when the
 * download ends.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSONExt;
using DorsaLor.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace DorsaLor.Network.Statistics
{
    public class Tops
    {
        /// <summary>
        /// Keyed by table path without ".json"; nothing here removes an entry.
        /// </summary>
        private static Dictionary<string, TopMeta> m_Tops = new Dictionary<string, TopMeta>();

        private static long m_PersonalTime;
        private static PersonalStat m_PersonalStat;

        public static void LoadPersonalStat(UnityAction<PersonalStat> callBack)
        {
            string region = PlayerPrefsHelper.GetRegionPrefix();

            // A cached personal result younger than the cooldown is returned synchronously, before
            // any request is made.
            if (m_PersonalStat != null &&
                DateTime.UtcNow.TotalSeconds() - m_PersonalTime < CommonParameters.GetStatisticsInfo().GetCooldown())
            {
                callBack.Invoke(m_PersonalStat);
                return;
            }

            // Example: personal path P, region prefix "EU" and login L give "Peu_L", and ".json"
            // is appended when loading.
            string statPath = CommonParameters.GetStatisticsInfo().GetPersonalPath() +
                              region.ToLower() +
                              "_" +
                              PlayerPrefsHelper.GetLogin();

            GameHelper.m_Instance.LoadStatistic(statPath + ".json", (res) =>
            {
                m_PersonalTime = DateTime.UtcNow.TotalSeconds();
                // A null reply, or one with a non-empty "error" field, becomes an empty
                // PersonalStat. That result is still cached with a fresh time, so the next try
                // waits a full cooldown.
                m_PersonalStat = new PersonalStat(res != null && string.IsNullOrEmpty(res["error"]) ? res.AsObject : null);
                callBack.Invoke(m_PersonalStat);
            });
        }

        public static string GetPath(string arenaName, string path)
        {
            return CommonParameters.GetStatisticsInfo().GetGeneralPath() +
                   path +
                   "_" +
                   arenaName.ToLower();
        }
        
        public static string GetPath(HeroType type, string path)
        {
            return CommonParameters.GetStatisticsInfo().GetGeneralPath() + path +
                           "_" + type.ToString().ToLower();
        }

        /// <summary>
        /// For group 3 and path "kills" this gives the general path followed by "kills_3".
        /// </summary>
        public static string GetPath(int group, string path)
        {
            return CommonParameters.GetStatisticsInfo().GetGeneralPath() + path + "_" + group;
        }

        public static string GetPath(CommonParameters.StatisticsInfo.StatisticDamageType type, string path)
        {
            return CommonParameters.GetStatisticsInfo().GetGeneralPath() + path +
                   "_" + type.ToString().ToLower();
        }

        public static string GetPath(string path)
        {
            return CommonParameters.GetStatisticsInfo().GetGeneralPath() + path;
        }
        
        public static void LoadTops(HeroType type, string path, UnityAction<Top> callBack)
        {
            string url = GetPath(type, path);
            
            SendRequest(url, callBack);
        }
        
        public static void LoadTops(int group, string path, UnityAction<Top> callBack)
        {
            string url = GetPath(group, path);
            
            SendRequest(url, callBack);
        }

        public static void LoadTops(string arenaName, string path, UnityAction<Top> callBack)
        {
            string url = GetPath(arenaName, path);
            
            SendRequest(url, callBack);
        }
        
        public static void LoadTops(CommonParameters.StatisticsInfo.StatisticDamageType type, string path, UnityAction<Top> callBack)
        {
            string url = GetPath(type, path);
            
            SendRequest(url, callBack);
        }

        public static void LoadTops(string path, UnityAction<Top> callBack)
        {
            string url = GetPath(path);

            SendRequest(url, callBack);
        }

        private static void SendRequest(string url, UnityAction<Top> callBack)
        {
            // The first request for a path stores a TopMeta around an empty Top before
            // downloading. Until the reply arrives, repeat calls find that entry unexpired and get
            // the empty Top at once.
            if (!m_Tops.ContainsKey(url))
            {
                m_Tops.Add(url, new TopMeta(new Top(null)));
            }
            else
            {
                var meta = m_Tops[url];
                // An expired entry falls through and is reloaded; the callback then gets the new
                // Top only when the download ends.
                if (!meta.IsExpired())
                {
                    callBack.Invoke(meta.GetTop());
                    return;
                }
            }
            
            GameHelper.m_Instance.LoadStatistic(url + ".json", (res) =>
            {
                OnStatLoaded(url, res, callBack);
            });
        }

        private static void OnStatLoaded(string url, JSONNode res, UnityAction<Top> callBack)
        {
            // A null reply still refreshes the cache with an empty Top, so a failed load is also
            // cached for one cooldown.
            Top top = new Top(res != null ? res.AsObject : null);
            m_Tops[url].Refresh(top);

            callBack.Invoke(top);
        }
    }
}
