// Stands in for the game's API server ("<region>-api" host: POST /<COMMAND>) and auth server
// ("<region>-auth" host: POST /AUTH). Body {reqid, data}, reply {status: "OK"/"ERROR", data} with
// data.msg on an error, as DorsaLor.Network.HttpRequest.CommandRequest and ApiResponse read them.
// Plain in-memory accounts: REGISTER makes an account (id, pas) or finds the one bound to a social id;
// AUTH checks id/pas and hands out a fresh token (the previous one stops working) with the binds;
// commands sent with a login must carry X-Sign, the Base64 HMAC-SHA1 of the body's ASCII bytes keyed
// with that login's token (Connection.cs), else "no_token"/"auth_error". CHARACTERS, CHAR,
// CREATE_CHAR, DELETE_CHAR, GO_TO_PLANET, BIND, UNBIND, RESOLVE, HAS_ACCOUNT work on those accounts
// (a BIND of an id that another account holds answers already_bound with the bind and both accounts;
// RESOLVE keeping the signed-in account moves the bind to it, taking the holder answers its id/pas);
// GO_TO_PLANET hands out the game server's address with a one-time password that the game server
// stand-in (GameServer) takes back through TakeTicket. TRANSFER, MIGRATION and MERGE_CHARS
// (other regions, old accounts) have nothing to act on here and answer an error.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using SimpleJSONExt;

namespace Servers
{
	public sealed class ApiServer : IDisposable
	{
		private const string c_CharIdSeparator = "_*_";
		// The home planet's level name (BaseNetwork.PlanetScene).
		public const string c_HomeLevel = "PlanetScene";

		private sealed class Character
		{
			public string m_Id;
			public string m_HeroType;
			public int m_Level = 1;
			public long m_LastOnline;
		}

		private sealed class Account
		{
			public string m_Id;
			public string m_Pas;
			public string m_Token;
			public string m_Name;
			public string m_Current;
			public int m_NextChar = 1;
			public int m_Crystals;
			public readonly List<Character> m_Chars = new List<Character>();
			public readonly Dictionary<string, string> m_Binds = new Dictionary<string, string>();
		}

		public sealed class Ticket
		{
			public string m_CharId;
			public string m_Pas;
			public string m_Level;
			public string m_HeroType;
		}

		private readonly object m_Lock = new object();
		private readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
		private readonly Dictionary<string, Ticket> m_Tickets = new Dictionary<string, Ticket>();
		private readonly HttpHost m_Api;
		private readonly HttpHost m_Auth;
		private int m_NextAccount = 1;

		// Where GO_TO_PLANET sends the game: the game server stand-in's address (127.0.0.1 and its ports).
		public string GameServerIp = "127.0.0.1";
		public int GameServerPort;
		public int GameServerWPort;

		public ApiServer(int apiPort = 0, int authPort = 0)
		{
			m_Api = new HttpHost("api", apiPort, request => Handle(request, false));
			m_Auth = new HttpHost("auth", authPort, request => Handle(request, true));
		}

		public int ApiPort
		{
			get { return m_Api.Port; }
		}

		public int AuthPort
		{
			get { return m_Auth.Port; }
		}

		// The game server's side of GO_TO_PLANET: the ticket handed out for this character with this
		// password, removed so that it serves once; null when there is none.
		public Ticket TakeTicket(string charId, string pas)
		{
			lock (m_Lock)
			{
				Ticket ticket;
				if (charId == null || !m_Tickets.TryGetValue(charId, out ticket) || ticket.m_Pas != pas)
					return null;
				m_Tickets.Remove(charId);
				return ticket;
			}
		}

		private HttpReply Handle(HttpRequest request, bool auth)
		{
			if (request.Method != "POST")
				return HttpReply.Text(405, Error("bad_method").ToString());
			JSONClass body = JSONNode.Parse(request.BodyText) as JSONClass;
			if (body == null || !(body["data"] is JSONClass))
				return HttpReply.Text(400, Error("bad_request").ToString());
			JSONClass data = (JSONClass)body["data"];
			JSONClass reply;
			lock (m_Lock)
			{
				if (auth)
					reply = request.Path == "AUTH" ? Authenticate(data) : Error("unknown_command");
				else
					reply = Command(request, data);
			}
			return HttpReply.Text(200, reply.ToString());
		}

