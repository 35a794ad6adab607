/*
 * Pairs a Top with the time it was stored. Refresh replaces both, and IsExpired reports true once
 * the statistics cooldown, in seconds, has passed since the last Refresh, including the one made
 * by the constructor.
 */
using System;
using Facebook.Unity;
using SimpleJSONExt;
using DorsaLor.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace DorsaLor.Network.Statistics
{
    public class TopMeta
    {
        private long m_Time;
        private Top m_Top;

        public TopMeta(Top top)
        {
            Refresh(top);
        }

        public void Refresh(Top top)
        {
            m_Time = DateTime.UtcNow.TotalSeconds();
            m_Top = top;
        }

        public Top GetTop()
        {
            return m_Top;
        }

        public bool IsExpired()
        {
            return DateTime.UtcNow.TotalSeconds() - m_Time >= CommonParameters.GetStatisticsInfo().GetCooldown();
        }
    }
}
