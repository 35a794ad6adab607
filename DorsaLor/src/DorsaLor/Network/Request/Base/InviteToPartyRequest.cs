/*
 * Builds a party invitation request that carries the invited player id and the character id. One
 * overload also carries a party number.
 */
namespace DorsaLor.Network.Request.Base
{
    public sealed class InviteToPartyRequest : BaseRequest
    {
        public InviteToPartyRequest(string charId, string playerId, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["player_id"] = playerId;
            m_Request["charId"] = charId;
        }

        public InviteToPartyRequest(string charId, string playerId, int partyNumbr, BaseRequest.EventCallback callback) 
            : this(charId, playerId, callback)
        {
            m_Request["player_id"] = playerId;
            m_Request["charId"] = charId;
            // Only this overload sends partyNumber, stored as an integer. The other constructor
            // leaves the key out entirely.
            m_Request["partyNumber"].AsInt = partyNumbr;
        }
    }
}
