using System;
using System.Collections.Generic;
using System.Reflection;
using DorsaLor.Network.API;
using DorsaLor.Scripts;
using FENNOVO;
using Servers;
using SimpleJSONExt;
using UnityEngine;
using Xunit;

public class SignInTests
{
	/// <summary>
	/// The API and auth hosts on one loopback port: keeps each command with its data and answers
	/// from the test's table (command → reply JSON); a command the table lacks gets no answer.
	/// </summary>
	private sealed class Hosts : IDisposable
	{
		/// <summary>
		/// Each request's path and its X-Sign header, in arrival order; a request sent without a
		/// sign leaves an entry ending in ":".
		/// </summary>
		public readonly List<string> m_Signs = new List<string>();
		/// <summary>
		/// The handler adds to this list and the test reads it, and both sides take the lock on
		/// m_Sent first.
		/// </summary>
		public readonly List<KeyValuePair<string, JSONClass>> m_Sent = new List<KeyValuePair<string, JSONClass>>();
		/// <summary>
		/// Path to reply body; the same reply is given every time that command arrives.
		/// </summary>
		public readonly Dictionary<string, string> m_Replies = new Dictionary<string, string>();
		/// <summary>
		/// Replies given once, before the table's.
		/// </summary>
		public readonly Dictionary<string, string> m_FirstReplies = new Dictionary<string, string>();
		public readonly APIClient m_Client;
		/// <summary>
		/// Tests add handlers to this field and then call Subscribe again, so that the client takes
		/// them.
		/// </summary>
		public APIClient.ApiSubscriptions m_Ui;
		public readonly ApiServer m_Api;
		private readonly HttpHost m_Host;

		/// <param name="apiStandIn">the API and auth stand-in (its own accounts) answers instead of the table</param>
		public Hosts(bool apiStandIn = false)
		{
			// The port is read back after construction, and the sender and Auth are pointed at it.
			m_Host = new HttpHost("jobs-a", 0, request =>
			{
				string reply;
				lock (m_Sent)
				{
					m_Signs.Add(request.Path + ":" + request.Header("X-Sign"));
					m_Sent.Add(new KeyValuePair<string, JSONClass>(request.Path, (JSONClass)JSONNode.Parse(request.BodyText)["data"]));
					// A one-off reply wins and is removed, so a second request for that command
					// gets the table's. With "CHARACTERS" in both dictionaries, the first call is
					// refused and the second succeeds. A command in neither gets an ERROR body
					// with msg "test_stop".
					if (m_FirstReplies.TryGetValue(request.Path, out reply))
						m_FirstReplies.Remove(request.Path);
					else if (!m_Replies.TryGetValue(request.Path, out reply))
						reply = "{\"status\":\"ERROR\",\"data\":{\"msg\":\"test_stop\"}}";
				}
				// Always HTTP 200, so success or failure is only in the JSON "status".
				return HttpReply.Text(200, reply);
			});
			// The API host and the auth host both go to loopback on the table host's port.
			APIClientSender.DEF_API = "127.0.0.1";
			APIClientSender.DEF_AUTH = "127.0.0.1";
			APIClientSender.m_APIPort = m_Host.Port;
			Auth.m_Port = m_Host.Port;
			if (apiStandIn)
			{
				m_Api = new ApiServer();
				APIClientSender.m_APIPort = m_Api.ApiPort;
				Auth.m_Port = m_Api.AuthPort;
			}
			// The lobby: no game scene, so no GameManager left by an earlier test.
			if (GameManager.GetGameManager() != null)
				UnityEngine.Object.DestroyImmediate(GameManager.GetGameManager().gameObject);
			// Any GameManager is removed first, so the client starts as in the lobby.
			m_Client = new GameObject("APIClient").AddComponent<APIClient>();
			// The GUI windows are scene content: the UI events go to the test instead.
			typeof(APIClient).GetField("m_Subscriptions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_Client, default(APIClient.ApiSubscriptions));
			// Once the handlers are cleared, only the test's m_Ui receives the UI events.
			m_Client.Subscribe(m_Ui);
			APIClientSender sender = m_Client.GetComponent<APIClientSender>();
			// The sender then makes plain connections to the loopback hosts.
			sender.m_APISSL = false;
			sender.m_AuthSSL = false;
		}

		public int Count(string command)
		{
			lock (m_Sent)
				return m_Sent.FindAll(p => p.Key == command).Count;
		}

		public string[] Commands()
		{
			lock (m_Sent)
				return m_Sent.ConvertAll(p => p.Key).ToArray();
		}

		/// <summary>
		/// Gives the data of the latest request for that command; a command that was never sent
		/// gives null.
		/// </summary>
		public JSONClass Data(string command)
		{
			lock (m_Sent)
				return m_Sent.FindLast(p => p.Key == command).Value;
		}

		/// <summary>
		/// Only stores the region, login and password and picks the region. AUTH is sent by
		/// whatever the test calls next, such as SetUserState(UserState.Init).
		/// </summary>
		public void SignIn(string login, string pas)
		{
			PlayerPrefsHelper.SetRegionPrefix("eu-west");
			PlayerPrefsHelper.SetLogin(login);
			PlayerPrefsHelper.SetPassword(pas);
			m_Client.OnChoseRegion("eu-west");
		}

		public void RunUntil(Func<bool> done)
		{
			// Stops after 300 frames even if done never holds, so a failure shows in the caller's
			// asserts and not here.
			for (int i = 0; i < 300 && !done(); i++)
				EngineHost.RunFrame();
		}

		/// <summary>
		/// A new account on the stand-in, with the mail or without, signed in up to its first hero.
		/// </summary>
		public void Register(string mail = null)
		{
			// An empty stored login means no account to reuse. Removing the last player makes the
			// wait below end only once a new hero is current.
			SignIn("", "");
			PlayerPrefsHelper.DeleteUseLastPlayer();
			if (mail == null)
				m_Client.RegisterPlayer();
			else
				m_Client.MailBind(mail, "mailpw");
			RunUntil(() => m_Client.GetUseLastPlayer() != null);
		}

		public void Dispose()
		{
			m_Host.Dispose();
			if (m_Api != null)
				m_Api.Dispose();
			UnityEngine.Object.DestroyImmediate(m_Client.gameObject);
		}
	}

