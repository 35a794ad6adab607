using System.Collections.Generic;
using DorsaLor.Info;
using DorsaLor.Network;
using SimpleJSONExt;
using UnityEngine;
using Xunit;

/// <summary>
/// A game manager joined to a stand-in game server end that keeps every message the client sends.
/// </summary>
public class ProfileGame
{
	public GameManager m_Manager;
	public ServerEnd m_Server = new ServerEnd();
	// A hero not yet bound to a character answers to player id "Test" (GamePlayer's default).
	public const string c_Player = "Test";
	public const string c_Char = "Test_*_c1";

	/// <summary>Builds the local player's profile from the given profile JSON.</summary>
	public ProfileGame(string playerJson = "{}")
	{
		// Kept inactive, so it doesn't become the scene's GameManager that other tests see.
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		m_Manager = scene.AddComponent<GameManager>();
		m_Manager.m_UnnyNet = m_Server;
		m_Manager.m_MyCharacterId = c_Char;
		m_Manager.m_MyPlayerId = c_Player;
		m_Manager.m_BuildingManager = new GameObject("Buildings").AddComponent<BuildingManager>();
		m_Manager.m_RequestManager = new RequestManager(m_Manager, c_Char);
		m_Manager.m_ServerMessagesManager = new ServerMessagesManager(m_Manager);
		JSONClass json = (JSONClass)JSONNode.Parse(playerJson);
		json["player_id"] = c_Player;
		json["private"]["chat"] = new JSONClass();
		if (!json.ContainsKey("World_Rating"))
			json["World_Rating"] = new JSONClass();
		json["characters"][0]["id"] = c_Char;
		// The admin parameters are not loaded here: the profile is read as in a dungeon, where
		// energy is left as the server sent it.
		m_Manager.m_GameType = GameManager.GameType.Dungeon;
		m_Manager.m_LandLord = m_Manager.UpdatePlayerInfo(json);
		m_Manager.m_GameType = GameManager.GameType.Planet;
	}

	/// <summary>Pumps the request queue once and gives the request that went to the server.</summary>
	public JSONClass Sent()
	{
		return m_Server.Sent(m_Manager);
	}

	public void Reply(JSONClass sent, string fields = "{}")
	{
		ServerEnd.Reply(m_Manager, sent, (JSONClass)JSONNode.Parse(fields));
	}

	public void Push(string json)
	{
		ServerEnd.Push(m_Manager, (JSONClass)JSONNode.Parse(json));
	}
}

/// <summary>A team screen that keeps what the team service tells it.</summary>
public class TeamScreen : FENNOVO.IAssembleTeamClient
{
	public List<string> m_Heard = new List<string>();
	public void OnClearMemberSlot(FENNOVO.AssembleTeamSlot slot) { m_Heard.Add("clear " + slot.m_Slot); }
	public void OnMemberWait(FENNOVO.AssembleTeamSlot slot, string playerId) { m_Heard.Add("wait " + playerId); }
	public void OnMemberAccepted(FENNOVO.AssembleTeamSlot slot, string playerId, FENNOVO.TeamMemberData data) { m_Heard.Add("accepted " + playerId); }
	public void OnPartyDisbanded() { }
	public void OnPartyChangeSize(int count) { }
	public void OnSpectratorCountChange(int count) { }
	public void OnEnterQueue() { m_Heard.Add("queue"); }
	public void OnPreareToForceQueue(bool value) { }
	public void OnForceQueueCountdown(int seconds) { }
}

