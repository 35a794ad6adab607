
/*
 * Builds a league reward request with no fields of its own in the body.
 */
namespace DorsaLor.Network.Request.Planet
{
    public sealed class LeagueRewardRequest : PlanetBaseRequest
    {
        public LeagueRewardRequest(BaseRequest.EventCallback callback) : base(callback) { }
    }
}
