/*
 * Builds a request placing a mob in a building slot of an army. The building and slot are sent as
 * integers and the mob type by its enum name.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class PutMobRequest : PlanetBaseRequest
    {
        public PutMobRequest(string army, int buildingId, int slotIndex, MobType mobType, BaseRequest.EventCallback callback)
            : base(callback)
        {
            m_Request["army"] = army;
            m_Request["building"].AsInt = buildingId;
            m_Request["slot"].AsInt = slotIndex;
            m_Request["mob"] = mobType.ToString();
        }
    }
}
