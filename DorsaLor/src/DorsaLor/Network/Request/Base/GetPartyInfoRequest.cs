/*
 * Party info request; the callback defaults to null, so none fires.
 */
namespace DorsaLor.Network.Request.Base
{
    public sealed class GetPartyInfoRequest : BaseRequest
    {
        public GetPartyInfoRequest(EventCallback callback = null) : base(callback)
        {

        }
    }
}
