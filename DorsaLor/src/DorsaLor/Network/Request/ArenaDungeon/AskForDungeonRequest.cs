/*
 * Asks the server for the named dungeon, sent under the same select key that arena requests use.
 */
namespace DorsaLor.Network.Request.ArenaDungeon
{
    public sealed class AskForDungeonRequest : BaseRequest
    {
        public AskForDungeonRequest(string dungeonName, EventCallback callback)
            : base(callback)
        {
            m_Request["select"] = dungeonName;
        }
    }
}
