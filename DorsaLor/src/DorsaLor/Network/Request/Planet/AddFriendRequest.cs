/*
 * Planet request carrying playerId under the player_id key, with the callback passed to the base.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class AddFriendRequest : PlanetBaseRequest
	{
		public AddFriendRequest(string playerId, EventCallback callback) : base(callback)
		{
			this.m_Request["player_id"] = playerId;
        }
	}
}
