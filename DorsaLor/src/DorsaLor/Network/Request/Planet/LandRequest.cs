namespace DorsaLor.Network.Request.Planet
{
    /// <summary>
    /// Lands the attack on the planet found, at the landing point with that key.
    /// </summary>
    public sealed class LandRequest : BaseRequest
    {
        public LandRequest(int key, EventCallback callback)
            : base(callback)
        {
            m_Request["key"].AsInt = key;
        }
    }
}
