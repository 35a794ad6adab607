/*
 * Builds a request resetting the scroll tasks of one group, whose enum value is turned into text
 * by StringBuffer.GetStringFromEnum.
 */
using DorsaLor.Quests.Info.ScrollTask;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class ResetScrollTaskRequest : PlanetBaseRequest
    {
        public ResetScrollTaskRequest(ScrollTaskGroup group, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["group"] = StringBuffer.GetStringFromEnum(group);
        }
    }
}
