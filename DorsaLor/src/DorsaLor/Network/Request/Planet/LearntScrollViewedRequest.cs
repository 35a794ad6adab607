/*
 * Builds a request marking a learnt scroll as viewed, sending the talent id as an integer under
 * id.
 */
namespace DorsaLor.Network.Request.Planet
{
    public sealed class LearntScrollViewedRequest : PlanetBaseRequest
    {
        public LearntScrollViewedRequest(int talentId, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["id"].AsInt = talentId;
        }
    }
}