public class BattleTests
{
	[Fact]
	public void WalkingModeOpensTheExploreWindowAndBuildingModeEndsIt()
	{
		ProfileGame game = new ProfileGame();
		// The planet's camera, driven by the building input; the hero's input is off until walking.
		new GameObject("Camera").AddComponent<CameraTracker>();
		InputControllerBuildings planetInput = new GameObject("PlanetInput").AddComponent<InputControllerBuildings>();
		EngineHost.RunFrame();
		GamePlayer me = new GameObject("Me").AddComponent<GamePlayer>();
		me.m_MyGameManager = game.m_Manager;
		me.m_InputController = me.gameObject.AddComponent<InputController>();
		me.m_InputController.enabled = false;
		game.m_Manager.m_MyPlayer = me;
		FENNOVO.GUIManager gui = new GameObject("GUI").AddComponent<FENNOVO.GUIManager>();
		try
		{
			game.m_Manager.SwitchToWalkingMode(true, true);
		}
		finally
		{
			FENNOVO.GUIManager.m_Instance = null;
		}
		Assert.True(game.m_Manager.IsPlanetWalking());
		Assert.True(me.CanControl());
		Assert.False(planetInput.enabled);
		game.m_Manager.SwitchToBuildingPlanet();
		Assert.True(game.m_Manager.IsPlanetBuilding());
		Assert.False(me.m_InputController.enabled);
		Assert.True(planetInput.enabled);
	}

	[Fact]
	public void ArenaQueueRequestThenCancelAndTheServerCancelPush()
	{
		ProfileGame game = new ProfileGame();
		// The team service reaches the portal through the scene's GameManager.
		game.m_Manager.gameObject.SetActive(true);
		GamePlayer me = new GameObject("Me").AddComponent<GamePlayer>();
		me.m_MyGameManager = game.m_Manager;
		game.m_Manager.m_MyPlayer = me;
		BuildingArenaPortal portal = new GameObject("Portal").AddComponent<BuildingArenaPortal>();
		portal.m_MyGameManager = game.m_Manager;
		game.m_Manager.m_BuildingManager.m_ArenaPortal = portal;
		RequestManager requests = game.m_Manager.m_RequestManager;
		TeamScreen screen = new TeamScreen();
		FENNOVO.AssembleTeamService.Instance.Subscribe(screen);
		try
		{
			FENNOVO.AssembleTeamService.Instance.JoinQueue("RandomArena");
			JSONClass ask = game.Sent();
			Assert.Equal("DorsaLor.Network.Request.ArenaDungeon.AskForArenaRequest", (string)ask["type"]);
			Assert.Equal(ProfileGame.c_Char, (string)ask["charId"]);
			game.Reply(ask);
			Assert.True(requests.IsInQueue());
			// Already queued: nothing goes out, and the screens are not told of a queue.
			FENNOVO.AssembleTeamService.Instance.JoinQueue("RandomArena");
			Assert.Equal(new List<string> { "queue" }, screen.m_Heard);
		}
		finally
		{
			FENNOVO.AssembleTeamService.Instance.Unsubscribe(screen);
		}

		portal.CancelArena();
		Assert.True(requests.CanAddToQueue());
		JSONClass cancel = game.Sent();
		Assert.EndsWith("CancelSceneRequest", (string)cancel["type"]);

		requests.PutInQueue(RequestManager.QueueType.Arena);
		game.Push("{\"type\": \"ACnld\"}");
		Assert.True(requests.CanAddToQueue());

		// The matched arena failed to start, then one is ready: pre-arena hears both.
		string failed = null;
		JSONClass ready = null;
		GUIEventManager.m_OnArenaSceneCreateFailClbck += reason => failed = reason;
		GUIEventManager.m_OnArenaSceneIsReadyClbck += json => ready = json;
		game.Push("{\"type\": \"CrnfFl\", \"data\": {\"reason\": \"no_room\"}}");
		Assert.Equal("no_room", failed);
		// The game's network takes the player there; left asleep, so it is no later test's net.
		GameObject network = new GameObject("Network");
		network.SetActive(false);
		BaseNetwork.m_Instance = network.AddComponent<BaseNetwork>();
		game.Push("{\"type\": \"ARdy\", \"name\": \"Arena_1\", \"ip\": \"127.0.0.1\", \"port\": 1, \"wport\": 2, \"pas\": \"x\", \"chars\": []}");
		Assert.Equal("Arena_1", (string)ready["name"]);
		Assert.True(requests.IsOnArena());
		// The arena's level is not loaded here: the next level is the planet again.
		SceneLoader.m_LoadingLevelName = SceneLoader.Planet_Scene;
		PrefabsBuffer.NewMapWasLoaded();
	}

