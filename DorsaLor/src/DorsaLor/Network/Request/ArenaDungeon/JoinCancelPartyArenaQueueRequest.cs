/*
 * Builds a party arena queue request; joined true asks to join, false to cancel.
 */
namespace DorsaLor.Network.Request.ArenaDungeon
{
	public sealed class JoinCancelPartyArenaQueueRequest : Planet.PlanetBaseRequest
	{
		public JoinCancelPartyArenaQueueRequest(bool joined, EventCallback callback)
			: base(callback)
		{
			this.m_Request["joined"].AsBool = joined;
        }
	}
}
