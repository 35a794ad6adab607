/*
 * Builds a request that carries the given party id under the key partyId.
 */
namespace DorsaLor.Network.Party
{
    public class DeletePartyRequest : BaseRequest
    {
        public DeletePartyRequest(string partyId, BaseRequest.EventCallback callback)
            : base(callback)
        {
            m_Request["partyId"] = partyId;
        }
    }
}
