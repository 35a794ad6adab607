/*
 * Builds a transfer request that carries a region string under region.
 */
using DorsaLor.Quests;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class TransferRequest : PlanetBaseRequest
    {
        public TransferRequest(string region, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["region"] = region;
        }
    }
}
