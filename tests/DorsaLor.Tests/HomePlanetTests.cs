using System.Collections.Generic;
using DorsaLor.Info;
using DorsaLor.Network;
using SimpleJSONExt;
using UnityEngine;
using Xunit;

public class HomePlanetTests
{
	/// <summary>
	/// A home-planet GameManager signed in as player "5" with the given profile, its requests
	/// going to a ServerEnd.
	/// </summary>
	private sealed class Planet : System.IDisposable
	{
		public readonly GameManager m_Manager;
		public readonly ServerEnd m_Server = new ServerEnd();

		public Planet(string characters = "[]", int crystals = 0, string ltalents = "[]", bool editable = false)
		{
			// The admin parameters list, as the admin CDN serves it, read by the game's helper (here
			// one that fetches nothing).
			if (GameHelper.m_Instance == null)
				new GameObject("Network").AddComponent<GameHelper>().enabled = false;
			// As while checking for updates: the asset versions list is not fetched here.
			bool checking = GameHelper.m_Instance.m_CheckingUpdates;
			GameHelper.m_Instance.m_CheckingUpdates = true;
			CommonParameters.PrepareParameters(List("adminparams/adminparams_v1.json"));
			GameHelper.m_Instance.m_CheckingUpdates = checking;
			PrefabManager.InitFirstPrefabs();
			m_Manager = new GameObject("GameManager").AddComponent<GameManager>();
			// The planet scene's surface: the physics with its hex grid.
			GameObject surface = new GameObject("Planet");
			surface.transform.SetParent(m_Manager.transform, false);
			surface.AddComponent<MeshFilter>();
			// Editable, as on the landlord's own planet, whose GameManager also has the arena manager
			// (the walls are kept per team).
			(editable ? surface.AddComponent<HexGridEditable>() : surface.AddComponent<HexGridSphereWithSkirts>()).m_Depth = 2;
			if (editable)
				m_Manager.gameObject.AddComponent<ArenaManager>();
			m_Manager.gameObject.AddComponent<PhysicsManager>();
			EngineHost.RunFrame();
			m_Manager.m_UnnyNet = m_Server;
			m_Manager.InitManagers();
			m_Manager.m_RequestManager.m_LandLord = "5_*_1";
			m_Manager.m_LandLord = m_Manager.UpdatePlayerInfo((JSONClass)JSONNode.Parse(
				"{\"player_id\":\"5\",\"l\":1,\"private\":{\"chests\":{},\"mhlevel\":1,\"chat\":{},\"Crystals\":" + crystals + "},\"characters\":" + characters + ",\"ltalents\":" + ltalents + "}"));
		}

		/// <summary>
		/// Sends what is queued and gives back the last request, of the expected type.
		/// </summary>
		public static JSONClass List(string path)
		{
			return (JSONClass)JSONNode.Parse(System.IO.File.ReadAllText(ServerEnd.DataFile("dictionary/release/" + path)));
		}

		public JSONClass Sent(string type)
		{
			m_Manager.m_RequestManager.UpdateRequests();
			JSONClass sent = m_Server.m_Requests[m_Server.m_Requests.Count - 1];
			Assert.Equal("DorsaLor.Network.Request." + type, (string)sent["type"]);
			return sent;
		}

		public void Reply(JSONClass request, string fields = "")
		{
			ServerEnd.Reply(m_Manager, request, (JSONClass)JSONNode.Parse("{\"status\":\"ok\"" + fields + "}"));
		}

		/// <summary>
		/// Replies with the research-end listeners set aside: there is no GUI scene here, and a
		/// GUIManager of another test may have left its listener behind.
		/// </summary>
		public void ReplyWithNoResearchListener(JSONClass request)
		{
			UnityEngine.Events.UnityAction<string, TalentBase> gui = GUIEventManager.m_OnTalentResearchEndClbck;
			GUIEventManager.m_OnTalentResearchEndClbck = null;
			try
			{
				Reply(request);
			}
			finally
			{
				GUIEventManager.m_OnTalentResearchEndClbck = gui;
			}
		}

		public void Push(string type, string fields)
		{
			ServerEnd.Push(m_Manager, (JSONClass)JSONNode.Parse("{\"type\":\"" + type + "\"" + fields + "}"));
		}

		/// <summary>
		/// Leaves the planet: no GameManager stays behind for later tests.
		/// </summary>
		public void Dispose()
		{
			UnityEngine.Object.DestroyImmediate(m_Manager.gameObject);
		}
	}

