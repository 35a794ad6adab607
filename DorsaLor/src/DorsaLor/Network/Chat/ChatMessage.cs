using SimpleJSONExt;
using Matrix;
using DorsaLor.Info;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// One message of a chat room as the chat carries it: the body is a JSON object. A body with a
    /// system type is a SystemChatMessage (or one of its kinds), any other body a
    /// RegularChatMessage. Time is in seconds from ServerTime.Jan1St1970.
    /// </summary>
    public abstract class ChatMessage
    {
        public enum MessageType
        {
            REGULAR,
            SYSTEM
        }

        public const string BADGE_ID = "bi";
        public const string PLAYER_STATUS = "pls";

        public string From { get; protected set; }
        public long Time { get; protected set; }
        public int BadgeId { get; protected set; }
        public string Message { get; protected set; }

        protected PlayerPrivileges.Status m_PlayerStatus;

        public abstract MessageType GetMessageType();

        public PlayerPrivileges.Status GetPlayerStatus()
        {
            return m_PlayerStatus;
        }

        /// <summary>
        /// Reads the fields every kind carries: badge and player status.
        /// </summary>
        protected virtual void FromJson(JSONClass json)
        {
            BadgeId = json[BADGE_ID].AsInt;
            m_PlayerStatus = (PlayerPrivileges.Status) json[PLAYER_STATUS].AsInt;
        }

        /// <summary>
        /// Null when the body is not a JSON object, as a body from an older client or an admin
        /// written by hand is.
        /// </summary>
        public static ChatMessage Parse(Jid from, string body, long time)
        {
            if (string.IsNullOrEmpty(body))
            {
                return null;
            }

            JSONClass json;
            try
            {
                json = JSONNode.Parse(body) as JSONClass;
            }
            catch (System.Exception)
            {
                return null;
            }
            if (json == null)
            {
                return null;
            }

            ChatMessage message = json.ContainsKey(SystemChatMessage.SYSTEM_TYPE)
                ? SystemChatMessage.Create(json)
                : new RegularChatMessage();
            if (message == null)
            {
                return null;
            }
            message.From = from == null ? null : from.ToString();
            message.Time = time;
            message.FromJson(json);
            return message;
        }
    }
}
