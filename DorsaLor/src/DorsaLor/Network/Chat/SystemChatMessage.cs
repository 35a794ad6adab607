using SimpleJSONExt;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// A message the client sends on the player's behalf (ban notice, custom match invite, guild
    /// join/leave, achievement). The body carries its kind under SYSTEM_TYPE; kinds with their own
    /// fields have their own class.
    /// </summary>
    public class SystemChatMessage : ChatMessage
    {
        public enum SystemMessageType
        {
            PLAYER_BANNED,
            CUSTOM_MATCH,
            CUSTOM_MATCH_CANCELED,
            JOIN_GUILD,
            LEAVE_GUILD,
            ACH_GAINED
        }

        public const string SYSTEM_TYPE = JSONConstants.Type;
        public const string PLAYER_ID = JSONConstants.PlayerId;
        public const string NAME = JSONConstants.Name;
        public const string REASON = JSONConstants.Reason;
        public const string DURATION = JSONConstants.Duration;
        public const string PARTY_ID = JSONConstants.PartyId;
        public const string ACH_ID = JSONConstants.AchId;

        public SystemMessageType SystemType { get; private set; }
        public string PlayerId { get; private set; }
        public string Name { get; private set; }
        public string PartyId { get; private set; }
        public string Reason { get; private set; }
        public int Duration { get; private set; }

        public override MessageType GetMessageType()
        {
            return MessageType.SYSTEM;
        }

        protected override void FromJson(JSONClass json)
        {
            base.FromJson(json);
            SystemType = EnumHelper.ParseEnum<SystemMessageType>(json[SYSTEM_TYPE]);
            PlayerId = json[PLAYER_ID];
            Name = json[NAME];
            PartyId = json[PARTY_ID];
            Reason = json[REASON];
            Duration = json[DURATION].AsInt;
            Message = Reason;
        }

        /// <summary>
        /// The message data with its kind added; the data object itself is returned.
        /// </summary>
        public static JSONClass PackToJson(SystemMessageType type, JSONClass data)
        {
            data[SYSTEM_TYPE] = type.ToString();
            return data;
        }

        /// <summary>
        /// The empty message of the kind named in the body, null for a kind this client does not
        /// know.
        /// </summary>
        public static SystemChatMessage Create(JSONClass json)
        {
            string type = json[SYSTEM_TYPE];
            if (!System.Enum.IsDefined(typeof(SystemMessageType), type ?? string.Empty))
            {
                return null;
            }
            switch (EnumHelper.ParseEnum<SystemMessageType>(type))
            {
                case SystemMessageType.CUSTOM_MATCH:
                    return new CustomMatchChatMessage();
                case SystemMessageType.JOIN_GUILD:
                    return new JoinGuildChatMessage();
                case SystemMessageType.LEAVE_GUILD:
                    return new LeaveGuildChatMessage();
                case SystemMessageType.ACH_GAINED:
                    return new AchievementGainedChatMessage();
                default:
                    return new SystemChatMessage();
            }
        }
    }
}
