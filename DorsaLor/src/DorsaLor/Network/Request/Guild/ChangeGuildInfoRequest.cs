/*
 * Sends new guild settings and, once the server accepts them, copies the same values into the
 * local guild. League and guild type go out as enum strings and are parsed back here.
 */
using DorsaLor.Guild;
using DorsaLor.League;

namespace DorsaLor.Network.Request.Guild
{
	public sealed class ChangeGuildInfoRequest : Planet.PlanetBaseRequest
	{
		public ChangeGuildInfoRequest(DorsaLor.League.League league, int division, GuildApi.GuildType type, string description, EventCallback callback)
			: base(callback)
		{
			this.m_Request["league"] = StringBuffer.GetStringFromEnum(league);
			this.m_Request["division"].AsInt = division;
			this.m_Request["description"] = description;
			this.m_Request["guildType"] = StringBuffer.GetStringFromEnum(type);
        }

		public override void CheckResponce(RequestManager manager)
		{
			base.CheckResponce(manager);
			// Base processing has already set m_Status and fired the callback, so the callback
			// sees the old local values. A failure, or a player with no guild, leaves local data
			// unchanged.
			if (m_Status == RequestStatus.Success && manager.m_MyGameManager.m_LandLord.Guild != null)
			{
				// Values are read back from m_Request, not m_Responce, so local data matches what
				// was sent.
				var league = EnumHelper.ParseEnum<DorsaLor.League.League>((string)this.m_Request["league"]);
				var division = this.m_Request["division"].AsInt;
				var description = m_Request["description"];
				var guildType = (string)m_Request["guildType"];
				manager.m_MyGameManager.m_LandLord.Guild.UpdateGuildRequirements(league, division, description,
					EnumHelper.ParseEnum<GuildApi.GuildType>(guildType));
			}
		}

    }
}
