using System;
using System.Collections.Generic;
using SimpleJSONExt;
using DorsaLor.Scripts;
using DorsaLor.Network.Chat;
using DorsaLor.Network.Chat.Events;
using FENNOVO;
using ChatRoom = DorsaLor.Network.Chat.ChatRoom;
using ChatMessage = DorsaLor.Network.Chat.ChatMessage;
using EventType = DorsaLor.Network.Chat.Events.EventType;

/// <summary>
/// The player's chat history across rooms, one list per room type. Every frame it lets the chat
/// handle its events, takes the rooms' new messages (dropping those of muted players) and tells
/// the GUI about them. A message is new while it is newer than the last one the player saw in
/// that room.
/// </summary>
public class ChatHistory_New
{
	private const int c_MaxMessages = Chat.MAX_CHAT_MESSAGES;

	private static ChatHistory_New m_Instance;

	private readonly string m_PlayerId;
	private readonly Dictionary<ChatRoom.ChatType, List<ChatMessage>> m_History = new Dictionary<ChatRoom.ChatType, List<ChatMessage>>();
	private readonly Dictionary<ChatRoom.ChatType, ChatRoom> m_Rooms = new Dictionary<ChatRoom.ChatType, ChatRoom>();
	private readonly HashSet<string> m_Muted = new HashSet<string>();

	private ChatHistory_New(string playerId)
	{
		m_PlayerId = playerId;
		foreach (ChatRoom.ChatType type in Enum.GetValues(typeof(ChatRoom.ChatType)))
		{
			m_History[type] = new List<ChatMessage>();
		}
	}

	public static ChatHistory_New GetInstance()
	{
		if (m_Instance == null)
		{
			m_Instance = new ChatHistory_New(null);
		}
		return m_Instance;
	}

	/// <summary>
	/// A new player starts an empty history, whose subscribers replace the chat's; the same player
	/// keeps theirs. A chat that is not connected or connecting gets the history's subscribers
	/// anew (its Clear drops the old ones) and is configured for the player (the game's password,
	/// the profile's private chat section) and connected.
	/// </summary>
	public static void InitChatHistory(string playerId)
	{
		IChat chat = Chat.GetInstance();
		bool closed = chat.IsClosed() || chat.GetState() == ChatState.ForceClosed;
		if (m_Instance == null || !string.Equals(m_Instance.m_PlayerId, playerId))
		{
			m_Instance = new ChatHistory_New(playerId);
			GUIEventManager.OnChatHistoryClearAfterPlayerChange(playerId);
		}
		else if (!closed)
		{
			return;
		}
		chat.Clear().AddSubscriber(m_Instance.CreateSubscribers());
		if (closed)
		{
			chat.Configure(playerId, PlayerPrefsHelper.GetPassword(), GameManager.GetGameManager().m_LandLord.GetPrivateInfo()[JSONConstants.Chat].AsObject).Connect();
		}
	}

	private ChatEvents CreateSubscribers()
	{
		return new ChatEvents()
			.Subscribe<OnLoginEventArgs>(EventType.OnLogin, GUIEventManager.OnChatLogin)
			.Subscribe<OnDisconnectArgs>(EventType.OnDisconnect, GUIEventManager.OnChatDisconnect)
			.Subscribe<OnJoinedRoomArgs>(EventType.OnJoinedRoom, OnRoomJoined)
			.Subscribe<OnBannedEventArgs>(EventType.OnBanned, (sender, args) => GUIEventManager.OnBanned())
			.Subscribe<OnJoinedEventArgs>(EventType.OnJoinedGuild, GUIEventManager.OnGuildJoin)
			.Subscribe<OnRosterEndEventArgs>(EventType.OnRosterEnd, (sender, args) => Chat.GetInstance().SyncFriends(GameManager.GetGameManager().m_LandLord.GetFriendsInfo().GetFriends()));
	}

	/// <summary>
	/// A room joined again (a new global room, another guild) starts that type's history anew.
	/// </summary>
	private void OnRoomJoined(object sender, OnJoinedRoomArgs args)
	{
		ChatRoom.ChatType type = args.Room.GetChatType();
		ChatRoom old;
		if (m_Rooms.TryGetValue(type, out old) && old != args.Room)
		{
			m_History[type].Clear();
			GUIEventManager.OnChatHistoryClearAfterRoomJoin(type);
		}
		m_Rooms[type] = args.Room;
		GUIEventManager.OnChatRoomJoin(sender, args);
	}

