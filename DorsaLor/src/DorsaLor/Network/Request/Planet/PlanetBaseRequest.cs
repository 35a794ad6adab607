/*
 * Common base for planet requests; it adds nothing beyond passing the callback to BaseRequest.
 */
using DorsaLor.Network.Request.Base;

namespace DorsaLor.Network.Request.Planet
{
    public class PlanetBaseRequest : BaseRequest
    {
        public PlanetBaseRequest(EventCallback callback) : base(callback)
        {
        }
    }
}
