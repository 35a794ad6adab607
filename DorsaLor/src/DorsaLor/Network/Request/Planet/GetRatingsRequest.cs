/*
 * Builds a ratings request: the rating type as its integer enum value, plus counts of entries
 * above and below. The two constructors differ only in that the second also names a character;
 * without it no charId is sent.
 */
using DorsaLor.Network.Redis;

namespace DorsaLor.Network.Request.Planet
{
	public sealed class GetRatingsRequest : PlanetBaseRequest
	{
		public GetRatingsRequest(RedisApi.RatingType rating, int itemsAbove, int itemsBelow, EventCallback callback)
			: base(callback)
		{
			this.m_Request["rating"].AsInt = (int)rating;
			this.m_Request["above"].AsInt = itemsAbove;
			this.m_Request["below"].AsInt = itemsBelow;
		}


        public GetRatingsRequest(string charId, RedisApi.RatingType rating, int itemsAbove, int itemsBelow, EventCallback callback)
			: base(callback)
		{
			this.m_Request["rating"].AsInt = (int)rating;
			this.m_Request["above"].AsInt = itemsAbove;
			this.m_Request["below"].AsInt = itemsBelow;
            this.m_Request["charId"] = charId;
        }
    }
}
