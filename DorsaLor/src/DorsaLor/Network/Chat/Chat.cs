/*
 * Runs the game's XMPP chat client on the Matrix library as one shared instance: group rooms,
 * guild rooms, private chats with friends, and a friend roster. Configure builds and wires the
 * client, Connect or Reconnect open it on a worker thread, and the client callbacks turn incoming
 * stanzas into Event objects on m_Events. FixedUpdate drains that queue through CheckEvents on the
 * game loop, and the handlers there update m_Chats and m_Friends and notify subscribers. Rooms
 * enter m_Chats only through queued OnCreateRoom events, so anything queued after a CreateRoom
 * call finds its room already built. The expected call order is GetInstance, Configure,
 * AddSubscriber, Connect, then FixedUpdate every tick, and Close when finished.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DorsaLor.Scripts;
using DorsaLor.Network.Chat.Events;
using DorsaLor.Guild;

using Matrix;
using Matrix.Xml;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Muc;
using Matrix.Xmpp.XData;

namespace DorsaLor.Network.Chat
{
	/// <summary>
	/// Process-wide chat singleton. The constructor is private, so every caller shares the instance
	/// that GetInstance creates.
	/// </summary>
	public class Chat : IChat
	{
		#region Init

		/// <summary>
		/// Ordered ids of the global rooms for the chosen chat language. ConfigRooms rebuilds the
		/// list and GetNextGlobalRoom cycles through it when a room refuses entry.
		/// </summary>
		static List<string> m_GlobalRooms = new List<string>();

		/// <summary>
		/// Upper bound on events that one CheckEvents call dispatches. With 12 events queued, three
		/// calls handle 5, 5 and then 2.
		/// </summary>
		const int EVENTS_PER_FRAME = 5;

		/// <summary>
		/// Starting reconnect wait in milliseconds, since Reconnect passes the timeout to
		/// Thread.Sleep.
		/// </summary>
		private const int RECONNECT_TIMEOUT_DEF = 2000;
		/// <summary>
		/// Multiplier applied to the reconnect wait after each attempt: 2000, then 4000, then 8000
		/// and so on.
		/// </summary>
		private const int RECONNECT_STEP 		= 2;

        /// <summary>
        /// ServerTime value of the last waiting reconnect. Connect resets it to 0.
        /// </summary>
        private long m_LastConnect = 0;

	    /// <summary>
	    /// Seconds JoinGlobalRoomCoroutine waits before it tries another global room after a
	    /// conflict.
	    /// </summary>
	    private const int RECONNECT_GLOBAL_ROOM_DELAY = 3; 

        /// <summary>
        /// Ban reason reported when an outcast presence for this player carries no reason of its
        /// own.
        /// </summary>
        public static string DEF_BAN_REASON = "You were banned";
		
		static Chat m_Self;

        /// <summary>
        /// Guild rooms are named with this prefix plus the guild id. Detection uses IndexOf, so the
        /// prefix counts anywhere in the jid, not only at its start.
        /// </summary>
        private const string GUILD_ROOM_PREFIX  = "g_";

		/// <summary>
		/// Marks global room ids. OnSubscribeError matches it anywhere in the failing jid, as does
		/// the presence handler when it decides a room's type.
		/// </summary>
		private const string GLOBAL_ROOM_PREFIX = "gl_";

		private const string CHAT_NEW_MAIL      = "new_mail";

		/// <summary>
		/// Sent as this client's presence status. The presence handler treats our own Available
		/// presence with exactly this status as the signal to queue OnLogin.
		/// </summary>
		private const string STATUS_ONLINE      = "Online";

	    /// <summary>
	    /// Null until Baned is called. While it is null, IsBaned reports false.
	    /// </summary>
	    private BanInfo m_BanInfo;

		/// <summary>
		/// Carries a leading "@" so that a room name concatenates straight into a room jid.
		/// SwitchToPrerelease and the region switch in Configure overwrite both hosts, and because
		/// the fields are static the change reaches every later join.
		/// </summary>
		private static string MUC_HOST 			= "@203.0.113.10";
		private static string CHAT_HOST 		= "203.0.113.10";

		/// <summary>
		/// Gates AddDebug and AddError. GetInstance seeds it from player prefs and keeps it in step
		/// with the GUI toggle.
		/// </summary>
		static bool m_LogsEnabled = true;

		private Chat()
		{
		}
		
		/// <summary>
		/// True only while the local clock is still before the ban end date. Once that date passes,
		/// the stored ban no longer blocks sending.
		/// </summary>
		public bool IsBaned()
		{
		    if (m_BanInfo == null)
		    {
		        return false;
		    }
		    return DateTime.Now < m_BanInfo.DateBanEnded;
		}

        public BanInfo GetBanInfo()
		{
		    return m_BanInfo;
		}

        /// <summary>
        /// Builds the ban record from the server JSON fields reason, duration, date and adminName.
        /// The check against DateBanEnded happens later, in IsBaned.
        /// </summary>
        public void Baned(SimpleJSONExt.JSONClass banInfo)
        {
            string reason = banInfo["reason"];
            int duration = banInfo["duration"].AsInt;
            long date = banInfo["date"].AsLong;
	        string adminName = banInfo["adminName"];
            m_BanInfo = new BanInfo(date, duration, reason, adminName);
        }

		private ChatState m_State = ChatState.None;
		private ChatState State
		{
			get{
				return m_State;
			}
			set {
				m_State = value;
			}
		}
		
	    /// <summary>
	    /// Must run before Configure. Configure compares MUC_HOST with this value and skips the
	    /// regional host override when they match, so the prerelease hosts survive configuration.
	    /// </summary>
	    public void SwitchToPrerelease()
	    {
            MUC_HOST = "@203.0.113.20";
			CHAT_HOST = "203.0.113.20";
	    }

	    /// <summary>
	    /// On the first call, creates the instance, subscribes to the GUI log toggle and reads the
	    /// saved log preference. Later calls only return the same instance.
	    /// </summary>
	    public static IChat GetInstance()
		{
			if (m_Self == null)
			{
				m_Self = new Chat();
				GUIEventManager.m_OnEnabledChatLogsClbck += (bool enabled) => {
					m_LogsEnabled = enabled;
				};
				m_LogsEnabled = PlayerPrefsHelper.IsChatLogs;
			}
			return m_Self;
		}
		
		public ChatState GetState()
		{
			return State;
		}
		
		/// <summary>
		/// All three managers exist only between OnLogin and a close, so this is true only after
		/// the login event has been processed on the game loop.
		/// </summary>
		public bool IsLogin()
		{
			return IsConfigured() && m_MUC != null && m_PM != null && m_RM != null && State == ChatState.Logined;
		}
		
		public bool IsClosed()
		{
			// None also counts as closed, so an instance that never connected reads as closed.
			return State == ChatState.Closed || State == ChatState.None;
		}
		
		public bool IsConfigured()
		{
			// Logining and Logined count as configured, so a live session still passes checks that
			// require configuration.
			return m_XmppClient != null && (State == ChatState.Configured || State == ChatState.Logined || State == ChatState.Logining);
		}
		
		/// <summary>
		/// Returns the first room when cur is empty, otherwise the room after cur, wrapping at the
		/// end. With rooms [a, b, c], cur "b" gives "c", cur "c" reaches index 3 and wraps to "a",
		/// and an unknown cur leaves index 0 and gives "a". An empty list makes the indexer throw.
		/// </summary>
		private string GetNextGlobalRoom(string cur = null)
		{
			if (string.IsNullOrEmpty(cur))
			{
				return m_GlobalRooms[0];
			}
			int index = 0;
			for (int i = 0; i < m_GlobalRooms.Count; ++i)
			{
				if (string.Equals(m_GlobalRooms[i], cur))
				{
					index = i + 1;
					break;
				}
			}

			if (index >= m_GlobalRooms.Count)
			{
				index = 0;
			}
			
			return m_GlobalRooms[index];	
		}

		/// <summary>
		/// Picks the stored chat language, falling back to the default chat when nothing is stored
		/// or the stored name has no room info. Any fallback is persisted, and the room ids are
		/// then copied in order.
		/// </summary>
		private void ConfigRooms()
		{
			m_GlobalRooms.Clear();
			
			string curr_chat = PlayerPrefsHelper.GetChatName();
			if (string.IsNullOrEmpty(curr_chat))
			{
				var chat_info = CommonParameters.GetChatInfo().GetDefaultChat(); 
				curr_chat = chat_info.GetName();
				PlayerPrefsHelper.SetChatName(curr_chat);
			}

			
			var chat = CommonParameters.GetChatInfo().GetRoomsInfo(curr_chat);

			if (chat == null)
			{
				var chat_info = CommonParameters.GetChatInfo().GetDefaultChat(); 
				curr_chat = chat_info.GetName();
				PlayerPrefsHelper.SetChatName(curr_chat);
			}

			// Fetched again because the first lookup may have been null before the fallback
			// replaced curr_chat.
			chat = CommonParameters.GetChatInfo().GetRoomsInfo(curr_chat);

			List<CommonParameters.ChatLanguageRoomInfo> rooms = chat.GetRooms();
			for (int i = 0; i < rooms.Count; ++i)
			{
				m_GlobalRooms.Add(rooms[i].GetId());
			}
		}

		/// <summary>
		/// Does nothing if the name is unchanged. Otherwise it persists the new name, exits the
		/// current global room, rebuilds the room list and enters the first room of the new chat.
		/// </summary>
		public void ChangeChat(string newName)
		{
			string currName = PlayerPrefsHelper.GetChatName();
			if (string.Equals(currName, newName))
			{
				return;
			}
			
			PlayerPrefsHelper.SetChatName(newName);

			LeaveGlobalRoom();
			
			ConfigRooms();

			JoinGlobalRoom(GetNextGlobalRoom());
		}

		/// <summary>
		/// Builds a fresh XmppClient from the credentials and wires every callback to the event
		/// queue. The client is not opened here; Connect does that. The room list is rebuilt first
		/// so the first global room can be chosen.
		/// </summary>
		public IChat Configure(string user, string pas, SimpleJSONExt.JSONClass metaData)
		{
			ConfigRooms();
			
			string regionPrefix = PlayerPrefsHelper.GetRegionPrefix();
		    // The regional hosts apply only outside prerelease. An unknown region prefix leaves
		    // the current hosts, and m_Domain keeps its "localhost" default.
		    if (MUC_HOST != "@203.0.113.20")
		    {
		        switch (regionPrefix)
		        {
		            case "eu-west":
		                CHAT_HOST = "eu.chat.example";
		                MUC_HOST = "@conference." + CHAT_HOST;
		                m_Domain = "eu.chat.example";
		                break;
		            case "us-central":
		                CHAT_HOST = "us.chat.example";
		                MUC_HOST = "@conference." + CHAT_HOST;
		                m_Domain = "us.chat.example";
		                break;
		            case "asia-south":
		                CHAT_HOST = "asia.chat.example";
		                MUC_HOST = "@conference." + CHAT_HOST;
		                m_Domain = "asia.chat.example";
		                break;
		            case "brazil":
		                CHAT_HOST = "sa.chat.example";
		                MUC_HOST = "@conference." + CHAT_HOST;
		                m_Domain = "sa.chat.example";
		                break;
		        }
		    }

			// The first room of the freshly built list. OnLogin enters it once the session is up.
			GLOBAL_CHAT_NAME = GetNextGlobalRoom();

			AddDebug("Chat Configure");
		    m_MetaData = metaData;
			m_PlayerId = user;
			m_XmppClient = new XmppClient();
			m_XmppClient.SetUsername(user);
			m_XmppClient.SetXmppDomain(m_Domain);
			m_XmppClient.Port = PORT;
			m_XmppClient.Password = pas;
			m_XmppClient.Compression = true;
			m_XmppClient.Hostname = CHAT_HOST;
			m_XmppClient.ResolveSrvRecords = true;
			m_XmppClient.StartTls = false;
			m_XmppClient.Status = STATUS_ONLINE;
			m_XmppClient.Show = Show.NONE;
			// With the automatic roster off, the roster arrives only after GetRoasters requests it
			// from OnLogin.
			m_XmppClient.AutoRoster = false;

			// Each handler below runs inside the XMPP client. Apart from logging, they only
			// enqueue events or read room state, and the real work waits for CheckEvents.
			m_XmppClient.OnLogin += new EventHandler<Matrix.EventArgs>(m_XmppClient_OnLogin);
			m_XmppClient.OnClose += new EventHandler<Matrix.EventArgs>(m_XmppClient_OnClose);
			m_XmppClient.OnAuthError += new EventHandler<Matrix.Xmpp.Sasl.SaslEventArgs>(m_XmppClient_OnAuthError);
			m_XmppClient.OnError += new EventHandler<ExceptionEventArgs>(m_XmppClient_OnError);
			m_XmppClient.OnMessage += new EventHandler<MessageEventArgs>(m_XmppClient_OnMessage);
	        
	        m_XmppClient.OnRosterStart += new EventHandler<Matrix.EventArgs>(m_XmppClient_OnRosterStart);
	        m_XmppClient.OnRosterEnd   += new EventHandler<Matrix.EventArgs>(m_XmppClient_OnRosterEnd); 

			m_XmppClient.OnReceiveXml += new EventHandler<TextEventArgs>(m_XmppClientOnReceiveXml);
			m_XmppClient.OnSendXml += new EventHandler<TextEventArgs>(m_XmppClientOnSendXml);
			m_XmppClient.OnRosterItem += new EventHandler<Matrix.Xmpp.Roster.RosterEventArgs>(m_XmppClientOnRosterItem);
			m_XmppClient.OnPresence += new EventHandler<PresenceEventArgs>(m_XmppClientOnPresence);

    		// Set here so the library is licensed before Connect opens the client.
    		Matrix.License.LicenseManager.SetLicense(m_Lic); 

			// From Configured, Connect moves to Auth, the client's login callback to Logining, and
			// the OnLogin event handler to Logined.
			State = ChatState.Configured;
			
			return this;
		}

		/// <summary>
		/// Drops the managers so IsLogin turns false. After a forced close the state stays
		/// ForceClosed and no disconnect event is queued. Otherwise the state becomes Closed, which
		/// is the only state Reconnect accepts.
		/// </summary>
		private void m_XmppClient_OnClose(object sender, Matrix.EventArgs eventArgs)
		{
			AddError("m_XmppClient_OnClose: " + State.ToString());
			m_MUC = null;
			m_PM = null;
			m_RM = null;
			if(State != ChatState.ForceClosed)
			{
				State = ChatState.Closed;
				m_Events.Enqueue(new Event(null, EventType.OnDisconnect));
			}
		}

		/// <summary>
		/// Returns this so calls can be chained after Configure.
		/// </summary>
		public IChat AddSubscriber(ChatEvents subscriber)
		{
			m_Subscribers.AddAll(subscriber);
			return this;
		}

		/// <summary>
		/// Removes every subscriber and empties each room's message history. The rooms themselves
		/// stay in m_Chats.
		/// </summary>
		public IChat Clear()
		{
			m_Subscribers.Clear();
			foreach (KeyValuePair<string, ChatRoom> chat in m_Chats)
			{
				chat.Value.ClearMessages(true);
			}
			return this;
		}

		/// <summary>
		/// Clears the client reference after disconnecting, so IsConfigured is false and Configure
		/// has to run again before Connect.
		/// </summary>
		public void Close(bool force)
		{
			Disconnect(force);
			m_XmppClient = null;
		}
		#endregion 

		#region private vars
		/// <summary>
		/// Hand-off queue between the XMPP callbacks, which enqueue, and CheckEvents, which
		/// dequeues in FIFO order.
		/// </summary>
		private readonly ConcurrentQueue<Event> m_Events = new ConcurrentQueue<Event>();
		private XmppClient m_XmppClient;

		/// <summary>
		/// The room, presence and roster managers are created in OnLogin and set to null on close.
		/// Most public calls check them and return early while they are null.
		/// </summary>
		private MucManager m_MUC;
		private PresenceManager m_PM;
		private RosterManager m_RM;

		/// <summary>
		/// Domain for player jids such as id@domain. It is used for friends, private rooms and this
		/// player's own jid.
		/// </summary>
		private string m_Domain = "localhost";

		public const int MAX_CHAT_MESSAGES = 20;

		private const int PORT = 5222;

		/// <summary>
		/// Username given to Configure. The code compares it with presence user parts and with room
		/// nicknames to recognise its own presences.
		/// </summary>
		private string m_PlayerId;
		private GameObject m_Tasks;

		ChatEvents m_Subscribers = new ChatEvents();


		/// <summary>
		/// Rooms keyed by bare jid: room@conference-host for group rooms and friend@domain for
		/// private chats. Values are added only by OnCreateRoom.
		/// </summary>
		private ConcurrentDictionary<string, ChatRoom> m_Chats = new ConcurrentDictionary<string, ChatRoom>();

		/// <summary>
		/// Roster contacts. The roster and presence events change it, and SyncFriends reconciles it
		/// against the game's friend list.
		/// </summary>
		private List<ChatFriend> m_Friends = new List<ChatFriend>();
		#endregion

		/// <summary>
		/// Current global room id without the host. Configure sets it, and it is used to spot
		/// errors and invites from that room.
		/// </summary>
		private string GLOBAL_CHAT_NAME = "gl_en_1";

        /// <summary>
        /// JSON given to Configure. JoinRoom reads bans.&lt;ChatType&gt;.banned from it.
        /// </summary>
        private SimpleJSONExt.JSONClass m_MetaData;

        private string m_Lic = "YOUR_MATRIX_LICENSE_KEY";

		#region public API

		/// <summary>
		/// Substring test, so any id that contains "admin" anywhere, such as "xadmin7", counts as
		/// an admin.
		/// </summary>
		private bool IsAdmin(string id)
		{
			return id.Contains("admin");
		}

        /// <summary>
        /// Game-loop half of CreateRoom. It adds a new room, or updates an existing one when
        /// several creations for the same jid were queued. For a private room it also links the
        /// friend whose jid equals the room name and adds both that friend and this player as
        /// members.
        /// </summary>
        private void OnCreateRoom(Event ev)
        {
            string onCreateRoomName = (string) ev.GetParam("r_name");
            ChatRoom.ChatType type = EnumHelper.ParseEnum<ChatRoom.ChatType>(ev.GetParam("type"));
            ChatRoom.ChatState state = EnumHelper.ParseEnum<ChatRoom.ChatState>(ev.GetParam("j"));
            ChatRoom chat = new ChatRoom(onCreateRoomName, type, state);
            // A new room lists its owner only when the owner is not an admin. The branch for an
            // existing room adds the owner without this check.
            if (ev.GetParam("owner") != null && !IsAdmin(ev.GetParam("owner")))
            {
                chat.AddUser(new Jid(ev.GetParam("owner")), Matrix.Xmpp.Muc.Affiliation.Owner, true);
            }

            if (!m_Chats.ContainsKey(onCreateRoomName))
            {
                m_Chats.Add(onCreateRoomName, chat);
            }
            else
            {
                ChatRoom tempChat = m_Chats[onCreateRoomName];
                // Repeated creations can raise an existing room to Joined but never lower its
                // state.
                if (state == ChatRoom.ChatState.Joined)
                {
                    tempChat.Joined();
                }
                if (ev.GetParam("owner") != null)
                {
                    tempChat.AddUser(new Jid(ev.GetParam("owner")), Matrix.Xmpp.Muc.Affiliation.Owner, true);
                }
            }

            if (type != ChatRoom.ChatType.Private)
                return;
            ChatFriend friend = m_Friends.FirstOrDefault(fr => string.Equals(fr.GetJid(), onCreateRoomName));
            if (friend != null)
            {
                friend.SetRoom(chat);
                
                chat.AddUser(friend.GetJid(), Matrix.Xmpp.Muc.Affiliation.Member, true);
                chat.AddUser(new Jid(m_PlayerId + "@" + m_Domain), Matrix.Xmpp.Muc.Affiliation.Member, true);
            }
        }

		/// <summary>
		/// The delta argument is unused. Each call dispatches at most EVENTS_PER_FRAME events.
		/// </summary>
		public void FixedUpdate(float delta)
		{
			CheckEvents();
		}

        /// <summary>
        /// Marks the room banned if it is still in m_Chats, then tells subscribers the reason and
        /// the room type, which is parsed back from its string form.
        /// </summary>
        private void OnBanned(Event ev)
        {
            OnBannedEventArgs args = new OnBannedEventArgs()
            {
                Reason = (string) ev.GetParam("reason"),
                ChatType = EnumHelper.ParseEnum<ChatRoom.ChatType>(ev.GetParam("type"))
            };
            if (m_Chats.ContainsKey((string) ev.GetParam("id")))
            {
                m_Chats[(string) ev.GetParam("id")].WasBanned();
            }
            m_Subscribers.FireEvent(EventType.OnBanned, args);
        }

	    /// <summary>
	    /// Handles only RecipientUnavailable errors. It re-enters the global room when the sender
	    /// contains its id, or otherwise re-enters the guild room when the sender has the guild
	    /// prefix and the player belongs to a guild.
	    /// </summary>
	    private void OnError(Event ev)
	    {
            Message message = (ev as EventObj).GetEventParam("object") as Message;
            if (message.Error.Condition == Matrix.Xmpp.Base.ErrorCondition.RecipientUnavailable)
            {
                string id = message.From.ToString();
                if (id.IndexOf(GLOBAL_CHAT_NAME, StringComparison.Ordinal) != -1)
                {
                    JoinGlobalRoom(GLOBAL_CHAT_NAME);
                }
                else if (id.IndexOf(GUILD_ROOM_PREFIX, StringComparison.Ordinal) != -1 &&
                         GameManager.GetGameManager().m_LandLord != null &&
                         GameManager.GetGameManager().m_LandLord.Guild != null)
                {
                    JoinGuildRoom(GameManager.GetGameManager().m_LandLord.Guild.GetGuildId());
                }
            }
	    }

	    /// <summary>
	    /// Auth, Cancel and Modify errors drop the room so that a later JoinRoom queues a fresh
	    /// one.
	    /// </summary>
	    private void OnSubscribeError(Event ev)
	    {
		    Error error = (ev as EventObj).GetEventParam("object") as Error;
		    string id = (ev as EventObj).GetEventParam("id") as string;
		    if (m_Chats.ContainsKey(id))
		    {
			    if (error.Type == Matrix.Xmpp.Base.ErrorType.Auth ||
			        error.Type == Matrix.Xmpp.Base.ErrorType.Cancel ||
			        error.Type == Matrix.Xmpp.Base.ErrorType.Modify)
			    {
				    m_Chats.Remove(id);
			    }
		    }

		    // A Cancel conflict on a global room means entry was refused, so the client moves to
		    // the next room in the list after a delay. For "gl_en_1@host", currentRoom is
		    // "gl_en_1" and the next id is taken from m_GlobalRooms, wrapping to the first.
		    if (id.IndexOf(GLOBAL_ROOM_PREFIX, StringComparison.Ordinal) != -1 && 
				error.Type == Matrix.Xmpp.Base.ErrorType.Cancel &&
				error.Condition == Matrix.Xmpp.Base.ErrorCondition.Conflict)
		    {
				string currentRoom = id.Substring(0, id.IndexOf("@", StringComparison.Ordinal));
				string newRoom = GetNextGlobalRoom(currentRoom);
				AddError("T_T: " + id + " => " + newRoom);
				JoinGlobalRoomWithDelay(newRoom);
		    }
	    }

        /// <summary>
        /// Forwarded only while a GameManager exists.
        /// </summary>
        private void OnDisconnect(Event ev)
        {
            if (GameManager.GetGameManager() != null)
            {
                m_Subscribers.FireEvent(EventType.OnDisconnect, new OnDisconnectArgs());
            }
        }

        /// <summary>
        /// The presence handler queues this event for both guild and global rooms. Only guild rooms
        /// get the join announcement, and the OnCreateRoom queued before it guarantees the room
        /// exists.
        /// </summary>
        private void OnMeJoinedGuild(Event ev)
        {
            string onMeJoinedGuildName = (string)ev.GetParam("r_name");
            AddError("onMeJoinedGuildName: " + onMeJoinedGuildName);
            if (m_Chats.ContainsKey(onMeJoinedGuildName) &&
                m_Chats[onMeJoinedGuildName].GetChatType() == ChatRoom.ChatType.Guild)
            {
                SendGuildJoinMessage(m_Chats[onMeJoinedGuildName]);
            }
        }

		private void OnAchievementGained(Event ev)
		{
			OnAchievementGainedEventArgs args = new OnAchievementGainedEventArgs()
			{
				PlayerId = (string)ev.GetParam("id"),
				AchId = (string)ev.GetParam("ach_id")
			};
			m_Subscribers.FireEvent(EventType.OnAchievementGained, args);
		}

        /// <summary>
        /// Subscribers hear about the login before the managers exist. The managers must be created
        /// before the joins below, because JoinGlobalRoom and JoinGuildRoom return early while
        /// m_MUC is null.
        /// </summary>
        private void OnLogin(Event ev)
        {
            OnLoginEventArgs args = new OnLoginEventArgs();

            m_Subscribers.FireEvent(EventType.OnLogin, args);

            m_MUC = new MucManager(m_XmppClient);
            m_PM = new PresenceManager(m_XmppClient);
            m_RM = new RosterManager(m_XmppClient);
            GetRoasters();
            State = ChatState.Logined;
            JoinGlobalRoom(GLOBAL_CHAT_NAME);
            if (GameManager.GetGameManager().m_LandLord != null && GameManager.GetGameManager().m_LandLord.Guild != null)
            {
                JoinGuildRoom(GameManager.GetGameManager().m_LandLord.Guild.GetGuildId());
            }
        }

        /// <summary>
        /// Kick notices about admin accounts are not passed on.
        /// </summary>
        private void OnKickedFromGuild(Event ev)
        {
            OnKickFromGuildArgs args = new OnKickFromGuildArgs()
            {
                PlayerId = (string)ev.GetParam("id")
            };
            if (!IsAdmin(args.PlayerId))
            {
                m_Subscribers.FireEvent(EventType.OnKickedFromGuild, args);
            }
        }

        /// <summary>
        /// Join notices about admin accounts are logged but not passed on.
        /// </summary>
        private void OnJoinedGuild(Event ev)
        {
            AddDebug("EventType.OnJoinedGuild");
            OnJoinedEventArgs args = new OnJoinedEventArgs()
            {
                PlayerId = (string)ev.GetParam("id"),
                Id = (string)ev.GetParam("g_id"),
            };
            if (!IsAdmin(args.PlayerId))
            {
                m_Subscribers.FireEvent(EventType.OnJoinedGuild, args);
            }
            else
            {
                AddDebug("EventType.OnJoinedGuild is admin: " + args.PlayerId);
            }
        }

	    private void OnNewMail(Event ev)
	    {
		    GameManager.GetGameManager().OnChatNewMail();
	    }

        /// <summary>
        /// Dropped when the room is unknown. This event is queued from guild invites, after
        /// JoinRoom has already queued the room's creation.
        /// </summary>
        private void OnJoinedRoom(Event ev)
        {
            AddDebug("on room joined");
            string jonedRoomName = (string) ev.GetParam("r_name");
            if (!m_Chats.ContainsKey(jonedRoomName))
                return;
            OnJoinedRoomArgs args = new OnJoinedRoomArgs()
            {
                Room = m_Chats[jonedRoomName]
            };
            m_Subscribers.FireEvent(EventType.OnJoinedRoom, args);
        }

        /// <summary>
        /// The member is removed by the full occupant jid that the presence handler stored under
        /// "id".
        /// </summary>
        private void OnPresenceUnavailable(Event ev)
        {
            string unavailableRoomName = (string) (ev as EventObj).GetEventParam("r_name");
            string playerId = (string) (ev as EventObj).GetEventParam("id");
            if (!m_Chats.ContainsKey(unavailableRoomName))
                return;
            m_Chats[unavailableRoomName].RemoveUser(new Jid(playerId));
        }

        /// <summary>
        /// The occupant's nickname, which is the text after "/", is this client's player id for
        /// that member. An existing member gets its affiliation refreshed and is marked online; a
        /// new one is added. From "g_42@host/p7" the room key is "g_42@host" and the nickname is
        /// "p7".
        /// </summary>
        private void OnPresenceAvailable(Event ev)
        {
            PresenceEventArgs presense = (PresenceEventArgs) (ev as EventObj).GetEventParam("object");
            string jid = presense.Presence.From.Bare;
            if (!m_Chats.ContainsKey(jid))
                return;
            ChatRoom chat = m_Chats[jid];
            int slashIndex = presense.Presence.From.ToString().IndexOf("/", StringComparison.Ordinal);
            if (slashIndex == -1)
                return;
            string memberName = presense.Presence.From.ToString().Substring(slashIndex + 1); 

            List<ChatMember> members = chat.GetMembers();
            if (members != null)
            {
                for (int i = 0; i < members.Count; ++i)
                {
                    if (string.Equals(members[i].GetPlayerId(), memberName))
                    {
                        members[i].SetAffiliation(presense.Presence.MucUser.Item.Affiliation);
                        members[i].OnLine = true;
                        return;
                    }
                }
            }

            chat.AddUser(presense.Presence.From, presense.Presence.MucUser.Item.Affiliation, true);

            // A guild-room occupant who is not us and not yet in the loaded guild is announced as
            // a new guild member, with g_id set to the room's user part, for example "g_42".
            // CheckEvents has already ensured m_LandLord is non-null.
            if (!memberName.Equals(m_PlayerId) &&
                GameManager.GetGameManager() != null &&
                GameManager.GetGameManager().m_LandLord.Guild != null &&
                !GameManager.GetGameManager().m_LandLord.Guild.CheckUserInGuild(memberName) &&
                GameManager.GetGameManager().m_LandLord.Guild.WasInited() &&
                presense.Presence.From.Bare.IndexOf(GUILD_ROOM_PREFIX, StringComparison.Ordinal) != -1)
            {
                m_Events.Enqueue(new Event(null, EventType.OnJoinedGuild, null,
                    new ConcurrentDictionary<string, string>
                    {
                        {"id", memberName},
                        {"g_id", presense.Presence.From.User}
                    }));
            }

            AddDebug("u: " + memberName);
            AddDebug("f: " + (string) presense.Presence.From);
            AddDebug(m_PlayerId);
        }

		/// <summary>
		/// The room exists here because the message callback queued its creation before this event.
		/// </summary>
		private void OnMessagePrivateChat(Event ev)
		{
			ChatMessage message = (ev as EventObj).GetEventParam("object") as ChatMessage;
			string id = (ev as EventObj).GetEventParam("id") as string;
			if (message != null)
			{
				if (m_Chats.ContainsKey(id)) {
				    m_Chats[id].AddMessage(message);
				}
			}
		}

        /// <summary>
        /// Keys the room by the sender with its resource stripped. Delayed history messages keep
        /// their delay stamp, and live ones use now. A stamp 100 seconds after
        /// ServerTime.Jan1St1970 gives the timestamp 100.
        /// </summary>
        private void OnMessageGroupChat(Event ev)
        {
            MessageEventArgs message = (ev as EventObj).GetEventParam("object") as MessageEventArgs;
            string from = (string) message.Message.From;
            if (from.Contains("/"))
            {
                from = from.Substring(0, from.IndexOf("/", StringComparison.Ordinal));
            }

            DateTime time = message.Message.Delay == null ? DateTime.Now : message.Message.Delay.Stamp;
            long unixTimestamp = (long)(time.ToUniversalTime().Subtract(ServerTime.Jan1St1970)).TotalSeconds;
            ChatMessage chatMessage = ChatMessage.Parse(message.Message.From, 
                                                    message.Message.Body, 
                                                    unixTimestamp);
            if (chatMessage != null)
            {
                if (m_Chats.ContainsKey(from))
                    m_Chats[from].AddMessage(chatMessage);
            }
        }

		/// <summary>
		/// Deferred to a coroutine because subscribers are told only once the roster manager
		/// exists.
		/// </summary>
		private void OnFriendSubscribe(Event ev)
		{
            string name = (string)ev.GetParam("id");
            GameManager.GetGameManager().StartCoroutine(OnFriendSubscribe(name));
		}

        /// <summary>
        /// Keyed by the friend's bare jid. An unknown contact is added as a new friend and a
        /// private room is queued for it. For a known room, the member whose name equals the jid is
        /// marked online.
        /// </summary>
        private void FriendOnAvailable(Event ev)
		{
            string friendAvailable = (string)ev.GetParam("id");
            ChatFriend friend = m_Friends.FirstOrDefault(fr => string.Equals(fr.GetJid(), friendAvailable));
			if (friend == null)
			{
				m_Friends.Add(new ChatFriend(friendAvailable));
			} else {
                friend.SetOnlline(true);
			}
            if (!m_Chats.ContainsKey(friendAvailable))
            {
                CreateRoom(friendAvailable, ChatRoom.ChatType.Private, ChatRoom.ChatState.Joined);
            }
            else
            {
                ChatMember member = m_Chats[friendAvailable].GetMembers().FirstOrDefault(mem => string.Equals(mem.GetName(), friendAvailable));
                if(member!=null)
                member.OnLine = true;
            }
		}

		/// <summary>
		/// Like FriendOnAvailable, but no room is created for an unknown contact; it is only
		/// recorded as offline.
		/// </summary>
		private void FriendOnUnavailable(Event ev)
		{
            string friendUnavailable = (string)ev.GetParam("id");
            ChatFriend friend = m_Friends.FirstOrDefault(fr => string.Equals(fr.GetJid(), friendUnavailable));
			if (friend == null)
			{
                m_Friends.Add(new ChatFriend(friendUnavailable, false));
			} else {
                friend.SetOnlline(false);
			}
			if (m_Chats.ContainsKey(friendUnavailable))
			{
                ChatMember member = m_Chats[friendUnavailable].GetMembers().FirstOrDefault(mem => string.Equals(mem.GetName(), friendUnavailable));
                if(member!=null)
				member.OnLine = false;
			}
		}

		/// <summary>
		/// Adds roster entries as offline friends when the subscription is From with Ask Unknown or
		/// None, To with Ask Unknown, or Both. Remove deletes the entry. A jid already in m_Friends
		/// is never updated here.
		/// </summary>
		private void OnRosterItem(Event ev)
		{
		    Matrix.Xmpp.Roster.RosterEventArgs args = (Matrix.Xmpp.Roster.RosterEventArgs)ev.Args;
		    string rosterJid = args.RosterItem.Jid;

            switch (args.RosterItem.Subscription)
            {
                case Matrix.Xmpp.Roster.Subscription.None:
                    break;
                case Matrix.Xmpp.Roster.Subscription.From:
                    if (!m_Friends.Any(fr => string.Equals(fr.GetJid(), rosterJid)))
                    {
                        switch (args.RosterItem.Ask)
                        {
                            case Matrix.Xmpp.Roster.Ask.Unknown:
                                m_Friends.Add(new ChatFriend(rosterJid, false));
                                break;
                            case Matrix.Xmpp.Roster.Ask.None:
                                m_Friends.Add(new ChatFriend(rosterJid, false));
                                break;
                            case Matrix.Xmpp.Roster.Ask.Subscribe:
                                break;
                        }
                    }
                    break;
                case Matrix.Xmpp.Roster.Subscription.To:
                    if (!m_Friends.Any(fr => string.Equals(fr.GetJid(), rosterJid)))
                    {
                        switch (args.RosterItem.Ask)
                        {
                            case Matrix.Xmpp.Roster.Ask.Unknown:
                                m_Friends.Add(new ChatFriend(rosterJid, false));
                                break;
                            case Matrix.Xmpp.Roster.Ask.None:
                                break;
                            case Matrix.Xmpp.Roster.Ask.Subscribe:
                                break;
                        }
                    }
                    break;
                case Matrix.Xmpp.Roster.Subscription.Both:
                    if (!m_Friends.Any(fr => string.Equals(fr.GetJid(), rosterJid)))
                    {
                        m_Friends.Add(new ChatFriend(rosterJid, false));
                    }
                    break;
                case Matrix.Xmpp.Roster.Subscription.Remove:
                    ChatFriend removing = m_Friends.FirstOrDefault(fr => string.Equals(fr.GetJid(), rosterJid));
                    if (removing != null)
                    {
                        m_Friends.Remove(removing);
                    }
                    break;
                default:
                    break;
            }
		}

        private void OnRosterEnd(Event ev)
        {
            OnRosterEndEventArgs args = new OnRosterEndEventArgs();
            m_Subscribers.FireEvent(EventType.OnRosterEnd, args);
        }

		/// <summary>
		/// Leaves every event queued until the GameManager and its player exist, so nothing is lost
		/// during loading. Handlers can enqueue further events, which go to the back and may still
		/// run in this call if the budget allows.
		/// </summary>
		private void CheckEvents()
		{
			if (GameManager.GetGameManager() == null || GameManager.GetGameManager().m_LandLord == null)
				return;
			
			Event ev = GetFirstEvent();
		
			int eventsCount = 0;
		    
			while (ev != null)
			{
				AddDebug("ev: " + ev.Type);
				switch(ev.Type)
				{
				case EventType.OnBanned:
                    OnBanned(ev);
				    break;
            case EventType.OnError:
                OnError(ev);
                break;
						case EventType.OnSubscribeError:
							OnSubscribeError(ev);
							break;
					case EventType.OnDisconnect:
                      OnDisconnect(ev);
					  break;
					case EventType.OnMeJoinedGuild:
				      OnMeJoinedGuild(ev);
				      break;
                    case EventType.OnAchievementGained:
				      OnAchievementGained(ev);
				      break;
                    case EventType.OnCreateRoom:
                      OnCreateRoom(ev);
					  break;
					case EventType.OnLogin:
                      OnLogin(ev);
					  break;
                    case EventType.OnKickedFromGuild:
                      OnKickedFromGuild(ev);
					  break;
                    case EventType.OnJoinedGuild:
                      OnJoinedGuild(ev);
					  break;
				    case EventType.OnNewMail:
				        OnNewMail(ev);
				        break;
					case EventType.OnJoinedRoom:
                     OnJoinedRoom(ev);
					  break;					
					case EventType.OnPresenceAvailable:
                      OnPresenceAvailable(ev);
				        break;
				    case EventType.OnPresenceUnavailable:
				        OnPresenceUnavailable(ev);
				        break;
					case EventType.OnMessagePrivateChat:
                      OnMessagePrivateChat(ev);
				        break;
					case EventType.OnMessageGroupChat:
                       OnMessageGroupChat(ev);
				        break;
		            
			        case EventType.OnFriendSubscribe:
                          OnFriendSubscribe(ev);
			        	break;
			        case EventType.FriendOnAvailable:
                          FriendOnAvailable(ev);
			        	break;
			        case EventType.FriendOnUnavailable:
                          FriendOnUnavailable(ev);
			        	break;
		            case EventType.OnRosterItem:
		                OnRosterItem(ev);
		                break;
		            case EventType.OnRosterEnd:
		                OnRosterEnd(ev);
		                break;
				default:
					break;
				}
				++eventsCount;
				if(eventsCount >= EVENTS_PER_FRAME)
					return;
				ev = GetFirstEvent();
			}
		}

		#region rooms
		/// <summary>
		/// Converts the configured username, not a full user@domain jid.
		/// </summary>
		public Jid GetMe()
		{
			return m_XmppClient.Username;
		}

		/// <summary>
		/// A MUC user extension marks presence from a room occupant. Without it, the presence comes
		/// from a roster contact.
		/// </summary>
		private bool IsRoom(Presence presense)
		{
            return presense.MucUser != null;
		}
        
        /// <summary>
        /// Polls every 0.3 s and keeps going for as long as m_RM stays null.
        /// </summary>
        IEnumerator OnFriendSubscribe(string name)
        {
            while (m_RM == null)
            {
                yield return new WaitForSeconds(0.3f);
            }
            OnFriendSubscribeEventArgs args = new OnFriendSubscribeEventArgs
            {
                PlayerId = name
            };
            m_Subscribers.FireEvent(EventType.OnFriendSubscribe, args);
        }

        /// <summary>
        /// Turns each presence into queued events. Subscribe requests, errors, friend and occupant
        /// arrivals, departures, bans and guild kicks all become events, and only the Joined flag
        /// on an existing room is changed directly.
        /// </summary>
        private void m_XmppClientOnPresence(object sender, PresenceEventArgs e)
        {
            AddDebug("subscr: " + e.Presence.Type + ", " + e.Presence.From);
            AddDebug("subscr: " + e.Presence.Type + ", " + e.Presence.From.Server);
            AddDebug("subscr: " + e.Presence.Type + ", " + e.Presence.From.Bare);
            AddDebug("subscr: " + e.Presence.Type + ", " + e.Presence.From.User);

            string chatName = e.Presence.From.Bare;
            switch (e.Presence.Type)
            {
                case PresenceType.Subscribe:
                    // The requester id is the part before "@", so "p7@domain/res" becomes "p7".
                    string from = e.Presence.From.ToString();
                    m_Events.Enqueue(new Event(null, EventType.OnFriendSubscribe, null, 
					                           new ConcurrentDictionary<string, string>{
						{"id", from.IndexOf("@", StringComparison.Ordinal) != -1 ? 
							from.Substring(0, from.IndexOf("@", StringComparison.Ordinal)) : from}}));
                    break;
                case PresenceType.Error:
                    Error error = e.Presence.Error;
                    m_Events.Enqueue(new EventObj(null, EventType.OnSubscribeError, null, 
					                              new ConcurrentDictionary<string, object>
					{
						{"object", error},
						{"id", chatName}
					}));
                    break;
                case PresenceType.Available:
                    // For occupant presence the user part is the room name, so this branch catches
                    // this account's own direct presence and admin presences. Only our own Online
                    // presence queues OnLogin, and both kinds stop here.
                    if (e.Presence.From.User.Equals(m_PlayerId) || IsAdmin(e.Presence.From))
                    {
                        if (e.Presence.From.User.Equals(m_PlayerId) && string.Equals(e.Presence.Status, STATUS_ONLINE))
                        {
                            m_Events.Enqueue(new Event(sender, EventType.OnLogin, e));
                        }
                        break;
                    }

                    if (!IsRoom(e.Presence))
                    {
                        m_Events.Enqueue(new Event(sender, EventType.FriendOnAvailable, null, 
						                           new ConcurrentDictionary<string, string>
						{
							{"id", chatName}
						}));
                        break;
                    }

                    AddDebug("chat name: " + chatName);

                    // A room seen for the first time is created as Guild or Global by its prefix.
                    // A room with neither prefix, such as a party room, is not added.
                    if (!m_Chats.ContainsKey(chatName))
                    {
                        if (chatName.IndexOf(GUILD_ROOM_PREFIX, StringComparison.Ordinal) != -1)
                        {
                            CreateRoom(chatName, ChatRoom.ChatType.Guild, ChatRoom.ChatState.Joined);
                            m_Events.Enqueue(new Event(null, EventType.OnMeJoinedGuild, null,
								               new ConcurrentDictionary<string, string>
								{
									{"r_name", chatName}
								}));
                        }
                        else if (chatName.IndexOf(GLOBAL_ROOM_PREFIX, StringComparison.Ordinal) != -1)
                        {
                            CreateRoom(chatName, ChatRoom.ChatType.Global, ChatRoom.ChatState.Joined);
                            m_Events.Enqueue(new Event(null, EventType.OnMeJoinedGuild, null,
								               new ConcurrentDictionary<string, string>
								{
									{"r_name", chatName}
								}));
                        }
                    }
                    else
                    {
                        // The join event is queued only on the first Joined transition, so
                        // repeated presences from the same room do not announce again.
                        if (m_Chats[chatName].GetState() != ChatRoom.ChatState.Joined)
                        {
                            m_Events.Enqueue(new Event(null, EventType.OnMeJoinedGuild, null, 
					                                   new ConcurrentDictionary<string, string>
							{
								{"r_name", chatName}
							}));
                        }
                        m_Chats[chatName].Joined();
                    }

                    if (!IsAdmin(e.Presence.From))
                    {
                        m_Events.Enqueue(new EventObj(null, EventType.OnPresenceAvailable, null, 
						                              new ConcurrentDictionary<string, object>
                                                      {
                                                          {"object", e}
                                                      }));
                    }

                    break;
                // Contacts going offline become FriendOnUnavailable. For rooms, this player's own
                // departure and other occupants' departures are handled separately below.
                case PresenceType.Unavailable:
                    if(!IsRoom(e.Presence))
                    {
                        m_Events.Enqueue(new Event(sender, EventType.FriendOnUnavailable, null,
                        	                          new ConcurrentDictionary<string, string>
						{
							{"id", chatName}
						}));
                        break;
                    }

                    int slashIndex = e.Presence.From.ToString().IndexOf("/", StringComparison.Ordinal);
                    if (m_Chats.ContainsKey(chatName))
                    {
                        ChatRoom room = m_Chats[chatName];
                        string fullFrom = e.Presence.From.ToString();

                        // With no "/", slashIndex + 1 is 0 and playerId is the whole jid. The
                        // slashIndex check below keeps that case from counting as our own
                        // departure.
                        string playerId = fullFrom.Substring(slashIndex + 1);
                        if (slashIndex != -1 && playerId.Equals(m_PlayerId))
                        {
                            AddDebug("room removed " + " or was kicked from room");
                            // Leaving as outcast means we were banned: the room type is Guild if
                            // the jid carries the guild prefix, otherwise Global. Any other exit
                            // removes the room, and this is how LeaveGlobalRoom's exit takes the
                            // room out of m_Chats.
                            if (e.Presence.MucUser.Item.Affiliation == Matrix.Xmpp.Muc.Affiliation.Outcast)
                            {
                                string reason = e.Presence.MucUser.Item.Reason != null
                                    ? e.Presence.MucUser.Item.Reason
                                    : DEF_BAN_REASON;
                                ChatRoom.ChatType roomType = ChatRoom.ChatType.Global;
                                if (slashIndex != -1 && fullFrom.IndexOf(GUILD_ROOM_PREFIX, StringComparison.Ordinal) != -1)
                                {
                                    roomType = ChatRoom.ChatType.Guild;
                                }
                                m_Events.Enqueue(new Event(null, EventType.OnBanned, null,
                                                           new ConcurrentDictionary<string, string>
                                                           {
                                                               {"reason", reason},
                                                               {"type", roomType.ToString()},
                                                               {"id", chatName}
                                                           }));
                            }
                            else
                            {
                                m_Chats.Remove(chatName);
                            }
                        }
                        else if (IsAdmin(playerId) ||
                                 room.GetChatType() == ChatRoom.ChatType.Global ||
                                 (room.GetChatType() == ChatRoom.ChatType.Guild && 
                                        (e.Presence.MucUser.Item.Affiliation == Matrix.Xmpp.Muc.Affiliation.Outcast ||
                                         e.Presence.MucUser.Item.Affiliation == Matrix.Xmpp.Muc.Affiliation.None)))
                        {
                            m_Events.Enqueue(new EventObj(null, EventType.OnPresenceUnavailable, null,
                                                          new ConcurrentDictionary<string, object>
                                                          {
                                                              {"r_name", chatName},
                                                              {"id", (string) e.Presence.From}
                                                          }));
                        }
                    }

                    User.X mucUser = e.Presence.MucUser;
                    // In a guild room, role None together with affiliation None means the occupant
                    // was removed from the guild. The nickname after "/" is reported.
                    if (slashIndex != -1 &&
                        e.Presence.From.User.IndexOf(GUILD_ROOM_PREFIX, StringComparison.Ordinal) != -1 &&
                        mucUser.Item.Role == Matrix.Xmpp.Muc.Role.None &&
                        mucUser.Item.Affiliation == Matrix.Xmpp.Muc.Affiliation.None)
                    {
                        AddDebug("on kicked from guild");
                        m_Events.Enqueue(new Event(null, EventType.OnKickedFromGuild, null, 
						                           new ConcurrentDictionary<string, string>
						{
							{"id", ((string)e.Presence.From).Substring(slashIndex + 1)}
						}));
                    }
                    break;
            }
        }

	    private void m_XmppClientOnRosterItem(object sender, Matrix.Xmpp.Roster.RosterEventArgs e)
		{
			m_Events.Enqueue(new Event(sender, EventType.OnRosterItem, e));
			AddDebug(string.Format("OnRosterItem\t{0}\t{1}", e.RosterItem.Jid, e.RosterItem.Name));
		}

        /// <summary>
        /// Waits in 1 s steps for the room manager, then fetches the room's configuration form.
        /// Every field is copied with its values except allowinvites and membersonly, which are
        /// forced to true, and the form is submitted. Only a successful result is logged.
        /// </summary>
        IEnumerator ConfigurePartyRoomWithDelay(Jid roomJid)
        {
            while (m_MUC == null)
            {
                yield return new WaitForSeconds(1.0f);
            }
            AddDebug("ConfigurePartyRoom: " + roomJid);
            m_MUC.RequestRoomConfiguration(roomJid, (object sender, IqEventArgs args) =>
            {
                Iq iq = args.Iq;
                if (iq.Type == Matrix.Xmpp.IqType.Result)
                {
                    Data data = iq.Query.Element<Data>();

                    Data formData = new Data
                    {
                        Type = FormType.Submit,
                    };

                    foreach (var formField in data.GetFields())
                    {
                        Field field = new Field
                        {
                            Type = formField.Type,
                            Var = formField.Var
                        };
                        if (formField.Var.Equals("muc#roomconfig_allowinvites") || 
                            formField.Var.Equals("muc#roomconfig_membersonly"))
                        {
                            field.AddValue(true);
                        }
                        else
                        {
                            field.AddValues(formField.GetValues().ToArray());
                        }

                        formData.AddField(field);
                    }

                    m_MUC.SubmitRoomConfiguration(roomJid, formData,  (object o, IqEventArgs eventArgs) =>
                    {
                        if (eventArgs.Iq.Type == Matrix.Xmpp.IqType.Result)
                            AddDebug("success");

                    });
                }
            });
        }

		void ConfigurePartyRoom(Jid roomJid)
		{
            GameManager.GetGameManager().StartCoroutine(ConfigurePartyRoomWithDelay(roomJid));
		}

		/// <summary>
		/// Enters a new room named "p_" plus a random GUID, using the player id as nickname. The
		/// "p_" name matches neither the guild nor the global prefix, so the presence handler does
		/// not add it to m_Chats.
		/// </summary>
		public void CreateParty()
		{
			if(m_MUC == null)
			{
				Debug.LogError("CreateParty: MUC is null");
				return;
			}

			string name = "p_" + System.Guid.NewGuid().ToString();
			Jid roomJid = (Jid) (name + MUC_HOST);
		    // join or create the room
			m_MUC.EnterRoom(roomJid, m_PlayerId);
		}
		#endregion

		/// <summary>
		/// Returns null on an empty queue, which ends the loop in CheckEvents.
		/// </summary>
		private Event GetFirstEvent()
		{
			Event ev = null;
			if(m_Events.Count > 0)
			{
				ev = m_Events.Dequeue();
			}
			return ev;
		}

	    /// <summary>
	    /// Puts an event back at the tail of the queue, behind anything already waiting.
	    /// </summary>
	    public void ReAddEvent(Event ev)
	    {
            m_Events.Enqueue(ev);
	    }

		/// <summary>
		/// The room map, keyed by bare jid.
		/// </summary>
		public Dictionary<string, ChatRoom> GetChats()
		{
			return m_Chats;
		}

		private void JoinGlobalRoomWithDelay(string name)
		{
			GameManager.GetGameManager().StartCoroutine(JoinGlobalRoomCoroutine(name));
		}

		/// <summary>
		/// Waits RECONNECT_GLOBAL_ROOM_DELAY seconds, then enters the given room.
		/// </summary>
		private IEnumerator JoinGlobalRoomCoroutine(string name)
		{
			yield return new WaitForSeconds(RECONNECT_GLOBAL_ROOM_DELAY);
			JoinGlobalRoom(name);
		}
		
		/// <summary>
		/// Exits the first global room found by type, and does nothing before login. The room is
		/// removed from m_Chats later, when our own unavailable presence arrives.
		/// </summary>
		private void LeaveGlobalRoom()
		{
			AddDebug("LeaveGlobalRoom");
			
			if (m_MUC == null)
			{
				AddDebug("m_MUC is null");
				return;
			}

			ChatRoom room = GetRoom(ChatRoom.ChatType.Global);
			if (room == null)
			{
				AddDebug("global room is null");
				return;
			}
			
			m_MUC.ExitRoom(room.GetName(), m_PlayerId); 
		}
		
		/// <summary>
		/// Takes a room id without the host. "gl_en_1" becomes "gl_en_1" plus MUC_HOST.
		/// </summary>
		public void JoinGlobalRoom(string name)
		{
			AddDebug("JoinGlobalRoom: " + name);
			if (m_MUC == null)
			{
				AddDebug("m_MUC = null");
				return;
			}

			Jid roomJid = new Jid(name + MUC_HOST);
			JoinRoom(roomJid, ChatRoom.ChatType.Global);
		}

		/// <summary>
		/// The ban flag comes from metadata under the enum name, for example bans.Global.banned. A
		/// banned room is still queued, in Banned state, so the UI can show it, but the client
		/// never enters it.
		/// </summary>
		private void JoinRoom(Jid roomJid, ChatRoom.ChatType type)
		{
			bool isBaned = false;

			if (m_MetaData != null && m_MetaData.ContainsKey("bans"))
			{
				string lableName = type.ToString();
				SimpleJSONExt.JSONClass bans = m_MetaData["bans"].AsObject;
				if (bans.ContainsKey(lableName))
				{
					SimpleJSONExt.JSONClass chat = bans[lableName].AsObject;
					if (chat.ContainsKey("banned") && chat["banned"].AsBool)
					{
						isBaned = true;
					}
				}
			}

			// Keyed by the jid's string form, which is the same form the presence handler uses for
			// bare room jids.
			if (!m_Chats.ContainsKey(roomJid.ToString()))
			{
				AddDebug("JoinRoom: " + roomJid);
				CreateRoom(roomJid, type, isBaned ? ChatRoom.ChatState.Banned : ChatRoom.ChatState.Joining);
			}
			else if (isBaned)
			{
				m_Chats[roomJid].WasBanned();
			}

			if (m_MUC == null)
			{
				Debug.LogError("JoinRoom: m_MUC is null");
			}

			if (!isBaned && m_MUC != null && m_XmppClient != null)
            {
                m_MUC.EnterRoom(roomJid, m_XmppClient.Username);
            }
		}

        /// <summary>
        /// Posts a PLAYER_BANNED system message to the first global room, and only while the player
        /// is on their own planet.
        /// </summary>
        public void SendChatBanMessage(string playerId, string reason, int duraton, string name)
        {
            ChatRoom room = GetRoom(ChatRoom.ChatType.Global);
            if (room == null || GameManager.GetGameManager() == null || !GameManager.GetGameManager().IsOnMyPlanet())
            {
                AddError("SendChatBanMessage: room is null[" + (room == null) + 
                           "], gm is null[" + (GameManager.GetGameManager() == null) + "], IsOnMyPlanet [" +
(GameManager.GetGameManager() != null && GameManager.GetGameManager().IsOnMyPlanet()));
                return;
            }

            SimpleJSONExt.JSONClass messageData = new SimpleJSONExt.JSONClass();
            messageData[SystemChatMessage.PLAYER_ID] = playerId;
            messageData[SystemChatMessage.REASON] = reason;
            messageData[SystemChatMessage.DURATION].AsInt = duraton;
            messageData[SystemChatMessage.NAME] = name;
            SendJson(room, SystemChatMessage.PackToJson(SystemChatMessage.SystemMessageType.PLAYER_BANNED, messageData));
        }

		/// <summary>
		/// Approves the request, adds the contact to the roster, and subscribes back if no friend
		/// with that id is known yet, which makes the subscription mutual.
		/// </summary>
		public void AcceptFriendSubscribe(string playerId)
		{
			if(m_RM == null)
			{
                AddError("AcceptFriendSubscribe: m_RM is null");
                return;
			}

			if(m_PM == null)
			{
                AddError("AcceptFriendSubscribe: m_PM is null");
                return;
			}
			Jid jid = (Jid) (playerId + "@" + m_Domain);

		    m_PM.ApproveSubscriptionRequest(jid);
            m_RM.Add(jid);

            if (!m_Friends.Any(fr => string.Equals(fr.GetPlayerId(), playerId)))
            {
                m_PM.Subscribe(jid);
            }
		}

        public List<ChatFriend> GetFriends()
		{
			return m_Friends;
		}

		/// <summary>
		/// Only denies the request; the roster is not touched.
		/// </summary>
		public void DeclineFriendSubscribe(string playerId)
		{
			if(m_RM == null)
			{
				AddError("DeclineFriendSubscribe: m_RM is null");
				return;
			}

			if(m_PM == null)
			{
				AddError("DeclineFriendSubscribe: m_PM is null");
				return;
			}
			Jid jid = (Jid) (playerId + "@" + m_Domain);
            m_PM.DenySubscriptionRequest(jid);
		}

		/// <summary>
		/// Results come back as OnRosterItem events and finish with OnRosterEnd.
		/// </summary>
		private void GetRoasters()
		{
			m_XmppClient.RequestRoster();
		}

		/// <summary>
		/// Two-way diff between the game's friend list and m_Friends by player id. Server [a, b]
		/// against local [b, c] adds a and removes c. Both passes are nested loops, so the cost
		/// grows with the product of the two sizes.
		/// </summary>
		public void SyncFriends(List<Info.FriendInfo> friends)
		{
		    List<string> toAdd = new List<string>();
			for (int i = 0; i < friends.Count; ++i)
			{
				bool found = false;
				for (int j = 0; j < m_Friends.Count; ++j)
				{
					if (string.Equals(friends[i].GetId(), m_Friends[j].GetPlayerId()))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
				    toAdd.Add(friends[i].GetId());
				}
			}

            List<string> toRemove = new List<string>();
            for (int i = 0; i < m_Friends.Count; ++i)
            {
                bool found = false;
                for (int j = 0; j < friends.Count; ++j)
                {
                    if (string.Equals(friends[j].GetId(), m_Friends[i].GetPlayerId()))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    toRemove.Add(m_Friends[i].GetPlayerId());
                }
            }

            AddDebug("SyncFriends: to add [" + toAdd.Count + "], to remove [" + toRemove.Count + "]");
            for (int i = 0; i < toAdd.Count; ++i)
            {
                AddFriend(toAdd[i]);
            }

            for (int i = 0; i < toRemove.Count; ++i)
            {
                RemoveFriend(toRemove[i]);
            }
		}

        /// <summary>
        /// Waits with no limit for the roster manager. OnLogin creates the presence manager before
        /// it, so m_PM is set by the time the loop exits.
        /// </summary>
        IEnumerator RemoveFriendC(string playerId)
        {
            while (m_RM == null)
                yield return PrefabManager.Coroutine_WaitForSeconds;
            
            Jid jid = (Jid) (playerId + "@" + m_Domain);
            m_RM.Remove(jid);
			m_PM.Unsubscribe(jid);
        }

        public void RemoveFriend(string playerId)
        {
            GameManager.GetGameManager().StartCoroutine(RemoveFriendC(playerId));
        }

        /// <summary>
        /// Tries at most 10 times, one shared wait apart, for both managers. If they never appear,
        /// the request is dropped without notice.
        /// </summary>
        IEnumerator AddFriendC(string playerId)
        {
			int counter = 10;
            Jid jid = (Jid) (playerId + "@" + m_Domain);
			while(counter-- > 0)
			{
            if (m_RM != null && m_PM != null)
            {
                m_RM.Add(jid);
                m_PM.Subscribe(jid);
                yield break;
            }
				yield return PrefabManager.Coroutine_WaitForSeconds;
			}
        }

		public void AddFriend(string playerId)
		{
            GameManager.GetGameManager().StartCoroutine(AddFriendC(playerId));
		}

		/// <summary>
		/// Takes the guild id, so "42" becomes the room "g_42" plus MUC_HOST.
		/// </summary>
		public void JoinGuildRoom(string name)
		{
			AddDebug("JoinGuildRoom: " + name);
			if (m_MUC == null)
			{
				AddDebug("m_MUC = null");
				return;
			}

			Jid roomJid = new Jid(GUILD_ROOM_PREFIX + name + MUC_HOST);
			JoinRoom(roomJid, ChatRoom.ChatType.Guild);
		}

		private ChatRoom GetRoom(string name)
		{
			return m_Chats.ContainsKey(name) ? m_Chats[name] : null;
		}
		
		/// <summary>
		/// Returns the first room of the given type in enumeration order, or null. With several
		/// rooms of one type, which one comes first depends on the dictionary's order.
		/// </summary>
		public ChatRoom GetRoom(ChatRoom.ChatType type)
		{
			ChatRoom currRoom = null;
			foreach (var room in m_Chats)
			{
				ChatRoom p = room.Value;
				if (p.GetChatType() == type)
				{
					currRoom = p;
					break;
				}
			}
			
			return currRoom;
		}

        /// <summary>
        /// Posts CUSTOM_MATCH_CANCELED with the party id to the first room of the given type, and
        /// only while the player is on their own planet.
        /// </summary>
        public void SendCustomMatchCanceledMessage(string partyId, ChatRoom.ChatType type)
        {
            ChatRoom room = GetRoom(type);
            if (room == null || GameManager.GetGameManager() == null || !GameManager.GetGameManager().IsOnMyPlanet())
            {
                AddError("SendCustomMatchMessage: " + type + "room is null[" + (room == null) + 
                           "], gm is null[" + (GameManager.GetGameManager() == null) + "], IsOnMyPlanet [" +
                           (GameManager.GetGameManager() != null && GameManager.GetGameManager().IsOnMyPlanet()));
                return;
            }
            SimpleJSONExt.JSONClass messageData = new SimpleJSONExt.JSONClass();
            messageData[SystemChatMessage.PARTY_ID] = partyId;
            SendJson(room, SystemChatMessage.PackToJson(SystemChatMessage.SystemMessageType.CUSTOM_MATCH_CANCELED, messageData));
        }

        /// <summary>
        /// A ban blocks only the Global channel. The player must be on their own planet and have a
        /// party with custom match data before the offer is packed. The member count includes only
        /// real players, and the guild fields are added only when the player has a guild.
        /// </summary>
        public void SendCustomMatchMessage(Info.PlayerInfo info, string arenaName, 
                                           ChatRoom.ChatType type = ChatRoom.ChatType.Global)
        {
            if (type == ChatRoom.ChatType.Global && IsBaned())
            {
                Debug.LogErrorFormat("SendMessage: can't send message 'cause of ban");
                return;
            }
            ChatRoom room = GetRoom(type);
            if (room == null || GameManager.GetGameManager() == null || !GameManager.GetGameManager().IsOnMyPlanet())
            {
                AddError("SendCustomMatchMessage: " + type + "room is null[" + (room == null) + 
                           "], gm is null[" + (GameManager.GetGameManager() == null) + "], IsOnMyPlanet [" +
                           (GameManager.GetGameManager() != null && GameManager.GetGameManager().IsOnMyPlanet()));
                return;
            }

            if (info == null)
            {
                AddError("SendCustomMatchMessage: no playerInfo");
                return;
            }

            if (!info.GetPartyInfo().HasParty(true))
            {
                AddError("SendCustomMatchMessage: no party");
                return;
            }

            if (info.GetPartyInfo().GetCustomMatchMeta() == null)
            {
                AddError("SendCustomMatchMessage: no custom match info");
                return;
            }

            SimpleJSONExt.JSONClass messageData = new SimpleJSONExt.JSONClass();
            messageData[SystemChatMessage.PLAYER_ID] = info.PlayerId;
            messageData[SystemChatMessage.NAME] = info.m_PlayerName;
            messageData["bi"].AsInt = info.GetBadgesInfo().GetActive();
            messageData["pls"].AsInt = (int)info.GetPlayerPrivileges().GetStatus();
            messageData[SystemChatMessage.PARTY_ID] = info.GetPartyInfo().GetPartyId();
            messageData[CustomMatchChatMessage.ARENA_NAME] = arenaName;
            messageData[CustomMatchChatMessage.MEMBERS_COUNT].AsInt = info.GetPartyInfo().GetMembers()
                .FindAll(mem => mem.IsPlayer()).Count;
            messageData[CustomMatchChatMessage.ENTER_FEE] = info.GetPartyInfo().GetCustomMatchMeta().GetEnterPrice().ToJson();
            messageData[CustomMatchChatMessage.REWARD_FOR_WIN] = info.GetPartyInfo().GetCustomMatchMeta().GetRewardForWin().ToJson();
            messageData[CustomMatchChatMessage.REWARD_FOR_LOSE] = info.GetPartyInfo().GetCustomMatchMeta().GetRewardForLose().ToJson();
            if (info.Guild != null)
            {
                messageData["gi"] = info.Guild.GetGuildId();
                messageData["gn"] = info.Guild.GetGuildName();
                messageData["gt"].AsInt = (int) info.Guild.GetGuildType();
            }
            messageData[CustomMatchChatMessage.LEAGUE].AsInt = (int)info.GetLeagueInfo().GetLeague();
            SendJson(room, SystemChatMessage.PackToJson(SystemChatMessage.SystemMessageType.CUSTOM_MATCH, messageData));
        }

        /// <summary>
        /// Blocked during a ban only for global rooms; guild and private rooms still send.
        /// </summary>
        public void SendMessage(ChatRoom chat, string playerId, string charName, int badge, Info.PlayerPrivileges.Status status, string message)
        {
            if (chat.GetChatType() == ChatRoom.ChatType.Global && IsBaned())
            {
                Debug.LogErrorFormat("SendMessage: can't send message 'cause of ban");
                return;
            }
            SendJson(chat, RegularChatMessage.PackToJson(playerId, charName, badge, status, message));
        }


        /// <summary>
        /// Finds the private room whose name is friendId@domain. Nothing is sent if no such room
        /// exists.
        /// </summary>
        public void SendMessage(string friendId, string playerId, string charName, int badge, Info.PlayerPrivileges.Status status, string message)
        {

            string jid = friendId + "@" + m_Domain;
            ChatRoom room = null;

            foreach (KeyValuePair<string, ChatRoom> chat in m_Chats)
            {
                if (string.Equals(chat.Value.GetName(), jid))
                {
                    room = chat.Value;
                    break;
                }
            }
			if (room != null)
			{
                SendJson(room, RegularChatMessage.PackToJson(playerId, charName, badge, status, message));
			}
        }

        /// <summary>
        /// Same ban rule as the plain overload, with the sender's guild tag packed into the
        /// message.
        /// </summary>
        public void SendMessage(ChatRoom chat, string playerId, string charName, int badge, Info.PlayerPrivileges.Status status, 
		                        string guildId, string guildName, GuildApi.GuildType guildType, string message)
        {
            if (chat.GetChatType() == ChatRoom.ChatType.Global && IsBaned())
            {
                Debug.LogErrorFormat("SendMessage: can't send message 'cause of ban");
                return;
            }
            SendJson(chat, RegularChatMessage.PackToJson(guildId, guildName, guildType, playerId, charName, badge, status, message));
        }

        /// <summary>
        /// Private rooms get a chat message sent to the friend's jid, and every other type a
        /// groupchat to the room jid. The body is the JSON text, and m_XmppClient must already be
        /// configured.
        /// </summary>
        private void SendJson(ChatRoom chat, SimpleJSONExt.JSONClass message)
        {
            Message m = null;
            switch (chat.GetChatType())
            {
                case ChatRoom.ChatType.Private:
                    m = new Message
                        {
                            Type = MessageType.Chat,
                            To = chat.GetName(),
                            Body = message.ToString()
                        };
                    break;
                default:
                    m = new Message()
                    {
                        Type = MessageType.Groupchat,
                        To = chat.GetName(),
                        Body = message.ToString(),
                    };
                    break;
            }
            
            m_XmppClient.Send(m);
        }

		#endregion
		
		/// <summary>
		/// Acts only from Closed, and sleeps and opens on a new thread. The first attempt runs at
		/// once and doubles the wait to 4000. A later attempt sleeps the current wait unless at
		/// least twice that much has passed since the last one, in ServerTime.GetServerTime units;
		/// in that case it resets to 2000 without sleeping. It gives up if the client is gone or
		/// login succeeded meanwhile.
		/// </summary>
		public void Reconnect()
		{
			AddError("Chat Reconnect: " + m_State.ToString());
			if (m_State != ChatState.Closed) {
				return;
			}


            new Thread(() =>
            {
			if (m_CurrentReconnectTimeout != RECONNECT_TIMEOUT_DEF) {
				long now = ServerTime.GetServerTime();
				if (now - m_LastConnect >= (m_CurrentReconnectTimeout * 2)) {
					m_CurrentReconnectTimeout = RECONNECT_TIMEOUT_DEF;
				} else {
					Thread.Sleep (m_CurrentReconnectTimeout);
				}
				m_LastConnect = ServerTime.GetServerTime();
			}

			if (m_XmppClient == null || m_State == ChatState.Logined) 
			{
				return;
			}

			m_CurrentReconnectTimeout *= RECONNECT_STEP;
			State = ChatState.Auth;
			m_XmppClient.Open ();
            }).Start();
		}
		
		/// <summary>
		/// Current reconnect backoff in milliseconds, starting from RECONNECT_TIMEOUT_DEF.
		/// </summary>
		private int m_CurrentReconnectTimeout = RECONNECT_TIMEOUT_DEF;

        /// <summary>
        /// Resets the backoff and opens the client on a new thread. Configure must have run,
        /// because the thread uses m_XmppClient directly.
        /// </summary>
        public void Connect()
        {
            AddDebug("Chat Connect");
			new Thread(() =>
			{
			
				m_CurrentReconnectTimeout = RECONNECT_TIMEOUT_DEF;
				m_LastConnect = 0;
				
				State = ChatState.Auth;
				m_XmppClient.Open();
			}).Start();
            
        }

        /// <summary>
        /// Discards pending events first, so nothing stale is dispatched after the close. It then
        /// closes the client and clears subscribers, rooms and friends. A forced close ends in
        /// ForceClosed, which OnClose leaves as it is and Reconnect refuses.
        /// </summary>
        private void Disconnect(bool force)
        {
            AddError("xmpp client close");
            m_Events.Clear();
			if (m_XmppClient != null)
			{
				m_XmppClient.Close();
			}
			Clear();

			m_MUC = null;
            m_PM = null;
            m_RM = null;
			if (m_Chats != null)
			{
				m_Chats.Clear();
			}
			
			if (m_Friends != null)
			{
				m_Friends.Clear();
			}
			State = force ? ChatState.ForceClosed : ChatState.Closed;
        }

		/// <summary>
		/// Outgoing SASL auth and response stanzas are replaced by a placeholder before logging.
		/// </summary>
		private void m_XmppClientOnSendXml(object sender, TextEventArgs e)
		{
            string text = e.Text;
            if (text != null && (text.Contains("<auth") || text.Contains("<response")))
            {
                text = "[credentials hidden]";
            }
            AddDebug("SEND: " + text);
		}

		private void m_XmppClientOnReceiveXml(object sender, TextEventArgs e)
		{
            AddDebug("RECV: " + e.Text);
		}

		private void AddDebug(object debug)
		{
			if (m_LogsEnabled)
			{
				Debug.Log(debug);
			}
		}
		
		private void AddError(object debug)
		{
			if (m_LogsEnabled)
			{
				Debug.LogError(debug);
			}
		}

		void m_XmppClient_OnAuthError(object sender, Matrix.Xmpp.Sasl.SaslEventArgs e)
		{
            AddDebug(e.Error);
		}

        private void m_XmppClient_OnRosterStart(object sender, Matrix.EventArgs e)
        {
            AddDebug("m_XmppClient_OnRosterStart");
        }
        
        /// <summary>
        /// The roster's end is queued so subscribers are told on the game loop, after every
        /// OnRosterItem event queued before it.
        /// </summary>
        private void m_XmppClient_OnRosterEnd(object sender, Matrix.EventArgs e)
        {
            AddDebug("m_XmppClient_OnRosterEnd");
            m_Events.Enqueue(new Event(null, EventType.OnRosterEnd));
        }

		private void m_XmppClient_OnError(object sender, ExceptionEventArgs e)
		{
            AddDebug(e.Exception);
		}

        /// <summary>
        /// Error messages are queued whole for OnError. Chat, groupchat and normal messages are
        /// sorted by type below.
        /// </summary>
        private void m_XmppClient_OnMessage(object sender, MessageEventArgs e)
		{
            AddDebug("!!!");
			Message m = e.Message;
			if (m.Type == MessageType.Error)
			{
				m_Events.Enqueue(new EventObj(null, EventType.OnError, null, 
				                              new ConcurrentDictionary<string, object> { {"object", m} }));
				return;
			}

			if (string.IsNullOrEmpty(m.Body))
			{
				AddError("body is null for " + m.Type + " message");
			}

			AddDebug(string.Format("OnMessage from {0}", m.From));
			AddDebug(string.Format("OnMessage from {0}", m.From.User));
			AddDebug(string.Format("OnMessage from {0}", m.From.Server));
			AddDebug(string.Format("OnMessage from {0}", m.From.Bare));
			AddDebug(string.Format("Body {0}", m.Body));
			AddDebug(string.Format("Type {0}", m.Type));

			switch (m.Type)
			{
			case MessageType.Chat:
				if (!string.IsNullOrEmpty(m.Body))
				{
                    string from = m.From.Bare;
                    string to = m.To.Bare;

					// The private room is named after the other party: the recipient when the
					// sender contains our id, otherwise the sender.
					string chatName = from.Contains (m_PlayerId) ? to : from;

					if (!m_Chats.ContainsKey (chatName)) 
					{
					    // Queued before the message event, so the room exists when
					    // OnMessagePrivateChat runs.
					    CreateRoom(chatName, ChatRoom.ChatType.Private, ChatRoom.ChatState.Joined);
					}
						
					DateTime stamp = m.Delay == null ? DateTime.Now : m.Delay.Stamp;
					ChatMessage message = ChatMessage.Parse((Jid) from, m.Body, 
					                                        (long)(stamp.ToUniversalTime().Subtract(ServerTime.Jan1St1970)).TotalSeconds);
					if (message != null) 
					{
						m_Events.Enqueue(new EventObj(null, EventType.OnMessagePrivateChat, null, 
						                              new ConcurrentDictionary<string, object> {{"object", message}, {"id", chatName}}));
					}
				}
				break;
			case MessageType.Groupchat:
				// The room is keyed by the sender without its resource. An unknown room is created
				// as Guild when it carries the guild prefix, otherwise as Global, before the
				// message itself is queued.
				if (!string.IsNullOrEmpty(m.Body))
				{
                    string fromChat = (string) m.From;
                    if (fromChat.Contains("/"))
                    {
                        fromChat = fromChat.Substring(0, fromChat.IndexOf("/", StringComparison.Ordinal));
                    }
                        
                    Jid jid = new Jid(fromChat);
                    if (!m_Chats.ContainsKey(jid))
                    {
                        if (fromChat.IndexOf(GUILD_ROOM_PREFIX, StringComparison.Ordinal) != -1)
                        {
                            CreateRoom(jid, ChatRoom.ChatType.Guild, ChatRoom.ChatState.Joined);
                        }
                        else
                        {
                            CreateRoom(jid, ChatRoom.ChatType.Global, ChatRoom.ChatState.Joined);
                        }
                    }

					m_Events.Enqueue(new EventObj(null, EventType.OnMessageGroupChat, null, 
					                              new ConcurrentDictionary<string, object>{{"object", e}}));
				}
				break;
			case MessageType.Normal:
		        User.X nested = m.XMucUser;
				AddDebug("e.Message.XMucUser: " + nested);
		        // Handles MUC invitations. A guild-room invite takes the text after "g_" in the
		        // room's user part, so "g_42" gives "42", enters that guild room and queues
		        // OnJoinedRoom for it. An invite from the current global room is followed only
		        // when no global room is already Joined.
		        if (nested != null)
				{
					if (nested.HasTag("invite"))
					{
						IEnumerable<User.Invite> invites = nested.GetInvites();
						foreach (User.Invite invite in invites)
						{
							AddDebug("invite: " + invite.From);
						    if (((string) m.From).IndexOf(GUILD_ROOM_PREFIX, StringComparison.Ordinal) != -1)
						    {
						        string newGuildId =
						            m.From.User.Substring(m.From.User.IndexOf(GUILD_ROOM_PREFIX, StringComparison.Ordinal) + GUILD_ROOM_PREFIX.Length);
						        JoinGuildRoom(newGuildId);
                                Jid roomJid = new Jid(GUILD_ROOM_PREFIX + newGuildId + MUC_HOST);
						        m_Events.Enqueue(new Event(null, EventType.OnJoinedRoom, null, 
						                                   new ConcurrentDictionary<string, string>{{"r_name", roomJid}}));
						    }
                            if (((string)m.From).IndexOf(GLOBAL_CHAT_NAME, StringComparison.Ordinal) != -1)
                            {
                                var room = m_Chats.Where(chat => chat.Value.GetChatType() == ChatRoom.ChatType.Global 
                                    && chat.Value.GetState() == ChatRoom.ChatState.Joined)
                                    .Select(p => new { p.Key, p.Value }).FirstOrDefault();
                                if (room == null)
                                {
                                    string newChatName = m.From.User;
                                    JoinGlobalRoom(newChatName);
                                }
                            }
						}
					}
				}
				break;
			}
		}

        /// <summary>
        /// Does not touch m_Chats; it only queues OnCreateRoom. A ContainsKey check in the same
        /// callback therefore still fails, and duplicate creations are merged by OnCreateRoom's
        /// existing-room branch.
        /// </summary>
        private void CreateRoom(string jid, ChatRoom.ChatType type, ChatRoom.ChatState state)
        {
            m_Events.Enqueue(new Event(null, EventType.OnCreateRoom, null, new ConcurrentDictionary<string, string>
            {
                {"r_name", jid},
                {"type", type.ToString()},
                {"j", state.ToString()}
            }));
        }

        /// <summary>
        /// Same as the other overload but adds an owner, which OnCreateRoom adds to the room with
        /// Owner affiliation.
        /// </summary>
        private void CreateRoom(string jid, ChatRoom.ChatType type, ChatRoom.ChatState state, string owner)
        {
            m_Events.Enqueue(new Event(null, EventType.OnCreateRoom, null, new ConcurrentDictionary<string, string>
            {
                {"r_name", jid},
                {"type", type.ToString()},
                {"j", state.ToString()},
                {"owner", owner}
            }));
        }

        /// <summary>
        /// Announces this player to a guild room with a JOIN_GUILD system message carrying id, name
        /// and active badge.
        /// </summary>
        private void SendGuildJoinMessage(ChatRoom room)
        {
            if (room == null)
            {
                AddError("SendGuildJoinMessage: room is null");
                return;
            }
			if (GameManager.GetGameManager().m_LandLord == null)
			{
				AddError("SendGuildJoinMessage: m_LandLord is null");
				return;
			}
            SimpleJSONExt.JSONClass messageData = new SimpleJSONExt.JSONClass();
            messageData[SystemChatMessage.PLAYER_ID] = m_PlayerId;
            messageData[SystemChatMessage.NAME] = GameManager.GetGameManager().m_LandLord.m_PlayerName;
            messageData["bi"].AsInt = GameManager.GetGameManager().m_LandLord.GetBadgesInfo().GetActive();
            SendJson(room, SystemChatMessage.PackToJson(SystemChatMessage.SystemMessageType.JOIN_GUILD, messageData));
        }

		/// <summary>
		/// Posts ACH_GAINED to the first guild room with the achievement id, the player's name and
		/// badge. It returns quietly when there is no guild room or no player object.
		/// </summary>
		public void SendAchievementGainedMessage(int achId)
		{
		    AddDebug("SendAchievementGainedMessage: " + achId);
			ChatRoom room = GetRoom(ChatRoom.ChatType.Guild);
			if (room == null)
			{
				AddError("SendAchievementGainedMessage: room is null");
				return;
			}
			if (GameManager.GetGameManager() == null)
			{
				AddError("SendAchievementGainedMessage: GameManager.GetGameManager() == null (" + 
				         (GameManager.GetGameManager() == null) + ")");
				return;
			}
			if (GameManager.GetGameManager().m_LandLord == null)
			{
				AddError("SendGuildJoinMessage: m_LandLord is null");
				return;
			}
			SimpleJSONExt.JSONClass messageData = new SimpleJSONExt.JSONClass();
			messageData[SystemChatMessage.PLAYER_ID] = m_PlayerId;
            messageData[SystemChatMessage.ACH_ID].AsInt = achId;
		    messageData[SystemChatMessage.NAME] = GameManager.GetGameManager().m_LandLord.m_PlayerName;
            messageData["bi"].AsInt = GameManager.GetGameManager().m_LandLord.GetBadgesInfo().GetActive();
			SendJson(room, SystemChatMessage.PackToJson(SystemChatMessage.SystemMessageType.ACH_GAINED, messageData));
		}
		

		/// <summary>
		/// Marks only the authenticated step. Logined comes later, once our own Online presence has
		/// queued OnLogin and CheckEvents has processed it.
		/// </summary>
		void m_XmppClient_OnLogin(object sender, Matrix.EventArgs e)
		{
			State = ChatState.Logining;
			
		}
	}
}
