/*
 * Four xUnit tests drive the network layer through public entry points, with private fields
 * reached by reflection where needed. The first test starts a real HTTP listener on a free
 * loopback port and points an APIClientSender at it. It then pumps engine frames until the reply
 * callback fires. The others check the HTTPS URL built for an SSL API, whether the shop cancels or
 * keeps an in-app purchase in PlayerPrefs, chat pack and parse round trips, and the id slice a
 * scene info request carries.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Billing;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.Network.API;
using DorsaLor.Network.Chat;
using SimpleJSONExt;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	[Fact]
	public void ApiCommandReachesALoopbackServerOverUnityWebRequestAndItsReplyIsHandled()
	{
		// Binding to port 0 lets the operating system choose a free port. The probe is stopped at
		// once so the HttpListener below can take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener server = new HttpListener();
		// HttpListener prefixes must end with a slash; a root prefix also matches request paths
		// such as /CHARACTERS.
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		string path = null, body = null;
		// The worker thread serves exactly one request and records its path and body for the
		// asserts after the frame loop. The reply is the smallest OK payload with the chars key
		// that DataContains looks for.
		Task serve = Task.Run(() =>
		{
			HttpListenerContext ctx = server.GetContext();
			path = ctx.Request.Url.AbsolutePath;
			body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			byte[] reply = Encoding.UTF8.GetBytes("{\"status\":\"OK\",\"data\":{\"chars\":[]}}");
			ctx.Response.OutputStream.Write(reply, 0, reply.Length);
			ctx.Response.Close();
		});

		// The sender's API connection, pointed at this machine.
		APIClientSender sender = new GameObject("api").AddComponent<APIClientSender>();
		// m_API is private, so reflection swaps in an API aimed at the probed loopback port with
		// the SSL flag false, which gives plain http.
		typeof(APIClientSender).GetField("m_API", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(sender, new API("127.0.0.1", port, false));
		ApiResponse response = null;
		JSONClass data = new JSONClass();
		data["login"] = "tester";
		// The callback only stores the response, so response stays null until the reply has been
		// handled.
		sender.SendRequest(API.RequestType.CHARACTERS, data, null, new Request.ApiResponseCallBack(r => response = r));

		// The request only progresses while EngineHost.RunFrame drives the engine. At most 500
		// frames with 10 ms sleeps give about five seconds, and the loop ends as soon as the
		// callback has set response.
		for (int i = 0; i < 500 && response == null; i++)
		{
			EngineHost.RunFrame();
			Thread.Sleep(10);
		}
		server.Stop();

		Assert.Equal("/CHARACTERS", path);
		JSONClass sent = (JSONClass)JSONNode.Parse(body);
		// The sent body wraps the caller's payload under data and adds a non-empty reqid beside
		// it.
		Assert.False(string.IsNullOrEmpty(sent["reqid"]));
		Assert.Equal("tester", (string)sent["data"]["login"]);
		Assert.NotNull(response);
		Assert.True(response.Ok);
		Assert.True(response.DataContains("chars"));
	}

	[Fact]
	public void AnSslApiAsksOverHttpsOnAnyPort()
	{
		// The private request field holds the API's request pool; reading it lets the test reach a
		// command's connection and call its URL builder directly.
		var pool = (DorsaLor.Network.HttpRequest.IHttpRequest)typeof(API).GetField("request", BindingFlags.NonPublic | BindingFlags.Instance)
			.GetValue(new API("127.0.0.1", 8089, true));
		var command = pool.Send("CHARACTERS", new JSONClass());
		object connection = command.GetType().GetField("mConnection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command);
		// With the SSL flag true the scheme becomes https while the given port 8089 is kept.
		Assert.Equal("https://127.0.0.1:8089/CHARACTERS", connection.GetType().GetMethod("GetUrl").Invoke(connection, new object[] { "CHARACTERS" }));
	}

	[Fact]
	public void ShopPurchaseIsCancelledWhenTheStoreAnswersUnpaidAndKeptForValidationWhenPaid()
	{
		ShopParameters.InitShop((JSONClass)JSONNode.Parse(
			"{\"InApps\":{\"levels\":[{\"text\":\"crystals_1\",\"params\":{\"inapptype\":\"Crystals\",\"id\":\"crystals_1\",\"Crystals\":100}}]}," +
			"\"Chests\":{\"levels\":[]},\"SkinsChance\":{\"params\":{},\"levels\":[]}}"));
		ShopParameters.RefreshStoreProducts();
		string id = ShopParameters.GetInAppPurchase("crystals_1").m_PurchaseId;
		string cancelled = null;
		ShopParameters.OnInAppPurchaseCancelled = i => cancelled = i;
		// all_inapps counts purchases kept for server validation. Reading its current value keeps
		// the assertions valid whatever earlier runs left there.
		int saved = PlayerPrefs.GetInt("all_inapps", 0);

		// With no paid answer queued, the store answers unpaid: the cancel callback receives the
		// purchase id and the counter does not move.
		ShopParameters.BuyItem(id);
		Assert.Equal(id, cancelled);
		Assert.Equal(saved, PlayerPrefs.GetInt("all_inapps", 0));

		// Only the test's own call makes the store answer paid: the receipt is kept for the server.
		cancelled = null;
		// After a paid answer the receipt is stored under rec_ plus the old count, and the counter
		// rises by one. For a saved count of 3, the receipt goes to rec_3 and all_inapps becomes
		// 4.
		BillingService.SetNextPurchasePaid(id, "receipt-1");
		ShopParameters.BuyItem(id);
		Assert.Null(cancelled);
		Assert.Equal(saved + 1, PlayerPrefs.GetInt("all_inapps", 0));
		Assert.Equal("receipt-1", PlayerPrefs.GetString("rec_" + saved));
		// Puts the counter back and deletes the three keys this purchase wrote, so the next run
		// starts from the same count.
		PlayerPrefs.SetInt("all_inapps", saved);
		foreach (string key in new[] { "id_", "rec_", "guid_" })
			PlayerPrefs.DeleteKey(key + saved);
	}

	[Fact]
	public void ChatMessagesPackedToJsonParseBackIntoTheSameKind()
	{
		JSONClass regular = RegularChatMessage.PackToJson("g7", "Wolves", GuildApi.GuildType.PRIVATE, "p1", "Ann", 12,
			PlayerPrivileges.Status.Newbie, "hello");
		// The sender is given as room and resource, and the third argument becomes the message
		// Time.
		RegularChatMessage parsed = ChatMessage.Parse("gl_en_1@conference.localhost/p1", regular.ToString(), 1000) as RegularChatMessage;
		Assert.NotNull(parsed);
		Assert.Equal("p1", parsed.PlayerId);
		Assert.Equal("Ann", parsed.CharName);
		Assert.Equal("hello", parsed.Message);
		Assert.Equal(12, parsed.BadgeId);
		Assert.True(parsed.HasGuild());
		Assert.Equal(GuildApi.GuildType.PRIVATE, parsed.GuildType);
		Assert.Equal(1000, parsed.Time);

		JSONClass invite = new JSONClass();
		invite[SystemChatMessage.PLAYER_ID] = "p2";
		invite[SystemChatMessage.PARTY_ID] = "party9";
		invite[CustomMatchChatMessage.ARENA_NAME] = "Arena_1";
		invite[CustomMatchChatMessage.MEMBERS_COUNT].AsInt = 3;
		// A system message of type CUSTOM_MATCH parses to CustomMatchChatMessage. Because the
		// invite carries no guild fields, HasGuild is false.
		ChatMessage match = ChatMessage.Parse("p2@localhost", SystemChatMessage.PackToJson(SystemChatMessage.SystemMessageType.CUSTOM_MATCH, invite).ToString(), 5);
		CustomMatchChatMessage custom = Assert.IsType<CustomMatchChatMessage>(match);
		Assert.Equal("party9", custom.PartyId);
		Assert.Equal("Arena_1", custom.ArenaName);
		Assert.Equal(3, custom.MembersCount);
		Assert.False(custom.HasGuild);

		// A body that is not a JSON object is not a chat message.
		Assert.Null(ChatMessage.Parse("p3@localhost", "plain text", 5));
	}

	[Fact]
	public void SceneInfoRequestForCharactersSendsTheAskedSliceOfIds()
	{
		JSONArray ids = new JSONArray();
		foreach (string id in new[] { "p1_*_1", "p1_*_2", "p1_*_3" })
			ids.Add(id);
		// Start 1 and count 2 take the ids at indexes 1 and 2, so p1_*_2 and p1_*_3 are sent.
		var request = new DorsaLor.Network.Request.Base.GetSceneInfoRequest(DorsaLor.Network.Request.Base.GetSceneInfoRequest.RequestType.MyCharactersFullInfo, ids, 1, 2, null);
		Assert.Equal(7, request.m_Request["r"].AsInt);
		Assert.Equal("[\"p1_*_2\",\"p1_*_3\"]", request.m_Request["characters"].ToString());
	}
}
