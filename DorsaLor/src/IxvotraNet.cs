/*
 * Runs a Unity NetworkTransport host, either as a server listening on a UDP port plus a WebSocket
 * port or as a client, and keeps static registries of connected players and networked views.
 * Update turns transport events into player records and callbacks, and queues each data packet on
 * its sender. Each player then sends and applies its queued messages, and applied messages reach
 * the view registered under the packet's net id. FixedUpdate advances a shared ushort tick every
 * second physics frame and, on clients, drives a periodic time-sync request and a timeout. Awake
 * must run first, because every static entry point uses the instance it sets.
 */
using System;
using UnityEngine;
using System.Threading;
using UnityEngine.Networking;
using System.Collections.Generic;

public class UnnyNet : UnnyNetView
{
	/// <summary>
	/// Filled by SaveNewMessageFromPlayer and later dispatched by ApplyMessageFromPlayer.
	/// m_DataSize is the count reported by UnnyNetPacker.UnpackObject, and the time-sync handler
	/// requires it to be 2.
	/// </summary>
	public class MessageInfo
	{
		public UnnyNetPlayer m_Sender;
		public MessageType m_ChannelId;
		public object[] m_UnpackedData;
		public int m_DataSize;
		public byte m_Command;
		public ushort m_NetId;
		public float m_LifeTime;
	}

	/// <summary>
	/// Command bytes addressed to this object itself at net id 0. MessageWasReceived here acts on
	/// TimeSyncResponce only.
	/// </summary>
	protected enum Commands
	{
		TimeSync,
		TimeSyncResponce,   //respond to message provided above
		PingCheck,

		Count
	}

	private enum NetworkType
	{
		None,
		Server,
		Client
	}

	/// <summary>
	/// Each value except Count indexes m_Channels, which holds the transport channel id that
	/// PrepareTopology created for it. Count sizes that array.
	/// </summary>
	public enum MessageType
	{
		Reliable,
		Unreliable,
		ReliableCrypted,
		ReliableFragmented,
		ReliableFragmentedHighPriority,
		ReliableSequenced,
		Count
	};

	private NetworkType m_NetworkType = NetworkType.None;
	private const int MaxConnections = 1000;
	/// <summary>
	/// BufferSize is both the receive buffer length and the maximum length passed to Receive.
	/// NormalPacketSize is the configured packet size and also the threshold at which
	/// SendBytesMessageToPlayer forces fragmentation.
	/// </summary>
	public const int BufferSize = 64000;
	public const int NormalPacketSize = 1000;

	/// <summary>
	/// A value of -1 means no host exists. Start and connect create a host only while this is
	/// negative, and client cleanup resets it.
	/// </summary>
	public static int m_HostId = -1;
	public static int m_MyConnectionId = -1;
	private int[] m_Channels;

	public static UnnyNetPlayer m_ServerPlayer = null;
	/// <summary>
	/// Set by DisconnectClient and cleared by the next connect or disconnect event. While it is
	/// set, Update skips flushing messages and FixedUpdate skips time sync.
	/// </summary>
	public bool m_Disconnecting = false;

	public static int m_LastAverageLatency;
	public static UnnyNet m_UnnyInstance = null;
	/// <summary>
	/// Keyed by transport connection id. Entries are added on ConnectEvent, removed on
	/// DisconnectEvent, and the whole map is cleared on client cleanup.
	/// </summary>
	private static Dictionary<int, UnnyNetPlayer> m_ConnectedPlayers = new Dictionary<int, UnnyNetPlayer>();

	/// <summary>
	/// Maps net id to view. Id 0 is given to this instance by AddMyself, both on Awake and after
	/// every clear, so commands aimed at id 0 reach UnnyNet.MessageWasReceived.
	/// </summary>
	private static Dictionary<ushort, UnnyNetView> m_ActiveObjects = new Dictionary<ushort, UnnyNetView>();

	private byte[] m_ReceiveBuffer = new byte[BufferSize];

	protected static bool m_WaitingForConnectionToDisconnect = false;

	private bool _Initialized = false;

	public static NetworkError m_LastError = NetworkError.Ok;

	#region Connection Events

	public delegate void PlayerCallback(UnnyNetPlayer player);
	public delegate void ServerCallback(NetworkError error);

	/// <summary>
	/// The events are static, so listeners stay attached across instances. They are raised only
	/// from the connection paths in this class.
	/// </summary>
	private static event PlayerCallback m_OnPlayerConnected;
	private static event PlayerCallback m_OnPlayerDisconnected;

	private static event ServerCallback m_OnServerStarted;
	private static event ServerCallback m_OnServerFailedToStart;
	private static event ServerCallback m_OnConnectedToServer;
	private static event ServerCallback m_OnDisconnectedFromServer;
	private static event ServerCallback m_OnFailedToConnect;
#endregion

	private bool m_Initialized
	{
		get { return _Initialized; }
		set { _Initialized = value; }
	}

	/// <summary>
	/// Sets the static instance used by every static method. A second instance's Awake would throw
	/// ArgumentException from Dictionary.Add, because the static registry already holds id 0.
	/// </summary>
	protected virtual void Awake()
	{
		m_UnnyInstance = this;
		AddMyself();

		UnnyNetPacker.InitBuffer();
	}

