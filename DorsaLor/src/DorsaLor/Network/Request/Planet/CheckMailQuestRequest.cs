/*
 * Sends a quest id as q_id; the callback is optional and defaults to null.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class CheckMailQuestRequest : PlanetBaseRequest
	{
		public CheckMailQuestRequest(int questId, EventCallback callback = null)
			: base(callback)
		{
			this.m_Request["q_id"].AsInt = questId;
		}

	}
}
