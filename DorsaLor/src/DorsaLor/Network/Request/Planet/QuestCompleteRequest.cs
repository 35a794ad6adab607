/*
 * Builds a planet request that sends the given quest id as an integer under q_id.
 */
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class QuestCompleteRequest : PlanetBaseRequest
    {
        public QuestCompleteRequest(int questId, EventCallback callback) : base(callback)
        {
            m_Request["q_id"].AsInt = questId;
        }
    }
}
