/*
 * Builds a request removing the mob from a building slot of an army, with the building id and slot
 * index sent as integers.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class RemoveMobRequest : PlanetBaseRequest
    {
        public RemoveMobRequest(string army, int buildingId, int slotIndex, BaseRequest.EventCallback callback)
            : base(callback)
        {
            m_Request["army"] = army;
            m_Request["building"].AsInt = buildingId;
            m_Request["slot"].AsInt = slotIndex;
        }
    }
}
