/*
 * Builds a request to join a custom match, sending the character id, the party id and the party
 * number as an integer.
 */
namespace DorsaLor.Network.Request.Base
{
    public sealed class JoinCustomMatchRequest : BaseRequest
    {
        public JoinCustomMatchRequest(string charId, string partyId, int partyNumber, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["charId"] = charId;
            m_Request["party_id"] = partyId;
            m_Request["partyNumber"].AsInt = partyNumber;
        }
    }
}
