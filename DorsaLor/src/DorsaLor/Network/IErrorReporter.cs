/*
 * Two single-method contracts: one sends a JSON error report with an optional callback, the other
 * returns a string id.
 */
using SimpleJSONExt;

namespace DorsaLor.Network
{
    public interface IErrorReporter
    {
        void SendErrorReport(JSONClass data, MainServerLobby.EventCallBackHandlerJson callback = null);
    }

    public interface IIdGetter
    {
        string GetId();
    }
}
