/*
 * Builds an approve-invite request naming the guild and the inviting player's id.
 */
namespace DorsaLor.Network.Request.Guild
{
	public sealed class ApproveGuildInviteRequest : Planet.PlanetBaseRequest
	{
		public ApproveGuildInviteRequest(string guild, string inviterId, EventCallback callback)
			: base(callback)
		{
			this.m_Request["guildId"] = guild;
			this.m_Request["inviterId"] = inviterId;
        }
    }
}
