/*
 * Throttles refreshes of the local player's league member list and relays the result. SendRequest
 * asks the league info to update its members at most once per c_UpdateTime of server time. The
 * members-update event is forwarded as a members-update answer event for the GUI. ClearData resets
 * the throttle when the player id changes, so the next SendRequest goes through at once.
 */
using System;
using SimpleJSONExt;
using DorsaLor.Guild;
using DorsaLor.Info;
using UnityEngine.Events;

namespace FENNOVO
{
	public class LeagueHistory
	{
		private static long c_UpdateTime = 11;
		
		private long m_DataTimer = 0;
		private string m_PlayerId;

		public LeagueHistory()
		{
			GUIEventManager.m_OnLeagueMembersUpdateClbck += LeagueResult;
			m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
		}

		public void SendRequest()
		{
			// With a last request at 100, calls before 111 return without asking for members.
			var isOutdated = ServerTime.GetServerTime() - m_DataTimer < c_UpdateTime;
			if (isOutdated)
			{
				return;
			}
			var leagueInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
			leagueInfo.UpdateMembers();
			// The timestamp is taken after UpdateMembers is called, not when the answer arrives.
			m_DataTimer = ServerTime.GetServerTime();
		}

		private void LeagueResult()
		{
			// Subscribed in the constructor; each members update is turned into the answer event.
			GUIEventManager.OnLeagueMembersUpdateAnswer();
		}

		public void ClearData()
		{
			if (!string.Equals(m_PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId, StringComparison.OrdinalIgnoreCase))
			{
				m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
				m_DataTimer = 0;
			}
		}
	}
}
