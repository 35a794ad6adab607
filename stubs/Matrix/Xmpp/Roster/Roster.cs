// Stands in for the MatriX XMPP library's roster types (Matrix.Xmpp.Roster: RosterItem,
// RosterEventArgs, Subscription, Ask) with the members the game's chat reads.
namespace Matrix.Xmpp.Roster
{
    public enum Subscription
    {
        None,
        From,
        To,
        Both,
        Remove,
    }

    public enum Ask
    {
        Unknown,
        None,
        Subscribe,
    }

    public class RosterItem
    {
        public Jid Jid { get; set; }
        public string Name { get; set; }
        public Subscription Subscription { get; set; }
        public Ask Ask { get; set; }
    }

    public class RosterEventArgs : EventArgs
    {
        public RosterEventArgs(RosterItem item)
        {
            RosterItem = item;
        }

        public RosterItem RosterItem { get; private set; }
    }
}
