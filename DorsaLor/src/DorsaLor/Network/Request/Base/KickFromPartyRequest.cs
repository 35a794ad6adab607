/*
 * Builds a request whose body carries the given player id under the player_id key.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.Request.Base
{
    public sealed class KickFromPartyRequest : BaseRequest
    {

        public KickFromPartyRequest(string playerId, EventCallback callback) : base(callback)
        {
            m_Request["player_id"] = playerId;
        }
    }

}
