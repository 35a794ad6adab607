/*
 * Keeps one player's achievement state in a JSON object keyed by achievement id, plus per-group
 * counters. InitAchievements must run first: it stores the JSON and builds the counters that
 * completion and claims later increment. Completion is requested from the server through
 * AskForAchievementComplete and recorded in the callback. Rewards follow the same
 * request-and-callback path through ClaimReward.
 */
using System.Collections.Generic;
using DorsaLor.Info;

public class PlayerAchievements
{
	/// <summary>
	/// A key's presence means completed; its object may hold t (completion day), s (reward claimed)
	/// and steam. Non-id keys such as scores can also appear.
	/// </summary>
	public SimpleJSONExt.JSONClass m_MyAchievements;
	/// <summary>
	/// Ids with a completion request in flight, added before the request and removed when its
	/// result arrives.
	/// </summary>
	readonly List<int> m_AchievementProgress = new List<int>();

	PlayerInfo m_PlayerInfo;
	/// <summary>
	/// Per top-level group: completed, count and claimed counters, plus an empty entry per
	/// descendant id that marks membership.
	/// </summary>
	SimpleJSONExt.JSONClass m_GroupsProgress;

	public PlayerAchievements(PlayerInfo playerInfo)
	{
		m_PlayerInfo = playerInfo;
	}

