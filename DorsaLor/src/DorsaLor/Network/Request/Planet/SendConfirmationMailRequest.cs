/*
 * Builds a planet request with the quest id under q_id; the callback may be omitted and then
 * defaults to null.
 */
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class SendConfirmationMailRequest : PlanetBaseRequest
    {
        public SendConfirmationMailRequest(int questId, EventCallback callback = null) : base(callback)
        {
           
            m_Request["q_id"].AsInt = questId;
        }
    }
}
