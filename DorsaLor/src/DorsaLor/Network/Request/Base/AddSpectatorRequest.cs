/*
 * Planet request that stores playerId under the player_id key and hands the callback to the base
 * constructor.
 */
namespace DorsaLor.Network.Request.Base
{
	public sealed class AddSpectatorRequest : Planet.PlanetBaseRequest
	{
		public AddSpectatorRequest(string playerId, EventCallback callback) : base(callback)
		{
			this.m_Request["player_id"] = playerId;
        }
	}
}
