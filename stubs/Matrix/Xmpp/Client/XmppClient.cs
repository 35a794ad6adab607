// Stands in for the MatriX XMPP library's client (Matrix.Xmpp.Client.XmppClient) as the game's
// chat drives it. The real library refuses to work without a valid licence key, and this project
// has none (Chat.cs sets a placeholder): Open reports the refusal through OnError and then OnClose,
// and the client never logs in, so OnLogin, the roster, presence and message events never fire and
// nothing is sent. The connection settings are kept as set.
using System;
using Matrix.License;
using Matrix.Xmpp.Roster;
using Matrix.Xmpp.Sasl;

namespace Matrix.Xmpp.Client
{
    public class XmppClient
    {
        public event EventHandler<Matrix.EventArgs> OnLogin;
        public event EventHandler<Matrix.EventArgs> OnClose;
        public event EventHandler<Matrix.EventArgs> OnRosterStart;
        public event EventHandler<Matrix.EventArgs> OnRosterEnd;
        public event EventHandler<SaslEventArgs> OnAuthError;
        public event EventHandler<ExceptionEventArgs> OnError;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<PresenceEventArgs> OnPresence;
        public event EventHandler<RosterEventArgs> OnRosterItem;
        public event EventHandler<TextEventArgs> OnReceiveXml;
        public event EventHandler<TextEventArgs> OnSendXml;

        public string Username { get; private set; }
        public string XmppDomain { get; private set; }
        public int Port { get; set; }
        public string Password { get; set; }
        public bool Compression { get; set; }
        public string Hostname { get; set; }
        public bool ResolveSrvRecords { get; set; }
        public bool StartTls { get; set; }
        public string Status { get; set; }
        public Show Show { get; set; }
        public bool AutoRoster { get; set; }

        public void SetUsername(string username)
        {
            Username = username;
        }

        public void SetXmppDomain(string domain)
        {
            XmppDomain = domain;
        }

        /// <summary>
        /// Checks the licence before connecting; it is always refused (see the file comment), so
        /// this reports the error and the close and connects nowhere.
        /// </summary>
        public void Open()
        {
            EventHandler<ExceptionEventArgs> onError = OnError;
            if (onError != null)
                onError(this, new ExceptionEventArgs(LicenseManager.Refusal()));
            EventHandler<Matrix.EventArgs> onClose = OnClose;
            if (onClose != null)
                onClose(this, new Matrix.EventArgs());
        }

        /// <summary>No stream is ever open, so there is nothing to close.</summary>
        public void Close()
        {
        }

        /// <summary>Not logged in: the stanza is not sent.</summary>
        public void Send(Message message)
        {
        }

        /// <summary>Not logged in: no roster is requested.</summary>
        public void RequestRoster()
        {
        }
    }
}
