using SimpleJSONExt;

namespace DorsaLor
{
    /// <summary>
    /// The main lobby that guild and party calls go to; each call may take a handler for the
    /// lobby's JSON reply.
    /// </summary>
    public class MainServerLobby
    {
        public delegate void EventCallBackHandlerJson(JSONClass result);
    }
}