	[Fact]
	public void LinkingCodeIsAskedForAndTheCodeAndTheOtherAccountArriveByPush()
	{
		using Planet planet = new Planet();
		string code = null, id = null, pas = null;
		UnityEngine.Events.UnityAction<string> created = c => code = c;
		UnityEngine.Events.UnityAction<string, string> used = (i, p) => { id = i; pas = p; };
		GUIEventManager.m_OnLinkingCodeCreatedCallBack += created;
		GUIEventManager.m_OnLinkingCodeUsedCallBack += used;
		try
		{
			planet.m_Manager.CreateLinkingCode();
			planet.Reply(planet.Sent("Planet.CreateLinkingCodeRequest"));
			planet.Push("CLC", ",\"code\":\"K7Q2\"");
			Assert.Equal("K7Q2", code);

			planet.m_Manager.UseLinkingCode("Z9X8");
			Assert.Equal("Z9X8", (string)planet.Sent("Planet.UseLinkingCodeRequest")["code"]);
			planet.Push("ULC", ",\"value\":{\"id\":\"88\",\"pas\":\"pw88\"}");
			Assert.Equal("88", id);
			Assert.Equal("pw88", pas);

			// A wrong code: the server refuses it and the linking window hears so (a failed request
			// reports the address of the game's net view).
			UnnyNet.m_UnnyInstance = planet.m_Server;
			string error = null;
			GUIEventManager.m_OnLinkingCodeUsedWithErrorCallBack += e => error = e;
			planet.m_Manager.UseLinkingCode("BAD1");
			ServerEnd.Reply(planet.m_Manager, planet.Sent("Planet.UseLinkingCodeRequest"), (JSONClass)JSONNode.Parse("{\"status\":\"error\",\"error\":5}"));
			Assert.Equal("5", error);
		}
		finally
		{
			GUIEventManager.m_OnLinkingCodeCreatedCallBack -= created;
			GUIEventManager.m_OnLinkingCodeUsedCallBack -= used;
			UnnyNet.m_UnnyInstance = null;
		}
	}

	[Fact]
	public void NewHeroIsAskedForWithTheCurrentCharacterAndJoinsThePlayerByPush()
	{
		using Planet planet = new Planet("[{\"id\":\"5_*_1\",\"public\":{\"herotype\":\"Destruction\",\"l\":4}}]", 500);
		Assert.True(planet.m_Manager.m_LandLord.HasCharacter("5_*_1"));

		// An owned hero is refused, so is one without its house unless bought instantly (300 crystals).
		Assert.Equal(InstanceErrors.AlreadyHaveThisItem, planet.m_Manager.CreateCharacter(HeroType.Destruction, true));
		Assert.Equal(InstanceErrors.NoHeroAltar, planet.m_Manager.CreateCharacter(HeroType.Druid, false));
		// With its house on the planet (the Earth house at level 3), the hero is unlocked for magic.
		JSONClass list = Planet.List("buildings/buildings_v1.json");
		list["EarthHouse"] = JSONNode.Parse("{\"params\":{},\"levels\":[{\"params\":{}},{\"params\":{}},{\"params\":{}}]}");
		BuildingsInfo.PrepareBuildings(list);
		int cell = planet.m_Manager.GetComponentInChildren<HexGridSphereWithSkirts>().GetSortedKeys()[0];
		planet.m_Manager.m_BuildingManager.ConstructBuildingFromJson(3, (JSONClass)JSONNode.Parse("{\"type\":\"EarthHouse\",\"l\":3,\"x\":" + cell + "}"));
		planet.m_Manager.m_LandLord.Magic = 3000;
		Assert.Equal(InstanceErrors.NoError, planet.m_Manager.CreateCharacter(HeroType.Druid, false));
		Assert.Equal(0, planet.m_Manager.m_LandLord.Magic);
		JSONClass forMagic = planet.Sent("Planet.CreateCharRequest");
		Assert.False(forMagic["inst"].AsBool);
		planet.Reply(forMagic);
		Assert.Equal(InstanceErrors.NoError, planet.m_Manager.CreateCharacter(HeroType.Druid, true));
		Assert.Equal(200, planet.m_Manager.m_LandLord.Crystals);
		JSONClass sent = planet.Sent("Planet.CreateCharRequest");
		Assert.Equal("Druid", (string)sent["t"]);
		Assert.Equal("5_*_1", (string)sent["charId"]);
		Assert.True(sent["inst"].AsBool);

		string switched = null;
		UnityEngine.Events.UnityAction<bool, bool> onSwitch = (ok, created) => switched = ok + "/" + created;
		GUIEventManager.m_OnSwitchCharacterClbck += onSwitch;
		try
		{
			planet.Push("CC", ",\"character\":{\"id\":\"5_*_2\",\"public\":{\"herotype\":\"Druid\",\"l\":1}}");
			Assert.True(planet.m_Manager.m_LandLord.HasCharacter(HeroType.Druid));
			Assert.Equal("True/True", switched);
			// Only a hero of this player can be switched to.
			planet.m_Manager.SwitchCharacter("5_*_9");
			Assert.Equal("False/False", switched);
		}
		finally
		{
			GUIEventManager.m_OnSwitchCharacterClbck -= onSwitch;
		}
		planet.Push("CD", ",\"charId\":\"5_*_2\"");
		Assert.False(planet.m_Manager.m_LandLord.HasCharacter("5_*_2"));
	}

