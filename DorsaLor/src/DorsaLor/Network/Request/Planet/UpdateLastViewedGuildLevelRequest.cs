/*
 * Records the last guild level the player viewed, sent as an integer under the ll key.
 */
using DorsaLor.Quests;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class UpdateLastViewedGuildLevelRequest : PlanetBaseRequest
    {
        public UpdateLastViewedGuildLevelRequest(int level, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["ll"].AsInt = level;
        }
    }
}
