/*
 * Builds a guild leaderboard request, always writing the count and, in the longer overload, also
 * the rating and page offset as integer keys of the base request.
 */
using DorsaLor.Network.Redis;

namespace DorsaLor.Network.Request.Planet
{
    /// <summary>
    /// Requests one page of the guild leaderboard from the server.
    /// </summary>
    public sealed class GetTopGuildsRequest : PlanetBaseRequest
    {
        /// <summary>
        /// The rating and offset keys are left out of the request entirely here.
        /// </summary>
        public GetTopGuildsRequest(int count, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["count"].AsInt = count;
        }

        public GetTopGuildsRequest(RedisApi.RatingType rating, int count, int offset, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["rating"].AsInt = (int)rating;
            m_Request["count"].AsInt = count;
            m_Request["offset"].AsInt = offset;
        }
    }
}
