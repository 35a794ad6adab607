namespace FENNOVO
{
	/// <summary>
	/// A guildmate who can be invited to the team: player id and name, with the guild shown in the
	/// action panel.
	/// </summary>
	public class Mate
	{
		public string m_Id;
		public string m_Name;
		public string m_GuildId;
		public DorsaLor.Guild.GuildApi.GuildType m_GuildType;

		public Mate(string id, string name, string guildId, DorsaLor.Guild.GuildApi.GuildType guildType)
		{
			m_Id = id;
			m_Name = name;
			m_GuildId = guildId;
			m_GuildType = guildType;
		}
	}
}
