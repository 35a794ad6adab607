/*
 * Guild info request carrying only the base id and type fields.
 */
using DorsaLor.Guild;

namespace DorsaLor.Network.Request.Base
{
    public sealed class GetGuildInfoRequest : BaseRequest
    {
        public GetGuildInfoRequest(EventCallback callback) : base(callback)
        {
        }
    }
}