		private JSONClass Command(HttpRequest request, JSONClass data)
		{
			string login = data.ContainsKey("login") ? (string)data["login"] : null;
			Account account = null;
			if (request.Path != "REGISTER")
			{
				// A command for a login is signed with that login's token; GO_TO_PLANET and CHAR
				// name only the character, whose id starts with the login.
				if (login == null && data.ContainsKey("charId"))
					login = PlayerId((string)data["charId"]);
				if (login == null || !m_Accounts.TryGetValue(login, out account))
					return Error("no_such_player");
				string sign = request.Header("X-Sign");
				if (account.m_Token == null || sign == null)
					return Error("no_token");
				if (sign != Sign(request.Body, account.m_Token))
					return Error("auth_error");
			}
			switch (request.Path)
			{
				case "REGISTER": return Register(data);
				case "HAS_ACCOUNT": return Ok(new JSONClass());
				case "CHARACTERS": return Characters(account);
				case "CHAR": return Char(account, (string)data["charId"]);
				case "CREATE_CHAR": return CreateChar(account, (string)data["herotype"]);
				case "DELETE_CHAR": return DeleteChar(account, (string)data["charId"]);
				case "GO_TO_PLANET": return GoToPlanet(account, (string)data["charId"]);
				case "BIND": return Bind(account, (string)data["type"], (string)data["bindid"]);
				case "UNBIND": return Unbind(account, (string)data["type"]);
				case "RESOLVE": return Resolve(account, (string)data["type"], (string)data["bindid"], (string)data["playerToUse"]);
				default: return Error("unknown_command");
			}
		}

