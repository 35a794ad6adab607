
/*
 * Matchmaking wire keys and request names. Many keys repeat the account API constants with the
 * same text (RName, reqid, data, msg, status, characters, login, charId, chars, pas, name,
 * __context, command), so the two sets agree on those spellings.
 */
namespace DorsaLor.Network.MM
{
    internal static class Constants
    {
		public const string REQ_NAME = "RName";
        public const string REQ_ID = "reqid";
        public const string REQ_DATA = "data";

        public const string REQ_MSG = "msg";

        public const string REQ_STATUS = "status";
        public const string REQ_CHARS = "characters";
        public const string REQ_LOGIN = "login";
        public const string REQ_CHARID = "charId";
        public const string REQ_RATING = "rating";
        public const string CHARS = "chars";
        public const string INSTANCE_ID = "instanceid";
        public const string REQ_TYPE = "type";
        public const string INSTANCE_PASSWORD = "pas";
        public const string SCENE_NAME = "name";
        /// <summary>
        /// REQ_CONTEXT_WRITE is plain context while REQ_CONTEXT is __context; they are different
        /// keys, not aliases.
        /// </summary>
        public const string REQ_CONTEXT_WRITE = "context";
        public const string REQ_CONTEXT = "__context";
        public const string COMMAND = "command";

		/// <summary>
		/// REQ_ARENA_PARTY is REQ_ARENA's text with a _P suffix, and the mixed casing of these
		/// names, such as SceneRdy, CONNECTED and CANCELARENA, must be kept exactly.
		/// </summary>
		public const string REQ_SCENE_READY = "SceneRdy";
        public const string REQ_CONNECTED = "CONNECTED";
        public const string REQ_DENY_CONFIRMATION = "DENYCONFIRMATIONARENA";
        public const string REQ_CREATION_FAILED = "CreationFailed";
        public const string REQ_DUNGEON = "DungeonRequest";
        public const string REQ_CANCEL = "CANCELARENA";

        public const string REQ_ARENA = "JoinArenaQueue";

        public const string REQ_PLANET_ATTACK = "PlanetAttack";

		public const string REQ_ARENA_PARTY = "JoinArenaQueue_P";
        public const string ERR_NOT_READY = "not_ready";
    }
}
