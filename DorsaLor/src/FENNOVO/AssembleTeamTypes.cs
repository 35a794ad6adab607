/*
 * Immutable value types for team assembly. TeamMemberData holds one member's hero, player and
 * guild names, guild id, skin, online and queue flags and badge. AssembleTeamSlot pairs an
 * AssemblingTeam with a slot index. Every field is set once in the constructor, and both types
 * format themselves through ToString for logging.
 */
namespace FENNOVO
{
    public struct TeamMemberData
    {
        public readonly HeroType m_HeroType;
        public readonly string m_PlayerName;
        public readonly string m_GuildName;
        public readonly string m_GuildId;
        public readonly string m_Skin;
        public readonly bool m_Online;
        public readonly bool m_InQueue;
        public readonly int m_Badge;

        public TeamMemberData(HeroType heroType, string playerName, string guildName, string guildId, string skin,
            bool online, bool inQueue, int badge)
        {
            m_HeroType = heroType;
            m_PlayerName = playerName;
            m_GuildName = guildName;
            m_GuildId = guildId;
            m_Skin = skin;
            m_Online = online;
            m_InQueue = inQueue;
            m_Badge = badge;
        }

        /// <summary>
        /// The formatted text covers every field except m_Badge.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "TeamMemberData(heroType={0} playerName=\"{1}\" guildName=\"{2}\" guildId={3} skin=\"{4}\" online={5} inQueue={6})",
                m_HeroType, m_PlayerName, m_GuildName, m_GuildId, m_Skin, m_Online, m_InQueue);
        }
    }

    public struct AssembleTeamSlot
    {
        public readonly AssemblingTeam m_Team;
        /// <summary>
        /// Slot index within m_Team; the constructor accepts any int without a range check.
        /// </summary>
        public readonly int m_Slot;

        public AssembleTeamSlot(AssemblingTeam team, int slot)
        {
            m_Team = team;
            m_Slot = slot;
        }

        public override string ToString()
        {
            return string.Format("AssembleTeamSlot(team={0} slot={1})", m_Team, m_Slot);
        }
    }
}
