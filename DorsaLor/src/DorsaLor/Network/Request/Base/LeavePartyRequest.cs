/*
 * Builds a party leave request whose body carries no fields of its own.
 */
namespace DorsaLor.Network.Request.Base
{
    public sealed class LeavePartyRequest : BaseRequest
    {
        public LeavePartyRequest(BaseRequest.EventCallback callback) : base(callback)
        {
            
        }
    }
}
