// Stands in for the MatriX XMPP library's stanza enums (namespace Matrix.Xmpp), with the values the
// game's chat uses.
namespace Matrix.Xmpp
{
    public enum Show
    {
        NONE,
    }

    public enum MessageType
    {
        Normal,
        Chat,
        Groupchat,
        Error,
    }

    public enum PresenceType
    {
        Available,
        Unavailable,
        Subscribe,
        Error,
    }

    public enum IqType
    {
        Result,
    }
}

namespace Matrix.Xmpp.Base
{
    public enum ErrorType
    {
        Auth,
        Cancel,
        Modify,
    }

    public enum ErrorCondition
    {
        Conflict,
        RecipientUnavailable,
    }
}
