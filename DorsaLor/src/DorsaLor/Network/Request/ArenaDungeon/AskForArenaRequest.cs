namespace DorsaLor.Network.Request.ArenaDungeon
{
    /// <summary>
    /// Puts a player without a party in the matchmaking queue for the selected arena.
    /// </summary>
    public sealed class AskForArenaRequest : BaseRequest
    {
        public AskForArenaRequest(string charId, string selectArena, EventCallback callback)
            : base(callback)
        {
            m_Request["charId"] = charId;
            m_Request["select"] = selectArena;
        }
    }
}
