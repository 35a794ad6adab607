/*
 * Builds a custom match request naming the character, the arena and the entry price, with each
 * Price turned into JSON by ToJson.
 */
namespace DorsaLor.Network.Request.Base
{
    public sealed class CreateCustomMatchRequest : BaseRequest
    {
        public CreateCustomMatchRequest(string charId, string arenaName, Price enterPrice, EventCallback callback) :
            base(callback)
        {
            m_Request["charId"] = charId;
            m_Request["select"] = arenaName;
            m_Request["enterPrice"] = enterPrice.ToJson();
        }

        /// <summary>
        /// Adds win and lose rewards; the first constructor leaves rForWin and rForLose out.
        /// </summary>
        public CreateCustomMatchRequest(string charId, string arenaName, Price enterPrice, Price forWin, Price forLose, EventCallback callback) :
            base(callback)
        {
            m_Request["charId"] = charId;
            m_Request["select"] = arenaName;
            m_Request["enterPrice"] = enterPrice.ToJson();
            m_Request["rForWin"] = forWin.ToJson();
            m_Request["rForLose"] = forLose.ToJson();
        }
    }
}
