namespace DorsaLor.Network.Request.ArenaDungeon
{
    /// <summary>
    /// Refuses the scene the queue found; the server counts it as running away.
    /// </summary>
    public sealed class DenySceneRequest : BaseRequest
    {
        public DenySceneRequest(string charId, EventCallback callback)
            : base(callback)
        {
            m_Request["charId"] = charId;
        }
    }
}
