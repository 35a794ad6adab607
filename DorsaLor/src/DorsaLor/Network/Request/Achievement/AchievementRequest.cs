namespace DorsaLor.Network.Request.Achievement
{
	/// <summary>
	/// Asks the server to complete an achievement; its reward is claimed with ClaimRewardRequest.
	/// </summary>
	public class AchievementRequest : BaseRequest
	{
		public AchievementRequest(int achId, BaseRequest.EventCallback callback) : base(callback)
		{
			// achId goes out as a JSON number under a_id, as ClaimRewardRequest sends it.
			this.m_Request["a_id"].AsInt = achId;
		}
	}
}
