/*
 * Carries only the id and type fields that BaseRequest sets.
 */
namespace DorsaLor.Network.Request.ArenaDungeon
{
    public sealed class LeaveSceneRequest : BaseRequest
    {
        public LeaveSceneRequest(EventCallback callback)
            : base(callback)
        {
        }
    }
}
