/*
 * Builds the accept-party-invite request from the character, player and party ids plus a role. The
 * role goes out as the enum's string form, not its number.
 */
using DorsaLor.Info;

namespace DorsaLor.Network.Request.Base
{
    //outcomming request
    //"type" : "AcceptPartyInviteRequest",
    //"id" : 0,
    //"player_id" : string
    public sealed class AcceptPartyInviteRequest : BaseRequest
    {
        public AcceptPartyInviteRequest(string charId, string playerId, string partyId, PartyMember.PartyRole role, EventCallback callback) : base(callback)
        {
            m_Request["party_id"] = partyId;
            m_Request["player_id"] = playerId;
            m_Request["charId"] = charId;
            m_Request["role"] = StringBuffer.GetStringFromEnum(role);
        }
    }
}
