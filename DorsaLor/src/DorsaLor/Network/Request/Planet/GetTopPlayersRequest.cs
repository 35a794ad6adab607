/*
 * Builds a leaderboard query for a rating type and an entry count. The rating enum is sent as its
 * integer value rather than its name.
 */
using DorsaLor.Quests;
using DorsaLor.Network.Redis;
using SimpleJSONExt;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class GetTopPlayersRequest : PlanetBaseRequest
    {
        public GetTopPlayersRequest(RedisApi.RatingType rating, int count, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["rating"].AsInt = (int)rating;
            m_Request["count"].AsInt = count;            
        }

        public GetTopPlayersRequest(RedisApi.RatingType rating, int count, int offset, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["rating"].AsInt = (int)rating;
            m_Request["count"].AsInt = count;
            // Only this overload sends offset; the other constructor omits the key.
            m_Request["offset"].AsInt = offset;
        }
    }
}
