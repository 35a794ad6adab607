/// <summary>
/// Request carrying achId as integer field a_id; the base takes the callback.
/// </summary>
public class ClaimRewardRequest : BaseRequest
{
	public ClaimRewardRequest(int achId, BaseRequest.EventCallback callback) : base(callback)
	{
		this.m_Request["a_id"].AsInt = achId;
	}
}
