// Stands in for the MatriX XMPP library's Jid: an XMPP address "user@server/resource".
using System;

namespace Matrix
{
    public class Jid
    {
        private readonly string m_Full;

        public Jid(string jid)
        {
            m_Full = jid ?? "";
            string bare = m_Full;
            int slash = bare.IndexOf('/');
            if (slash >= 0)
            {
                Resource = bare.Substring(slash + 1);
                bare = bare.Substring(0, slash);
            }
            int at = bare.IndexOf('@');
            User = at >= 0 ? bare.Substring(0, at) : null;
            Server = at >= 0 ? bare.Substring(at + 1) : bare;
            Bare = bare;
        }

        /// <summary>The part before '@' (null when there is none).</summary>
        public string User { get; private set; }

        public string Server { get; private set; }

        public string Resource { get; private set; }

        /// <summary>"user@server" without the resource.</summary>
        public string Bare { get; private set; }

        public static implicit operator Jid(string jid)
        {
            return jid == null ? null : new Jid(jid);
        }

        public static implicit operator string(Jid jid)
        {
            return jid == null ? null : jid.m_Full;
        }

        public override string ToString()
        {
            return m_Full;
        }

        public override bool Equals(object obj)
        {
            Jid other = obj as Jid;
            return !ReferenceEquals(other, null) && string.Equals(m_Full, other.m_Full, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(m_Full);
        }
    }
}