	[Fact]
	public void PartyInviteGoesOutAndThePartyPushesBuildAndEndThePartyOnTheClient()
	{
		ProfileGame game = new ProfileGame();
		PartyInfo party = game.m_Manager.m_LandLord.GetPartyInfo();

		game.m_Manager.InviteToParty("p2");
		JSONClass invite = game.Sent();
		Assert.EndsWith("InviteToPartyRequest", (string)invite["type"]);
		Assert.Equal("p2", (string)invite["player_id"]);
		Assert.Equal(ProfileGame.c_Char, (string)invite["charId"]);
		game.Reply(invite);

		game.Push("{\"type\": \"PInv\", \"party\": {\"created\": true, \"id\": \"p2\", \"name\": \"two\", \"party\": {\"id\": \"party1\", \"creator\": \"Test\", \"members\": []}}}");
		Assert.Equal("party1", party.GetPartyId());
		Assert.Equal(1, party.GetPartyMembersCount());
		game.Push("{\"type\": \"PInfo\", \"party\": {\"status\": \"error\", \"reason\": \"no_party\"}}");
		Assert.Equal(0, party.GetPartyMembersCount());

		OnPartyInvitedEventArgs invited = null;
		GUIEventManager.AddPartyInviteListener(args => invited = args);
		game.Push("{\"type\": \"PInvd\", \"party\": {\"id\": \"Test\", \"partyId\": \"party2\", \"inviterId\": \"p3\"}}");
		invited.Accept();
		JSONClass accept = game.Sent();
		Assert.EndsWith("AcceptPartyInviteRequest", (string)accept["type"]);
		game.Reply(accept);

		// A custom match of the player's own, with members (their badges from the shipped shop
		// list): pre-arena hears it start, change and an invite refused; the team screens wait for
		// an invitee until it accepts. The team service finds the party by the scene's GameManager.
		ShopParameters.InitShop((JSONClass)JSONNode.Parse(System.IO.File.ReadAllText(ServerEnd.DataFile("dictionary/release/shops/shops_v1.json"))));
		game.m_Manager.gameObject.SetActive(true);
		bool started = false, changed = false;
		string refused = null;
		GUIEventManager.m_OnCustomMatchStarted += () => started = true;
		GUIEventManager.m_OnCustomMatchChangedInfo += () => changed = true;
		GUIEventManager.AddPartyRejectListener(args => refused = args.PlayerId);
		game.Push("{\"type\": \"CMC\", \"party\": {\"id\": \"cm1\", \"creator\": \"Test\", \"type\": \"CustomMatch\", \"scene\": \"Arena_1\", \"members\": [{\"id\": \"Test\", \"name\": \"me\", \"instanceid\": \"i1\"}]}}");
		Assert.True(started && party.IsInCustomMatch());
		FENNOVO.AssembleTeamService service = FENNOVO.AssembleTeamService.Instance;
		TeamScreen screen = new TeamScreen();
		service.Subscribe(screen);
		try
		{
			// Invited into the third place while the second is free: it waits there until it
			// accepts, then takes its place in the party's order and the third is free again.
			service.InvitePlayer(new FENNOVO.AssembleTeamSlot(FENNOVO.AssemblingTeam.Player, 2), "p2");
			game.Reply(game.Sent());
			game.Push("{\"type\": \"PInv\", \"party\": {\"id\": \"p2\", \"name\": \"two\"}}");
			service.Handle();
			Assert.Equal(new List<string> { "wait p2", "accepted Test" }, screen.m_Heard);
			game.Push("{\"type\": \"PAcptd\", \"party\": {\"id\": \"p2\", \"name\": \"two\", \"instanceid\": \"i2\"}}");
			service.Handle();
			Assert.Equal(new List<string> { "wait p2", "accepted Test", "clear 2", "accepted p2" }, screen.m_Heard);
		}
		finally
		{
			service.Unsubscribe(screen);
		}
		game.Push("{\"type\": \"PDeclnd\", \"party\": {\"id\": \"p3\", \"partyId\": \"cm1\"}}");
		Assert.Equal("p3", refused);
		game.Push("{\"type\": \"CMCI\", \"party\": {\"info\": {\"scene\": \"Arena_2\"}}}");
		Assert.True(changed);
		Assert.Equal("Arena_2", party.GetArenaName());
		// A change the server refuses: the arena screen hears its reason (a failed request reports
		// the address of the game's net view).
		string failed = null;
		UnityEngine.Events.UnityAction<string> refusedChange = reason => failed = reason;
		GUIEventManager.m_OnCustomMatchChangedInfoFailed += refusedChange;
		UnnyNet.m_UnnyInstance = game.m_Server;
		try
		{
			game.m_Manager.ChangeCustomMatchInfo("Arena_3");
			game.Reply(game.Sent(), "{\"status\": \"error\", \"reason\": \"not_creator\"}");
			Assert.Equal("not_creator", failed);
		}
		finally
		{
			GUIEventManager.m_OnCustomMatchChangedInfoFailed -= refusedChange;
			UnnyNet.m_UnnyInstance = null;
		}

		// On the match's arena the player's information says it watches: it is a spectator there.
		game.m_Manager.m_GameType = GameManager.GameType.ArenaInProgress;
		ServerEnd.Receive(game.m_Manager, GameManager.UnnyMessages.ServerInformation, (JSONClass)JSONNode.Parse("{\"player\": {\"player_id\": \"Test\", \"spectator\": 1}, \"players\": []}"));
		Assert.NotNull(game.m_Manager.m_Spectator);
	}

