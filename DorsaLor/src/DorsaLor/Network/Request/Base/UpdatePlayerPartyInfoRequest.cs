/*
 * Builds a request whose body carries the given character id under the charId key.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.Request.Base
{
    public sealed class UpdatePlayerPartyInfoRequest : BaseRequest
    {
        public UpdatePlayerPartyInfoRequest(string charId, EventCallback callback) : base(callback)
        {
            m_Request["charId"] = charId;
        }
        
    }
}