	[Fact]
	public void RegisterChainsAuthCharactersAndCreatesTheDefaultHero()
	{
		using (Hosts hosts = new Hosts())
		{
			// The region is picked before any reply is set, and it is stored at once.
			hosts.m_Client.OnChoseRegion("eu-west");
			Assert.Equal("eu-west", PlayerPrefsHelper.GetRegionPrefix());
			hosts.m_Replies["REGISTER"] = "{\"status\":\"OK\",\"data\":{\"id\":\"77\",\"pas\":\"secret\"}}";
			hosts.m_Replies["AUTH"] = "{\"status\":\"OK\",\"data\":{\"token\":\"tok\",\"binds\":[]}}";
			hosts.m_Replies["CHARACTERS"] = "{\"status\":\"OK\",\"data\":{\"name\":\"n\",\"v\":2,\"characters\":[]}}";
			hosts.m_Replies["CREATE_CHAR"] = "{\"status\":\"OK\",\"data\":{\"herotype\":\"Destruction\",\"charId\":\"77_*_1\"}}";
			// The skill level is stored before registering, because REGISTER carries it as
			// "skillLevel".
			PlayerPrefsHelper.SetSkillLevel("pro");

			hosts.m_Client.RegisterPlayer();
			// GO_TO_PLANET has no reply in the table, so it gets the "test_stop" error. The wait
			// only needs the command to have been sent.
			hosts.RunUntil(() => Array.IndexOf(hosts.Commands(), "GO_TO_PLANET") >= 0);

			// The CHARACTERS reply lists no heroes, so the default hero is created before the
			// planet is entered.
			Assert.Equal(new[] { "REGISTER", "AUTH", "CHARACTERS", "CREATE_CHAR", "GO_TO_PLANET" }, hosts.Commands());
			Assert.Equal("pro", (string)hosts.Data("REGISTER")["skillLevel"]);
			Assert.Equal("77", PlayerPrefsHelper.GetLogin());
			Assert.Equal("secret", (string)hosts.Data("AUTH")["pas"]);
			Assert.Equal("Destruction", (string)hosts.Data("CREATE_CHAR")["herotype"]);
			Assert.Equal("77_*_1", (string)hosts.Data("GO_TO_PLANET")["charId"]);

			// A hero the server refuses: its word is shown.
			string shown = null;
			// Only the message text is kept, so the test can compare it with the server's msg.
			hosts.m_Ui.OnOkErrorMessage += (action, header, text, send) => shown = text;
			hosts.m_Client.Subscribe(hosts.m_Ui);
			// From now on the table refuses every hero creation.
			hosts.m_Replies["CREATE_CHAR"] = "{\"status\":\"ERROR\",\"data\":{\"msg\":\"char_limit\"}}";
			hosts.m_Client.CreateNewCharacter(HeroType.Druid);
			hosts.RunUntil(() => shown != null);
			Assert.Equal("char_limit", shown);
		}
	}

