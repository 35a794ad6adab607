namespace DorsaLor.Network.Request.ArenaDungeon
{
    /// <summary>
    /// Starts the custom match of the player's party; the arena is the one the match was created
    /// with.
    /// </summary>
    public sealed class AskForCustomMatchRequest : BaseRequest
    {
        public AskForCustomMatchRequest(string charId, EventCallback callback)
            : base(callback)
        {
            m_Request["charId"] = charId;
        }
    }
}
