/*
 * Builds a party number switch request naming two players by the ids sent as player_id1 and
 * player_id2.
 */
namespace DorsaLor.Network.Request.Base
{
    public sealed class SwitchPartyNumberRequest : BaseRequest
    {
        public SwitchPartyNumberRequest(string playerId1, string playerId2, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["player_id1"] = playerId1;
            m_Request["player_id2"] = playerId2;
        }
    }
}
