/*
 * Planet request that stores playerId under player_id and hands the callback to the base.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class DeclineFriendRequest : PlanetBaseRequest
	{
		public DeclineFriendRequest(string playerId, EventCallback callback) : base(callback)
		{
			this.m_Request["player_id"] = playerId;
        }
	}
}
