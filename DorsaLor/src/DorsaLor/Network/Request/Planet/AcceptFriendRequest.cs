/*
 * Planet request that stores playerId under player_id; the callback is handed to the base.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class AcceptFriendRequest : PlanetBaseRequest
	{
		public AcceptFriendRequest(string playerId, EventCallback callback) : base(callback)
		{
			this.m_Request["player_id"] = playerId;
        }
	}
}