		// The Base64 HMAC-SHA1 of the body's ASCII form keyed with the token, as Connection.WithHmac makes it.
		public static string Sign(byte[] body, string token)
		{
			byte[] ascii = Encoding.ASCII.GetBytes(Encoding.UTF8.GetString(body));
			using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(token)))
				return Convert.ToBase64String(hmac.ComputeHash(ascii));
		}

		private static string PlayerId(string charId)
		{
			if (string.IsNullOrEmpty(charId))
				return null;
			int index = charId.IndexOf(c_CharIdSeparator, StringComparison.Ordinal);
			return index < 0 ? charId : charId.Substring(0, index);
		}

		private static string NewSecret()
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();
		}

		private JSONClass Register(JSONClass data)
		{
			string type = data.ContainsKey("type") ? (string)data["type"] : "none";
			string bindId = (string)data["bindid"];
			bool social = type != "none" && !string.IsNullOrEmpty(bindId);
			if (social)
			{
				foreach (Account bound in m_Accounts.Values)
				{
					string id;
					if (bound.m_Binds.TryGetValue(type, out id) && id == bindId)
					{
						// A mail account's token is its password.
						if (type == "mail" && bound.m_Pas != (string)data["token"])
							return Error("incorrect_password");
						return IdPas(bound);
					}
				}
			}
			Account account = new Account();
			account.m_Id = "p" + m_NextAccount++;
			account.m_Pas = social && type == "mail" ? (string)data["token"] : NewSecret();
			account.m_Name = "Player" + account.m_Id.Substring(1);
			if (social)
				account.m_Binds[type] = bindId;
			m_Accounts.Add(account.m_Id, account);
			return IdPas(account);
		}

		private static JSONClass IdPas(Account account)
		{
			JSONClass reply = new JSONClass();
			reply["id"] = account.m_Id;
			reply["pas"] = account.m_Pas;
			string mail;
			if (account.m_Binds.TryGetValue("mail", out mail))
				reply["mail"] = mail;
			return Ok(reply);
		}

		private JSONClass Authenticate(JSONClass data)
		{
			Account account;
			if (!m_Accounts.TryGetValue((string)data["id"] ?? string.Empty, out account))
				return Error("no_such_player");
			if (account.m_Pas != (string)data["pas"])
				return Error("wrong_player");
			account.m_Token = NewSecret();
			JSONClass reply = new JSONClass();
			reply["token"] = account.m_Token;
			JSONArray binds = new JSONArray();
			foreach (KeyValuePair<string, string> bind in account.m_Binds)
			{
				JSONClass pair = new JSONClass();
				pair["type"] = bind.Key;
				pair["id"] = bind.Value;
				binds.Add(pair);
			}
			reply["binds"] = binds;
			return Ok(reply);
		}

		private static JSONClass CharJson(Account account, Character character)
		{
			JSONClass json = new JSONClass();
			json["id"] = character.m_Id;
			JSONClass pub = new JSONClass();
			pub["name"] = account.m_Name;
			pub["herotype"] = character.m_HeroType;
			pub["l"].AsInt = character.m_Level;
			pub["last_online"].AsLong = character.m_LastOnline;
			pub["items"] = new JSONClass();
			json["public"] = pub;
			return json;
		}

		private JSONClass Characters(Account account)
		{
			JSONClass reply = new JSONClass();
			reply["name"] = account.m_Name;
			reply["__context"] = account.m_Id + ":" + account.m_Chars.Count;
			reply["v"].AsInt = 2;
			JSONArray chars = new JSONArray();
			foreach (Character character in account.m_Chars)
				chars.Add(CharJson(account, character));
			reply["characters"] = chars;
			if (account.m_Current != null)
				reply["current"] = account.m_Current;
			return Ok(reply);
		}

		private JSONClass Char(Account account, string charId)
		{
			Character character = account.m_Chars.Find(c => c.m_Id == charId);
			return character == null ? Error("no_such_character") : Ok(CharJson(account, character));
		}

		private JSONClass CreateChar(Account account, string heroType)
		{
			if (string.IsNullOrEmpty(heroType))
				return Error("bad_request");
			if (account.m_Chars.Exists(c => c.m_HeroType == heroType))
				return Error("already_have_this_char_type");
			Character character = new Character();
			character.m_Id = account.m_Id + c_CharIdSeparator + account.m_NextChar++;
			character.m_HeroType = heroType;
			account.m_Chars.Add(character);
			JSONClass reply = new JSONClass();
			reply["charId"] = character.m_Id;
			reply["herotype"] = heroType;
			return Ok(reply);
		}

		private JSONClass DeleteChar(Account account, string charId)
		{
			if (account.m_Chars.RemoveAll(c => c.m_Id == charId) == 0)
				return Error("no_such_character");
			if (account.m_Current == charId)
				account.m_Current = null;
			return Ok(new JSONClass());
		}

		private JSONClass GoToPlanet(Account account, string charId)
		{
			Character character = account.m_Chars.Find(c => c.m_Id == charId);
			if (character == null)
				return Error("no_such_character");
			if (GameServerPort == 0)
				return Error("no_free_instance");
			account.m_Current = charId;
			character.m_LastOnline = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			Ticket ticket = new Ticket { m_CharId = charId, m_Pas = NewSecret(), m_Level = c_HomeLevel, m_HeroType = character.m_HeroType };
			m_Tickets[charId] = ticket;
			JSONClass reply = new JSONClass();
			reply["ip"] = GameServerIp;
			reply["port"].AsInt = GameServerPort;
			reply["wport"].AsInt = GameServerWPort;
			reply["pas"] = ticket.m_Pas;
			reply["name"] = ticket.m_Level;
			reply["charId"] = charId;
			reply["instanceid"] = "home_" + account.m_Id;
			return Ok(reply);
		}

		private JSONClass Bind(Account account, string type, string bindId)
		{
			if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(bindId))
				return Error("bad_request");
			JSONClass reply = new JSONClass();
			reply["type"] = type;
			reply["id"] = bindId;
			if (type == "mail")
				reply["mail"] = bindId;
			foreach (Account other in m_Accounts.Values)
			{
				string id;
				if (other != account && other.m_Binds.TryGetValue(type, out id) && id == bindId)
				{
					// The conflict: the bind asked for, this account and the one that holds it.
					JSONClass conflict = Error("already_bound");
					conflict["data"]["original"] = reply;
					conflict["data"]["current"] = AccountJson(account);
					conflict["data"]["connected"] = AccountJson(other);
					return conflict;
				}
			}
			account.m_Binds[type] = bindId;
			return Ok(reply);
		}

		// An account as the conflict window shows it: its id, name, crystals and characters.
		private static JSONClass AccountJson(Account account)
		{
			JSONClass json = new JSONClass();
			json["id"] = account.m_Id;
			json["public"]["name"] = account.m_Name;
			json["private"]["Crystals"].AsInt = account.m_Crystals;
			JSONArray chars = new JSONArray();
			foreach (Character character in account.m_Chars)
				chars.Add(CharJson(account, character));
			json["chars"] = chars;
			return json;
		}

		// Settles a BIND conflict: keeping this account moves the bind to it; taking the account
		// that holds the bind answers that account's id and pas.
		private JSONClass Resolve(Account account, string type, string bindId, string playerToUse)
		{
			Account holder = null;
			foreach (Account other in m_Accounts.Values)
			{
				string id;
				if (other != account && type != null && other.m_Binds.TryGetValue(type, out id) && id == bindId)
					holder = other;
			}
			if (holder == null)
				return Error("no_such_record");
			JSONClass reply = new JSONClass();
			reply["type"] = type;
			if (playerToUse == holder.m_Id)
			{
				reply["id"] = holder.m_Id;
				reply["pas"] = holder.m_Pas;
				return Ok(reply);
			}
			if (playerToUse != account.m_Id)
				return Error("no_such_player");
			holder.m_Binds.Remove(type);
			account.m_Binds[type] = bindId;
			return Ok(reply);
		}

		private JSONClass Unbind(Account account, string type)
		{
			if (type == null || !account.m_Binds.Remove(type))
				return Error("no_such_record");
			JSONClass reply = new JSONClass();
			reply["type"] = type;
			return Ok(reply);
		}

		private static JSONClass Ok(JSONClass data)
		{
			JSONClass reply = new JSONClass();
			reply["status"] = "OK";
			reply["data"] = data;
			return reply;
		}

		private static JSONClass Error(string msg)
		{
			JSONClass reply = new JSONClass();
			reply["status"] = "ERROR";
			JSONClass data = new JSONClass();
			data["msg"] = msg;
			reply["data"] = data;
			return reply;
		}

		public void Dispose()
		{
			m_Api.Dispose();
			m_Auth.Dispose();
		}
	}
}