	[Fact]
	public void TheArenasListBringsTheHomePlanetsLevelWhoseDescriptionMakesItsGameManager()
	{
		using (CdnServer cdn = new CdnServer(ServerEnd.DataFile(".")))
		{
			if (GameHelper.m_Instance == null)
				new GameObject("Network").AddComponent<GameHelper>().enabled = false;
			// The lists as the CDN serves them: the admin list names the CDN as the asset host.
			using System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();
			Func<string, JSONClass> list = path => (JSONClass)JSONNode.Parse(http.GetStringAsync(cdn.AdminUrl + "dictionary/release/" + path).Result);
			CommonParameters.PrepareParameters(list("adminparams/adminparams_v1.json"));
			// Both the pref and the cached file are removed, so the loop below waits for a fresh
			// download of the planet scene.
			PlayerPrefs.DeleteKey("Scene_PlanetScene");
			System.IO.File.Delete(PrefabManager.GetPathForFile("Scene_PlanetScene"));
			ArenasInfo.PrepareArenas(list("arenas/arenas_v1.json"));
			// Runs at most 300 frames, until the download started by PrepareArenas leaves its
			// file.
			for (int i = 0; i < 300 && !System.IO.File.Exists(PrefabManager.GetPathForFile("Scene_PlanetScene")); i++)
				EngineHost.RunFrame();
			Assert.Equal(1, PlayerPrefs.GetInt("Scene_PlanetScene"));

			// The level as BaseNetwork.ConnectToRoom loads it; the GameManager prefab is engine content.
			PrefabManager.InitFirstPrefabs();
			EngineHost.RegisterResource("PermanentPrefabs/GameManager", EngineHost.CreatePrefab("GameManager", typeof(GameManager), typeof(ArenaManager)));
			bool loaded = false;
			// The level name and callback are set before the loader is created, and loaded is
			// asserted right after AddComponent. So the load has finished by the time the
			// component is added.
			SceneLoader.m_LoadingLevelName = ApiServer.c_HomeLevel;
			SceneLoader.m_SceneLoadedCallback = root => loaded = true;
			SceneLoader loader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
			Assert.True(loaded);
			Assert.Same(GameManager.GetGameManager(), loader.m_MyGameManager);
			Assert.True(loader.m_MyGameManager.IsPlanetBuilding());
		}
	}

	[Fact]
	public void StoredLoginSignsInAndSignsTheCharacterListWithTheNewToken()
	{
		using (Hosts hosts = new Hosts())
		{
			hosts.SignIn("41", "pw41");
			PlayerPrefsHelper.DeleteUseLastPlayer();
			hosts.m_Replies["AUTH"] = "{\"status\":\"OK\",\"data\":{\"token\":\"tok41\",\"binds\":[{\"id\":\"a@b.c\",\"type\":\"mail\"}]}}";
			hosts.m_Replies["CHARACTERS"] = "{\"status\":\"OK\",\"data\":{\"name\":\"n\",\"v\":2,\"current\":\"41_*_2\",\"characters\":[{\"id\":\"41_*_1\",\"public\":{\"l\":3}},{\"id\":\"41_*_2\",\"public\":{\"l\":1}}]}}";

			// UserState.Init starts signing in with the stored login.
			hosts.m_Client.SetUserState(UserState.Init);
			// Waits first for CHARACTERS to be sent, then for the client to choose a hero from its
			// reply.
			hosts.RunUntil(() => hosts.Count("CHARACTERS") == 1);
			hosts.RunUntil(() => hosts.m_Client.GetUseLastPlayer() != null);

			Assert.Equal(new[] { "AUTH", "CHARACTERS" }, hosts.Commands());
			Assert.Equal("41", (string)hosts.Data("AUTH")["id"]);
			Assert.Equal("pw41", (string)hosts.Data("AUTH")["pas"]);
			Assert.Equal("a@b.c", PlayerPrefsHelper.GetMail());
			Assert.Equal("41", (string)hosts.Data("CHARACTERS")["login"]);
			// The second entry is the CHARACTERS request; an empty X-Sign would end it with ":".
			Assert.False(hosts.m_Signs[1].EndsWith(":"), "CHARACTERS goes signed with the token AUTH gave");
			Assert.Equal(2, hosts.m_Client.GetPlayer().GetCharacters().Count);
			// The list's "current" picks the second hero, although the first has the higher level.
			Assert.Equal("41_*_2", hosts.m_Client.GetUseLastPlayer());
		}
	}

