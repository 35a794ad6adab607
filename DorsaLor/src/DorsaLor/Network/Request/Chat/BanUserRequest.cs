/*
 * Builds a chat ban request with the player id, a reason and an integer duration.
 */
namespace DorsaLor.Network.Request.Chat
{
    public class BanUserRequest : BaseRequest
    {
        public BanUserRequest(string playerId, int duration, string reason, BaseRequest.EventCallback callback)
            : base(callback)
        {
            m_Request["player_id"] = playerId;
            m_Request["reason"] = reason;
            m_Request["duration"].AsInt = duration;
        }
    }
}