	[Fact]
	public void PlanetAttackCutsTheOwnShieldAndLandsOnlyOncePerTarget()
	{
		long now = ServerTime.GetServerTime();
		ProfileGame game = new ProfileGame("{\"World_Rating\": {\"shieldEnd\": " + (now + 3600) + "}}");
		// Resource requests read the scene's GameManager; the attack's timer is its arena manager's.
		ArenaManager arena = game.m_Manager.gameObject.AddComponent<ArenaManager>();
		game.m_Manager.gameObject.SetActive(true);
		try
		{
			RequestManager requests = game.m_Manager.m_RequestManager;
			requests.AskForPlanetToAttack(ProfileGame.c_Char);
			JSONClass ask = game.Sent();
			Assert.EndsWith("AskForPlanetAttackRequest", (string)ask["type"]);
			Assert.True(game.m_Manager.m_LandLord.GetShieldEndTime() > now);
			game.Reply(ask);
			Assert.True(game.m_Manager.m_LandLord.GetShieldEndTime() <= ServerTime.GetServerTime());

			// At the target: its information names it and its rating; once its planet, the
			// statistics and its defender are loaded, landing or cancelling is open.
			if (GameHelper.m_Instance == null)
				new GameObject("Network").AddComponent<GameHelper>().enabled = false;
			CommonParameters.PrepareParameters((JSONClass)JSONNode.Parse(System.IO.File.ReadAllText(ServerEnd.DataFile("dictionary/release/adminparams/adminparams_v1.json"))));
			PrefabManager.InitFirstPrefabs();
			game.m_Manager.m_BuildingManager.m_MyGameManager = game.m_Manager;
			// The managers here are set by hand: the arena manager is prepared as InitManagers does.
			game.m_Manager.m_EventManager = new LocalEventManager();
			arena.PrepareArena(game.m_Manager);
			game.m_Manager.m_GameType = GameManager.GameType.PlanetAttack;
			ServerEnd.Receive(game.m_Manager, GameManager.UnnyMessages.ServerInformation, (JSONClass)JSONNode.Parse("{\"player\": {\"player_id\": \"Test\", \"private\": {\"chat\": {}}, \"target_name\": \"Bob\", \"TWorld_Rating\": {\"R\": 1200}}, \"players\": [\"d_*_c1\"]}"));
			game.Reply(game.Sent(), "{\"planet\": {\"PlanetSkins\": {\"current\": \"ice\"}}}");
			game.Reply(game.Sent(), "{\"statistics\": {}}");
			game.Reply(game.Sent(), "{\"character\": {\"player_id\": \"d\", \"private\": {\"chat\": {}}}}");
			PAttackInfo target = game.m_Manager.m_BuildingManager.m_AttackInfo;
			Assert.Equal("Bob", target.m_TargetDisplayableName);
			Assert.Equal(1200, target.m_TargetRating.m_R);
			Assert.True(requests.CanLandOrCancel());

			requests.LandAtPosition(7, null);
			requests.LandAtPosition(8, null);
			JSONClass land = game.Sent();
			Assert.Equal(7, land["key"].AsInt);
			game.Reply(land);
			requests.UpdateRequests();
			// The ask, the target's three loads and one landing.
			Assert.Equal(5, game.m_Server.m_Requests.Count);

			game.m_Manager.LeavePlanetRequest();
			Assert.EndsWith("LeavePlanetAttackRequest", (string)game.Sent()["type"]);
		}
		finally
		{
			Object.DestroyImmediate(game.m_Manager.gameObject);
		}
	}

