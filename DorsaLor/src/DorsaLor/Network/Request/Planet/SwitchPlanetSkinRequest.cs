/*
 * Builds a request switching the planet skin, sending the skin name under skin.
 */
namespace DorsaLor.Network.Request.Planet
{
    public sealed class SwitchPlanetSkinRequest : PlanetBaseRequest
    {
        public SwitchPlanetSkinRequest(string skinName, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["skin"] = skinName;
        }
    }
}
