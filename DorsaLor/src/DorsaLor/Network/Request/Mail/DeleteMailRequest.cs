/*
 * Base request that holds mailId under the mailId key and passes the callback on.
 */
namespace DorsaLor.Network.Request.Mail
{
	public class DeleteMailRequest : BaseRequest
	{
		public DeleteMailRequest(string mailId, EventCallback callback) : base(callback)
		{
			this.m_Request["mailId"] = mailId;
		}
    }
}
