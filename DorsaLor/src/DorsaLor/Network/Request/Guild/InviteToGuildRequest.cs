/*
 * Builds a guild invite request carrying the invited player's id.
 */
namespace DorsaLor.Network.Request.Guild
{
	public sealed class InviteToGuildRequest : Planet.PlanetBaseRequest
	{
		public InviteToGuildRequest(string id, EventCallback callback)
			: base(callback)
		{
			this.m_Request["player_id"] = id;
		}
	}
}
