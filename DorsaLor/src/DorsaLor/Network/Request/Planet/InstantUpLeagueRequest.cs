/*
 * Builds an instant league-up request; the body carries no fields of its own.
 */
using DorsaLor.Quests;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class InstantUpLeagueRequest : PlanetBaseRequest
    {
        public InstantUpLeagueRequest(BaseRequest.EventCallback callback) : base(callback) { }
    }
}
