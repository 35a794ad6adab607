/*
 * Builds a planet request carrying the quest id as an integer in its q_id field.
 */
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class QuestRewardRequest : PlanetBaseRequest
    {

        public QuestRewardRequest(int questId, EventCallback callback) : base(callback)
        {

            m_Request["q_id"].AsInt = questId;
        }

    }
}