	private void AddMyself()
	{
		m_ActiveObjects.Add(0, this);
		m_UnnyNet = this;
	}

	private void InitNetwork()
	{
		// The flag keeps repeated start or connect calls from initialising the transport twice.
		// ThreadAwakeTimeout is set to 1 ms.
		if (!m_Initialized)
		{
			m_Initialized = true;
			GlobalConfig gconfig = new GlobalConfig();
			gconfig.ThreadAwakeTimeout = 1;
			NetworkTransport.Init(gconfig);

			m_Disconnecting = false;
		}
	}
	private void CloseNetwork()
	{
		// Shuts the transport down only if InitNetwork ran, and clears the flag so a later start
		// can initialise again.
		if (m_Initialized)
		{
			m_Initialized = false;
			NetworkTransport.Shutdown();
			m_Disconnecting = false;
		}
	}

	/// <summary>
	/// Creates custom topology to easily control what channel to use,
	/// and to manage connection setup.
	/// </summary>
	private HostTopology PrepareTopology()
	{
		// The array is rebuilt on every call. Channels are added in MessageType order, so
		// AddChannel, which returns the new channel's index, gives channel ids equal to the enum
		// values. Reliable and ReliableCrypted share a QoS type but get separate ids.
		m_Channels = new int[(int)MessageType.Count];

		ConnectionConfig config = new ConnectionConfig();
		config.MaxSentMessageQueueSize = 60;
		config.MinUpdateTimeout = 1;
		config.PacketSize = NormalPacketSize;
		config.FragmentSize = 800;
		config.NetworkDropThreshold = 60;// percentage of package loss before sending AckException
		config.OverflowDropThreshold = 30;// percentage of package loss before Sendshould fail
		config.DisconnectTimeout = 5000;
		config.AcksType = ConnectionAcksType.Acks128;
		config.AckDelay = 2;
		config.SendDelay = 2;

		m_Channels[(int)MessageType.Reliable] = config.AddChannel(QosType.Reliable);
		m_Channels[(int)MessageType.Unreliable] = config.AddChannel(QosType.Unreliable);
		m_Channels[(int)MessageType.ReliableCrypted] = config.AddChannel(QosType.Reliable);
		m_Channels[(int)MessageType.ReliableFragmented] = config.AddChannel(QosType.ReliableFragmented);
		m_Channels[(int)MessageType.ReliableFragmentedHighPriority] = config.AddChannel(QosType.ReliableFragmented);
		m_Channels[(int)MessageType.ReliableSequenced] = config.AddChannel(QosType.ReliableSequenced);

		HostTopology topology = new HostTopology(config, MaxConnections);
		return topology;
	}

	public bool IsChannelsEqual(int channelId, MessageType type)
	{
		return channelId == m_Channels[(int)type];
	}

	/// <summary>
	/// Scans ports 50000 to 51000 inclusive and returns the first port where AddHost succeeds, or 0
	/// if none does. m_HostId keeps the last result, which is negative on total failure.
	/// </summary>
	private int TryToStartRestartServer(HostTopology topology)
	{
		for (int port = 50000; port <= 51000; port++)
		{
			m_HostId = NetworkTransport.AddHost(topology, port);
			if (m_HostId >= 0)
			{
				return port;
			}
		}
		return 0;
	}

	/// <summary>
	/// Same scan over ports 51000 to 52000 for a WebSocket host. It overwrites m_HostId, which is
	/// why StartServerPrivate saves and restores the UDP host id around it.
	/// </summary>
	private int TryToStartRestartWebServer(HostTopology topology)
    {
		for (int port = 51000; port <= 52000; port++)
        {
			m_HostId = NetworkTransport.AddWebsocketHost(topology, port);
			if (m_HostId >= 0)
            {
				return port;
            }
        }
		return 0;
    }

	private void StartServerPrivate(int port, int webPort)
	{
		// If a host already exists, creation is skipped and the server state is set directly. If
		// neither the given port nor the scan yields a UDP host, the failure callback gets
		// WrongHost and the network type stays None.
		InitNetwork();

		HostTopology topology = PrepareTopology();

		if (m_HostId < 0)
		{
			m_HostId = NetworkTransport.AddHost(topology, port);

			if (m_HostId < 0)
			{
				TryToStartRestartServer(topology);
			}

			if (m_HostId < 0)
			{
				if (m_OnServerFailedToStart != null)
					m_OnServerFailedToStart(NetworkError.WrongHost);

				return;
			}

			// Restores m_HostId to the UDP host id afterwards. A WebSocket failure is not reported
			// to any callback.
			int udpHostId = m_HostId;
			if (NetworkTransport.AddWebsocketHost(topology, webPort) < 0)
			{
				TryToStartRestartWebServer(topology);
			}
			m_HostId = udpHostId;
		}

		
		m_NetworkType = NetworkType.Server;

		// On the server, m_ServerPlayer is a fresh player object with no connection assigned here.
		// IsConnected still returns false on the server, because it also requires IsClient.
		m_ServerPlayer = new UnnyNetPlayer();

		if (m_OnServerStarted != null)
			m_OnServerStarted(NetworkError.Ok);
	}

