/*
 * Keeps a player's league standing parsed from server JSON: league, division, group id,
 * last-season reward, members, season history and the best league and division recorded for a
 * chest. ClaimReward and InstantUp first check local state, then send a request through the
 * player's RequestManager. ClaimRewardResponse and OnInstantLeagueUp apply server results and
 * raise EventManager and GUIEventManager notifications. Serialize writes the fields back under the
 * keys UpdateLeagueInfo reads.
 */
using System;
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Info
{
	/// <summary> Информация о игроке в лиге. </summary>
	public class PlayerLeagueInfo
	{
		private League.League mLeague;
		/// <summary>
		/// Smaller numbers are higher divisions: UpLeague counts down to 1 before moving to the
		/// next league.
		/// </summary>
		private int mDivision;

		private League.LeagueState mLeagueState;
		/// <summary>
		/// Membership depends on this field: IsInLeague and Serialize test it against NONE, not
		/// mLeagueState.
		/// </summary>
		private League.LeagueUpdateState mLeagueUpdateState;
		private string mGroupId;
		private LeagueRewardInfo mReward;

		private List<League.LeagueMember> mMembers;

		private readonly PlayerInfo mPlayerInfo;

		private League.League mMaxChestGottenLeague;
		private int mMaxChestGottenLeagueDivision;
		private List<PlayerLeagueSeasonPlace> m_Seasons;

		public PlayerLeagueInfo(PlayerInfo playerInfo, JSONClass data)
		{
			mPlayerInfo = playerInfo;

			// With no data both states become None, so IsInLeague is false and the other fields
			// keep their defaults.
			if (data == null)
			{
				mLeagueState = League.LeagueState.None;
				mLeagueUpdateState = League.LeagueUpdateState.NONE;
				return;
			}

			UpdateLeagueInfo(data);
		}

		public List<PlayerLeagueSeasonPlace> GetSeasonsPlace()
		{
			return m_Seasons;
		}

		private void UpdateLeagueInfo(JSONClass data)
		{
			// All five keys are required. When any is missing, only the two states are reset, and
			// every other field keeps the value from an earlier parse, because OnMembersInfoLoaded
			// also calls this method.
			if (data.ContainsKey("name") && data.ContainsKey("updateState") && data.ContainsKey("division") && data.ContainsKey("groupid") && data.ContainsKey("state"))
			{
				mLeague = EnumHelper.ParseEnum<League.League>(data["name"]);
				mDivision = data["division"].AsInt;
				mGroupId = data["groupid"];
				mReward = new LeagueRewardInfo(data);
				mLeagueState = EnumHelper.ParseEnum<League.LeagueState>(data["state"]);
				mLeagueUpdateState = EnumHelper.ParseEnum<League.LeagueUpdateState>(data["updateState"]);
				mMaxChestGottenLeague = data.ContainsKey("maxCGLeague") ? EnumHelper.ParseEnum<League.League>(data["maxCGLeague"]) : League.League.Bronze;
				// Without a stored value, the division defaults to the current league's division
				// count plus one. Example: with 3 divisions it is 4, so division 3 of that same
				// league already beats the record.
				mMaxChestGottenLeagueDivision = data.ContainsKey("maxCGLeagueD") ? data["maxCGLeagueD"].AsInt : CommonParameters.GetLeaguesInfo().GetInfo(mLeague).GetDivisionsCount() + 1;
				// Seasons are rebuilt only when the key is present; otherwise the earlier list, or
				// null, remains.
				if (data.ContainsKey("seasons"))
				{
					m_Seasons = new List<PlayerLeagueSeasonPlace>();
					JSONArray seasons = data["seasons"].AsArray;
					for (int i = 0; i < seasons.Count; i++)
					{
						m_Seasons.Add(new PlayerLeagueSeasonPlace(seasons[i].AsObject));
					}
				}
			}
			else
			{
				mLeagueState = League.LeagueState.None;
				mLeagueUpdateState = League.LeagueUpdateState.NONE;
			}
		}

		/// <summary> Текущая лига игрока. </summary>
		public League.League GetLeague()
		{
			return mLeague;
		}

		/// <summary> Текущий дивизион игрока. </summary>
		public int GetDivision()
		{
			return mDivision;
		}

		/// <summary> Возвращает награду за прошлый сезон. </summary>
		public LeagueRewardInfo GetReward()
		{
			return mReward;
		}

		/// <summary> Возвращает состояние сезона для игрока. </summary>
		public League.LeagueState GetState()
		{
			return mLeagueState;
		}

		/// <summary> Есть ли награда за прошлый сезон. </summary>
		public bool HasReward()
		{
			return mReward != null && mReward.HasReward();
		}

		/// <summary> Состоит ли игрок в лиге. </summary>
		public bool IsInLeague()
		{
			return mLeagueUpdateState != League.LeagueUpdateState.NONE;
		}

		/// <summary> Возвращает состав текущего сезона. </summary>
		public List<League.LeagueMember> GetMembers()
		{
			return mMembers;
		}

		/// <summary> Можно ли поднять сезон досрочно. </summary>
		public bool CanInstantUp()
		{
			return CommonParameters.GetLeaguesInfo().CanInstantUp(mLeague, mDivision, mPlayerInfo.PvpMarks);
		}

		/// <summary> Запросить награду. </summary>
		public InstanceErrors ClaimReward()
		{
			if (!HasReward())
			{
				return InstanceErrors.NoReward;
			}

			// The reached-league event fires before the request is sent. The local reward stays
			// Given until ClaimRewardResponse succeeds.
			EventManager.OnPlayerReachedLeague(mPlayerInfo, mLeague);
			mPlayerInfo.RequestManager.RequestLeagueReward(ClaimRewardResponse);
			return InstanceErrors.NoError;
		}

		/// <summary> Запросить досрочное поднятие в лиге если требуется. </summary>
		public InstanceErrors InstantUp()
		{
			if (!CanInstantUp())
			{
				return InstanceErrors.CantInstantUpLeague;
			}

			// Local league state is changed in OnInstantLeagueUp, not by the callback passed here.
			mPlayerInfo.RequestManager.InstantUpLeague(InstantUpLeagueResponse);
			return InstanceErrors.NoError;
		}

		/// <summary> Пришел ответ от сервера после запроса досрочного поднятия в лиге. </summary>
		public void OnInstantLeagueUp(JSONClass result)
		{
			string status = result["status"];
			if (string.Equals(status, "ok"))
			{
				JSONClass value = result["value"].AsObject;
				mGroupId = value["id"];
				// UpLeague runs first. It replaces mReward with a Taken reward, so the ClaimReward
				// below acts on that new object. ChangeMaxChestGotten then sees the promoted
				// league and division.
				this.UpLeague();
				DropChests.DropInfo dropInfo = null;
				if (value.ContainsKey("drop"))
				{
					GetReward().ClaimReward();
					dropInfo = new DropChests.DropInfo(value["drop"].AsObject);
					mPlayerInfo.GiveChestDrop(dropInfo);
				}

				this.ChangeMaxChestGotten(mLeague, mDivision);
				EventManager.OnPlayerReachedLeague(mPlayerInfo, mLeague);
				GUIEventManager.OnClaimLeagueRewardResponse(dropInfo);
			}
			else
			{
				// For any status other than ok, only the reason is logged and no state changes.
				string reason = result["reason"];
				Debug.LogErrorFormat("OnInstantLeagueUp: {0}", reason);
			}
		}

		private void ChangeMaxChestGotten(DorsaLor.League.League league, int division)
		{
			// This order matters because the division check compares against the old recorded
			// league. Example: the record is league 2, division 1, and the new place is league 3,
			// division 3. The check sees 2 < 3 and stores division 3, then the league becomes 3.
			// Checking the league first would compare 1 > 3 and keep division 1.
			if (ShouldChangeMaxChestGottenDivision(league, division))
			{
				mMaxChestGottenLeagueDivision = division;
			}

			if (ShouldChangeMaxChestGottenLeague(league))
			{
				this.mMaxChestGottenLeague = league;
			}
		}

		private bool ShouldChangeMaxChestGottenLeague(DorsaLor.League.League league)
		{
			return this.mMaxChestGottenLeague < league;
		}

		private bool ShouldChangeMaxChestGottenDivision(DorsaLor.League.League league, int division)
		{
			if (this.mMaxChestGottenLeague > league)
			{
				return false;
			}

			if (this.mMaxChestGottenLeague < league)
			{
				return true;
			}

			// Within the same league, the record moves only on a strictly smaller division number.
			return this.mMaxChestGottenLeagueDivision > division;
		}

		/// <summary>
		/// Returns true for a higher league value, or for the same league with a smaller division
		/// number. An equal league and division returns false.
		/// </summary>
		public bool ShouldGiveChestForInstantUp()
		{
			int claimedLeague = (int) this.mLeague;
			int claimedDivision = mDivision;

			int gottenLeague = (int) this.mMaxChestGottenLeague;
			int gottenLeagueDivision = mMaxChestGottenLeagueDivision;

			if (claimedLeague > gottenLeague)
			{
				return true;
			}
			else if (claimedLeague == gottenLeague)
			{
				return claimedDivision < gottenLeagueDivision;
			}
			else
			{
				return false;
			}
		}

		private void UpLeague()
		{
			// Example: division 2 becomes 1. From division 1 of league k, the player moves to
			// league k+1 at its largest division number.
			if (mDivision > 1)
			{
				mDivision -= 1;
			}
			else
			{
				mLeague = (League.League) ((int) mLeague + 1);
				mDivision = CommonParameters.GetLeaguesInfo().GetInfo(mLeague).GetDivisionsCount();
			}

			// The replacement reward is already Taken, so HasReward becomes false after a
			// promotion.
			mLeagueState = League.LeagueState.Promotion;
			mReward = new LeagueRewardInfo(LeagueRewardInfo.RewardState.Taken, 1);
		}

		/// <summary> Пришел ответ от сервера после запроса досрочного поднятия в лиге. </summary>
		public void InstantUpLeagueResponse(BaseRequest request)
		{
		}

		/// <summary> Пришел ответ от сервера после запроса получения награды прошлого сезона. </summary>
		public void ClaimRewardResponse(BaseRequest request)
		{
			// On failure nothing changes and the reward stays Given, so ClaimReward can be called
			// again.
			if (request.m_Status != RequestStatus.Success)
			{
				return;
			}

			GetReward().ClaimReward();
			DropChests.DropInfo drop = new DropChests.DropInfo(request.m_Responce["drop"].AsObject);
			mPlayerInfo.GiveChestDrop(drop);

			GUIEventManager.OnClaimLeagueRewardResponse(drop);
		}

		/// <summary> Запросить обновление мемберов/информации о лиге .</summary>
		public void UpdateMembers()
		{
			if (!IsInLeague())
			{
				return;
			}

			// A null callback is passed, so this call by itself applies nothing.
			mPlayerInfo.RequestManager.GetLeagueMembers(null);
		}

		/// <summary> Пришел ответ от сервера с мемберами лиги. </summary>
		public void OnMembersInfoLoaded(JSONArray members, JSONClass info = null)
		{
			ParseMembers(members);

			if (info != null)
			{
				UpdateLeagueInfo(info);
			}
		}

		/// <summary>
		/// Sorts by rating from highest to lowest. List.Sort is not stable, so equal ratings have
		/// no fixed order.
		/// </summary>
		private static Comparison<League.LeagueMember> s_LeagueMembersComparison = (x, y) => y.GetRating().CompareTo(x.GetRating());

		private void ParseMembers(JSONArray members)
		{
			// The list is replaced rather than cleared, so lists returned earlier by GetMembers
			// keep their old contents.
			mMembers = new List<League.LeagueMember>();

			for (int i = 0; i < members.Count; ++i)
			{
				JSONClass member = members[i].AsObject;
				if (member == null)
				{
					Debug.LogError("ParseMembers: member is null");
					continue;
				}

				// Entries lacking a name or rating are logged and skipped, so they receive no
				// position.
				if (!member.ContainsKey("name") || !member.ContainsKey("rating"))
				{
					Debug.LogError("ParseMembers: incorrect data => " + member);
					continue;
				}

				mMembers.Add(new League.LeagueMember(member));
			}

			mMembers.Sort(s_LeagueMembersComparison);

			int membersCount = mMembers.Count;
			// Positions are 1-based in sorted order. Example: ratings 50 and 80 give the 80 member
			// position 1.
			for (int i = 0; i < membersCount; ++i)
			{
				mMembers[i].SetPosition(i + 1);
			}
		}

		public JSONClass Serialize()
		{
			JSONClass league = new JSONClass();
			// State is always written. The other keys, the same five UpdateLeagueInfo requires,
			// are written only while in a league.
			league["state"] = mLeagueState.ToString();
			if (mLeagueUpdateState != League.LeagueUpdateState.NONE)
			{
				league["state"] = mLeagueState.ToString();
				league["updateState"] = mLeagueUpdateState.ToString();
				league["division"].AsInt = mDivision;
				league["name"] = mLeague.ToString();
				league["groupid"] = mGroupId;
				league["reward"] = mReward.Serialize();
				league["maxCGLeague"] = mMaxChestGottenLeague.ToString();
				league["maxCGLeagueD"].AsInt = mMaxChestGottenLeagueDivision;
				// Seasons are written only when a list exists, so data parsed without them
				// serializes without them.
				if (m_Seasons != null)
				{
					var seasons = new JSONArray();
					for (int i = 0; i < m_Seasons.Count; i++)
					{
						seasons[i] = m_Seasons[i].Serialize();
					}
					league["seasons"] = seasons;
				}
			}
			return league;
		}
	}
}
