/*
 * Throttles the local player's league reward and promotion requests. SendRequest claims a pending
 * reward when there is one, and otherwise performs an instant league-up when that is allowed.
 * ClearData resets the throttle when the logged-in player id changes.
 */
using System;
using DorsaLor.Info;

namespace FENNOVO
{
	public class LeagueChange
	{
		private static long c_UpdateTime = 10;
		
		private long m_DataTimer = 0;
		private string m_PlayerId;
		
		public LeagueChange()
		{
			m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
		}

		public void SendRequest(bool force = false)
		{
			// True when fewer than c_UpdateTime server-time units have passed since the last
			// request; for example, with a last request at 100, a call at 105 is skipped unless
			// force is set.
			var isOutdated = ServerTime.GetServerTime() - m_DataTimer < c_UpdateTime;
			if (isOutdated && !force)
			{
				return;
			}
			// The timestamp is updated even when neither a reward nor an instant-up applies.
			m_DataTimer = ServerTime.GetServerTime();
			var leagueInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
			if (leagueInfo.HasReward())
			{
				leagueInfo.ClaimReward();
			}
			else if (leagueInfo.CanInstantUp())
			{
				leagueInfo.InstantUp();
			}
		}

		public void ClearData()
		{
			// Ids are compared ignoring case; the timer resets only for a different player.
			if (!string.Equals(m_PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId, StringComparison.OrdinalIgnoreCase))
			{
				m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
				m_DataTimer = 0;
			}
		}
	}
}
