/*
 * These tests cover quests, scroll tasks, achievements, statistics, league and ratings, each on a
 * ProfileGame that pairs a game manager loaded from profile JSON with a test server. Sent returns
 * a request the manager sent, Reply answers it, and Push delivers a server message by its type
 * code. Most tests first check that a call is refused locally, then the request it sends, then the
 * state after the reply or push. Static config such as quests, achievements and chests is prepared
 * inside each test.
 */
using DorsaLor.Info;
using DorsaLor.Network.Redis;
using SimpleJSONExt;
using UnityEngine;
using Xunit;
using ScrollTaskGroup = DorsaLor.Quests.Info.ScrollTask.ScrollTaskGroup;

public class ProgressTests
{
	[Fact]
	public void QuestCompletedByTheServerCanThenBeClaimed()
	{
		QuestsManager.PrepareQuests((JSONClass)JSONNode.Parse("{\"NewQuests\": {\"501\": {\"params\": {\"questtype\": \"Regular\"}}}, \"ScrollTaskGroups\": {}, \"ScrollTasks\": {}}"));
		// qs 0 loads the quest as active but not complete, so the claim just below is refused.
		ProfileGame game = new ProfileGame("{\"quests\": {\"active\": [{\"id\": 501, \"qs\": 0}], \"completed\": []}}");
		PlayerInfo me = game.m_Manager.m_LandLord;
		Assert.True(me.LoadQuests());
		Assert.Equal(InstanceErrors.QuestIsntComplete, me.PlayerQuests.ClaimReward(501));

		// The request only asks the server; the quest turns complete on the QCom push, not on the
		// reply.
		game.m_Manager.RequestQuestToComplete(501);
		JSONClass complete = game.Sent();
		Assert.EndsWith("QuestCompleteRequest", (string)complete["type"]);
		Assert.Equal(501, complete["q_id"].AsInt);
		game.Reply(complete);

		game.Push("{\"type\": \"QCom\", \"q_id\": 501}");
		Assert.True(me.PlayerQuests.GetActiveQuestById(501).IsInCompleteStatus());
		Assert.Equal(InstanceErrors.NoError, me.PlayerQuests.ClaimReward(501));
		JSONClass claim = game.Sent();
		Assert.EndsWith("QuestRewardRequest", (string)claim["type"]);
		game.Reply(claim);
		// Once the claim is answered the quest leaves the active list.
		Assert.Null(me.PlayerQuests.GetActiveQuestById(501));
	}

	[Fact]
	public void AQuestTheServerListsAsCompleteButUnclaimedIsLoadedAndCanBeClaimed()
	{
		QuestsManager.PrepareQuests((JSONClass)JSONNode.Parse("{\"NewQuests\": {\"501\": {\"params\": {\"questtype\": \"Regular\"}}}, \"ScrollTaskGroups\": {}, \"ScrollTasks\": {}}"));
		// qs 1 loads the quest as already complete, so it can be claimed without any QCom push.
		ProfileGame game = new ProfileGame("{\"quests\": {\"active\": [{\"id\": 501, \"qs\": 1}], \"completed\": []}}");
		PlayerInfo me = game.m_Manager.m_LandLord;
		Assert.True(me.LoadQuests());
		Assert.Equal(InstanceErrors.NoError, me.PlayerQuests.ClaimReward(501));
		Assert.EndsWith("QuestRewardRequest", (string)game.Sent()["type"]);
	}

