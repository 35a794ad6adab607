// Stands in for the MatriX XMPP library's helpers over a client (Matrix.Xmpp.Client: MucManager,
// PresenceManager, RosterManager). They only send over a logged-in client, and the stand-in client
// never logs in (see XmppClient), so every request goes unsent and no callback fires.
using System;
using Matrix.Xmpp.XData;

namespace Matrix.Xmpp.Client
{
    public class MucManager
    {
        private readonly XmppClient m_Client;

        public MucManager(XmppClient client)
        {
            m_Client = client;
        }

        public void EnterRoom(Jid room, string nickname)
        {
        }

        public void ExitRoom(Jid room, string nickname)
        {
        }

        public void RequestRoomConfiguration(Jid room, EventHandler<IqEventArgs> callback)
        {
        }

        public void SubmitRoomConfiguration(Jid room, Data form, EventHandler<IqEventArgs> callback)
        {
        }
    }

    public class PresenceManager
    {
        private readonly XmppClient m_Client;

        public PresenceManager(XmppClient client)
        {
            m_Client = client;
        }

        public void Subscribe(Jid jid)
        {
        }

        public void Unsubscribe(Jid jid)
        {
        }

        public void ApproveSubscriptionRequest(Jid jid)
        {
        }

        public void DenySubscriptionRequest(Jid jid)
        {
        }
    }

    public class RosterManager
    {
        private readonly XmppClient m_Client;

        public RosterManager(XmppClient client)
        {
            m_Client = client;
        }

        public void Add(Jid jid)
        {
        }

        public void Remove(Jid jid)
        {
        }
    }
}
