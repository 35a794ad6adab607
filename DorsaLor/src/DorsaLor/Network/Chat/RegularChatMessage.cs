/*
 * Reads and writes the JSON body of a message a player typed. ChatMessage.Parse builds this class
 * for any body without a system type and calls FromJson. FromJson reads the badge and status
 * through the base class, then the sender, the text and the optional guild fields. The two
 * PackToJson overloads write the same keys, and the guild overload adds gi, gn and gt to the plain
 * body.
 */
using SimpleJSONExt;
using DorsaLor.Guild;
using DorsaLor.Info;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// A message a player typed. The guild fields are set only when it was written from a guild.
    /// </summary>
    public class RegularChatMessage : ChatMessage
    {
        public const string PLAYER_ID = JSONConstants.PlayerId;
        public const string CHAR_NAME = JSONConstants.Name;
        public const string MESSAGE = JSONConstants.Message;
        /// <summary>
        /// CustomMatchChatMessage reads an invite's guild from these same keys.
        /// </summary>
        public const string GUILD_ID = "gi";
        public const string GUILD_NAME = "gn";
        public const string GUILD_TYPE = "gt";

        public string PlayerId { get; private set; }
        public string CharName { get; private set; }
        public string Guild { get; private set; }
        public string GuildName { get; private set; }
        public GuildApi.GuildType GuildType { get; private set; }

        /// <summary>
        /// Set once the player reported this message, so it is not reported twice.
        /// </summary>
        public bool Reported { get; set; }

        public override MessageType GetMessageType()
        {
            return MessageType.REGULAR;
        }

        public bool HasGuild()
        {
            return !string.IsNullOrEmpty(Guild);
        }

        protected override void FromJson(JSONClass json)
        {
            base.FromJson(json);
            PlayerId = json[PLAYER_ID];
            CharName = json[CHAR_NAME];
            Message = json[MESSAGE];
            // Only a body carrying gi sets the guild fields, so Guild stays null and HasGuild
            // returns false for a message written outside a guild.
            if (json.ContainsKey(GUILD_ID))
            {
                Guild = json[GUILD_ID];
                GuildName = json[GUILD_NAME];
                GuildType = (GuildApi.GuildType) json[GUILD_TYPE].AsInt;
            }
        }

        public static JSONClass PackToJson(string playerId, string charName, int badge, PlayerPrivileges.Status status, string message)
        {
            JSONClass json = new JSONClass();
            json[PLAYER_ID] = playerId;
            json[CHAR_NAME] = charName;
            // Badge and status go under the base class keys, so ChatMessage.FromJson reads them
            // back on the receiving side.
            json[BADGE_ID].AsInt = badge;
            json[PLAYER_STATUS].AsInt = (int) status;
            json[MESSAGE] = message;
            return json;
        }

        public static JSONClass PackToJson(string guildId, string guildName, GuildApi.GuildType guildType, string playerId,
            string charName, int badge, PlayerPrivileges.Status status, string message)
        {
            JSONClass json = PackToJson(playerId, charName, badge, status, message);
            json[GUILD_ID] = guildId;
            json[GUILD_NAME] = guildName;
            // The guild type goes out as its number, and FromJson casts that number back to the
            // enum.
            json[GUILD_TYPE].AsInt = (int) guildType;
            return json;
        }
    }
}
