/*
 * Reads a custom match invite out of a system message's JSON body. SystemChatMessage.Create picks
 * this class for a CUSTOM_MATCH kind, and ChatMessage.Parse then calls FromJson. FromJson lets the
 * base read the shared fields before it reads the match fields. Prices go through ReadPrice, and
 * the guild fields use the same keys a regular message does.
 */
using SimpleJSONExt;
using DorsaLor.Guild;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// An invite to a player's custom match: arena, party size, league, fee and rewards.
    /// </summary>
    public class CustomMatchChatMessage : SystemChatMessage
    {
        public const string ARENA_NAME = JSONConstants.Arena;
        public const string MEMBERS_COUNT = JSONConstants.Members;
        public const string ENTER_FEE = JSONConstants.EnterPrice;
        public const string REWARD_FOR_WIN = JSONConstants.RewardForWin;
        public const string REWARD_FOR_LOSE = JSONConstants.RewardForLose;
        public const string LEAGUE = JSONConstants.League;

        public string PlayerName { get; private set; }
        public string ArenaName { get; private set; }
        public int MembersCount { get; private set; }
        public DorsaLor.League.League League { get; private set; }
        public Price EntryFee { get; private set; }
        public Price RewardForWin { get; private set; }
        public Price RewardForLose { get; private set; }
        public string GuildId { get; private set; }
        public string GuildName { get; private set; }
        public GuildApi.GuildType GuildType { get; private set; }

        public bool HasGuild
        {
            get { return !string.IsNullOrEmpty(GuildId); }
        }

        protected override void FromJson(JSONClass json)
        {
            base.FromJson(json);
            // PlayerName copies the NAME field that base.FromJson has just read, so that call must
            // come first.
            PlayerName = Name;
            ArenaName = json[ARENA_NAME];
            MembersCount = json[MEMBERS_COUNT].AsInt;
            League = (DorsaLor.League.League) json[LEAGUE].AsInt;
            EntryFee = ReadPrice(json, ENTER_FEE);
            RewardForWin = ReadPrice(json, REWARD_FOR_WIN);
            RewardForLose = ReadPrice(json, REWARD_FOR_LOSE);
            // Without the gi key the three guild fields keep their defaults, GuildId stays null
            // and HasGuild is false.
            if (json.ContainsKey(RegularChatMessage.GUILD_ID))
            {
                GuildId = json[RegularChatMessage.GUILD_ID];
                GuildName = json[RegularChatMessage.GUILD_NAME];
                GuildType = (GuildApi.GuildType) json[RegularChatMessage.GUILD_TYPE].AsInt;
            }
        }

        private static Price ReadPrice(JSONClass json, string key)
        {
            // A missing key, or a value that is not a JSON object, gives an empty object instead,
            // so PriceFromJson always gets a JSONClass.
            JSONClass price = json[key] as JSONClass;
            return Price.PriceFromJson(price ?? new JSONClass(), true);
        }
    }
}
