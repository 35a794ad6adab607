/*
 * Builds a report request: each message object is copied by index into a new JSON array, which
 * goes under msgs beside the reported player's id. An empty list sends an empty array.
 */
using System.Collections.Generic;

namespace DorsaLor.Network.Request.Chat
{
    public class ReportUserRequest : BaseRequest
    {
        public ReportUserRequest(string reportedId, List<SimpleJSONExt.JSONClass> msgs, BaseRequest.EventCallback callback)
            : base(callback)
        {

            var jMsgs = new SimpleJSONExt.JSONArray();
            for (int i = 0; i < msgs.Count; i++)
            {
                jMsgs[i] = msgs[i];
            }

            m_Request["player_id"] = reportedId;
            m_Request["msgs"] = jMsgs;
        }
    }
}
