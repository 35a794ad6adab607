/*
 * Builds a planet request that sends the given id as an integer under the active key.
 */
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class SwitchBadgeRequest : PlanetBaseRequest
    {
        public SwitchBadgeRequest(int id, EventCallback callback) : base(callback)
        {
            m_Request["active"].AsInt = id;
        }
    }
}
