/*
 * Builds the request payload from the character id alone, stored under "charId", with the callback
 * passed to the base request.
 */
namespace DorsaLor.Network.Request.ArenaDungeon
{
    /// <summary>
    /// Leaves the matchmaking queue.
    /// </summary>
    public sealed class CancelSceneRequest : BaseRequest
    {
        public CancelSceneRequest(string charId, EventCallback callback)
            : base(callback)
        {
            m_Request["charId"] = charId;
        }
    }
}
