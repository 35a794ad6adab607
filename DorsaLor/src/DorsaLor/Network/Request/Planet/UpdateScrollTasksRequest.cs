/*
 * Builds a planet request that sends the given character id under the charId key.
 */
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class UpdateScrollTasksRequest : PlanetBaseRequest
    {

        public UpdateScrollTasksRequest(string charId, EventCallback callback): base(callback)
        {

            m_Request["charId"] = charId;
        }

    }
}
