/*
 * Planet request that sends the guild argument under guildId and playerId under inviterId, so the
 * key names differ from the parameter names.
 */
namespace DorsaLor.Network.Request.Guild
{
	public sealed class DeclineGuildInviteRequest : Planet.PlanetBaseRequest
	{
		public DeclineGuildInviteRequest(string guild, string playerId, EventCallback callback) : base(callback)
		{
			this.m_Request["guildId"] = guild;
			this.m_Request["inviterId"] = playerId;
        }
	}
}