	[Fact]
	public void BuilderIsBoughtForItsListedPriceAndTheServerSetsCrystalsAndBuilders()
	{
		using Planet planet = new Planet(crystals: 300);
		BuildingManager buildings = planet.m_Manager.m_BuildingManager;
		// The planet as loaded: one builder. The admin list prices the second at 250, the third at 500.
		buildings.m_BuildersCount = 1;
		RequestStatus? bought = null;
		UnityEngine.Events.UnityAction<RequestStatus> onBuy = status => bought = status;
		GUIEventManager.m_BuilderBuyClbck += onBuy;
		try
		{
			Assert.Equal(InstanceErrors.NoError, buildings.BuyNextBuilder());
			Assert.Equal(50, planet.m_Manager.m_LandLord.Crystals);
			Assert.Equal(2, buildings.m_BuildersCount);
			planet.Reply(planet.Sent("Planet.BuyNextBuilderRequest"), ",\"Crystals\":60,\"builders\":2");
			Assert.Equal(RequestStatus.Success, bought);
			Assert.Equal(60, planet.m_Manager.m_LandLord.Crystals);

			int sent = planet.m_Server.m_Requests.Count;
			Assert.Equal(InstanceErrors.NotEnoughCrystals, buildings.BuyNextBuilder());
			planet.m_Manager.m_RequestManager.UpdateRequests();
			Assert.Equal(sent, planet.m_Server.m_Requests.Count);
			Assert.Equal(2, buildings.m_BuildersCount);
		}
		finally
		{
			GUIEventManager.m_BuilderBuyClbck -= onBuy;
		}
	}