	[Fact]
	public void AStoredLoginTheServerDoesNotKnowIsForgottenInsteadOfSignedInAgainAndAgain()
	{
		using (Hosts hosts = new Hosts())
		{
			hosts.SignIn("42", "pw42");
			hosts.m_Replies["AUTH"] = "{\"status\":\"ERROR\",\"data\":{\"msg\":\"no_such_player\"}}";

			hosts.m_Client.SetUserState(UserState.Init);
			// A second AUTH never comes, so this wait runs out its 300 frames; the assert then
			// proves that no retry was sent.
			hosts.RunUntil(() => hosts.Count("AUTH") > 1);

			Assert.Equal(new[] { "AUTH" }, hosts.Commands());
			// The unknown login is wiped from the prefs instead of being kept for the next start.
			Assert.Equal(string.Empty, PlayerPrefsHelper.GetLogin());

			// A wrong password is answered once, not signed in with again and again.
			hosts.SignIn("43", "wrong");
			// The login is stored again first, so this refusal counts as one more AUTH, for a
			// total of two.
			hosts.m_Replies["AUTH"] = "{\"status\":\"ERROR\",\"data\":{\"msg\":\"incorrect_password\"}}";
			hosts.m_Client.SetUserState(UserState.Init);
			// Waits for a third AUTH, which never comes.
			hosts.RunUntil(() => hosts.Count("AUTH") > 2);

			Assert.Equal(new[] { "AUTH", "AUTH" }, hosts.Commands());
		}
	}

	[Fact]
	public void ARequestRefusedAsTooOftenIsSentAgainItselfWhileANewerOneIsAnswered()
	{
		using (Hosts hosts = new Hosts())
		{
			APIClientSender sender = hosts.m_Client.GetComponent<APIClientSender>();
			// The sender is set up directly, without the client's sign-in chain.
			sender.Init("eu-west");
			hosts.m_FirstReplies["CHARACTERS"] = "{\"status\":\"ERROR\",\"data\":{\"msg\":\"req_too_often\"}}";
			hosts.m_Replies["CHARACTERS"] = "{\"status\":\"OK\",\"data\":{\"characters\":[]}}";
			hosts.m_Replies["CHAR"] = "{\"status\":\"OK\",\"data\":{}}";
			ApiResponse characters = null;
			// Sent first and refused as too often. Sent second, CHAR is answered while CHARACTERS
			// waits to be resent.
			sender.SendRequest(API.RequestType.CHARACTERS, new JSONClass(), null, new Request.ApiResponseCallBack(r => characters = r));
			sender.SendRequest(API.RequestType.CHAR, new JSONClass(), null, new Request.ApiResponseCallBack(r => { }));

			// Up to three rounds of 300 frames, because the resend may take longer than one round.
			for (int i = 0; i < 3 && characters == null; i++)
				hosts.RunUntil(() => characters != null);

			Assert.Equal(2, hosts.Count("CHARACTERS"));
			Assert.Equal(1, hosts.Count("CHAR"));
			Assert.NotNull(characters);
			Assert.True(characters.Ok);
		}
	}

