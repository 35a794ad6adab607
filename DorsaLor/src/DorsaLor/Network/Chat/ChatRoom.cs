using System.Collections.Generic;
using Matrix;
using Matrix.Xmpp.Muc;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// One chat room: a global or guild room on the MUC service, or a private chat with a friend.
    /// It keeps its members and its last c_MaxMessages messages (as many as the chat shows,
    /// Chat.MAX_CHAT_MESSAGES); the messages not yet taken by the chat history are kept apart until
    /// TakeNewMessages.
    /// </summary>
    public class ChatRoom
    {
        /// <summary>
        /// World is 0 and the bookmarks count up from it, so the order is fixed.
        /// </summary>
        public enum ChatType
        {
            World,
            Global,
            Guild,
            Private
        }

        public enum ChatState
        {
            Joining,
            Joined,
            Banned
        }

        public const int c_MaxMessages = Chat.MAX_CHAT_MESSAGES;

        private readonly string m_Name;
        private readonly ChatType m_Type;
        private ChatState m_State;

        private readonly List<ChatMember> m_Members = new List<ChatMember>();
        private readonly List<ChatMessage> m_Messages = new List<ChatMessage>();
        private readonly List<ChatMessage> m_NewMessages = new List<ChatMessage>();

        public ChatRoom(string name, ChatType type, ChatState state)
        {
            m_Name = name;
            m_Type = type;
            m_State = state;
        }

        public string GetName()
        {
            return m_Name;
        }

        public ChatType GetChatType()
        {
            return m_Type;
        }

        public ChatState GetState()
        {
            return m_State;
        }

        public void Joined()
        {
            m_State = ChatState.Joined;
        }

        public void WasBanned()
        {
            m_State = ChatState.Banned;
        }

        /// <summary>
        /// A member already in the room (same jid) only gets the new affiliation and online state.
        /// </summary>
        public ChatMember AddUser(Jid jid, Affiliation affiliation, bool online)
        {
            string name = jid.ToString();
            ChatMember member = m_Members.Find(m => string.Equals(m.GetName(), name));
            if (member == null)
            {
                member = new ChatMember(jid, affiliation, online);
                m_Members.Add(member);
            }
            else
            {
                member.SetAffiliation(affiliation);
                member.OnLine = online;
            }
            return member;
        }

        /// <summary>
        /// Removes the member with that jid or player id.
        /// </summary>
        public void RemoveUser(Jid jid)
        {
            string name = jid.ToString();
            m_Members.RemoveAll(m => string.Equals(m.GetName(), name) || string.Equals(m.GetPlayerId(), name));
        }

        public List<ChatMember> GetMembers()
        {
            return m_Members;
        }

        public void AddMessage(ChatMessage message)
        {
            lock (m_Messages)
            {
                m_Messages.Add(message);
                if (m_Messages.Count > c_MaxMessages)
                {
                    m_Messages.RemoveAt(0);
                }
                m_NewMessages.Add(message);
            }
        }

        public List<ChatMessage> GetMessages()
        {
            lock (m_Messages)
            {
                return new List<ChatMessage>(m_Messages);
            }
        }

        /// <summary>
        /// The messages added since the last call, oldest first.
        /// </summary>
        public List<ChatMessage> TakeNewMessages()
        {
            lock (m_Messages)
            {
                List<ChatMessage> messages = new List<ChatMessage>(m_NewMessages);
                m_NewMessages.Clear();
                return messages;
            }
        }

        /// <summary>
        /// Drops the messages; with all the members go too (a new session fills them again).
        /// </summary>
        public void ClearMessages(bool all)
        {
            lock (m_Messages)
            {
                m_Messages.Clear();
                m_NewMessages.Clear();
            }
            if (all)
            {
                m_Members.Clear();
            }
        }
    }
}
