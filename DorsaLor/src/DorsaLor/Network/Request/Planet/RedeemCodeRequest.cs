/*
 * Builds a request redeeming a code, sending it unchanged under the code key.
 */
using DorsaLor.Quests;
using DorsaLor.Quests.Info.ScrollTask;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class RedeemCodeRequest : PlanetBaseRequest
    {
        public RedeemCodeRequest(string code, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["code"] = code;
        }
    }
}