	// The stored login enters the home planet through the game server, and the planet is
	// built around the main house and the landing point the server has for a new character.
	[Fact]
	public void StoredLoginEntersTheHomePlanetBuiltAroundItsMainHouseAndLandingPoint()
	{
		// Kept, so that the finally block can restore it.
		string domen = GameHelper.Domen;
		using (CdnServer cdn = new CdnServer(ServerEnd.DataFile(".")))
		using (Hosts hosts = new Hosts(true))
		using (GameServer server = new GameServer(hosts.m_Api))
		try
		{
			// A stored login, whose first entry found no game server.
			bool refused = false;
			// The first entry finds no game server and shows an error; the wait ends on that
			// error.
			hosts.m_Ui.OnOkErrorMessage += (action, header, text, send) => refused = true;
			hosts.m_Client.Subscribe(hosts.m_Ui);
			hosts.Register();
			hosts.RunUntil(() => refused);
			// The hosts as the start wires them; the lists from this CDN, not those an earlier run kept.
			server.Pack = args => { int size; byte[] message = UnnyNetPacker.PackObject(out size, args); return Tuple.Create(message, size); };
			server.Unpack = (message, size) => { int count; return UnnyNetPacker.UnpackObject(message, size, out count); };
			server.CellKey = HexGridSphere.GetKeyForVector;
			hosts.m_Api.GameServerPort = server.Port;
			GameHelper.Domen = cdn.AdminUrl;
			// Removing the cached versions list makes the lists come from this CDN.
			System.IO.File.Delete(PrefabManager.GetPathForFile("VersionsList_release"));
			// Engine content: the Network prefab, the shipped asset versions, the planet scene's SceneLoader and
			// the GameManager prefab with its surface.
			GameObject network = new GameObject("Network");
			network.AddComponent<BaseNetwork>();
			network.AddComponent<GameHelper>();
			EngineHost.RegisterResource("Assets_Version_Standalone", new TextAsset(System.IO.File.ReadAllText(ServerEnd.DataFile("Resources/Assets_Version_Standalone.txt"))));
			EngineHost.RegisterScene(ApiServer.c_HomeLevel, () => new GameObject("SceneLoader").AddComponent<SceneLoader>());
			GameObject manager = EngineHost.CreatePrefab("GameManager", typeof(GameManager), typeof(ArenaManager), typeof(PhysicsManager));
			GameObject surface = EngineHost.CreatePrefab("Planet", typeof(MeshFilter), typeof(HexGridEditable));
			surface.GetComponent<HexGridEditable>().m_Depth = 2;
			surface.transform.SetParent(manager.transform, false);
			// The GameManager prefab carries the planet surface as a child, with depth 2.
			EngineHost.RegisterResource("PermanentPrefabs/GameManager", manager);

			hosts.m_Client.InitAwake();
			Func<BuildingManager> planet = () => GameManager.GetGameManager() == null ? null : GameManager.GetGameManager().m_BuildingManager;
			// Up to 600 frames. After each frame the game server is polled, because it only
			// advances when the test polls it.
			for (int i = 0; i < 600 && (planet() == null || planet().m_MainHouse == null); i++)
			{
				EngineHost.RunFrame();
				server.Poll();
			}
			List<BuildingType> types = new List<BuildingType>();
			foreach (BuildingBase building in planet().GetAllBuildings().Values)
			{
				types.Add(building.m_BuildingType);
				// Every building must stand on a hex that the planet's grid knows.
				Assert.NotNull(planet().m_HexGrid.GetHexForKey(building.m_BuildPosition.m_Key));
			}
			Assert.Equal(new List<BuildingType> { BuildingType.MainHouse, BuildingType.LandingPoint }, types);
		}
		finally
		{
			// Shared statics are restored, so later tests see the original host and no registered
			// content.
			GameHelper.Domen = domen;
			EngineHost.RegisterResource("Assets_Version_Standalone", null);
			EngineHost.RegisterResource("PermanentPrefabs/GameManager", null);
			// The planet's profile kept its character as the current one.
			PlayerPrefsHelper.ClearCurrentChar();
		}
	}

