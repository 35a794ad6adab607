// Stands in for the MatriX XMPP library's MUC user extension (Matrix.Xmpp.Muc: User.X, its Item
// and invites, Affiliation, Role) with the members the game's chat reads.
using System.Collections.Generic;

namespace Matrix.Xmpp.Muc
{
    public enum Affiliation
    {
        None,
        Owner,
        Member,
        Outcast,
    }

    public enum Role
    {
        None,
    }

    public static class User
    {
        public class X
        {
            private readonly List<Invite> m_Invites = new List<Invite>();

            public Item Item { get; set; }

            /// <summary>True when the extension holds a child element of that name ("invite").</summary>
            public bool HasTag(string name)
            {
                return name == "invite" && m_Invites.Count > 0;
            }

            public IEnumerable<Invite> GetInvites()
            {
                return m_Invites;
            }
        }

        public class Item
        {
            public Affiliation Affiliation { get; set; }
            public Role Role { get; set; }
            public string Reason { get; set; }
        }

        public class Invite
        {
            public Jid From { get; set; }
        }
    }
}
