// Stands in for the MatriX XMPP library's client stanzas (Matrix.Xmpp.Client: Message, Presence,
// Iq, Error) with the members the game's chat reads and sets.
using System;
using Matrix.Xml;
using Matrix.Xmpp.Base;
using Matrix.Xmpp.Muc;

namespace Matrix.Xmpp.Client
{
    public class Message
    {
        public MessageType Type { get; set; }
        public Jid To { get; set; }
        public Jid From { get; set; }
        public string Body { get; set; }
        /// <summary>Delayed delivery stamp; null for a live message.</summary>
        public Delay Delay { get; set; }
        public Error Error { get; set; }
        /// <summary>The MUC user extension (invites); null when absent.</summary>
        public User.X XMucUser { get; set; }
    }

    public class Delay
    {
        public DateTime Stamp { get; set; }
    }

    public class Presence
    {
        public PresenceType Type { get; set; }
        public Jid From { get; set; }
        public string Status { get; set; }
        public Error Error { get; set; }
        /// <summary>The MUC user extension; null for a presence that does not come from a room.</summary>
        public User.X MucUser { get; set; }
    }

    public class Iq
    {
        public IqType Type { get; set; }
        public XmppXElement Query { get; set; }
    }

    public class Error
    {
        public ErrorType Type { get; set; }
        public ErrorCondition Condition { get; set; }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }

    public class PresenceEventArgs : EventArgs
    {
        public PresenceEventArgs(Presence presence)
        {
            Presence = presence;
        }

        public Presence Presence { get; private set; }
    }

    public class IqEventArgs : EventArgs
    {
        public IqEventArgs(Iq iq)
        {
            Iq = iq;
        }

        public Iq Iq { get; private set; }
    }
}
