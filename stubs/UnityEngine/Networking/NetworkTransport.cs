// Stand-in for Unity's UNet low-level transport (UnityEngine.Networking.NetworkTransport), the members
// IxvotraNet.cs calls. A plain transport over UDP sockets: a host is a socket bound to loopback, a
// connection is a handshake with a peer host, and Receive hands out the Connect/Data/Disconnect events
// one at a time. Datagrams carry whole messages (no fragments, no resends: meant for loopback); a peer
// silent for DisconnectTimeout is dropped. A game server stand-in (in this process or in another
// program using this same API) reaches the game through it; in this process it polls its own host with
// ReceiveFromHost, since Receive hands out the events of every host.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
	/// <summary>
	/// All state is static and every public member runs under one lock. Receive and ReceiveFromHost
	/// first drain every open host's socket and run its timeouts and keep-alives. Events from all
	/// hosts therefore queue in s_Events and are handed out first in, first out.
	/// </summary>
	public static class NetworkTransport
	{
		private const byte c_ConnectRequest = 1;
		private const byte c_ConnectAck = 2;
		private const byte c_Data = 3;
		private const byte c_Disconnect = 4;
		private const byte c_Ping = 5;
		private const byte c_Pong = 6;
		/// <summary>
		/// Pings and repeated connect requests go out every 250 ms whatever the topology's
		/// ConnectionConfig says, whereas the engine takes keep-alive timing from the config's
		/// PingTimeout.
		/// </summary>
		private const int c_ResendMs = 250;
		private const int c_MaxDatagram = 65000;

		private enum State { Connecting, Connected }

		private class Connection
		{
			public int m_Id;
			public int m_RemoteId;
			public IPEndPoint m_Remote;
			public State m_State;
			public long m_LastReceived;
			public long m_LastPing;
			public int m_Rtt;
		}

		private class Host
		{
			public int m_Id;
			public Socket m_Socket;
			public HostTopology m_Topology;
			public readonly Dictionary<int, Connection> m_Connections = new Dictionary<int, Connection>();
			public int m_NextConnectionId = 1;
		}

		private struct Event
		{
			public NetworkEventType m_Type;
			public int m_HostId;
			public int m_ConnectionId;
			public int m_ChannelId;
			public byte[] m_Data;
			public NetworkError m_Error;
		}

		private static readonly object s_Lock = new object();
		private static readonly List<Host> s_Hosts = new List<Host>();
		private static readonly List<Event> s_Events = new List<Event>();
		private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		private static readonly byte[] s_ReadBuffer = new byte[c_MaxDatagram + 16];

		private static long Now { get { return s_Clock.ElapsedMilliseconds; } }

		public static void Init()
		{
		}

		/// <summary>
		/// The config is ignored here; the engine applies the GlobalConfig settings at start-up.
		/// </summary>
		public static void Init(GlobalConfig config)
		{
		}

		// Closes every host; their connections end without events.
		public static void Shutdown()
		{
			lock (s_Lock)
			{
				foreach (Host host in s_Hosts.ToArray())
				{
					if (host != null)
						CloseHost(host);
				}
				s_Hosts.Clear();
				s_Events.Clear();
			}
		}

		// Port 0 takes a free port. Gives -1 when the port can't be bound.
		public static int AddHost(HostTopology topology, int port = 0, string ip = null)
		{
			lock (s_Lock)
			{
				Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				try
				{
					socket.Bind(new IPEndPoint(ip == null ? IPAddress.Loopback : IPAddress.Parse(ip), port));
					socket.Blocking = false;
				}
				catch (Exception)
				{
					socket.Close();
					return -1;
				}
				int id = s_Hosts.IndexOf(null);
				if (id < 0)
				{
					id = s_Hosts.Count;
					s_Hosts.Add(null);
				}
				s_Hosts[id] = new Host { m_Id = id, m_Socket = socket, m_Topology = topology };
				return id;
			}
		}

		// No websockets here: the host is a UDP host like AddHost's.
		public static int AddWebsocketHost(HostTopology topology, int port, string ip = null)
		{
			return AddHost(topology, port, ip);
		}

		public static bool RemoveHost(int hostId)
		{
			lock (s_Lock)
			{
				Host host = GetHost(hostId);
				if (host == null)
					return false;
				CloseHost(host);
				s_Hosts[hostId] = null;
				s_Events.RemoveAll(e => e.m_HostId == hostId);
				return true;
			}
		}

		// Gives the new connection's id at once; its ConnectEvent (or a DisconnectEvent with Timeout)
		// comes later from Receive.
		public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
		{
			lock (s_Lock)
			{
				Host host = GetHost(hostId);
				if (host == null)
				{
					error = (byte)NetworkError.WrongHost;
					return 0;
				}
				IPAddress ipAddress;
				if (!IPAddress.TryParse(address, out ipAddress))
				{
					try
					{
						ipAddress = Array.Find(Dns.GetHostAddresses(address), a => a.AddressFamily == AddressFamily.InterNetwork);
					}
					catch (Exception)
					{
						ipAddress = null;
					}
					if (ipAddress == null)
					{
						error = (byte)NetworkError.DNSFailure;
						return 0;
					}
				}
				Connection connection = NewConnection(host, new IPEndPoint(ipAddress, port));
				connection.m_State = State.Connecting;
				SendPacket(host, connection, c_ConnectRequest, 0, null, 0, 0);
				error = (byte)NetworkError.Ok;
				return connection.m_Id;
			}
		}

		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			lock (s_Lock)
			{
				Host host = GetHost(hostId);
				Connection connection;
				if (host == null)
					error = (byte)NetworkError.WrongHost;
				else if (!host.m_Connections.TryGetValue(connectionId, out connection))
					error = (byte)NetworkError.WrongConnection;
				else if (channelId < 0 || channelId >= host.m_Topology.DefaultConfig.m_Channels.Count)
					error = (byte)NetworkError.WrongChannel;
				else if (size > c_MaxDatagram)
					error = (byte)NetworkError.MessageToLong;
				else if (connection.m_State != State.Connected)
					error = (byte)NetworkError.WrongOperation;
				else
				{
					// Only the channel index is checked and its QoS type has no effect, so every
					// channel sends one raw datagram per message. The engine would instead order,
					// resend or fragment according to the channel's QoS.
					error = SendPacket(host, connection, c_Data, connection.m_RemoteId, buffer, size, channelId)
						? (byte)NetworkError.Ok : (byte)NetworkError.NoResources;
				}
				return error == (byte)NetworkError.Ok;
			}
		}

		// Ends the connection: the peer is told, and a DisconnectEvent for it comes from Receive here too.
		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			lock (s_Lock)
			{
				Host host = GetHost(hostId);
				Connection connection;
				if (host == null)
				{
					error = (byte)NetworkError.WrongHost;
					return false;
				}
				if (!host.m_Connections.TryGetValue(connectionId, out connection))
				{
					error = (byte)NetworkError.WrongConnection;
					return false;
				}
				if (connection.m_State == State.Connected)
					SendPacket(host, connection, c_Disconnect, connection.m_RemoteId, null, 0, 0);
				Drop(host, connection, NetworkError.Ok);
				error = (byte)NetworkError.Ok;
				return true;
			}
		}

		// Round trip time in milliseconds, from the keep-alive pings.
		public static int GetCurrentRTT(int hostId, int connectionId, out byte error)
		{
			lock (s_Lock)
			{
				Host host = GetHost(hostId);
				Connection connection;
				if (host == null)
				{
					error = (byte)NetworkError.WrongHost;
					return 0;
				}
				if (!host.m_Connections.TryGetValue(connectionId, out connection))
				{
					error = (byte)NetworkError.WrongConnection;
					return 0;
				}
				error = (byte)NetworkError.Ok;
				return connection.m_Rtt;
			}
		}

		// The next event of any host. With none, gives Nothing and the first open host's id (or -1).
		public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			lock (s_Lock)
			{
				PumpAll();
				if (s_Events.Count == 0)
				{
					Host first = s_Hosts.Find(h => h != null);
					hostId = first != null ? first.m_Id : -1;
				}
				else
				{
					hostId = s_Events[0].m_HostId;
				}
				return Take(s_Events.Count > 0 ? 0 : -1, out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
			}
		}

		// The next event of one host only (a server stand-in in the same process polls its own host so).
		public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			lock (s_Lock)
			{
				PumpAll();
				return Take(s_Events.FindIndex(e => e.m_HostId == hostId), out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
			}
		}

		private static void PumpAll()
		{
			foreach (Host host in s_Hosts.ToArray())
			{
				if (host != null && s_Hosts[host.m_Id] == host)
					Pump(host);
			}
		}

		private static NetworkEventType Take(int index, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			connectionId = 0;
			channelId = 0;
			receivedSize = 0;
			error = (byte)NetworkError.Ok;
			if (index < 0)
				return NetworkEventType.Nothing;

			Event e = s_Events[index];
			s_Events.RemoveAt(index);
			connectionId = e.m_ConnectionId;
			channelId = e.m_ChannelId;
			error = (byte)e.m_Error;
			if (e.m_Data != null)
			{
				if (e.m_Data.Length > bufferSize || e.m_Data.Length > buffer.Length)
					error = (byte)NetworkError.MessageToLong;
				else
				{
					Array.Copy(e.m_Data, buffer, e.m_Data.Length);
					receivedSize = e.m_Data.Length;
				}
			}
			return e.m_Type;
		}

		private static Host GetHost(int hostId)
		{
			return hostId >= 0 && hostId < s_Hosts.Count ? s_Hosts[hostId] : null;
		}

		private static void CloseHost(Host host)
		{
			foreach (Connection connection in host.m_Connections.Values)
			{
				if (connection.m_State == State.Connected)
					SendPacket(host, connection, c_Disconnect, connection.m_RemoteId, null, 0, 0);
			}
			host.m_Connections.Clear();
			host.m_Socket.Close();
		}

		private static Connection NewConnection(Host host, IPEndPoint remote)
		{
			Connection connection = new Connection { m_Id = host.m_NextConnectionId++, m_Remote = remote };
			connection.m_LastReceived = connection.m_LastPing = Now;
			host.m_Connections.Add(connection.m_Id, connection);
			return connection;
		}

		private static void Drop(Host host, Connection connection, NetworkError error)
		{
			host.m_Connections.Remove(connection.m_Id);
			s_Events.Add(new Event { m_Type = NetworkEventType.DisconnectEvent, m_HostId = host.m_Id, m_ConnectionId = connection.m_Id, m_Error = error });
		}

		// Packet: kind, the receiver's connection id (ushort), the sender's connection id (ushort), then
		// for data the channel and the message, for pings a time stamp.
		private static bool SendPacket(Host host, Connection connection, byte kind, int receiverId, byte[] data, int size, int channelId)
		{
			byte[] packet = new byte[6 + size];
			packet[0] = kind;
			packet[1] = (byte)receiverId;
			packet[2] = (byte)(receiverId >> 8);
			packet[3] = (byte)connection.m_Id;
			packet[4] = (byte)(connection.m_Id >> 8);
			packet[5] = (byte)channelId;
			if (size > 0)
				Array.Copy(data, 0, packet, 6, size);
			try
			{
				host.m_Socket.SendTo(packet, connection.m_Remote);
				return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		private static void Pump(Host host)
		{
			EndPoint from = new IPEndPoint(IPAddress.Any, 0);
			while (true)
			{
				int size;
				try
				{
					if (host.m_Socket.Available <= 0)
						break;
					size = host.m_Socket.ReceiveFrom(s_ReadBuffer, ref from);
				}
				catch (SocketException)
				{
					break;
				}
				if (size >= 6)
					Handle(host, (IPEndPoint)from, size);
			}

			long now = Now;
			int timeout = (int)host.m_Topology.DefaultConfig.DisconnectTimeout;
			foreach (Connection connection in new List<Connection>(host.m_Connections.Values))
			{
				if (now - connection.m_LastReceived > timeout)
				{
					Drop(host, connection, NetworkError.Timeout);
				}
				else if (now - connection.m_LastPing >= c_ResendMs)
				{
					connection.m_LastPing = now;
					if (connection.m_State == State.Connecting)
						SendPacket(host, connection, c_ConnectRequest, 0, null, 0, 0);
					else
						SendPacket(host, connection, c_Ping, connection.m_RemoteId, BitConverter.GetBytes(now), 8, 0);
				}
			}
		}

		private static void Handle(Host host, IPEndPoint from, int size)
		{
			byte kind = s_ReadBuffer[0];
			int receiverId = s_ReadBuffer[1] | (s_ReadBuffer[2] << 8);
			int senderId = s_ReadBuffer[3] | (s_ReadBuffer[4] << 8);
			int channelId = s_ReadBuffer[5];

			Connection connection = null;
			if (kind == c_ConnectRequest)
			{
				foreach (Connection c in host.m_Connections.Values)
				{
					if (c.m_RemoteId == senderId && c.m_Remote.Equals(from))
						connection = c;
				}
				if (connection == null)
				{
					if (host.m_Connections.Count >= host.m_Topology.MaxDefaultConnections)
						return;
					connection = NewConnection(host, from);
					connection.m_RemoteId = senderId;
					connection.m_State = State.Connected;
					s_Events.Add(new Event { m_Type = NetworkEventType.ConnectEvent, m_HostId = host.m_Id, m_ConnectionId = connection.m_Id });
				}
				connection.m_LastReceived = Now;
				SendPacket(host, connection, c_ConnectAck, senderId, null, 0, 0);
				return;
			}

			if (!host.m_Connections.TryGetValue(receiverId, out connection) || !connection.m_Remote.Equals(from))
				return;
			if (connection.m_State == State.Connecting)
			{
				if (kind != c_ConnectAck)
					return;
				connection.m_RemoteId = senderId;
				connection.m_State = State.Connected;
				s_Events.Add(new Event { m_Type = NetworkEventType.ConnectEvent, m_HostId = host.m_Id, m_ConnectionId = connection.m_Id });
			}
			else if (connection.m_RemoteId != senderId)
			{
				return;
			}
			connection.m_LastReceived = Now;

			switch (kind)
			{
				case c_Data:
					byte[] data = new byte[size - 6];
					Array.Copy(s_ReadBuffer, 6, data, 0, data.Length);
					s_Events.Add(new Event { m_Type = NetworkEventType.DataEvent, m_HostId = host.m_Id, m_ConnectionId = connection.m_Id, m_ChannelId = channelId, m_Data = data });
					break;
				case c_Disconnect:
					Drop(host, connection, NetworkError.Ok);
					break;
				case c_Ping:
					byte[] stamp = new byte[8];
					Array.Copy(s_ReadBuffer, 6, stamp, 0, Math.Min(8, size - 6));
					SendPacket(host, connection, c_Pong, senderId, stamp, 8, 0);
					break;
				case c_Pong:
					if (size >= 14)
						connection.m_Rtt = (int)(Now - BitConverter.ToInt64(s_ReadBuffer, 6));
					break;
			}
		}
	}
}
