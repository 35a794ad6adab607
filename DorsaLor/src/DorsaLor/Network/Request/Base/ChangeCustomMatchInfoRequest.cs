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

        // A refused change is told by the arena screen (OnCustomMatchChangedInfoFailed), not the error dialog.
        protected override bool IsErrorMessage() { return false; }
    }
}
