/*
 * Builds a decline-invite request with player and party ids; unlike accepting, no character or
 * role.
 */
namespace DorsaLor.Network.Request.Base
{
    public sealed class DeclinePartyInviteRequest : BaseRequest
    {
        public DeclinePartyInviteRequest(string playerId, string partyId, EventCallback callback) : base(callback)
        {
            m_Request["party_id"] = partyId;
            m_Request["player_id"] = playerId;
        }
    }
}