	[Fact]
	public void RevengeNeedsEnergyAndGoesOutWithTheHistoryOfTheAttack()
	{
		ProfileGame game = new ProfileGame("{\"private\": {\"energy\": {\"value\": 0}}}");
		Assert.Equal(InstanceErrors.NotEnoughEnergy, game.m_Manager.AskForRevenge(ProfileGame.c_Char, "p2", "h1", null));
		game.m_Manager.m_RequestManager.UpdateRequests();
		Assert.Empty(game.m_Server.m_Requests);

		game.m_Manager.m_RequestManager.AskForRevenge(ProfileGame.c_Char, "p2", "h1");
		JSONClass revenge = game.Sent();
		Assert.Equal("p2", (string)revenge["target"]);
		Assert.Equal("h1", (string)revenge["historyId"]);

		JSONNode history = null;
		GUIEventManager.m_OnPlanetAttackHistoryClbck += json => history = json;
		game.Push("{\"type\": \"PAH\", \"attacks\": []}");
		Assert.NotNull(history);
	}

	[Fact]
	public void PickingUpAnItemAsksTheServerForIt()
	{
		ProfileGame game = new ProfileGame();
		BaseRequest answered = null;
		game.m_Manager.m_RequestManager.PickUpItemRequest(12, request => answered = request);
		JSONClass pick = game.Sent();
		Assert.Equal(12, pick["item"].AsInt);
		game.Reply(pick, "{\"status\": \"error\"}");
		Assert.Equal(RequestStatus.Failed, answered.m_Status);

		// The battle's scene (its GameManager awake) goes: the emoji panels hear it, to reset their
		// cooldowns.
		bool gone = false;
		GUIEventManager.AddGameManagerDestroyListener(() => gone = true);
		game.m_Manager.gameObject.SetActive(true);
		Object.DestroyImmediate(game.m_Manager.gameObject);
		Assert.True(gone);
	}

	[Fact]
	public void BattleRoyaleFromTheArenaInfoAttachesThePlagueZoneHandlersAndAnotherModeLeavesNoneBehind()
	{
		string level = SceneLoader.m_LoadingLevelName;
		ArenasInfo.PrepareArenas((JSONClass)JSONNode.Parse("{\"Arena_BR\": {\"arena_mode\": \"BattleRoyale\"}, \"Arena_FFA\": {\"arena_mode\": \"FreeForAll\"}}"));
		try
		{
			foreach (string name in new[] { "Arena_BR", "Arena_FFA" })
			{
				SceneLoader.m_LoadingLevelName = name;
				GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
				ArenaManager arena = manager.gameObject.AddComponent<ArenaManager>();
				// The inspector's mode is the other one.
				arena.m_ArenaMode = name == "Arena_BR" ? ArenaMode.FreeForAll : ArenaMode.BattleRoyale;
				LocalEventManager events = manager.m_EventManager = new LocalEventManager();
				arena.PrepareArena(manager);
				Assert.Equal(name == "Arena_BR", events.m_OnAddInfectedPlagueZone != null && events.m_OnAddInProgressPlagueZone != null);
				Object.DestroyImmediate(manager.gameObject);
				Assert.Null(events.m_OnAddInfectedPlagueZone);
				Assert.Null(events.m_OnAddInProgressPlagueZone);
			}
		}
		finally
		{
			SceneLoader.m_LoadingLevelName = level;
			ArenasInfo.PrepareArenas(null);
		}
	}