	[Fact]
	public void DailyTasksAreRefreshedByTheServerAndAMissingTaskCantBeReset()
	{
		ProfileGame game = new ProfileGame("{\"quests\": {}}");
		PlayerInfo me = game.m_Manager.m_LandLord;
		me.LoadQuests();
		// An empty quests profile has no Small group to reset.
		Assert.Equal(InstanceErrors.NoSuchTaskGroup, me.PlayerQuests.ResetTask(ScrollTaskGroup.Small));

		game.m_Manager.m_RequestManager.UpdateScrollTasks(me.CurChar);
		JSONClass update = game.Sent();
		Assert.EndsWith("UpdateScrollTasksRequest", (string)update["type"]);
		Assert.Equal(ProfileGame.c_Char, (string)update["charId"]);

		bool refreshed = false;
		GUIEventManager.m_OnScrollTasksRefreshedClbck += () => refreshed = true;
		// The STR push raises the refreshed event even when its quest list is empty.
		game.Push("{\"type\": \"STR\", \"quests\": []}");
		Assert.True(refreshed);
	}

	[Fact]
	public void OnlyACompletedUnclaimedAchievementIsClaimedAndTheRewardCountsInItsGroup()
	{
		// Group 1 lists achievements 7 and 8 as children, and each child has its own type and s
		// value.
		AchievementManager.PrepareAchievements((JSONClass)JSONNode.Parse("{\"1\": {\"params\": {\"atype\": \"CollectGold\", \"childs\": [7, 8]}}, \"7\": {\"params\": {\"atype\": \"KillMobs\", \"s\": 5}}, \"8\": {\"params\": {\"atype\": \"KillMobs\", \"s\": 5}}}"));
		// Both children have t 1; 8 also has s 1, and the test treats that as already claimed. Id
		// 9 is unknown, so both calls fail.
		ProfileGame game = new ProfileGame("{\"achievements\": {\"7\": {\"t\": 1}, \"8\": {\"t\": 1, \"s\": 1}}}");
		PlayerAchievements achievements = game.m_Manager.m_LandLord.PlayerAchievements;
		Assert.False(achievements.ClaimReward(9));
		Assert.False(achievements.ClaimReward(8));

		Assert.True(achievements.ClaimReward(7));
		JSONClass claim = game.Sent();
		Assert.EndsWith("ClaimRewardRequest", (string)claim["type"]);
		Assert.Equal(7, claim["a_id"].AsInt);
		game.Reply(claim);
		Assert.True(achievements.IsRewardReceived(7));
		int complete, total, claimed;
		achievements.GetAchievementsForGroup(1, out complete, out total, out claimed);
		// After 7 is claimed, both children are complete and claimed out of two, giving 2, 2, 2.
		Assert.Equal(new[] { 2, 2, 2 }, new[] { complete, total, claimed });
		achievements.AskForAchievementComplete(1);
		Assert.Equal("DorsaLor.Network.Request.Achievement.AchievementRequest", (string)game.Sent()["type"]);
	}

	[Fact]
	public void DestroyedTowersCountForTheBuildingAchievements()
	{
		PlayerStatistics statistics = new ProfileGame("{\"statistics\": {}}").m_Manager.m_LandLord.PlayerStatistics;
		GameObject tower = new GameObject("Tower");
		tower.SetActive(false);
		BuildingBase building = tower.AddComponent<BuildingBase>();
		building.m_BuildingType = BuildingType.Tower;
		// A tower counts both under its own type and in the defence buildings total.
		statistics.AddBuildingDestruction(building);
		Assert.Equal(1, statistics.GetDestroyedBuildings(BuildingType.Tower));
		Assert.Equal(1, statistics.GetDestroyedDefenceBuildings());
	}

	[Fact]
	public void NoSeasonRewardIsNotClaimedAndLeagueMembersArriveByPush()
	{
		ProfileGame game = new ProfileGame();
		PlayerLeagueInfo league = game.m_Manager.m_LandLord.GetLeagueInfo();
		// With no season reward, the claim is refused before any request is made, as the empty
		// server queue shows.
		Assert.Equal(InstanceErrors.NoReward, league.ClaimReward());
		game.m_Manager.m_RequestManager.UpdateRequests();
		Assert.Empty(game.m_Server.m_Requests);

		game.m_Manager.m_RequestManager.GetLeagueMembers(null);
		Assert.EndsWith("GetLeagueMembersRequest", (string)game.Sent()["type"]);
		// Members stay null until the push arrives. Its only entry has no rating, so the list
		// becomes empty rather than null.
		Assert.Null(league.GetMembers());
		game.Push("{\"type\": \"LMInfo\", \"chars\": [{\"name\": \"no rating\"}]}");
		Assert.Empty(league.GetMembers());
	}

