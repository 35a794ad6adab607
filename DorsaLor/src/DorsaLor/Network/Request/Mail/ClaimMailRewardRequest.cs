/*
 * Builds a request to claim the reward of the mail with the given id.
 */
namespace DorsaLor.Network.Request.Mail
{
    public sealed class ClaimMailRewardRequest : BaseRequest
    {
        public ClaimMailRewardRequest(string mailId, EventCallback callback) : base(callback)
        {
            m_Request["mailId"] = mailId;
        }
    }
}
