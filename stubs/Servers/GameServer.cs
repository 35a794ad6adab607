// Stands in for the game's game server (the instance GO_TO_PLANET names: UNet LLAPI, binary RPC). A
// plain server on a UDP socket on 127.0.0.1 that speaks the datagram layout of the NetworkTransport
// stand-in (stubs/UnityEngine/Networking: kind, receiver's and sender's connection ids, channel, then
// the message), so the game's NetworkTransport.Connect reaches it. A message is the game's own: bytes
// 0-1 the net view id, byte 2 the command, then the arguments packed by the game's packer, which the
// start hands in (Pack, Unpack) so that both sides share one wire form; so too the key of a planet's
// cell (CellKey), so that both sides name the cells alike. The socket is served on a
// thread of its own (connections, keep-alive); messages wait until Poll, which the start calls once a
// frame on the game's thread, since the game's packer is not made for two threads. It answers:
// * net view 0 (the network itself): Authorization(password, charId) with AuthorizationComplete(the
//   GameManager's view id, its zero player's view id) when the API server handed out that ticket,
//   else (0, 0); TimeSync(stamp) with TimeSyncResponce(stamp, server time in sync frames);
// * the GameManager's view: ClientRequestServerInformation with ServerInformation {charId, player,
//   players}, a ClientRequest {id, type, ...} with ServerResponse {id, status "ok", error 0}, plus for a
//   GetSceneInfoRequest the planet, statistics or characters it asks for (SceneInfo); an InAppRequest
//   (a purchase's receipt to validate) with status "error", error 1: no purchase passes.
// The player's profile is the plain one of a new character: its ids, name, hero and level, with the
// profile sections empty.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SimpleJSONExt;

namespace Servers
{
	public sealed class GameServer : IDisposable
	{
		// The NetworkTransport stand-in's packet kinds.
		private const byte c_ConnectRequest = 1;
		private const byte c_ConnectAck = 2;
		private const byte c_Data = 3;
		private const byte c_Disconnect = 4;
		private const byte c_Ping = 5;
		private const byte c_Pong = 6;

		// BaseNetwork's commands on view 0, IxvotraNet's time commands and GameManager's commands.
		private const byte c_TimeSync = 0;
		private const byte c_TimeSyncResponce = 1;
		private const byte c_Authorization = 3;
		private const byte c_AuthorizationComplete = 4;
		private const byte c_ClientRequest = 0;
		private const byte c_ServerResponse = 2;
		private const byte c_ClientRequestServerInformation = 4;
		private const byte c_ServerInformation = 5;
		// GetSceneInfoRequest.RequestType values the server answers.
		private const int c_MyPlanet = 0;
		private const int c_MyStatistics = 2;
		private const int c_MyCharactersFullInfo = 7;
		private const ushort c_GameManagerView = 1;
		private const ushort c_ZeroPlayerView = 2;
		// IxvotraNet's sync frame: two physics frames of 0.02 s.
		private const double c_SyncFrame = 0.04;

		private sealed class Client
		{
			public int m_Id;
			public int m_RemoteId;
			public IPEndPoint m_Remote;
			public ApiServer.Ticket m_Ticket;
		}

		private readonly ApiServer m_Api;
		private readonly Socket m_Socket;
		private readonly Dictionary<int, Client> m_Clients = new Dictionary<int, Client>();
		private readonly ConcurrentQueue<Tuple<Client, int, byte[]>> m_Messages = new ConcurrentQueue<Tuple<Client, int, byte[]>>();
		private readonly Stopwatch m_Clock = Stopwatch.StartNew();
		private int m_NextId = 1;
		private volatile bool m_Stopped;

		// The game's packer: the arguments to a message with 3 header bytes free in front (and its
		// length), and a message back to its arguments.
		public Func<object[], Tuple<byte[], int>> Pack;
		public Func<byte[], int, object[]> Unpack;
		// The game's key of a planet's cell by its centre on the unit sphere.
		public Func<UnityEngine.Vector3, int> CellKey;

		public GameServer(ApiServer api, int port = 0)
		{
			m_Api = api;
			m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			m_Socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
			Port = ((IPEndPoint)m_Socket.LocalEndPoint).Port;
			new Thread(Loop) { IsBackground = true, Name = "game server" }.Start();
		}

		public int Port { get; private set; }