	public void UpdateObject(float time)
	{
		IChat chat = Chat.GetInstance();
		chat.FixedUpdate(time);
		Dictionary<string, ChatRoom> rooms = chat.GetChats();
		if (rooms == null)
		{
			return;
		}
		foreach (ChatRoom room in rooms.Values)
		{
			List<ChatMessage> messages = room.TakeNewMessages();
			messages.RemoveAll(IsMuted);
			if (messages.Count == 0)
			{
				continue;
			}
			List<ChatMessage> history = m_History[room.GetChatType()];
			history.AddRange(messages);
			if (history.Count > c_MaxMessages)
			{
				history.RemoveRange(0, history.Count - c_MaxMessages);
			}
			m_Rooms[room.GetChatType()] = room;
			GUIEventManager.OnChatHisNewMessages(room, messages, false);
			foreach (ChatMessage message in messages)
			{
				HandOn(message as SystemChatMessage, history);
			}
		}
	}

	/// <summary>
	/// A cancelled custom match takes its party's invites out of that history; a ban notice names
	/// the banned player to the GUI.
	/// </summary>
	private void HandOn(SystemChatMessage message, List<ChatMessage> history)
	{
		if (message == null)
		{
			return;
		}
		if (message.SystemType == SystemChatMessage.SystemMessageType.CUSTOM_MATCH_CANCELED)
		{
			history.RemoveAll(invite => invite is CustomMatchChatMessage && string.Equals(((CustomMatchChatMessage)invite).PartyId, message.PartyId));
			GUIEventManager.OnChatHistoryCstMtchMessRemoveClbck();
		}
		else if (message.SystemType == SystemChatMessage.SystemMessageType.PLAYER_BANNED)
		{
			GUIEventManager.OnPlayerWasBanned(message.PlayerId);
		}
	}

	private bool IsMuted(ChatMessage message)
	{
		RegularChatMessage regular = message as RegularChatMessage;
		return regular != null && m_Muted.Contains(regular.PlayerId);
	}

	public List<ChatMessage> GetMessages(ChatRoom.ChatType type)
	{
		return m_History[type];
	}

	public int GetNewMessageCount(ChatRoom.ChatType type, ChatMessage.MessageType messageType)
	{
		long lastSeen = 0;
		ChatRoom room;
		if (m_Rooms.TryGetValue(type, out room))
		{
			long.TryParse(PlayerPrefsHelper.LoadLastSeenMessageTime(m_PlayerId, room), out lastSeen);
		}
		int count = 0;
		foreach (ChatMessage message in m_History[type])
		{
			if (message.GetMessageType() == messageType && message.Time > lastSeen)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The player's messages leave every history and later ones are dropped.
	/// </summary>
	public void MutePlayer(string playerId)
	{
		if (string.IsNullOrEmpty(playerId) || !m_Muted.Add(playerId))
		{
			return;
		}
		foreach (KeyValuePair<ChatRoom.ChatType, List<ChatMessage>> pair in m_History)
		{
			if (pair.Value.RemoveAll(IsMuted) > 0)
			{
				GUIEventManager.OnChatHisMute(pair.Key);
			}
		}
	}

	/// <summary>
	/// The reported player's messages in that history, up to and including the reported one,
	/// as the report sends them.
	/// </summary>
	public List<JSONClass> GetMessagesToReport(RegularChatMessage reported, ChatRoom.ChatType type)
	{
		List<JSONClass> result = new List<JSONClass>();
		if (reported == null)
		{
			return result;
		}
		foreach (ChatMessage message in m_History[type])
		{
			RegularChatMessage regular = message as RegularChatMessage;
			if (regular == null || !string.Equals(regular.PlayerId, reported.PlayerId))
			{
				continue;
			}
			JSONClass json = new JSONClass();
			json[JSONConstants.PlayerId] = regular.PlayerId;
			json[JSONConstants.Name] = regular.CharName;
			json[JSONConstants.Message] = regular.Message;
			json[JSONConstants.Time] = regular.Time.ToString();
			result.Add(json);
			if (regular == reported)
			{
				break;
			}
		}
		return result;
	}
}
