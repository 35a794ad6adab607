/*
 * A request that is FAILED from the start and has no connection, so waiting on it ends at once and
 * GetError gives the reason.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.HttpRequest
{

    public class CommandError : CommandRequest
    {
        internal CommandError(string text, RequestError.Type type) : base(null, null, new JSONClass())
        {
            m_Status = Status.FAILED;
            m_Error = new RequestError(text, type);
        }

        public CommandError() : this("not_ready", RequestError.Type.NotReady)
        {
        }
    }
}
