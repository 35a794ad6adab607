/*
 * Builds a revenge request with the character id, the target player's id and the history entry's
 * id.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class AskForRevengeRequest : PlanetWithCharIdBaseRequest
	{
		public AskForRevengeRequest(string charId, string targetPlayerId, string historyId, EventCallback callback) : base(callback)
		{
		    m_Request["charId"] = charId;
            m_Request["target"] = targetPlayerId;
            m_Request["historyId"] = historyId;
        }
    }
}
