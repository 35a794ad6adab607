using Matrix;
using Matrix.Xmpp.Muc;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// A member of a chat room. In a MUC room the player id is the nickname (the resource of
    /// room@service/nick); in a private room it is the user part of the friend's jid.
    /// </summary>
    public class ChatMember
    {
        private readonly Jid m_Jid;
        private Affiliation m_Affiliation;

        public bool OnLine { get; set; }

        public ChatMember(Jid jid, Affiliation affiliation, bool online)
        {
            m_Jid = jid;
            m_Affiliation = affiliation;
            OnLine = online;
        }

        public string GetName()
        {
            return m_Jid.ToString();
        }

        public string GetPlayerId()
        {
            return string.IsNullOrEmpty(m_Jid.Resource) ? m_Jid.User : m_Jid.Resource;
        }

        public Affiliation GetAffiliation()
        {
            return m_Affiliation;
        }

        public void SetAffiliation(Affiliation affiliation)
        {
            m_Affiliation = affiliation;
        }
    }
}