	[Fact]
	public void ForceFieldOfAGroupWithAnEmptyTowerSlotFollowsItsTowers()
	{
		GameObject field = new GameObject("Field");
		ArenaBaseController controller = new ArenaBaseController();
		controller.m_Groups = new[] { new ArenaBaseController.ObjectGroup { m_Towers = new ArenaBaseTower[1], m_ForceField = field } };
		List<string> sent = new List<string>();
		controller.ApplyMobTag(BaseObject.MobTag.Team1, (group, active) => sent.Add(group + " " + active), null);
		controller.FixedUpdateObject(0.02f, BaseObject.MobTag.Team1, true);
		controller.UpdateFields();
		Assert.False(field.activeSelf);
		Assert.Equal(new List<string> { "0 False" }, sent);
	}

	// A planet battle of an hour ago shows its age on its history row.
	[Fact]
	public void PlanetBattleRowShowsHowLongAgoItWas()
	{
		ProfileGame game = new ProfileGame();
		FENNOVO.GUIManager.m_MyGameManager = game.m_Manager;
		try
		{
			// The row's prefab: its button and background on the row, a widget for every field.
			GameObject row = new GameObject("Row");
			row.SetActive(false);
			row.AddComponent<UnityEngine.UI.Image>();
			row.AddComponent<UnityEngine.UI.Button>();
			FENNOVO.BattleInfo info = row.AddComponent<FENNOVO.BattleInfo>();
			foreach (System.Reflection.FieldInfo field in typeof(FENNOVO.BattleInfo).GetFields())
			{
				if (field.FieldType == typeof(GameObject))
					field.SetValue(info, new GameObject(field.Name));
				else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType != typeof(RectTransform))
					field.SetValue(info, new GameObject(field.Name).AddComponent(field.FieldType));
			}
			info.m_Stars = new UnityEngine.UI.Image[0];
			row.SetActive(true);
			string teams = "[{\"" + ProfileGame.c_Player + "\": {}}, {\"p2\": {\"name\": \"Bo\", \"World_Rating\": {\"R\": 1500}}}]";
			long time = ServerTime.GetServerTime() - 3600;
			info.SetBattleInfo(new FENNOVO.BattleHistory.PlanetStory((JSONClass)JSONNode.Parse("{\"id\": \"h1\", \"stars\": 3, \"time\": " + time + ", \"teams\": " + teams + "}")), 0, true);
			Assert.Equal(LocalizationManager.GetTimeLocalization(3600) + " " + LocalizationManager.c_Ago, info.m_PlanetTime.text);
		}
		finally
		{
			FENNOVO.GUIManager.m_MyGameManager = null;
		}
	}

	// The battle manager opened on the arena history goes to the arena history's tab.
	[Fact]
	public void BattleManagerOpensTheTabOfTheHistoryAskedFor()
	{
		new GameObject("GUI").AddComponent<FENNOVO.GUIManager>();
		GameObject tabs = new GameObject("Tabs");
		tabs.SetActive(false);
		FENNOVO.BattleBookmarkManager manager = tabs.AddComponent<FENNOVO.BattleBookmarkManager>();
		manager.m_Bookmarks = new List<UnityEngine.UI.Bookmark>();
		foreach (FENNOVO.GUICanvasWindow.WindowType type in new[] { FENNOVO.GUICanvasWindow.WindowType.BattlePlanetHistory, FENNOVO.GUICanvasWindow.WindowType.BattleArenaHistory })
		{
			UnityEngine.UI.Bookmark tab = new GameObject("Tab").AddComponent<UnityEngine.UI.Bookmark>();
			tab.m_Window = new GameObject("Page").AddComponent<FENNOVO.GUICanvasPage>();
			tab.m_Window.m_WType = type;
			manager.m_Bookmarks.Add(tab);
		}
		tabs.SetActive(true);
		EngineHost.RunFrame();
		manager.Enable(FENNOVO.GUICanvasWindow.WindowType.BattleArenaHistory);
		EngineHost.RunFrame();
		Assert.Equal(1, manager.LastKey);
		Assert.True(manager.m_Bookmarks[1].isOn);
	}
}
