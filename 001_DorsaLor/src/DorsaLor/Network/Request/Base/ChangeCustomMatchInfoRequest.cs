namespace DorsaLor.Network.Request.Base
{
    public sealed class ChangeCustomMatchInfoRequest : BaseRequest
    {
        public ChangeCustomMatchInfoRequest(string charId, string arenaName, EventCallback callback) : base(callback)
        {
            // The arena name goes under "select", the same key CreateCustomMatchRequest uses.
            m_Request["select"] = arenaName;
            m_Request["charId"] = charId;
        }
    }
}
