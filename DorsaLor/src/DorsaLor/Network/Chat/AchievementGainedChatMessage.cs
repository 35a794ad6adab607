using SimpleJSONExt;

namespace DorsaLor.Network.Chat
{
    /// <summary>
    /// Sent to the guild room when a member gains an achievement.
    /// </summary>
    public class AchievementGainedChatMessage : SystemChatMessage
    {
        public int AchId { get; private set; }

        public string CharName
        {
            get { return Name; }
        }

        protected override void FromJson(JSONClass json)
        {
            base.FromJson(json);
            AchId = json[ACH_ID].AsInt;
        }
    }
}
