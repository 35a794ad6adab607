using SimpleJSONExt;

namespace DorsaLor.Network.Request.ArenaDungeon
{
    /// <summary>
    /// Puts a regular party in the matchmaking queue: the party and the character ids of all its
    /// members.
    /// </summary>
    public sealed class AskForArenaPartyRequest : BaseRequest
    {
        public AskForArenaPartyRequest(string charId, string selectArena, string partyId, JSONArray chars, EventCallback callback)
            : base(callback)
        {
            m_Request["charId"] = charId;
            m_Request["select"] = selectArena;
            m_Request["party_id"] = partyId;
            m_Request["chars"] = chars;
        }
    }
}