	[Fact]
	public void MailRegistersWithoutALoginAndOpensTheConflictWhenBoundElsewhere()
	{
		using (Hosts hosts = new Hosts(true))
		{
			// Registers through a mail bind, so the new account owns the address.
			hosts.Register("m@x.y");
			string first = PlayerPrefsHelper.GetLogin();
			Assert.False(string.IsNullOrEmpty(first));
			Assert.Equal("m@x.y", PlayerPrefsHelper.GetMail());
			// A mail account's password is the one given with the address.
			Assert.Equal("mailpw", PlayerPrefsHelper.GetPassword());

			// Another account asks for the same address: the stand-in finds it on the first.
			hosts.Register();
			// Filled from the conflict event: the account that owns the address, the one signed in
			// now, and the bind details.
			JSONClass current = null, connected = null, bind = null;
			bool? resolved = null;
			hosts.m_Ui.OnOpenConflict += (con, cur, b) => { connected = con; current = cur; bind = b; };
			hosts.m_Ui.OnResolveSocConflict += ok => resolved = ok;
			hosts.m_Client.Subscribe(hosts.m_Ui);
			hosts.m_Client.MailBind("m@x.y", "mailpw");
			hosts.RunUntil(() => bind != null);
			// The address is found on the first account; the current one is the newly registered
			// account.
			Assert.Equal(first, (string)connected["id"]);
			Assert.Equal(PlayerPrefsHelper.GetLogin(), (string)current["id"]);
			Assert.Equal(1, connected["chars"].Count);
			// Crystals is compared as a string: "0".
			Assert.Equal("0", (string)connected["private"]["Crystals"]);
			Assert.Equal("m@x.y", (string)bind["bindid"]);
			Assert.Equal("mailpw", (string)bind["token"]);

			// Keeping the current account moves the address to it: a third account's BIND finds it there.
			string second = (string)current["id"];
			// Keeps the current account, which moves the address to it.
			hosts.m_Client.ResolveConflict(second, BindType.mail, bind["bindid"], bind["token"]);
			hosts.RunUntil(() => resolved != null);
			Assert.True(resolved);
			// A third account asks for the address, and the conflict now names the second account.
			hosts.Register();
			bind = null;
			resolved = null;
			hosts.m_Client.MailBind("m@x.y", "mailpw");
			hosts.RunUntil(() => bind != null);
			Assert.Equal(second, (string)connected["id"]);

			// Taking the other account signs in with its id and pas.
			hosts.m_Client.ResolveConflict((string)connected["id"], BindType.mail, bind["bindid"], bind["token"]);
			// Taking the connected account signs in as it; the wait ends once the client's login
			// has switched.
			hosts.RunUntil(() => hosts.m_Client.GetPlayer().GetLogin() == second);
			Assert.True(resolved);
			Assert.Equal(second, PlayerPrefsHelper.GetLogin());
			Assert.Equal(second, hosts.m_Client.GetPlayer().GetLogin());
		}
	}

	[Fact]
	public void ResolvingToTheConnectedAccountSignsInWithItAndOldAccountsAutoMergeTheBestHero()
	{
		using (Hosts hosts = new Hosts())
		{
			hosts.SignIn("60", "pw60");
			bool? resolved = null;
			UnityEngine.Events.UnityAction merge = null, dismiss = null;
			// The "bound" message's OK action is kept, so the test can press it later.
			hosts.m_Ui.OnOkErrorMessage += (action, header, text, send) => dismiss = action;
			hosts.m_Ui.OnResolveSocConflict += ok => resolved = ok;
			// The merge offer's action is kept as well.
			hosts.m_Ui.OnShowWinStarter += (action, close) => merge = action;
			hosts.m_Client.Subscribe(hosts.m_Ui);
			hosts.m_Replies["RESOLVE"] = "{\"status\":\"OK\",\"data\":{\"type\":\"mail\",\"id\":\"61\",\"pas\":\"pw61\"}}";
			hosts.m_Replies["AUTH"] = "{\"status\":\"OK\",\"data\":{\"token\":\"t61\"}}";
			// An old (v1) account: no "v" in the list.
			hosts.m_Replies["CHARACTERS"] = "{\"status\":\"OK\",\"data\":{\"name\":\"n\",\"characters\":[{\"id\":\"61_*_1\",\"public\":{\"l\":5}},{\"id\":\"61_*_2\",\"public\":{\"l\":9}}]}}";

			// Asks to use account 61. The RESOLVE reply gives its id and password, and AUTH then
			// signs in with them.
			hosts.m_Client.ResolveConflict("61", BindType.mail, "m@x.y", "mailpw");
			hosts.RunUntil(() => dismiss != null);

			JSONClass resolve = hosts.Data("RESOLVE");
			Assert.Equal("60", (string)resolve["login"]);
			Assert.Equal("61", (string)resolve["playerToUse"]);
			Assert.Equal("m@x.y", (string)resolve["bindid"]);
			Assert.True(resolved);
			Assert.Equal("61", (string)hosts.Data("AUTH")["id"]);
			Assert.Equal("pw61", (string)hosts.Data("AUTH")["pas"]);

			// The "bound" message is dismissed; then the two old heroes are offered for merging.
			dismiss();
			// The merge is offered only after the message is dismissed, because the list has no
			// "v" and so is an old account.
			Assert.NotNull(merge);
			hosts.m_Replies["MERGE_CHARS"] = "{\"status\":\"OK\",\"data\":{}}";
			merge();
			// The merge is followed by a second AUTH, which the wait looks for.
			hosts.RunUntil(() => hosts.Count("AUTH") == 2);
			// The hero with level 9 is sent, not the one with level 5.
			Assert.Equal("61_*_2", (string)hosts.Data("MERGE_CHARS")["charId"]);
			Assert.Equal(2, hosts.Count("AUTH"));
		}
	}

