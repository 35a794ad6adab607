namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// A friend from the roster, by bare jid, with the private room opened with them.
    /// </summary>
    public class ChatFriend
    {
        private readonly string m_Jid;
        private bool m_Online;
        private ChatRoom m_Room;

        public ChatFriend(string jid, bool online = true)
        {
            m_Jid = jid;
            m_Online = online;
        }

        public string GetJid()
        {
            return m_Jid;
        }

        /// <summary>
        /// The user part of the jid: "id@host" gives "id".
        /// </summary>
        public string GetPlayerId()
        {
            int at = m_Jid.IndexOf('@');
            return at == -1 ? m_Jid : m_Jid.Substring(0, at);
        }

        public bool IsOnline()
        {
            return m_Online;
        }

        public void SetOnlline(bool online)
        {
            m_Online = online;
        }

        public ChatRoom GetRoom()
        {
            return m_Room;
        }

        public void SetRoom(ChatRoom room)
        {
            m_Room = room;
        }
    }
}
