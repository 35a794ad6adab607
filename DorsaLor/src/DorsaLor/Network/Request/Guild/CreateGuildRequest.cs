/*
 * Builds a guild creation request from the character id, the name, the type as its integer value
 * and the serialized requirements.
 */
using DorsaLor.Guild;

namespace DorsaLor.Network.Request.Guild
{
	internal sealed class CreateGuildRequest : Planet.ResourcesBasedRequest
	{
		public CreateGuildRequest(string charId, string name, GuildApi.GuildType type, string description, GuildApi.GuildRequirements guildRequirements, EventCallback callback)
			: base(callback)
		{
            m_Request["charId"] = charId;
            m_Request["guildName"] = name;
			this.m_Request["guildType"].AsInt = (int)type;

			this.m_Request["requirements"] = guildRequirements.Serialize();

            // A null or empty description is sent as an empty string, so guildDescr is always
            // present.
            if(string.IsNullOrEmpty(description))
                m_Request["guildDescr"] = string.Empty;
            else
                m_Request["guildDescr"] = description;

        }
    }
}
