using SimpleJSONExt;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// A player left the guild (requester and player are the same) or was kicked by the requester.
    /// </summary>
    public class LeaveGuildChatMessage : SystemChatMessage
    {
        public const string REQUESTER_ID = "rid";
        public const string REQUESTER_NAME = "rn";

        public string RequesterPlayerId { get; private set; }
        public string RequesterName { get; private set; }

        protected override void FromJson(JSONClass json)
        {
            base.FromJson(json);
            RequesterPlayerId = json.ContainsKey(REQUESTER_ID) ? (string) json[REQUESTER_ID] : PlayerId;
            RequesterName = json.ContainsKey(REQUESTER_NAME) ? (string) json[REQUESTER_NAME] : Name;
        }
    }
}
