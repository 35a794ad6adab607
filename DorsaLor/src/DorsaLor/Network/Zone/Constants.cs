/*
 * Names the JSON keys and command strings used in zone and instance messages. Several keys share
 * one literal: REQ_ID and INSTANCE_CHARS_ID are both "id", INSTANCE_TYPE and ROOM_TYPE are both
 * "type", and INSTANCE_ROOM_CHARS and INSTANCE_CHARS are both "chars". Within one JSON object,
 * each such pair therefore maps to a single key.
 */
namespace DorsaLor.Network.Zone
{
	class Constants
	{
		public static readonly string REQ_ID = "id";

		public static readonly string INSTANCE_ROOM_NAME = "name";

		public static readonly string INSTANCE_TYPE = "type";

		public static readonly string ROOM_TYPE = "type";
		
		public static readonly string INSTANCE_ROOMS = "rooms";

		public static readonly string INSTANCE_ROOM_ID = "roomid";

		public static readonly string INSTANCE_ROOM_CHARS = "chars";

		/// <summary>
		/// Unlike the others, INSTANCE_ID and INSTANCE_INDEX are plain static fields, so any code
		/// can reassign them at run time.
		/// </summary>
		public static string INSTANCE_ID = "instanceid";

		public static string INSTANCE_INDEX = "instanceindex";

		public static readonly string INSTANCE_PORT = "port";
		
		public static readonly string INSTANCE_WEBPORT = "wport";
		

		public static readonly string INSTANCE_CHARS = "chars";

		public static readonly string INSTANCE_CHARS_ID = "id";

		public static readonly string INSTANCE_PASSWORD = "pas";

		public static readonly string COMMAND = "command";

		public static readonly string MESSAGE = "msg";

		public const string DATA = "data";
		
		/// <summary>
		/// The REQ_ values are const, so callers compile the text in and must be rebuilt if one
		/// changes.
		/// </summary>
		public const string REQ_CREATE_GUILD = "CREATE_GUILD";
		public const string REQ_ROOM_CLOSED = "ROOM_CLOSED";
		public const string REQ_INSTANCE_CONNECTED = "INSTANCE_CONNECTED";
		public const string REQ_INSTANCE_RELOAD = "INSTANCE_RELOAD";

		public const string REQ_ROOM_READY = "ROOM_READY";
		public const string REQ_GO_TO_PLANET = "GO_TO_PLANET";
		public const string REQ_CREATE_ROOM = "CREATE_ROOM";
		public const string REQ_CLOSE_ROOM = "CLOSE_ROOM";
		public const string REQ_LEAVE_SCENE = "PLAYER_LEAVE";
		public const string REQ_ARENA_COMPLETE = "ARENA_COMPLETE";
	}
}