	public bool HasUnsyncSteamAchievements()
	{
		Dictionary<string, SimpleJSONExt.JSONNode>.KeyCollection ids = m_MyAchievements.GetDictionary().Keys;
		foreach (string sId in ids)
		{
			// Keys that are not ints, such as "scores", are not achievement ids and are skipped.
			int id;
			if (!int.TryParse(sId, out id))
				continue;
			if (AchievementManager.IsSteamAchievement(id) && IsAchievementComplete(id) && !IsSyncWithSteam(sId))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsSyncWithSteam(string id)
	{
		SimpleJSONExt.JSONClass json = m_MyAchievements[id].AsObject;
		return json.ContainsKey("steam") && json["steam"].AsInt == 1;
	}

	public bool IsAchievementComplete(int achId)
	{
		string sAchId = achId.ToString();
		return m_MyAchievements.ContainsKey(sAchId);
	}

	public bool IsRewardReceived(int achId)
	{
		string sAchId = achId.ToString();
		if (m_MyAchievements.ContainsKey(sAchId))
		{
			return m_MyAchievements[sAchId].AsObject.ContainsKey("s");
		}
		return false;
	}

	public int GetAchievementRecievedTime(int achId)
	{
		string sAchId = achId.ToString();
		if (m_MyAchievements.ContainsKey(sAchId))
		{
			return m_MyAchievements[sAchId]["t"].AsInt;
		}
		return 0;
	}

	int CalculateReward(int achId)
	{
		int crystals = AchievementManager.GetAchCrystals(achId);
		if (crystals != 0)
		{
			m_PlayerInfo.AddCrystals(crystals);
		}
		return crystals;
	}

	public bool GiveReward(int achId)
	{
		// Achievements worth zero scores return before anything is written, so no claim flag is
		// set and no crystals are added.
		int scores = AchievementManager.GetAchScores(achId);
		if (scores == 0)
			return false;	//Nothing to claim

		string sAchId = achId.ToString();
		m_MyAchievements[sAchId]["s"].AsInt = 1;

		CalculateReward(achId);

		//Recount groups
		foreach(KeyValuePair<string, SimpleJSONExt.JSONNode> pair in m_GroupsProgress)
		{
			// The loop stops at the first group listing this id, so one claim raises one group's
			// claimed counter by one; AchievementComplete does the same for completed.
			SimpleJSONExt.JSONClass json = pair.Value.AsObject;
			if (json.ContainsKey(sAchId))
			{
				json["claimed"].AsInt++;
				break;
			}
		}

		AnalyticsEvents.AchievementClaimed(achId, AchievementManager.GetAchCrystals(achId), AchievementManager.GetAchScores(achId), m_PlayerInfo.Crystals);

		return true;
	}

	public void AskForAchievementComplete(int achId)
	{
		// Completed or already pending ids send nothing, so repeated events for one achievement
		// make a single server call.
		if (IsAchievementComplete(achId))
			return;

		if (m_AchievementProgress.Contains(achId)) 
			return;

		m_AchievementProgress.Add(achId);

		m_PlayerInfo.RequestManager.RequestAchievementToComplete(achId, AchievementCallback);
	}

	void AchievementCallback(BaseRequest request)
	{
		int achId = request.m_Request["a_id"].AsInt;
		OnAchievementCompleted(achId, request.m_Status == RequestStatus.Success);
	}

	public void AchievementComplete(int achId)
	{
		if (IsAchievementComplete(achId)) return;

		string sAchId = achId.ToString();
		// Setting t adds the entry for this id, which IsAchievementComplete then finds.
		m_MyAchievements[sAchId]["t"].AsInt = ServerTime.GetCurrentDay();

		if (AchievementManager.IsSteamAchievement(achId))
		{
			m_MyAchievements[sAchId]["steam"].AsInt = 1;
		}

		//Recount groups
		foreach(KeyValuePair<string, SimpleJSONExt.JSONNode> pair in m_GroupsProgress)
		{
			SimpleJSONExt.JSONClass json = pair.Value.AsObject;
			if (json.ContainsKey(sAchId))
			{
				json["completed"].AsInt++;
				break;
			}
		}
		AnalyticsEvents.AchievementComplete(achId);

		DorsaLor.Network.Chat.Chat.GetInstance().SendAchievementGainedMessage(achId);
	}

	/// <summary>
	/// Walks a group's tree depth first, registering every descendant under the top-level groupId.
	/// Each AchievementBase descendant raises total, and raises complete or claimed when those
	/// hold. For example, two achievements with one completed give total 2, complete 1, claimed 0.
	/// </summary>
	void CalculateAchProgress(AchievementGroup group, ref int total, ref int complete, ref int claimed, string groupId)
	{
		SimpleJSONExt.JSONClass subGroupProgress = m_GroupsProgress[groupId].AsObject;

		foreach (int id in group.m_Children)
		{
			subGroupProgress[id.ToString()] = new SimpleJSONExt.JSONClass();

			AchievementGroup subGroup = AchievementManager.GetAchieveByID(id);
			if (subGroup != null)
			{
				if (subGroup is AchievementBase)
				{
					++total;
					if (IsAchievementComplete(subGroup.m_AchId))
						++complete;
					if (IsRewardReceived(subGroup.m_AchId))
						++claimed;
				}

				if (subGroup.m_Children != null)
				{
					CalculateAchProgress(subGroup, ref total, ref complete, ref claimed, groupId);
				}
			}
		}
	}

	public void GetAchievementsForGroup(int groupId, out int complete, out int total, out int claimed)
	{
		complete = 0;
		total = 0;
		claimed = 0;

		string sGroupId = groupId.ToString();
		if (m_GroupsProgress.ContainsKey(sGroupId))
		{
			complete = m_GroupsProgress[sGroupId]["completed"].AsInt;
			total = m_GroupsProgress[sGroupId]["count"].AsInt;
			claimed = m_GroupsProgress[sGroupId]["claimed"].AsInt;
		}
	}

	public void InitAchievements(SimpleJSONExt.JSONClass json)
	{
		m_MyAchievements = json;

		//Count progress on group
		if (AchievementManager.m_InitialAchievements == null)
			return;

		m_GroupsProgress = new SimpleJSONExt.JSONClass();

		foreach(int id in AchievementManager.m_InitialAchievements)
		{
			AchievementGroup group = AchievementManager.GetAchieveByID(id);
			// Top-level ids that are single achievements get no counters.
			if (group is AchievementBase)
				continue;

			int total = 0;
			int complete = 0;
			int claimed = 0;
			string sId = id.ToString();

			CalculateAchProgress(group, ref total, ref complete, ref claimed, sId);

			m_GroupsProgress[sId]["completed"].AsInt = complete;
			m_GroupsProgress[sId]["count"].AsInt = total;
			m_GroupsProgress[sId]["claimed"].AsInt = claimed;
		}
	}

	public void OnAchievementCompleted(int achId, bool success = true)
	{
		// The pending mark is cleared even on failure, so a later AskForAchievementComplete can
		// retry; only success records completion and notifies the UI.
		if (m_AchievementProgress.Contains(achId))
		{
			m_AchievementProgress.Remove(achId);
		}

		if (success)
		{
			AchievementComplete(achId);
			GUIEventManager.OnAchieveComplete(achId, RequestStatus.Success);
		}
	}

	/// <summary>
	/// Runs through all achievements and tell them to check their state
	/// </summary>
	public void ChechAchievementCompletion()
	{
		// Top-level achievements are checked directly and groups through CheckGroup, skipping
		// completed ones. A second pass then requests every achievement whose conditions already
		// hold.
		foreach(int id in AchievementManager.m_InitialAchievements)
		{
			AchievementGroup group = AchievementManager.GetAchieveByID(id);
			if (group is AchievementBase)
			{
				if (!IsAchievementComplete(group.m_AchId))
					((AchievementBase) group).CheckForCompilation(m_PlayerInfo);
			}
			else
			{
				string sId = id.ToString();
				CheckGroup(group, sId);
			}
		}

		TryToRequestAllCompleteAchievements(m_PlayerInfo);
	}

	/// <summary>
	/// Works like CalculateAchProgress without counting: it re-registers descendants under groupId
	/// and runs CheckForCompilation on each incomplete achievement.
	/// </summary>
	void CheckGroup(AchievementGroup group, string groupId)
	{
		SimpleJSONExt.JSONClass subGroupProgress = m_GroupsProgress[groupId].AsObject;
		
		foreach (int id in group.m_Children)
		{
			subGroupProgress[id.ToString()] = new SimpleJSONExt.JSONClass();
			
			AchievementGroup subGroup = AchievementManager.GetAchieveByID(id);
			if (subGroup != null)
			{
				if (subGroup is AchievementBase)
				{
					if (!IsAchievementComplete(subGroup.m_AchId))
						((AchievementBase) subGroup).CheckForCompilation(m_PlayerInfo);
				}
				
				if (subGroup.m_Children != null)
				{
					CheckGroup(subGroup, groupId);
				}
			}
		}
	}

	void TryToRequestAllCompleteAchievements(PlayerInfo playerInfo)
	{
		foreach(int id in AchievementManager.m_InitialAchievements)
		{
			AchievementGroup group = AchievementManager.GetAchieveByID(id);
			if (group.m_Children == null)
				continue;
			foreach(int subId in group.m_Children)
			{
				AchievementGroup subGroup = AchievementManager.GetAchieveByID(subId);
				if (subGroup != null)
					TryToRequestAchievement(subGroup, playerInfo);
			}
		}
	}

	/// <summary>
	/// Descends past an achievement only if it is complete or passes CheckForCompilation, so
	/// children of an unmet achievement are skipped.
	/// </summary>
	void TryToRequestAchievement(AchievementGroup group, PlayerInfo playerInfo)
	{
		AchievementBase achBase = group as AchievementBase;
		if (achBase != null && 
		    !IsAchievementComplete(group.m_AchId) && 
		    !achBase.CheckForCompilation(playerInfo))
		{
			return;
		}

		if (group.m_Children == null)
			return;

		foreach(int id in group.m_Children)
		{
			AchievementGroup subGroup = AchievementManager.GetAchieveByID(id);
			if (subGroup != null)
			{
				TryToRequestAchievement(subGroup, playerInfo);
			}
		}
	}

	void RewardCallback(BaseRequest request)
	{
		int achId = request.m_Request["a_id"].AsInt;

		if (request.m_Status == RequestStatus.Success)
		{
			GiveReward(achId);
		}

		GUIEventManager.OnRewardReceive(achId, request.m_Status);
	}

	/// <summary>
	/// Returns false without a request when the achievement is incomplete or already claimed; true
	/// means only that a request was sent.
	/// </summary>
	public bool ClaimReward(int achId)
	{
		if (!IsAchievementComplete(achId))
			return false;
		if (IsRewardReceived(achId))
			return false;
		m_PlayerInfo.RequestManager.RequestAchievementReward(achId, RewardCallback);
		return true;
	}

	/// <summary>
	/// Sums the scores of achievements whose s flag is 1; claimed achievements worth 10 and 5 give
	/// 15.
	/// </summary>
	public int GetTotalScores()
	{
		int sum = 0;
		foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> ach in m_MyAchievements.GetDictionary())
		{
			if (string.Equals(ach.Key, "scores")) continue;
			SimpleJSONExt.JSONClass achInfo = ach.Value.AsObject;
			if (achInfo.ContainsKey("s") && achInfo["s"].AsInt == 1)  //Reward received
			{
				sum += AchievementManager.GetAchScores(System.Convert.ToInt32(ach.Key));
			}
		}
		return sum;
	}

	public int GetAccomlishedTime(int achId)
	{
		string sAchId = achId.ToString();
		if (!m_MyAchievements.ContainsKey(sAchId))
		{
			return 0;
		}
		return m_MyAchievements[sAchId]["t"].AsInt;
	}
}
