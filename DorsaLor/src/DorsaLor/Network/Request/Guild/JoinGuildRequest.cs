/*
 * Builds a join request carrying the target guild's id under guildId.
 */
namespace DorsaLor.Network.Request.Guild
{
	internal sealed class JoinGuildRequest : Planet.PlanetBaseRequest
	{
		public JoinGuildRequest(string id, EventCallback callback)
			: base(callback)
		{
			this.m_Request["guildId"] = id;
		}
	}
}