	[Fact]
	public void PlayerRatingsAreAskedAtMostOnceInTheThrottleAndTheTopListIsKept()
	{
		ProfileGame game = new ProfileGame();
		FENNOVO.GUIManager.m_MyGameManager = game.m_Manager;
		try
		{
			FENNOVO.RatingHistory ratings = new FENNOVO.RatingHistory();
			// A Players refresh first asks for the top list and, after that reply, for the ratings
			// around the player.
			ratings.SendRequest(FENNOVO.RatingHistory.RatingType.Players);
			JSONClass top = game.Sent();
			Assert.EndsWith("GetTopPlayersRequest", (string)top["type"]);
			game.Reply(top);
			JSONClass around = game.Sent();
			Assert.EndsWith("GetRatingsRequest", (string)around["type"]);
			game.Reply(around);
			// A second refresh inside the throttle window sends nothing, so the server still holds
			// two requests.
			ratings.SendRequest(FENNOVO.RatingHistory.RatingType.Players);
			game.m_Manager.m_RequestManager.UpdateRequests();
			Assert.Equal(2, game.m_Server.m_Requests.Count);

			game.Push("{\"type\": \"TopP\", \"status\": \"ok\", \"value\": {\"chars\": [{\"name\": \"best\"}]}}");
			game.Push("{\"type\": \"TopP\", \"status\": \"error\"}");
			// The error push does not replace the list kept from the ok push, so exactly one entry
			// remains.
			Assert.Single(ratings.GiveHistory(FENNOVO.RatingHistory.RatingType.Players, true));
		}
		finally
		{
			FENNOVO.GUIManager.m_MyGameManager = null;
		}
	}

	[Fact]
	public void AGuildTopPageAsksForTheGivenRating()
	{
		JSONClass page = new DorsaLor.Network.Request.Planet.GetTopGuildsRequest(RedisApi.RatingType.Pve, 10, 20, null).m_Request;
		Assert.Equal((int)RedisApi.RatingType.Pve, page["rating"].AsInt);
		// The third constructor argument, 20, is sent as the offset.
		Assert.Equal(20, page["offset"].AsInt);
	}

	[Fact]
	public void AChestIsBoughtOnlyWithEnoughCrystalsWhichAreTakenBeforeTheServerAnswers()
	{
		DropChests.Initialize((JSONClass)JSONNode.Parse("{\"levels\": [{\"text\": \"Chest_2\", \"params\": {\"price\": {\"Crystals\": 100}}}]}"));
		ProfileGame game = new ProfileGame("{\"private\": {\"Crystals\": 50}}");
		GamePlayer me = new GameObject("Me").AddComponent<GamePlayer>();
		me.m_MyGameManager = game.m_Manager;
		PlayerInfo info = game.m_Manager.m_LandLord;
		// 50 crystals are short of the chest's 100, so the purchase is refused and nothing reaches
		// the server.
		Assert.NotEqual(InstanceErrors.NoError, me.BuyChest(2));
		game.m_Manager.m_RequestManager.UpdateRequests();
		Assert.Empty(game.m_Server.m_Requests);

		info.Crystals = 150;
		Assert.Equal(InstanceErrors.NoError, me.BuyChest(2));
		// The price is taken at once, before any reply: 150 minus 100 leaves 50.
		Assert.Equal(50, info.Crystals);
		JSONClass buy = game.Sent();
		Assert.EndsWith("BuyChestRequest", (string)buy["type"]);
		Assert.Equal(ProfileGame.c_Char, (string)buy["charId"]);
		Assert.Equal(2, buy["number"].AsInt);
		// Clears the chest config so later tests don't see this chest.
		DropChests.Initialize(null);
	}
}
