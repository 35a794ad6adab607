using System.Collections.Generic;
using System.IO;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.Network;
using DorsaLor.Scripts;
using SimpleJSONExt;
using UnityEngine;
using Xunit;

/// <summary>
/// A game manager with the local player's profile, joined to a game server end that keeps what
/// the client sends; the admin parameters come from the data lists the repository ships.
/// </summary>
public class HeroGame : System.IDisposable
{
	public const string c_Char = "p1_*_c1";
	public GameManager m_Manager;
	public ServerEnd m_Server = new ServerEnd();
	public GamePlayer m_Player;

	public static string DataFile(string path)
	{
		return ServerEnd.DataFile(path);
	}

	public HeroGame(string profile = "{}")
	{
		// The lists' holder, which the parameters need; disabled, so that no frame starts its
		// download of the lists from the admin host named in the code.
		if (GameHelper.m_Instance == null)
			new GameObject("Network").AddComponent<GameHelper>().enabled = false;
		CommonParameters.PrepareParameters((JSONClass)JSONNode.Parse(File.ReadAllText(DataFile("dictionary/release/adminparams/adminparams_v1.json"))));
		// The shipped shop list with a badge, a hero skin, one crystal pack and one bundle added.
		JSONClass shop = (JSONClass)JSONNode.Parse(File.ReadAllText(DataFile("dictionary/release/shops/shops_v1.json")));
		shop["Badges"] = JSONNode.Parse("{\"levels\": [{\"text\": \"base\", \"params\": {\"id\": 1, \"base\": 1}}, {\"text\": \"star\", \"params\": {\"id\": 5, \"price\": 50}}]}");
		shop["PlanetSkins"] = JSONNode.Parse("{\"levels\": [{\"text\": \"lava\", \"params\": {\"enable\": 1, \"camera\": \"516D32FF\", \"color\": \"12426AFF\", \"Crystals\": 200}}]}");
		shop["Skins"] = JSONNode.Parse("{\"levels\": [{\"text\": \"red\", \"params\": {\"enable\": 1, \"herotype\": \"Destruction\"}}]}");
		shop["InApps"] = JSONNode.Parse("{\"levels\": [{\"text\": \"pack\", \"params\": {\"id\": \"crystals1\", \"inapptype\": \"Crystals\", \"Crystals\": 100}}, {\"text\": \"starterpack\", \"params\": {\"id\": \"bundle1\", \"inapptype\": \"Bundle\"}}]}");
		shop["Bundles"] = JSONNode.Parse("{\"levels\": [{\"text\": \"spring\", \"params\": {\"bundleType\": \"StarterPack\"}, \"levels\": [{\"text\": \"starter\", \"params\": {\"name\": \"starterpack\"}, \"levels\": [{\"params\": {\"bundleItemType\": \"Crystals\", \"count\": 50}}, {\"params\": {\"bundleItemType\": \"Hero\", \"heroclass\": \"Archer\"}}, {\"params\": {\"bundleItemType\": \"PlanetSkin\", \"name\": \"lava\"}}]}]}]}");
		ShopParameters.InitShop(shop);
		m_Manager = new GameObject("GameManager").AddComponent<GameManager>();
		m_Manager.m_UnnyNet = m_Server;
		m_Manager.m_BuildingManager = new GameObject("Buildings").AddComponent<BuildingManager>();
		m_Manager.m_MyCharacterId = c_Char;
		m_Manager.m_MyPlayerId = "p1";
		m_Manager.m_RequestManager = new RequestManager(m_Manager, c_Char);
		m_Manager.m_ServerMessagesManager = new ServerMessagesManager(m_Manager);
		JSONClass json = (JSONClass)JSONNode.Parse("{\"player_id\": \"p1\", \"public\": {\"name\": \"Ann\"}, \"private\": {\"mhlevel\": 1, \"Crystals\": 500, \"Unics\": 0, \"magic\": 0, \"chat\": {}}, \"statistics\": {}, \"characters\": [{\"id\": \"p1_*_c1\", \"public\": {\"herotype\": \"Destruction\"}}]}");
		foreach (KeyValuePair<string, JSONNode> pair in (JSONClass)JSONNode.Parse(profile))
			json[pair.Key] = pair.Value;
		json["characters"][0]["id"] = c_Char;
		m_Manager.m_LandLord = m_Manager.UpdatePlayerInfo(json);
		m_Player = new GameObject("Hero").AddComponent<GamePlayer>();
		m_Player.m_MyGameManager = m_Manager;
		// The hero's own init needs its model; only the player id it would set is set here.
		typeof(GamePlayer).GetField("m_PlayerId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(m_Player, "p1");
		m_Manager.m_MyPlayer = m_Player;
	}

	/// <summary>Takes the scene's objects down again, so no later test finds this game manager.</summary>
	public void Dispose()
	{
		Object.DestroyImmediate(m_Player.gameObject);
		Object.DestroyImmediate(m_Manager.m_BuildingManager.gameObject);
		Object.DestroyImmediate(m_Manager.gameObject);
	}

	public PlayerInfo Info
	{
		get { return m_Manager.m_LandLord; }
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

public class ServicesTests
{
	// A hero skin, and a planet skin, is switched only to one that is owned and not active.
	[Fact]
	public void SkinChangeAsksTheServerOnlyForAnOwnedInactiveSkin()
	{
		using HeroGame game = new HeroGame("{\"characters\": [{\"public\": {\"herotype\": \"Destruction\", \"skins\": {\"skins\": {\"red\": {}}, \"a_skin\": \"blue\"}}}]}");
		Assert.Equal(InstanceErrors.YouDontHaveThisSkin, game.m_Player.ChangeSkin(HeroGame.c_Char, "gold"));
		Assert.Equal(InstanceErrors.ThisSkinIsAlreadyActive, game.m_Player.ChangeSkin(HeroGame.c_Char, "blue"));
		Assert.Equal(InstanceErrors.NoError, game.m_Player.ChangeSkin(HeroGame.c_Char, "red"));
		JSONClass sent = game.Sent();
		Assert.Equal("DorsaLor.Network.Request.Planet.ChangeSkinRequest", (string)sent["type"]);
		Assert.Equal("red", (string)sent["skin"]);
		Assert.Equal(HeroGame.c_Char, (string)sent["charId"]);

		// The planet skin likewise (a second profile: the hero skin's request is still in flight).
		using HeroGame planet = new HeroGame("{\"planet\": {\"PlanetSkins\": {\"skins\": {\"ice\": {}, \"lava\": {}}, \"current\": \"ice\"}}}");
		Assert.Equal(InstanceErrors.YouDontHaveThisSkin, planet.m_Manager.SwitchPlanetSkin("gold"));
		Assert.Equal(InstanceErrors.ThisSkinIsAlreadyActive, planet.m_Manager.SwitchPlanetSkin("ice"));
		Assert.Equal(InstanceErrors.NoError, planet.m_Manager.SwitchPlanetSkin("lava"));
		sent = planet.Sent();
		Assert.Equal("DorsaLor.Network.Request.Planet.SwitchPlanetSkinRequest", (string)sent["type"]);
		Assert.Equal("lava", (string)sent["skin"]);
	}

	// The code goes to the server; its "ok" push credits the player from its value, any
	// other push credits nothing; a second try inside the cool-down is refused without a request.
	[Fact]
	public void PromoCodeIsSentOnceAndItsPushCreditsThePlayer()
	{
		using HeroGame game = new HeroGame();
		Assert.Equal(InstanceErrors.NoError, game.m_Player.RedeemPromocode("GIFT"));
		JSONClass sent = game.Sent();
		Assert.Equal("GIFT", (string)sent["code"]);
		game.Reply(sent);
		Assert.Equal(InstanceErrors.CantRequestInfoVeryOften, game.m_Player.RedeemPromocode("GIFT2"));
		game.Push("{\"type\": \"RCode\", \"status\": \"error\", \"value\": {\"Crystals\": 30}}");
		game.Push("{\"type\": \"RCode\", \"status\": \"ok\", \"value\": {\"Crystals\": 30}}");
		Assert.Equal(530, game.Info.Crystals);
	}

	// The mail list arrives by push; claiming sends the mail's id and the reply applies the
	// attachments and drops the mail; an unknown mail is refused.
	[Fact]
	public void MailIsListedByPushAndAClaimedRewardIsCreditedAndTheMailRemoved()
	{
		using HeroGame game = new HeroGame();
		DorsaLor.Mail.IMail mail = game.Info.GetMyMail();
		mail.UpdateInformation();
		JSONClass asked = game.Sent();
		Assert.Equal("DorsaLor.Network.Request.Mail.GetMailsRequest", (string)asked["type"]);
		game.Reply(asked);
		game.Push("{\"type\": \"MInfo\", \"status\": \"ok\", \"value\": {\"mails\": [{\"id\": \"m1\", \"type\": \"RegularWithAttachments\", \"attachments\": [{\"type\": \"Crystals\", \"value\": 40}]}]}}");
		Assert.Single(mail.GetMails());
		Assert.Equal(InstanceErrors.NoSuchMail, mail.ClaimMailReward("m2"));
		Assert.Equal(InstanceErrors.NoError, mail.ClaimMailReward("m1"));
		JSONClass sent = game.Sent();
		Assert.Equal("m1", (string)sent["mailId"]);
		game.Reply(sent);
		Assert.Equal(540, game.Info.Crystals);
		Assert.Empty(mail.GetMails());
	}

	// An incoming friend request (push; the same push again changes nothing) shows first in
	// the open friends list; accepting it from its row sends the acceptance and the list then shows
	// the player as its first friend; a player who asked nothing can't be accepted; removing the
	// friend takes them out of the open list.
	[Fact]
	public void IncomingFriendRequestIsAcceptedThroughTheFriendService()
	{
		using HeroGame game = new HeroGame();
		// The GUI scene's friends page, opened, with the fields the scene gives it.
		new GameObject("GUI").AddComponent<FENNOVO.GUIManager>();
		GameObject page = new GameObject("Friends");
		page.SetActive(false);
		FENNOVO.GUICanvasFriends list = page.AddComponent<FENNOVO.GUICanvasFriends>();
		list.m_FriendsScroll = page.AddComponent<FENNOVO.SmartScroll>();
		list.m_Header = page.AddComponent<RectTransform>();
		list.m_FriendListHeader = new GameObject("Header").AddComponent<UnityEngine.UI.Text>();
		list.m_InviteDescription = new GameObject("Invite").AddComponent<UnityEngine.UI.Text>();
		list.m_InviteButton = new GameObject("InviteButton").AddComponent<UnityEngine.UI.TextButton>();
		page.SetActive(true);
		string request = "{\"type\": \"FIR\", \"friend\": {\"info\": {\"id\": \"p2\", \"public\": {\"name\": \"Cy\", \"badgesInfo\": {\"active\": 1}}}, \"bindings\": []}}";
		game.Push(request);
		game.Push(request);
		Assert.True(game.Info.GetFriendsInfo().IsInIncomeRequests("p2"));
		game.m_Manager.AcceptFriend("p3");
		game.m_Manager.m_RequestManager.UpdateRequests();
		Assert.Empty(game.m_Server.m_Requests);

		// A row of the list's scroll, which shows the request first.
		GameObject entry = new GameObject("Row");
		entry.SetActive(false);
		FENNOVO.FriendPlayerInfo row = entry.AddComponent<FENNOVO.FriendPlayerInfo>();
		row.m_Number = new GameObject("Number").AddComponent<UnityEngine.UI.Text>();
		row.m_BtnAccept = new GameObject("Accept").AddComponent<UnityEngine.UI.Button>();
		entry.SetActive(true);
		list.m_FriendsScroll.m_OnSetupSubscriptionClbck(entry);
		list.m_FriendsScroll.m_OnElementChangeClbck(entry, 0);
		Assert.Equal("p2", row.PlayerID);
		row.m_BtnAccept.onClick.Invoke();
		JSONClass sent = game.Sent();
		Assert.Equal("DorsaLor.Network.Request.Planet.AcceptFriendRequest", (string)sent["type"]);
		Assert.Equal("p2", (string)sent["player_id"]);
		Assert.True(game.Info.GetFriendsInfo().IsFriend("p2"));
		list.m_FriendsScroll.m_OnElementChangeClbck(entry, 0);
		Assert.Equal("1", row.m_Number.text);

		game.m_Manager.RemoveFriend("p2");
		Assert.Empty((System.Collections.IEnumerable)typeof(FENNOVO.GUICanvasFriends).GetField("m_Friends", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list));
	}

	// The new name goes to the server; a paid change's reply takes the crystals the server
	// reports; only free changes count towards the two free ones.
	[Fact]
	public void NameChangeIsSentAndAPaidChangeTakesTheCrystalsTheServerReports()
	{
		using HeroGame game = new HeroGame();
		DorsaLor.Network.Request.Planet.ChangeNameRequest answered = null;
		game.m_Manager.m_RequestManager.AskToChangeName(HeroGame.c_Char, "Bob", request => answered = (DorsaLor.Network.Request.Planet.ChangeNameRequest)request);
		JSONClass sent = game.Sent();
		Assert.Equal("Bob", (string)sent["name"]);
		game.Reply(sent, "{\"paid_name_change\": true, \"Crystals\": 400}");
		Assert.True(answered.IsPaid());
		Assert.Equal(400, game.Info.Crystals);
		game.Info.ChangeName("Bob", answered.IsPaid());
		game.Info.ChangeName("Bob", false);
		Assert.Equal("Bob", game.Info.m_PlayerName);
		Assert.True(game.Info.CanChangeNameForFree());
		game.Info.ChangeName("Cy", false);
		Assert.False(game.Info.CanChangeNameForFree());
	}

	// The rate window's "five stars" tells the server the rating was given.
	[Fact]
	public void RateStatusGoesToTheServerUnderGlobal()
	{
		using HeroGame game = new HeroGame();
		game.m_Manager.m_RequestManager.RequestWinRateStatus(-1, null);
		JSONClass sent = game.Sent();
		Assert.Equal("DorsaLor.Network.Request.Planet.WinRateStatusRequest", (string)sent["type"]);
		Assert.Equal(-1, sent["global"]["w_rate_status"].AsInt);
	}

	// The tournament sign-up goes to the tournament site (its stand-in here) with the
	// player's region, mail and id, and the site's answer shows the "registered" panel.
	[Fact]
	public void TournamentSignUpRegistersThePlayerOnTheSite()
	{
		using HeroGame game = new HeroGame();
		using Servers.TournamentServer site = new Servers.TournamentServer();
		FENNOVO.GUITournamentRegistration.URL = site.RegistrationUrl;
		FENNOVO.GUIManager gui = new GameObject("GUI").AddComponent<FENNOVO.GUIManager>();
		gui.m_WinWait = new GameObject("WinWait").AddComponent<FENNOVO.GUICanvasWait>();
		gui.m_WinWait.m_Loader = new GameObject("Loader");
		gui.m_WinWait.m_Blur = gui.m_WinWait.m_Loader.AddComponent<FENNOVO.BluringObject>();
		gui.m_WinWait.m_Blur.m_Background = gui.m_WinWait.m_Loader.AddComponent<UnityEngine.UI.Image>();
		FENNOVO.GUIManager.m_MyGameManager = game.m_Manager;
		PlayerPrefsHelper.SetRegionPrefix("eu-west");
		// The window's scene content: a control of each field's kind, and its three state panels.
		GameObject root = new GameObject("WinTournament");
		root.SetActive(false);
		FENNOVO.GUITournamentRegistration win = root.AddComponent<FENNOVO.GUITournamentRegistration>();
		foreach (System.Reflection.FieldInfo field in typeof(FENNOVO.GUITournamentRegistration).GetFields())
		{
			if (field.DeclaringType == typeof(FENNOVO.GUITournamentRegistration) && typeof(Component).IsAssignableFrom(field.FieldType))
				field.SetValue(win, new GameObject(field.Name).AddComponent(field.FieldType));
		}
		win.m_StatePanels = new[] { new GameObject("Default"), new GameObject("InProgress"), new GameObject("Registered") };
		root.SetActive(true);
		try
		{
			win.m_FldMail.text = "t@u.v";
			// The GUI takes no click in the first tenth of a second.
			System.Threading.Thread.Sleep(150);
			win.m_TextButton.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
			for (int i = 0; i < 300 && win.m_StatePanels[0].activeSelf; i++)
				EngineHost.RunFrame();
		}
		finally
		{
			FENNOVO.GUIManager.m_MyGameManager = null;
		}
		Assert.True(win.m_StatePanels[2].activeSelf);
		Dictionary<string, string> registration = Assert.Single(site.Registrations);
		Assert.Equal("Europe", registration["region"]);
		Assert.Equal("t@u.v", registration["email"]);
		Assert.Equal("p1", registration["playerid"]);
	}

	// Outside the table: a dungeon is asked for by name.
	[Fact]
	public void DungeonRequestNamesTheDungeon()
	{
		using HeroGame game = new HeroGame();
		game.m_Manager.m_RequestManager.AskForDungeon("crypt", null);
		JSONClass sent = game.Sent();
		Assert.Equal("DorsaLor.Network.Request.ArenaDungeon.AskForDungeonRequest", (string)sent["type"]);
		Assert.Equal("crypt", (string)sent["select"]);
	}

	// The player's init configures the chat for the player and connects it; the XMPP
	// licence check refuses the placeholder key, so the chat closes without logging in and the
	// chat's next update tells the GUI it is disconnected. A second init connects again, and its
	// refusal is told once.
	[Fact]
	public void ChatStopsAtTheXmppLicenceRefusal()
	{
		using HeroGame game = new HeroGame();
		new GameObject("GUI").AddComponent<FENNOVO.GUIManager>();
		int disconnected = 0;
		UnityEngine.Events.UnityAction<DorsaLor.Network.Chat.Events.OnDisconnectArgs> heard = args => disconnected++;
		GUIEventManager.m_OnChatDisconnectClbck += heard;
		try
		{
			for (int init = 1; init <= 2; init++)
			{
				FENNOVO.GUIManager.m_MyGameManager = game.m_Manager;
				GUIEventManager.OnPlayerInit(game.m_Player);
				FENNOVO.GUIManager.m_MyGameManager = null;
				System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
				while (disconnected < init && watch.ElapsedMilliseconds < 5000)
				{
					System.Threading.Thread.Sleep(10);
					ChatHistory_New.GetInstance().UpdateObject(0.01f);
				}
				Assert.Equal(init, disconnected);
				Assert.False(DorsaLor.Network.Chat.Chat.GetInstance().IsLogin());
			}
		}
		finally
		{
			GUIEventManager.m_OnChatDisconnectClbck -= heard;
		}
	}

	// A crystal pack the store answers unpaid sends nothing; one the store answers paid
	// (only by the test's own call) sends the receipt to the game server, whose answer credits it.
	[Fact]
	public void InAppPurchaseReachesTheGameServerOnlyWhenTheStoreAnswersPaid()
	{
		using HeroGame game = new HeroGame("{\"planet\": {\"PlanetSkins\": {\"skins\": {\"ice\": {}}, \"current\": \"ice\"}}}");
		string id = ShopParameters.GetInAppPurchase("crystals1").m_PurchaseId;
		// The server's pushes: the store purchases it found reach the purchase window, which asks
		// for their fulfilment itself (nothing is sent yet), the fulfilment reaches it again, and a
		// bought bundle reaches the pack window with its crystals and heroes, its planet skin owned.
		List<string> raised = new List<string>();
		GUIEventManager.m_OnInAppsBoughtClbck += items => raised.Add(items[ShopParameters.GetPurchase(id)]);
		GUIEventManager.m_OnInAppsFulFilledClbck += items => raised.Add("fulfilled " + items.Count);
		GUIEventManager.m_OnPackBoughtClbck += (name, crystals, heroes, success) => raised.Add(name + " " + crystals + " " + string.Join(",", heroes));
		game.Push("{\"type\": \"IAsC\", \"inapps\": {\"" + id + "\": \"FULFILL\"}}");
		game.Push("{\"type\": \"IAsF\", \"inapps\": {\"" + id + "\": \"FULFILL\"}}");
		Assert.Equal(InstanceErrors.YouDontHaveThisSkin, game.m_Manager.SwitchPlanetSkin("lava"));
		game.Push("{\"type\": \"InAppR\", \"status\": \"ok\", \"item_id\": \"bundle1.android\", \"bname\": \"starter\"}");
		Assert.Equal(new[] { "FULFILL", "fulfilled 1", "starter 50 Archer" }, raised);
		// The GUI scene's wait overlay, which the purchase shows while the server validates.
		FENNOVO.GUIManager gui = new GameObject("GUI").AddComponent<FENNOVO.GUIManager>();
		gui.m_WinWait = new GameObject("WinWait").AddComponent<FENNOVO.GUICanvasWait>();
		gui.m_WinWait.transform.SetParent(gui.transform, false);
		gui.m_WinWait.m_Loader = new GameObject("Loader");
		gui.m_WinWait.m_Loader.transform.SetParent(gui.transform, false);
		gui.m_WinWait.m_Blur = gui.m_WinWait.m_Loader.AddComponent<FENNOVO.BluringObject>();
		gui.m_WinWait.m_Blur.m_Background = gui.m_WinWait.m_Blur.gameObject.AddComponent<UnityEngine.UI.Image>();
		// Purchases that earlier runs left unvalidated are not this test's: set aside while it runs.
		int saved = PlayerPrefs.GetInt("all_inapps", 0);
		PlayerPrefs.SetInt("all_inapps", 0);
		ShopParameters.RefreshStoreProducts();
		ShopParameters.BuyItem(id);
		game.m_Manager.m_RequestManager.UpdateRequests();
		Assert.Empty(game.m_Server.m_Requests);

		Billing.BillingService.SetNextPurchasePaid(id, "receipt-2");
		ShopParameters.BuyItem(id);
		JSONClass sent = game.Sent();
		Assert.Equal("receipt-2", (string)sent["receipt"]);
		Assert.Equal(id, (string)sent["item_id"]);
		Assert.Equal(HeroGame.c_Char, (string)sent["charId"]);
		game.Reply(sent);
		Assert.Equal(600, game.Info.Crystals);
		Assert.Equal(0, PlayerPrefs.GetInt("all_inapps", 0));
		PlayerPrefs.SetInt("all_inapps", saved);
		Object.DestroyImmediate(gui.gameObject);
		FENNOVO.GUIManager.m_Instance = null;
		// The bundle's planet skin is owned since its push, so the pack window's exit can switch to it.
		Assert.Equal(InstanceErrors.NoError, game.m_Manager.SwitchPlanetSkin("lava"));
	}

	// A guild is asked for by name and type; the server's GNew push makes the player its
	// member.
	[Fact]
	public void GuildCreatedOnTheServerBecomesThePlayersGuild()
	{
		using HeroGame game = new HeroGame();
		GameObject house = new GameObject("MainHouse");
		house.transform.SetParent(game.m_Manager.m_BuildingManager.transform, false);
		game.m_Manager.m_BuildingManager.m_MainHouse = house.AddComponent<BuildingMainHouse>();
		game.m_Manager.m_RequestManager.CreateGuild(HeroGame.c_Char, "Wolves", GuildApi.GuildType.PUBLIC, "", new GuildApi.GuildRequirements(DorsaLor.League.League.Bronze, 1), null);
		JSONClass sent = game.Sent();
		Assert.Equal("Wolves", (string)sent["guildName"]);
		Assert.Equal((int)GuildApi.GuildType.PUBLIC, sent["guildType"].AsInt);
		game.Reply(sent);
		Assert.Null(game.Info.Guild);
		game.Push("{\"type\": \"GNew\", \"guildId\": \"g7\", \"guildName\": \"Wolves\", \"guildType\": 0, \"badgesInfo\": {\"active\": 1}}");
		Assert.Equal("g7", game.Info.Guild.GetGuildId());
	}

	// At the last level: a guild one level above the last configured level-up (the shipped list
	// has levels 1 and 2) takes experience and stays at its level.
	[Fact]
	public void GuildAboveTheLastLevelUpTakesExperience()
	{
		using HeroGame game = new HeroGame();
		Guild guild = new Guild();
		guild.InitGuildInfo((JSONClass)JSONNode.Parse("{\"guildId\": \"g7\", \"guildName\": \"Wolves\", \"l\": 3, \"chars\": []}"), game.Info, true);
		guild.BaseExpGained(500);
		Assert.Equal(3, guild.GetLevel());
	}

	// Outside the table: the server's visit push shows another player's planet; one without the
	// planet's information changes nothing.
	[Fact]
	public void VisitPushShowsTheOtherPlanet()
	{
		using HeroGame game = new HeroGame();
		// The planet scene's physics with its hex grid, which the buildings stand on.
		game.m_Manager.m_PhysicsManager = game.m_Manager.gameObject.AddComponent<PhysicsManager>();
		GameObject planet = new GameObject("Planet");
		planet.transform.SetParent(game.m_Manager.transform, false);
		planet.AddComponent<MeshFilter>();
		planet.AddComponent<HexGridSphereWithSkirts>().m_Depth = 2;
		EngineHost.RunFrame();
		BuildingManager buildings = game.m_Manager.m_BuildingManager;
		buildings.Initialize(game.m_Manager);
		// The own planet's surroundings, as shown on it.
		buildings.m_PlanetEnvironment = new PlanetEnvironment(buildings, null, planet.transform);
		game.Push("{\"type\": \"VPl\"}");
		Assert.False(game.m_Manager.IsPlanetVisit());
		game.Push("{\"type\": \"VPl\", \"info\": {\"buildings\": {}, \"obstacles\": {}}}");
		Assert.True(game.m_Manager.IsPlanetVisit());
		Assert.NotNull(VisitManager.m_Instance);
		Assert.False(buildings.gameObject.activeSelf || buildings.m_PlanetEnvironment.m_Transform.gameObject.activeSelf);
		VisitManager.m_Instance = null;
	}

	// A language picked in the settings is saved, and the game's language update puts that
	// language's list (here the one cached on the device) into the localisation at once.
	[Fact]
	public void LanguageChoiceTakesTheListOfThatLanguage()
	{
		using HeroGame game = new HeroGame();
		// A GameHelper of its own, not one that another test left in the middle of an update check
		// (during one, a language list waits for the check to end).
		GameHelper previous = GameHelper.m_Instance;
		JSONClass[] lists = GameHelper.m_AllJsons;
		GameHelper helper = new GameObject("Network").AddComponent<GameHelper>();
		helper.enabled = false;
		SystemLanguage before = PlayerPrefsHelper.GetLanguage();
		string english = File.ReadAllText(HeroGame.DataFile("locals/release/Localization_EN_v1.json"));
		JSONClass russian = (JSONClass)JSONNode.Parse(english);
		russian["win_ok"] = "Da";
		string cache = PrefabManager.GetPathForFile("Localization__releaseRU");
		russian.SaveToFile(cache);
		try
		{
			PlayerPrefsHelper.SetLanguage(SystemLanguage.Russian);
			helper.UpdateLanguage();
			Assert.Equal("RU", PlayerPrefsHelper.GetLanguageShort());
			Assert.Equal("Da", LocalizationManager.GetLocalization("win_ok"));
		}
		finally
		{
			File.Delete(cache);
			PlayerPrefsHelper.SetLanguage(before);
			LocalizationManager.PrepareLocalization((JSONClass)JSONNode.Parse(english));
			Object.DestroyImmediate(helper.gameObject);
			GameHelper.m_Instance = previous;
			GameHelper.m_AllJsons = lists;
		}
	}

	// A report carries the reported player's messages; the server's ban push bans the
	// player in the chat until the ban's end; the push of another player's ban reaches the chat's
	// ban notice.
	[Fact]
	public void ReportCarriesTheMessagesAndTheBanPushBansThePlayerInTheChat()
	{
		using HeroGame game = new HeroGame();
		List<JSONClass> messages = new List<JSONClass> { (JSONClass)JSONNode.Parse("{\"m\": \"spam\"}"), (JSONClass)JSONNode.Parse("{\"m\": \"more\"}") };
		game.m_Manager.m_RequestManager.ReportUser("p2", messages);
		JSONClass sent = game.Sent();
		Assert.Equal("p2", (string)sent["player_id"]);
		Assert.Equal("more", (string)sent["msgs"][1]["m"]);

		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		game.Push("{\"type\": \"UWB\", \"chat\": {\"reason\": \"spam\", \"duration\": 3600, \"date\": " + now + ", \"adminName\": \"mod\"}}");
		Assert.True(DorsaLor.Network.Chat.Chat.GetInstance().IsBaned());
		Assert.Equal("spam", DorsaLor.Network.Chat.Chat.GetInstance().GetBanInfo().Reason);
		game.Push("{\"type\": \"UWB\", \"chat\": {\"reason\": \"spam\", \"duration\": 3600, \"date\": " + (now - 7200) + "}}");
		Assert.False(DorsaLor.Network.Chat.Chat.GetInstance().IsBaned());

		// The ban push's notice goes to the chat, which (with its logs on) tells that it has no
		// global room to send it to.
		List<string> logged = new List<string>();
		Application.LogCallback log = (text, trace, type) => logged.Add(text);
		Application.logMessageReceived += log;
		GUIEventManager.OnEnabledChatLogsClbck(true);
		game.Push("{\"type\": \"BU\", \"chat\": {\"player_id\": \"p2\", \"reason\": \"spam\", \"duration\": 3600, \"name\": \"Cy\"}}");
		GUIEventManager.OnEnabledChatLogsClbck(false);
		Application.logMessageReceived -= log;
		Assert.Contains(logged, text => text.StartsWith("SendChatBanMessage: room is null[True]"));
	}

	// A badge not owned yet is bought on the server's word, and the badge screen hears
	// the answer; an owned one is refused; switching sends the packed badge.
	[Fact]
	public void BadgeIsBoughtOnTheServersWordAndTheBadgeScreenHearsIt()
	{
		using HeroGame game = new HeroGame("{\"public\": {\"name\": \"Ann\", \"badgesInfo\": {\"active\": 0, \"badges\": [3]}}}");
		List<RequestStatus> heard = new List<RequestStatus>();
		UnityEngine.Events.UnityAction<RequestStatus> listener = heard.Add;
		GUIEventManager.m_OnBuyBadgeClbck += listener;
		GUIEventManager.m_OnSwitchBadgeClbck += listener;
		try
		{
			Assert.Equal(InstanceErrors.AlreadyHaveThisItem, game.m_Manager.BuyBadge(3));
			Assert.Equal(InstanceErrors.NoError, game.m_Manager.BuyBadge(5));
			Assert.Equal(450, game.Info.Crystals);
			JSONClass sent = game.Sent();
			Assert.Equal("DorsaLor.Network.Request.Planet.BuyBadgeRequest", (string)sent["type"]);
			Assert.Equal(5, sent["active"].AsInt);
			game.Reply(sent);
			Assert.True(game.Info.GetBadgesInfo().HasBadge(5));

			BadgeData badge = new BadgeData(5, 1, 0);
			game.m_Manager.SwitchBadge(badge);
			sent = game.Sent();
			Assert.Equal(badge.ToInt(), sent["active"].AsInt);
			game.Reply(sent);
			Assert.Equal(new List<RequestStatus> { RequestStatus.Success, RequestStatus.Success }, heard);
		}
		finally
		{
			GUIEventManager.m_OnBuyBadgeClbck -= listener;
			GUIEventManager.m_OnSwitchBadgeClbck -= listener;
		}
	}

	// A planet skin is bought for its shop price, taken at once; an owned one is refused.
	[Fact]
	public void PlanetSkinIsBoughtForItsShopPrice()
	{
		using HeroGame game = new HeroGame("{\"planet\": {\"PlanetSkins\": {\"skins\": {\"ice\": {}}}}}");
		BuildingManager buildings = game.m_Manager.m_BuildingManager;
		buildings.m_MyGameManager = game.m_Manager;
		Assert.Equal(InstanceErrors.YouAlreadyHaveThisSkin, buildings.BuyPlanetSkin("ice"));
		Assert.Equal(InstanceErrors.NoError, buildings.BuyPlanetSkin("lava"));
		Assert.Equal(300, game.Info.Crystals);
		JSONClass sent = game.Sent();
		Assert.Equal("DorsaLor.Network.Request.Planet.BuyPlanetSkinRequest", (string)sent["type"]);
		Assert.Equal("lava", (string)sent["skin"]);
	}
}
