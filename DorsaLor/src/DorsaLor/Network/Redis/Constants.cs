/*
 * Keys and values for requests in the Redis namespace: command, status, reason and data fields, up
 * and down directions with their counts and offsets, pvp and pve kinds, guild ids and two error
 * codes.
 */
using SimpleJSONExt;

namespace DorsaLor.Network.Redis
{
    internal static class Constants
    {
        public const string COMMAND = "command";
        public const string REASON = "reason";
        public const string VALUE = "value";
        public const string STATUS = "status";
        public const string REQ_DATA = "data";

        public const string UP = "up";
        public const string DOWN = "down";

        public const string PVP = "pvp";
        public const string PVE = "pve";

        public const string UP_COUNT = "upCount";
        public const string GUILD_ID = "guildId";

        public const string DOWN_COUNT = "downCount";
        public const string UP_OFFSET = "upOffset";
        /// <summary>
        /// Its value is downOffset, following the same pattern as UP_OFFSET's upOffset.
        /// </summary>
        public const string DOWN_OFFSETT = "downOffset";

        public const string COUNT = "count";
        /// <summary>
        /// Carries type, the same text the MM constants use for REQ_TYPE.
        /// </summary>
        public const string RTYPE = "type";
        public const string NAME = "name";
        public const string OFFSET = "offset";
        public const string ID = "id";
        public const string ERR_OUT_OF_RANGE = "out_of_range";
        public const string ERR_NO_REDIS_CONNECTION = "no_redis_connection";
    }
}
