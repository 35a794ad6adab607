/*
 * Mail list request with only the base id and type fields.
 */
using UnityEngine;

namespace DorsaLor.Network.Request.Mail
{
    public class GetMailsRequest : BaseRequest
    {
        public GetMailsRequest(BaseRequest.EventCallback callback) : base(callback)
        {
            
        }

        
    }
}