		private void Loop()
		{
			byte[] buffer = new byte[65536];
			while (!m_Stopped)
			{
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int size;
				try
				{
					size = m_Socket.ReceiveFrom(buffer, ref from);
				}
				catch (SocketException)
				{
					continue;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				if (size < 6)
					continue;
				try
				{
					Handle((IPEndPoint)from, buffer, size);
				}
				catch (Exception e)
				{
					Console.WriteLine("game server: " + e.GetType().Name + ": " + e.Message);
				}
			}
		}

		private void Handle(IPEndPoint from, byte[] packet, int size)
		{
			byte kind = packet[0];
			int receiverId = packet[1] | (packet[2] << 8);
			int senderId = packet[3] | (packet[4] << 8);
			int channel = packet[5];
			Client client;
			if (kind == c_ConnectRequest)
			{
				client = Find(from, senderId);
				if (client == null)
				{
					client = new Client { m_Id = m_NextId++, m_RemoteId = senderId, m_Remote = from };
					m_Clients.Add(client.m_Id, client);
				}
				Send(client, c_ConnectAck, null, 0, 0);
				return;
			}
			if (!m_Clients.TryGetValue(receiverId, out client) || !client.m_Remote.Equals(from) || client.m_RemoteId != senderId)
				return;
			switch (kind)
			{
				case c_Ping:
					byte[] stamp = new byte[8];
					Array.Copy(packet, 6, stamp, 0, Math.Min(8, size - 6));
					Send(client, c_Pong, stamp, 8, 0);
					break;
				case c_Disconnect:
					m_Clients.Remove(client.m_Id);
					break;
				case c_Data:
					if (size >= 9)
					{
						byte[] message = new byte[size - 6];
						Array.Copy(packet, 6, message, 0, message.Length);
						m_Messages.Enqueue(Tuple.Create(client, channel, message));
					}
					break;
			}
		}

		// Answers the messages received since the last call.
		public void Poll()
		{
			Tuple<Client, int, byte[]> item;
			while (Unpack != null && m_Messages.TryDequeue(out item))
			{
				byte[] message = item.Item3;
				object[] args = Unpack(message, message.Length);
				if (args != null)
					Message(item.Item1, item.Item2, BitConverter.ToUInt16(message, 0), message[2], args);
			}
		}

		private Client Find(IPEndPoint from, int remoteId)
		{
			foreach (Client client in m_Clients.Values)
			{
				if (client.m_RemoteId == remoteId && client.m_Remote.Equals(from))
					return client;
			}
			return null;
		}

		private void Message(Client client, int channel, ushort view, byte command, object[] args)
		{
			if (view == 0)
			{
				if (command == c_Authorization && args.Length == 2)
				{
					client.m_Ticket = m_Api.TakeTicket(args[1] as string, args[0] as string);
					bool ok = client.m_Ticket != null;
					Reply(client, channel, 0, c_AuthorizationComplete, ok ? c_GameManagerView : (ushort)0, ok ? c_ZeroPlayerView : (ushort)0);
				}
				else if (command == c_TimeSync && args.Length == 1 && args[0] is ushort)
				{
					Reply(client, channel, 0, c_TimeSyncResponce, args[0], (ushort)(m_Clock.Elapsed.TotalSeconds / c_SyncFrame));
				}
				return;
			}
			if (view != c_GameManagerView || client.m_Ticket == null)
				return;
			if (command == c_ClientRequestServerInformation)
			{
				JSONClass info = new JSONClass();
				info["charId"] = client.m_Ticket.m_CharId;
				info["player"] = Profile(client.m_Ticket);
				info["players"] = new JSONArray();
				Reply(client, channel, view, c_ServerInformation, info);
			}
			else if (command == c_ClientRequest && args.Length == 1 && args[0] is JSONClass)
			{
				JSONClass request = (JSONClass)args[0];
				JSONClass response = new JSONClass();
				response["id"].AsInt = request["id"].AsInt;
				// No store can validate a purchase's receipt here, so the purchase is refused, never taken as paid.
				bool purchase = (string)request["type"] == "DorsaLor.Network.Request.Planet.InAppRequest";
				response["status"] = purchase ? "error" : "ok";
				response["error"].AsInt = purchase ? 1 : 0;
				if (((string)request["type"] ?? "").EndsWith("GetSceneInfoRequest", StringComparison.Ordinal))
					SceneInfo(client.m_Ticket, request, response);
				Reply(client, channel, view, c_ServerResponse, response);
			}
		}

		private static JSONClass Profile(ApiServer.Ticket ticket)
		{
			int separator = ticket.m_CharId.IndexOf("_*_", StringComparison.Ordinal);
			JSONClass player = new JSONClass();
			player["player_id"] = separator < 0 ? ticket.m_CharId : ticket.m_CharId.Substring(0, separator);
			player["l"].AsInt = 1;
			JSONClass pub = new JSONClass();
			pub["herotype"] = ticket.m_HeroType;
			pub["l"].AsInt = 1;
			player["public"] = pub;
			foreach (string section in new[] { "private", "planet", "scrolls", "skins", "quests", "achievements", "bonuses", "friends", "league", "statistics", "ScrollTasks" })
				player[section] = new JSONClass();
			// PlayerInfo reads the party from private.chat whenever there is a private section.
			player["private"]["chat"] = new JSONClass();
			player["ltalents"] = new JSONArray();
			JSONClass character = new JSONClass();
			character["id"] = ticket.m_CharId;
			player["characters"] = new JSONArray();
			player["characters"].Add(character);
			return player;
		}

		// GetSceneInfoRequest ("r": GetSceneInfoRequest.RequestType): the home planet (a new character's: its main
		// house and landing point at level 1, no skins), the statistics (empty) and the full records of the
		// player's characters (the one this ticket plays: id, player_id, public {herotype, l}, private {}); other
		// kinds get the bare "ok".
		private void SceneInfo(ApiServer.Ticket ticket, JSONClass request, JSONClass response)
		{
			switch (request["r"].AsInt)
			{
				case c_MyPlanet:
					// The grid's first two cells: neighbouring corners of the icosahedron that every grid size
					// is split from.
					float t = (1f + UnityEngine.Mathf.Sqrt(5f)) / 2f;
					response["planet"] = new JSONClass();
					response["planet"]["buildings"]["1"] = Building("MainHouse", new UnityEngine.Vector3(-1, t, 0));
					response["planet"]["buildings"]["2"] = Building("LandingPoint", new UnityEngine.Vector3(1, t, 0));
					response["planet"]["PlanetSkins"]["skins"] = new JSONClass();
					break;
				case c_MyStatistics:
					response["statistics"] = new JSONClass();
					break;
				case c_MyCharactersFullInfo:
					JSONClass profile = Profile(ticket);
					JSONClass character = new JSONClass();
					character["id"] = ticket.m_CharId;
					character["player_id"] = profile["player_id"];
					character["public"] = profile["public"];
					character["private"] = new JSONClass();
					response["characters"] = new JSONArray();
					JSONArray asked = request["characters"].AsArray;
					for (int i = 0; asked != null && i < asked.Count; i++)
					{
						if ((string)asked[i] == ticket.m_CharId)
							response["characters"].Add(character);
					}
					break;
			}
		}

		private JSONClass Building(string type, UnityEngine.Vector3 cell)
		{
			JSONClass building = new JSONClass();
			building["type"] = type;
			building["l"].AsInt = 1;
			building["x"].AsInt = CellKey(cell.normalized);
			return building;
		}

		private void Reply(Client client, int channel, ushort view, byte command, params object[] args)
		{
			if (Pack == null)
				return;
			Tuple<byte[], int> packed = Pack(args);
			byte[] message = packed.Item1;
			message[0] = (byte)view;
			message[1] = (byte)(view >> 8);
			message[2] = command;
			Send(client, c_Data, message, packed.Item2, channel);
		}

		private void Send(Client client, byte kind, byte[] data, int size, int channel)
		{
			byte[] packet = new byte[6 + size];
			packet[0] = kind;
			packet[1] = (byte)client.m_RemoteId;
			packet[2] = (byte)(client.m_RemoteId >> 8);
			packet[3] = (byte)client.m_Id;
			packet[4] = (byte)(client.m_Id >> 8);
			packet[5] = (byte)channel;
			if (size > 0)
				Array.Copy(data, 0, packet, 6, size);
			try
			{
				m_Socket.SendTo(packet, client.m_Remote);
			}
			catch (SocketException)
			{
			}
		}

		public void Dispose()
		{
			m_Stopped = true;
			m_Socket.Close();
		}
	}
}