	[Fact]
	public void FinishedScrollResearchLevelsTheScrollUpAndActivatesItWhenTheServerAgrees()
	{
		long now = ServerTime.GetServerTime();
		// Hero 5_*_1 knows scroll 101, whose research has ended, and 102, still under research.
		using Planet planet = new Planet("[{\"id\":\"5_*_1\",\"public\":{\"herotype\":\"Destruction\",\"l\":4," +
			"\"scrolls\":{\"scrolls\":{\"101\":{\"count\":3},\"102\":{\"count\":1}},\"active\":[]}}}]", ltalents:
			"[{\"state\":\"Learning\",\"time\":" + (now - 5) + ",\"talent\":101,\"charId\":\"5_*_1\"}," +
			"{\"state\":\"Learning\",\"time\":" + (now + 600) + ",\"talent\":102,\"charId\":\"5_*_1\"}]");
		// The talent list (it follows the admin parameters): two passive talents of the Destruction hero.
		TalentsManager.PrepareTalents((JSONClass)JSONNode.Parse("{\"1\":{\"params\":{\"herotype\":\"Destruction\"},\"childs\":" +
			"{\"101\":{\"params\":{\"talenttype\":\"PassiveBuff\",\"rarity\":\"common\",\"slot\":1}}," +
			"\"102\":{\"params\":{\"talenttype\":\"PassiveBuff\",\"rarity\":\"common\",\"slot\":2}}}}," +
			"\"73493\":{\"params\":{},\"childs\":{}}}"));
		// The scroll tree's hero object (its prefab is not in the repository: only the player id
		// that InitPlayerInfo gives it is set); the hero on the field is another one.
		GamePlayer hero = new GameObject("Hero").AddComponent<GamePlayer>();
		hero.m_MyGameManager = planet.m_Manager;
		typeof(GamePlayer).GetField("m_PlayerId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(hero, "5");
		ScrollsInfo scrolls = planet.m_Manager.m_LandLord.GetCharacter("5_*_1").GetPublicInfo().GetScrollsInfo();
		TalentBase ready = TalentsManager.GetTalentByShortId(HeroType.Destruction, 101);
		float time = 0;

		Assert.Equal(InstanceErrors.TalentIsNotLearntYet, hero.TryUpgradeScrollFinish("5_*_1", TalentsManager.GetTalentByShortId(HeroType.Destruction, 102), ref time));
		Assert.InRange(time, 590, 600);
		Assert.Equal(InstanceErrors.NoError, hero.TryUpgradeScrollFinish("5_*_1", ready, ref time));
		JSONClass finish = planet.Sent("Planet.UpgradeScrollFinishRequest");
		Assert.Equal(101, finish["talent"].AsInt);
		Assert.Equal(1, scrolls.GetScroll("101").GetLevel());

		planet.ReplyWithNoResearchListener(finish);
		Assert.Equal(2, scrolls.GetScroll("101").GetLevel());
		Assert.Equal(InstanceErrors.TalentIsAlreadyLearnt, hero.TryUpgradeScrollFinish("5_*_1", ready, ref time));
		// A passive talent is switched on as soon as it is learnt.
		JSONClass activate = planet.Sent("Planet.ActivateScrollRequest");
		Assert.Equal(101, activate["talent"].AsInt);
		Assert.Equal("5_*_1", (string)activate["charId"]);
	}

	[Fact]
	public void ScrollListRebuiltDuringAResearchAsksTheServerToFinishItOnlyOnce()
	{
		long now = ServerTime.GetServerTime();
		// Hero 5_*_1 has scroll 101 active; its research has just ended.
		using Planet planet = new Planet("[{\"id\":\"5_*_1\",\"public\":{\"herotype\":\"Destruction\",\"l\":4," +
			"\"scrolls\":{\"scrolls\":{\"101\":{\"count\":3}},\"active\":[\"101\"]}}}]", ltalents:
			"[{\"state\":\"Learning\",\"time\":" + (now - 5) + ",\"talent\":101,\"charId\":\"5_*_1\"}]");
		TalentsManager.PrepareTalents((JSONClass)JSONNode.Parse("{\"1\":{\"params\":{\"herotype\":\"Destruction\"},\"childs\":" +
			"{\"101\":{\"params\":{\"talenttype\":\"PassiveBuff\",\"rarity\":\"common\",\"slot\":1}}}}," +
			"\"73493\":{\"params\":{},\"childs\":{}}}"));
		GamePlayer hero = new GameObject("Hero").AddComponent<GamePlayer>();
		hero.m_MyGameManager = planet.m_Manager;
		hero.m_HeroType = HeroType.Destruction;
		typeof(GamePlayer).GetField("m_PlayerId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(hero, "5");

		// Two scroll changes while the research runs (OnScrollsChanged rebuilds the list each time).
		hero.CreateScrollsList("5_*_1");
		hero.CreateScrollsList("5_*_1");
		EngineHost.RunFrame();
		EngineHost.RunFrame();
		JSONClass finish = planet.Sent("Planet.UpgradeScrollFinishRequest");
		planet.ReplyWithNoResearchListener(finish);
		planet.m_Manager.m_RequestManager.UpdateRequests();

		Assert.Single(planet.m_Server.m_Requests, r => (string)r["type"] == "DorsaLor.Network.Request.Planet.UpgradeScrollFinishRequest");
	}

	[Fact]
	public void BuildingFromThePlanetListIsPlacedAndItsUpgradeIsRefusedWithoutTheMagicItCosts()
	{
		using Planet planet = new Planet();
		BuildingsInfo.PrepareBuildings(Planet.List("buildings/buildings_v1.json"));
		BuildingsInfo.PrepareBuildingsPerLevel(Planet.List("buildings/buildings2_v1.json"));
		BuildingManager buildings = planet.m_Manager.m_BuildingManager;
		buildings.m_BuildersCount = 1;
		// Level 2 of the main house costs 1000 magic (buildings list).
		planet.m_Manager.m_LandLord.Magic = 900;
		int cell = planet.m_Manager.GetComponentInChildren<HexGridSphereWithSkirts>().GetSortedKeys()[0];

		BuildingBase house = buildings.ConstructBuildingFromJson(7, (JSONClass)JSONNode.Parse("{\"type\":\"MainHouse\",\"l\":1,\"x\":" + cell + "}"));
		Assert.IsType<BuildingMainHouse>(house);
		Assert.Same(house, buildings.m_MainHouse);
		Assert.Equal(7, house.m_InstanceId);

		Assert.Equal(InstanceErrors.NotEnoughMagic, house.UpgradeBuilding());
		Assert.Equal(1, house.m_Level);
		Assert.Equal(900, planet.m_Manager.m_LandLord.Magic);
		planet.m_Manager.m_RequestManager.UpdateRequests();
		Assert.Empty(planet.m_Server.m_Requests);
	}

	[Fact]
	public void CollectingMagicTakesTheCoreFirstThenTheMinesUpToTheRoomInStorage()
	{
		using Planet planet = new Planet();
		// The shipped building lists, with a magic core and a magic mine added.
		JSONClass list = Planet.List("buildings/buildings_v1.json");
		list["MagicCore"] = JSONNode.Parse("{\"params\":{},\"levels\":[{\"params\":{\"capacity\":500,\"productionrate\":10}}]}");
		list["MagicMine"] = JSONNode.Parse("{\"params\":{},\"levels\":[{\"params\":{\"capacity\":500,\"productionrate\":10}}]}");
		BuildingsInfo.PrepareBuildings(list);
		BuildingManager buildings = planet.m_Manager.m_BuildingManager;
		List<int> cells = planet.m_Manager.GetComponentInChildren<HexGridSphereWithSkirts>().GetSortedKeys();
		BuildingProduction core = (BuildingProduction)buildings.ConstructBuildingFromJson(1, (JSONClass)JSONNode.Parse("{\"type\":\"MagicCore\",\"l\":1,\"x\":" + cells[0] + "}"));
		BuildingProduction mine = (BuildingProduction)buildings.ConstructBuildingFromJson(2, (JSONClass)JSONNode.Parse("{\"type\":\"MagicMine\",\"l\":1,\"x\":" + cells[1] + "}"));
		planet.m_Manager.m_LandLord.MagicMax = 1000;
		planet.m_Manager.m_LandLord.Magic = 700;
		core.m_StorageResources = 120;
		mine.m_StorageResources = 200;

		Assert.Equal(300, core.CollectResources());
		Assert.Equal(1000, planet.m_Manager.m_LandLord.Magic);
		Assert.Equal(0, core.m_StorageResources);
		Assert.Equal(20, mine.m_StorageResources);
		planet.Sent("Construction.CollectResourcesRequest");
	}

	[Fact]
	public void AvailabilityByTheGatesIsRefusedWithoutTakingTheEditorEnergy()
	{
		using Planet planet = new Planet(editable: true);
		JSONClass list = Planet.List("buildings/buildings_v1.json");
		// The gates and the town's walls, which the shipped list leaves out.
		list["Gates"] = JSONNode.Parse("{\"params\":{},\"levels\":[{\"params\":{}}]}");
		list["Wall"] = JSONNode.Parse("{\"params\":{},\"levels\":[{\"params\":{}}]}");
		BuildingsInfo.PrepareBuildings(list);
		BuildingManager buildings = planet.m_Manager.m_BuildingManager;
		HexGridEditable grid = planet.m_Manager.GetComponentInChildren<HexGridEditable>();
		// The town is one cell, with the gates on its edge to the first neighbour.
		List<int> keys = grid.GetSortedKeys();
		HexGridSphereWithSkirts.PointInfoSkirt town = (HexGridSphereWithSkirts.PointInfoSkirt)grid.GetHexForKey(keys[0]);
		HexGridSphereWithSkirts.PointInfoSkirt outside = town.m_ConnectedHex[0];
		JSONArray landscape = new JSONArray();
		for (int i = 0; i < keys.Count; i++)
			landscape[i].AsInt = HexGridEditable.GetCodeForInfo(0, 0, false, HexGridSphere.GridType.Grass, i == 0);
		buildings.m_PlanetJson = (JSONClass)JSONNode.Parse("{\"buildings\":{\"1\":{\"type\":\"Gates\",\"l\":1,\"x\":" + town.m_MyKey + ",\"r\":" + outside.m_MyKey + "}}}");
		grid.LoadPlanetJson(landscape, buildings);
		for (int i = 0; i < 100 && !buildings.IsHexAvailable(town.m_MyKey); i++)
			EngineHost.RunFrame();
		// As when the planet's buildings are placed: the walls, then the gates on them.
		buildings.CreateWalls(buildings.GetAvailableCells());
		planet.m_Manager.m_LandLord.EditorEnergy = 5;
		grid.SetInitialEnergy(planet.m_Manager.m_LandLord);

		Assert.Equal(HexGridEditable.Errors.ThisFeatureIsInDevelopment, grid.Edit_ChangeAvailability(outside));
		Assert.Equal(5, grid.EnergyCount);
	}
}