	public string GetServerAddress()
    {
		return m_ServerIp + ":" + m_ServerPort;
    }

	private void ConnectToServerPrivate(string ip, int port, int webPort)
	{
		// AddHost without a port lets the transport choose a local port. Connect only starts the
		// handshake; success arrives later as a ConnectEvent in Update.
		InitNetwork();

		if (m_HostId < 0)
		{
			HostTopology topology = PrepareTopology();
			m_HostId = NetworkTransport.AddHost(topology);
			if (m_HostId < 0)
			{
				Debug.LogError("Couldn't start client");
				return;
			}
		}

		byte error;
		m_ServerIp = ip;
		m_ServerPort = port;

		// WebGL builds connect over WebSockets, so they use webPort instead of the UDP port.
		if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			m_MyConnectionId = NetworkTransport.Connect(m_HostId, ip, webPort, 0, out error);
		}
		else
		{
			m_MyConnectionId = NetworkTransport.Connect(m_HostId, ip, port, 0, out error);
		}

		Debug.Log("Connecting " + m_HostId + ":" + ip);

		// Stamps the start time for the 40 s connect timeout that Update enforces while
		// m_ServerPlayer is still null.
		m_ClientConnectionStarted = m_LastRealtime;
		m_NetworkType = NetworkType.Client;
		LogNetworkError(error);
	}

	private void CleanUpClientStuff(NetworkError error)
	{
		Debug.Log("CleanUpClientStuff " + error);
		// m_ServerPlayer is set only on ConnectEvent, so a null here means the connection never
		// completed.
		bool wasConnected = m_ServerPlayer != null;
		m_ServerPlayer = null;
		m_NetworkType = NetworkType.None;

		m_ConnectedPlayers.Clear();
		// Clears the view registry and then re-adds this instance at id 0.
		CleanUpAllObjects();

		if (m_HostId >= 0) // connection was created
		{
			NetworkTransport.RemoveHost(m_HostId);
			m_HostId = -1;
			m_MyConnectionId = -1;
			CloseNetwork();

			// Callback choice: a connection that never completed gets FailedToConnect. A connected
			// client with a listener gets DisconnectedFromServer unless a pause deferred it. A
			// connected client with no listener just clears the deferral flag.
			if (!wasConnected)
			{
				if (m_OnFailedToConnect != null)
					m_OnFailedToConnect(error);
			}
			else if (m_OnDisconnectedFromServer != null)
			{
				if (!m_CallDisconnectEventLater)
				{
					m_OnDisconnectedFromServer(error);
				}
			}
			else
			{
				m_CallDisconnectEventLater = false;
			}
		}
		else
		{
			CloseNetwork();
		}
	}

	protected virtual void Update()
	{
		// Time values are cached before the initialised check, so they stay current even when the
		// network is off.
		m_LastDeltaTime = Time.deltaTime;
		m_LastRealtime = Time.realtimeSinceStartup;

		if (!m_Initialized)
			return;

		if (IsClient())
		{
			// A client that has had no ConnectEvent 40 s after ConnectToServerPrivate is torn down
			// with a Timeout error.
			if (m_ServerPlayer == null && (m_LastRealtime - m_ClientConnectionStarted) >= MaxClientConnectionTime)
			{
				CleanUpClientStuff(NetworkError.Timeout);
				return;
			}
		}

		int connectionId;
		int channelId;
		int dataSize;
		byte error;
		int receivedMessages = 0;
		// At most 100 events are handled per frame so a flood cannot stall the frame. Any left
		// over wait for the next Update.
		while (receivedMessages < 100)
		{
			// Receive writes the receiving host id straight into m_HostId.
			NetworkEventType recData = NetworkTransport.Receive(out m_HostId, out connectionId, out channelId, m_ReceiveBuffer, BufferSize, out dataSize, out error);
			LogNetworkError(error);

			if (recData == NetworkEventType.Nothing)
				break;

			switch (recData)
			{
				case NetworkEventType.ConnectEvent:
					Debug.Log("Type = " + recData + ":" + m_HostId + ":" + connectionId + ":" + channelId + ":" + dataSize + ":" + error);
					// Both sides create a player record. On a client the only connection is to the
					// server, so the record becomes m_ServerPlayer, and the sync-reply clock is
					// reset so FixedUpdate does not treat the reply as overdue.
					UnnyNetPlayer player = new UnnyNetPlayer();
					player.m_ConnectionId = connectionId;
					player.m_HostId = m_HostId;
					m_ConnectedPlayers.Add(connectionId, player);

					if (m_Disconnecting)
					{
						m_Disconnecting = false;
					}

					if (IsClient())
					{
						m_ServerPlayer = player;
						m_LastTimeSyncResponse = m_LastRealtime;
						m_WaitingForTimeReply = false;
						if (m_OnConnectedToServer != null)
						{
							m_OnConnectedToServer(NetworkError.Ok);
						}
					}
					else
					{
						if (m_OnPlayerConnected != null)
						{
							m_OnPlayerConnected(player);
						}
					}
					break;
				case NetworkEventType.DataEvent:
					if (error == 0)
					{
						if (m_ConnectedPlayers.ContainsKey(connectionId))
						{
							// While a player is blocking, only packets on the two fragmented
							// channels are accepted and the rest are dropped. The comparison with
							// raw enum values holds because channel ids equal enum values, and the
							// cast at the next step relies on the same fact.
							bool allowIncomingMessage = true;
							if (m_ConnectedPlayers[connectionId].IsBlocking())
							{
								allowIncomingMessage = (channelId == (int)MessageType.ReliableFragmented ||
								                        channelId == (int)MessageType.ReliableFragmentedHighPriority);
							}

							if (allowIncomingMessage)
							{
								// A null info drops the packet. The log prints byte 2, which is
								// the command byte.
								MessageInfo info = m_ConnectedPlayers[connectionId].PrepareNewIncommingMessage((MessageType)channelId);
								if (info != null)
								{
									SaveNewMessageFromPlayer(info, m_ReceiveBuffer, dataSize);
								}
								else
								{
									Debug.Log("NULL " + (m_ReceiveBuffer[2]));
								}
							}
						}
						else
						{
							Debug.Log("?? No such connected player " + connectionId);
						}
					}
					else
					{
						LogNetworkError(error);
					}
					break;
				case NetworkEventType.DisconnectEvent:
					if (m_ConnectedPlayers.ContainsKey(connectionId))
					{

						// The callback runs before the player's queues are cleared and the record
						// is removed, so listeners can still read the player.
						if (m_OnPlayerDisconnected != null)
						{
							m_OnPlayerDisconnected(m_ConnectedPlayers[connectionId]);
						}

						m_ConnectedPlayers[connectionId].ClearAllMessages();
						m_ConnectedPlayers.Remove(connectionId);
					}

					if (m_Disconnecting)
					{
						m_Disconnecting = false;
					}

					// On a client any disconnect triggers full cleanup and returns at once, so no
					// messages are flushed this frame.
					if (IsClient())
					{
						CleanUpClientStuff((NetworkError)error);
                        return;
					}
					break;
			}
		}
		
		if (m_Disconnecting)
		{
			Debug.LogError("oops");
			return;
		}

		if (IsNetworkActive())
		{
            // For each player, queued outgoing messages are sent first and then received ones are
            // applied.
            foreach (KeyValuePair<int, UnnyNetPlayer> entry in m_ConnectedPlayers)
			{
				entry.Value.SendAllMessages(this);
				entry.Value.ApplyAllMessages(this);
			}
		}
	}

	/// <summary>
	/// Returns true when the code is an error and records it in m_LastError. Callers such as
	/// SendBytesMessageToPlayer use the negation as their success result.
	/// </summary>
	private static bool LogNetworkError(byte error)
	{
		if (error != (byte)NetworkError.Ok)
		{
			NetworkError nerror = (NetworkError)error;
			Debug.Log("!!!Error: " + nerror + ":" + Environment.StackTrace);
			m_LastError = nerror;
			return true;
		}
		return false;
	}

	protected override void OnDestroy()
	{
		NetworkTransport.Shutdown();
	}

	/// <summary>
	/// Set while a pause forces a disconnect, so that the DisconnectedFromServer callback is raised
	/// on resume instead of during cleanup.
	/// </summary>
	private bool m_CallDisconnectEventLater = false;

	//----------------------
	// High order methods
	//----------------------

	/// <summary>
	/// Adds the message to queue to send.
	/// </summary>
	/// <returns><c>true</c>, if message to queue was added, <c>false</c> otherwise.</returns>
	/// <param name="player">Player.</param>
	/// <param name="type">Type.</param>
	/// <param name="cmdId">Cmd identifier.</param>
	/// <param name="forceSend">If set to <c>true</c> force send.</param>
	/// <param name="arg">Argument.</param>
	public virtual bool AddMessageToQueue(UnnyNetView view, MessageType type, UnnyNetPlayer player, byte cmdId, bool forceSend, params object[] arg)
	{
		// The message is only queued here and is sent during the next Update flush by
		// SendAllMessages. The call fails when the player is null or the network type is None.
		if (player != null && IsNetworkActive())
		{
			player.AddMessageToSend(view, type, cmdId, arg);
			return true;
		}
		return false;
	}
	//parameters will not be cached
	public bool SendBytesMessageToPlayer(MessageType type, UnnyNetPlayer player, byte[] bytes, int bytesSize, bool forceSend = false)
	{
		byte error;

		// Payloads of 1000 bytes or more go out on ReliableFragmented whatever type was asked for.
		// For example, 1500 bytes requested as Unreliable are switched, while 999 bytes keep their
		// type.
		if (bytesSize >= NormalPacketSize)
		{
			type = MessageType.ReliableFragmented;
		}
		NetworkTransport.Send(player.m_HostId, player.m_ConnectionId, m_Channels[(int)type], bytes, bytesSize, out error);

		return !LogNetworkError(error);
	}

	void SaveNewMessageFromPlayer(MessageInfo info, byte[] data, int dataSize)
	{
		// Packet layout: bytes 0–1 hold the net id in machine byte order (BitConverter), byte 2
		// holds the command, and the packer decodes the payload from the whole buffer.
		ushort netId = BitConverter.ToUInt16(data, 0);
		byte cmdId = data[2];

		info.m_NetId = netId;
		info.m_UnpackedData = UnnyNetPacker.UnpackObject(data, dataSize, out info.m_DataSize);
		info.m_Command = cmdId;
	}

	public bool ApplyMessageFromPlayer(MessageInfo info)
	{
		// Returns true whenever the id is registered, even if the view is null or nothing was
		// unpacked, in which case nothing is dispatched. False means the id is unknown.
		if (m_ActiveObjects.ContainsKey(info.m_NetId))
		{
			UnnyNetView uno = m_ActiveObjects[info.m_NetId];
			if (uno != null && info.m_UnpackedData != null)
			{
				uno.MessageWasReceived(info.m_Command, info);
			}

			return true;
		}

		return false;
	}
	//same for both (server and client)
	static ushort m_CurrentNetId = 0;

	/// <summary>
	/// Request the new net identifier.
	/// Used only when object is full-replicated - mutual game object
	/// In all other cases, NetId is created by server and send the cmd
	/// to each client
	/// </summary>
	/// <returns>The new net identifier.</returns>
	public static ushort RequestNetId()
	{
		// Wraps to 0 before incrementing, so this path starts at 1 and never lands first on id 0.
		// It scans forward past ids held by live views. For example, with the counter at 5 and ids
		// 6 and 7 taken, it returns 8. The id is not registered here, and 0 is returned when every
		// id is taken.
		if (m_CurrentNetId == ushort.MaxValue)
		{
			m_CurrentNetId = 0;
		}

		m_CurrentNetId++;

		for (int i = 0; i < ushort.MaxValue; i++)
		{
			if (m_ActiveObjects.ContainsKey(m_CurrentNetId) && m_ActiveObjects[m_CurrentNetId] != null)
			{
				m_CurrentNetId++;
			}
			else
			{
				return m_CurrentNetId;
			}
		}

		return 0;
	}

	public static void UnnyNetViewWasDestroyed(UnnyNetView view)
	{
		// Removes the entry only if it still points to this view, so a stale view whose id was
		// reassigned cannot evict the new holder.
		if (m_ActiveObjects.ContainsKey(view.m_NetId) && m_ActiveObjects[view.m_NetId] == view)
		{
			m_ActiveObjects.Remove(view.m_NetId);
		}
	}

	public static bool AssignNetViewId(UnnyNetView netView, UnnyNetPlayer owner = null, ushort netId = 0)
	{
		// With netId 0 an id is allocated as in RequestNetId. Given a specific id, a client always
		// takes it, zeroing the old holder's m_NetId. A server takes it only when the existing
		// entry is null and otherwise returns false.
		if (m_CurrentNetId == ushort.MaxValue)
		{
			m_CurrentNetId = 0;
		}
		if (netId == 0)
		{
			m_CurrentNetId++;
			netId = m_CurrentNetId;
			bool found = false;
			for (int i = 0; i < ushort.MaxValue; i++)
			{
				if (m_ActiveObjects.ContainsKey(m_CurrentNetId) && m_ActiveObjects[m_CurrentNetId] != null)
				{
					m_CurrentNetId++;
				}
				else
				{
					netId = m_CurrentNetId;
					found = true;
					break;
				}
			}
			if (!found)
			{
				Debug.LogError("No available Net Ids " + m_ActiveObjects.Count);
				return false;
			}
		}
		else
		{
			if (m_ActiveObjects.ContainsKey(netId))
			{
				if (IsClient())
				{
					if (m_ActiveObjects[netId] != null)
					{
						m_ActiveObjects[netId].m_NetId = 0;
					}
					m_ActiveObjects.Remove(netId);
				}
				else
				{
					if (m_ActiveObjects[netId] == null)
					{
						m_ActiveObjects.Remove(netId);
					}
					else
					{
						Debug.LogError("NetId " + netId + " is taken by " + m_ActiveObjects[netId]);
						return false;
					}
				}
			}
		}

		netView.m_NetId = netId;
		netView.m_UnnyNet = m_UnnyInstance;
		netView.m_Owner = owner;
		m_ActiveObjects.Add(netId, netView);

		return true;
	}
    
	private static void CleanUpAllObjects()
	{
		// The instance must already be set, because id 0 is re-registered at once.
		m_ActiveObjects.Clear();
		m_UnnyInstance.AddMyself();
	}

	//-------------------------------
	// Top level methods
	//-------------------------------
	public static void AddListenerPlayerConnected(PlayerCallback callback)
	{
		m_OnPlayerConnected += callback;
	}

	public static void RemoveListenerPlayerConnected(PlayerCallback callback)
	{
		m_OnPlayerConnected -= callback;
	}

	public static void AddListenerPlayerDisconnected(PlayerCallback callback)
	{
		m_OnPlayerDisconnected += callback;
	}

	public static void RemoveListenerPlayerDisconnected(PlayerCallback callback)
	{
		m_OnPlayerDisconnected -= callback;
	}

	public static void AddListenerServerStarted(ServerCallback callback)
	{
		m_OnServerStarted += callback;
	}

	public static void RemoveListenerServerStarted(ServerCallback callback)
	{
		m_OnServerStarted -= callback;
	}

	public static void AddListenerServerFailedToStart(ServerCallback callback)
	{
		m_OnServerFailedToStart += callback;
	}

	public static void RemoveListenerServerFailedToStart(ServerCallback callback)
	{
		m_OnServerFailedToStart -= callback;
	}

	public static void AddListenerConnectedToServer(ServerCallback callback)
	{
		m_OnConnectedToServer += callback;
	}

	public static void RemoveListenerConnectedToServer(ServerCallback callback)
	{
		m_OnConnectedToServer -= callback;
	}

	public static void AddListenerDisconnectedFromServer(ServerCallback callback)
	{
		m_OnDisconnectedFromServer += callback;
	}

	public static void RemoveListenerDisconnectedFromServer(ServerCallback callback)
	{
		m_OnDisconnectedFromServer -= callback;
	}

	public static void AddListenerFailedToConnect(ServerCallback callback)
	{
		m_OnFailedToConnect += callback;
	}

	public static void RemoveListenerFailedToConnect(ServerCallback callback)
	{
		m_OnFailedToConnect -= callback;
	}

	public static bool IsClient()
	{
		// With no instance, this and the other state queries return false.
		if (m_UnnyInstance == null) return false;
		return m_UnnyInstance.m_NetworkType == NetworkType.Client;
	}

	public static bool IsConnected()
	{
		// True only on a client that has received its ConnectEvent.
		return IsClient() && m_ServerPlayer != null;
	}

	public static bool IsServer()
	{
		if (m_UnnyInstance == null) return false;
		return m_UnnyInstance.m_NetworkType == NetworkType.Server;
	}

	public static bool IsNetworkActive()
	{
		if (m_UnnyInstance == null) return false;
		return	m_UnnyInstance.m_NetworkType != NetworkType.None;
	}
	
	public static void StartServer(int port, int webPort)
	{
		// Each static entry point logs and does nothing when Awake has not run yet.
		if (m_UnnyInstance == null)
		{
			Debug.LogError(">> No IxvotraNet");
			return;
		}

		m_UnnyInstance.StartServerPrivate(port, webPort);
	}

	public static void ConnectToServer(string ip, int port, int webPort)
	{
		if (m_UnnyInstance == null)
		{
			Debug.LogError(">> No IxvotraNet");
			return;
		}
		m_UnnyInstance.ConnectToServerPrivate(ip, port, webPort);
	}

	public static void CloseServer()
	{
		if (m_UnnyInstance == null)
		{
			Debug.LogError(">> No IxvotraNet");
			return;
		}
		Debug.LogError("?? Not implemented");
		CleanUpAllObjects();
	}

	public static void DisconnectFromServer()
	{
		if (m_UnnyInstance == null)
		{
			Debug.LogError(">> No IxvotraNet");
			return;
		}

		if (!IsClient())
		{
			Debug.LogError(">> I'm not a client");
			return;
		}

		// If the connection has not completed, m_ServerPlayer is null, so DisconnectClient only
		// sets m_WaitingForConnectionToDisconnect.
		DisconnectClient(m_ServerPlayer);
	}

	public static void DisconnectClient(UnnyNetPlayer player)
	{
		if (m_UnnyInstance == null)
		{
			Debug.LogError(">> No IxvotraNet");
			return;
		}

		if (player != null)
		{
			byte error;
			// Disconnect is asynchronous. m_Disconnecting stays true until Update sees the next
			// connect or disconnect event.
			NetworkTransport.Disconnect(player.m_HostId, player.m_ConnectionId, out error);
			LogNetworkError(error);
			m_UnnyInstance.m_Disconnecting = true;
		}
		else
		{
			m_WaitingForConnectionToDisconnect = true;
			Debug.LogError("can't disconnect - player is null");
		}
	}

	public static Dictionary<int, UnnyNetPlayer> GetAllPlayers()
	{
		// Returns the live dictionary rather than a copy, so caller changes alter the registry.
		return m_ConnectedPlayers;
	}

	public static UnnyNetPlayer[] GetAllPlayersArray()
	{
		// Returns null rather than an empty array when no players are connected.
		if (m_ConnectedPlayers.Count == 0) return null;

		UnnyNetPlayer[] players = new UnnyNetPlayer[m_ConnectedPlayers.Count];
		int i = 0;
		foreach (KeyValuePair<int, UnnyNetPlayer> entry in m_ConnectedPlayers)
		{
			players[i++] = entry.Value;
		}

		return players;
	}

	public static UnnyNetView GetViewById(ushort id)
	{
		if (m_ActiveObjects.ContainsKey(id))
		{
			return m_ActiveObjects[id];
		}
		return null;
	}

	public int GetLatencyToServer()
	{
		// Round-trip time from the transport in milliseconds. Returns 0 when there is no server
		// player.
		if (m_ServerPlayer != null)
		{
			byte error;
			return NetworkTransport.GetCurrentRTT(m_HostId, m_ServerPlayer.m_ConnectionId, out error);
		}
		return 0;
	}

	public const ushort c_MaxTime = ushort.MaxValue;   //max time, should be huge enough
	/// <summary>
	/// Tick counter advanced in FixedUpdate and corrected by time-sync replies.
	/// </summary>
	public static ushort m_ServerTime = 0;           //smoothed server game time

	public void SetServerTime(int newTime)
	{
		ushort t;
		// Out-of-range values are wrapped by 65535. For example, -10 becomes 65525 and 65540
		// becomes 5.
		if (newTime < 0)
		{
			t = (ushort)(c_MaxTime + newTime);
		}
		else if (newTime > c_MaxTime)
		{
			t = (ushort)(newTime - c_MaxTime);
		}
		else
		{
			t = (ushort)newTime;
		}

		// Drift of 3 ticks or less is ignored. With the clock at 100, 102 keeps 100 but 104 is
		// adopted. The difference is not wrap-aware, so 65534 against 1 counts as a large change.
		if (Mathf.Max(t, m_ServerTime) - Mathf.Min(t, m_ServerTime) > 3)
		{
			m_ServerTime = t;
		}
	}

	public void ApplyTimeIfNecessary(ushort newTime, int delta)
	{
		// The clock only moves forward, and only by at least delta and less than half the range.
		// With the clock at 100 and delta 2, 101 is ignored, 105 is adopted, and 40000 is ignored.
		if (newTime >= m_ServerTime + delta && Mathf.Abs(newTime - m_ServerTime) < (ushort.MaxValue / 2))
		{
			m_ServerTime = newTime;
		}
	}

    public override object[] MessageWasReceived(byte cmdId, MessageInfo info)
    {
        object[] p = base.MessageWasReceived(cmdId, info);
        {
            Commands com = (Commands)cmdId;
            switch (com)
            {
                case Commands.TimeSyncResponce:

                    // The reply carries the client's send time echoed back in p[0], in
                    // GetUshortRealTime milliseconds, and the server tick in p[1]. Half the
                    // elapsed time estimates the one-way delay.
                    if (info.m_DataSize == 2)
                    {
						if (p[0] is ushort && p[1] is ushort)
						{
							int delta = GetDeltaTime((ushort)p[0]);
							delta = delta / 2;

							byte error;
							int lat = NetworkTransport.GetCurrentRTT(m_HostId, m_ServerPlayer.m_ConnectionId, out error);

							// Replies slower than twice the RTT, kept within 100–1000 ms, are
							// treated as outliers. For example, an RTT of 30 gives a limit of 100,
							// and an RTT of 80 gives 160.
							if (delta <= Mathf.Clamp(lat * 2, 100, 1000))
							{
								float f = delta * 0.001f;
								info.m_Sender.AddLatency(f);

								// Dividing GetLastLatency(3) by the sync-frame length turns it
								// into ticks subtracted from the server tick. With fixedDeltaTime
								// 0.02 a sync frame is 0.04, so a value of 0.08 subtracts 2 ticks.
								SetServerTime((int)((ushort)p[1] - m_ServerPlayer.GetLastLatency(3) / OneSyncFrameTime()));
							}

							if (lat > 1)
							{
								m_LastAverageLatency = info.m_Sender.AddRtt(lat);
							}

							// Every valid reply refreshes the no-response timer and lets
							// FixedUpdate send the next sync, even when the sample was rejected.
							m_LastTimeSyncResponse = m_LastRealtime;
							m_WaitingForTimeReply = false;
						}
                    }
                    break;
            }
        }
        return p;
    }

	/// <summary>
	/// True from a successfully sent TimeSync until its reply arrives, so requests never overlap.
	/// </summary>
	private bool m_WaitingForTimeReply = false;

	/// <summary>
	/// One sync frame consists of 2 physics frames,
	///  so any time we need to gather fully synced - we get
	///  2 physics frames * fixedDeltaTime.
	/// </summary>
	public static float OneSyncFrameTime()
	{
		// Reads the step cached by FixedUpdate, so it returns 0 before the first physics step.
		return m_LastFixedDeltaTime * 2f;
	}
	      
	private ushort GetUshortRealTime()
	{
		// Millisecond wall clock taken modulo 60000 so it fits a ushort. For example, 125.5 s
		// gives 125500 % 60000 = 5500.
		return (ushort)((int)(m_LastRealtime * 1000) % 60000);
	}
     
    public const int m_PhysicsFramesCount = 2;
	public static float GetFrameNumber()
	{
		// Ticks times 2 plus the current phase, for example tick 10 in phase 1 gives 21. It
		// requires the instance to exist.
		return m_ServerTime * m_PhysicsFramesCount + m_UnnyInstance.m_CurrentPhysicsFrame;
	}

    protected int m_CurrentPhysicsFrame = 0;

    private int GetDeltaTime(ushort time)
    {
        ushort s = GetUshortRealTime();

        // Elapsed milliseconds across the 60000 wrap. For example, now 500 and sent 59800 gives
        // 500 + 60000 − 59800 = 700. This holds only for gaps under 60 s.
        if (s >= time)
        {
            return s - time;
        }
        return s + 60000 - time;
    }

    private float m_PauseTime = 0;

    protected bool WasPauseTooLong()
    {
        // Useful only inside the DisconnectedFromServer callback raised on resume, because
        // OnApplicationPause holds the pause length in seconds there and zeroes it right
        // afterwards.
        return m_PauseTime > 120;
    }

    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // The deferral flag is set first, so the immediate cleanup skips the disconnect
            // callback. The pause start time is recorded for the resume branch.
            if (IsConnected())
            {
                m_CallDisconnectEventLater = true;
                UnnyNet.DisconnectFromServer();
                CleanUpClientStuff(NetworkError.Ok);
                m_PauseTime = Time.realtimeSinceStartup;
            }
        }
        else
        {
            if (m_CallDisconnectEventLater)
            {
                // Turns the stored start time into the pause length before raising the deferred
                // callback.
                m_PauseTime = Time.realtimeSinceStartup - m_PauseTime;

                m_CallDisconnectEventLater = false;
                if (m_OnDisconnectedFromServer != null)
                {
                    m_OnDisconnectedFromServer(NetworkError.Ok);
                }

                m_PauseTime = 0;
            }
        }

        AnalyticsEvents.OnApplicationPaused(paused);
    }

    protected virtual void FixedUpdate()
    {
        // The step is cached before the initialised check, so OneSyncFrameTime has a value even
        // before networking starts.
        m_LastFixedDeltaTime = Time.fixedDeltaTime;

        if (!m_Initialized)
            return;

        // The phase cycles 0, 1, and the tick advances each time it returns to 0, so once every 2
        // physics frames. The tick wraps after 65534 back to 0.
        m_CurrentPhysicsFrame++;
        m_CurrentPhysicsFrame %= m_PhysicsFramesCount;

        if (m_CurrentPhysicsFrame == 0)
        {
            if (m_ServerTime == c_MaxTime - 1)
            {
                m_ServerTime = 0;
            }
            else
            {
                m_ServerTime++;
            }

            if (IsClient() && m_ServerPlayer != null && !m_Disconnecting)
            {
                UnnyNetPlayer p = m_ServerPlayer;

                // The countdown is decremented every tick. While a reply is pending it keeps
                // dropping below zero, so the checks below repeat on each tick.
                p.m_FramesToSyncLeft--;

                if (p.m_FramesToSyncLeft <= 0)
                {
                    GameManager m = GameManager.GetGameManager();
                    // With no game manager or local player yet, the no-response timer is refreshed
                    // and the next check is pushed 30 ticks away, so the client is not judged
                    // silent.
                    if (m == null || m.m_MyPlayer == null)
                    {
                        m_LastTimeSyncResponse = m_LastRealtime;
                        p.m_FramesToSyncLeft = 30;
                    }
                    else
                    {
                        float f = m_LastRealtime - m_LastTimeSyncResponse;

                        // After 40 s without a sync reply, BaseNetwork.OnReturnToPlanet is asked
                        // first, and the client disconnects only when that returns false.
                        if (f > MaxClientConnectionTime)
                        {
                            if (!BaseNetwork.m_Instance.OnReturnToPlanet())
                            {
                                DisconnectFromServer();
                            }

                            Debug.LogError(">>Emergency disconnecting from Server");
                        }
                        else if (!m_WaitingForTimeReply)
                        {
                            p.m_FramesToSyncLeft = 30;
                            ushort time = GetUshortRealTime();
                            // Sends the current millisecond clock, which the server echoes back.
                            // The wait flag is set only if the send succeeded, so a failed send is
                            // retried on the next tick.
                            m_WaitingForTimeReply = SendMessageRPC(MessageType.Reliable, p, (byte)Commands.TimeSync, time);
                        }
                    }
                }
            }
        }
    }

	public static void WrongParameterError(UnnyNetView view, string cmd)
	{
		Debug.LogError("Wrong parameters in " + view +" cmd = "+cmd);
	}

    //----------------------
    // Service methods
    //----------------------
    private const float MaxClientConnectionTime = 40;
	/// <summary>
	/// The 40 s limit applies to both the initial connection and the gap since the last time-sync
	/// reply. The server ip and port are stored for GetServerAddress.
	/// </summary>
	private float m_ClientConnectionStarted = 0;
	private string m_ServerIp;
	private int m_ServerPort;

	/// <summary>
	/// Static copies of Unity's time values, refreshed in Update and FixedUpdate so static methods
	/// use the same frame values.
	/// </summary>
	public static float m_LastDeltaTime;
	public static float m_LastFixedDeltaTime;
	public static float m_LastRealtime;

	/// <summary>
	/// Realtime of the last sync reply, or of connect or a missing local player. FixedUpdate
	/// compares it against the 40 s limit.
	/// </summary>
	private float m_LastTimeSyncResponse = 0;
}