	[Fact]
	public void TransferAsksTheServerAndAnAccountMovedToAnotherRegionSignsInThere()
	{
		using (Hosts hosts = new Hosts())
		{
			hosts.SignIn("70", "pw70");
			hosts.m_Replies["TRANSFER"] = "{\"status\":\"OK\",\"data\":{}}";
			hosts.m_Replies["AUTH"] = "{\"status\":\"OK\",\"data\":{\"token\":\"t70\"}}";
			// Signing in again after the transfer: the account now lives in the other region.
			hosts.m_Replies["CHARACTERS"] = "{\"status\":\"ERROR\",\"data\":{\"msg\":\"err_transfer\",\"id\":\"71\",\"pas\":\"pw71\",\"region\":\"us-central\"}}";

			// The CHARACTERS error "err_transfer" carries the new id, password and region, and the
			// client signs in with them.
			hosts.m_Client.Transfer("us-central");
			hosts.RunUntil(() => hosts.Count("AUTH") == 2);

			Assert.Equal("70", (string)hosts.Data("TRANSFER")["login"]);
			Assert.Equal("us-central", (string)hosts.Data("TRANSFER")["region"]);
			// The region prefix follows the region from the error.
			Assert.Equal("us-central", PlayerPrefsHelper.GetRegionPrefix());
			// Data gives the last AUTH, which uses the moved account's credentials.
			Assert.Equal("71", (string)hosts.Data("AUTH")["id"]);
			Assert.Equal("pw71", (string)hosts.Data("AUTH")["pas"]);
		}
	}

	[Fact]
	public void ARequestRefusedForAnOldTokenIsSentAgainAfterSigningInAgain()
	{
		using (Hosts hosts = new Hosts())
		{
			hosts.SignIn("80", "pw80");
			hosts.m_Replies["AUTH"] = "{\"status\":\"OK\",\"data\":{\"token\":\"t80\"}}";
			// The first CHARACTERS is refused for its token. The client signs in again with the
			// stored login and resends CHARACTERS, which the table then answers.
			hosts.m_FirstReplies["CHARACTERS"] = "{\"status\":\"ERROR\",\"data\":{\"msg\":\"auth_error\"}}";
			hosts.m_Replies["CHARACTERS"] = "{\"status\":\"OK\",\"data\":{\"name\":\"n\",\"v\":2,\"characters\":[{\"id\":\"80_*_1\",\"public\":{\"l\":1}}]}}";

			hosts.m_Client.GetCharacters("80");
			hosts.RunUntil(() => hosts.Count("CHARACTERS") == 2);

			// Proves the order: the refused request, AUTH, then the resend.
			Assert.Equal(new[] { "CHARACTERS", "AUTH", "CHARACTERS" }, hosts.Commands());
			Assert.Equal("80", (string)hosts.Data("AUTH")["id"]);
			Assert.Equal("pw80", (string)hosts.Data("AUTH")["pas"]);
		}
	}

	[Fact]
	public void UnbindingTheMailForgetsTheStoredAddress()
	{
		using (Hosts hosts = new Hosts(true))
		{
			hosts.Register("u@v.w");
			Assert.True(PlayerPrefsHelper.HasMail());

			hosts.m_Client.UnbindSocial(BindType.mail);
			hosts.RunUntil(() => !PlayerPrefsHelper.HasMail());

			Assert.False(PlayerPrefsHelper.HasMail());
		}
	}
}
