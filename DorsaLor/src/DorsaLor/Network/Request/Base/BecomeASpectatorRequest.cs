/*
 * Spectator request with no fields of its own, built through PlanetBaseRequest.
 */
using DorsaLor.Guild;

namespace DorsaLor.Network.Request.Base
{
    public sealed class BecomeASpectatorRequest : Planet.PlanetBaseRequest
    {
        public BecomeASpectatorRequest(EventCallback callback) : base(callback)
        {

        }
    }
}
