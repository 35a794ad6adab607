/*
 * Builds a request setting w_rate_status as an integer inside a nested global object of the body.
 */
namespace DorsaLor.Network.Request.Planet
{
    public sealed class WinRateStatusRequest : PlanetBaseRequest
    {
        public WinRateStatusRequest(int status, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["global"]["w_rate_status"].AsInt = status;
        }
    }
}
