/*
 * Planet request that stores questId as integer field q_id; the callback goes to the base.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class DailyQuestRewardRequest : PlanetBaseRequest
	{
		public DailyQuestRewardRequest(int questId, EventCallback callback) : base(callback)
		{
			this.m_Request["q_id"].AsInt = questId;
		}
	}
}
