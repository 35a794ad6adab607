/*
 * Builds a planet request for a character, sending its id under char_id rather than charId.
 */
using SimpleJSONExt;
using UnityEngine;
namespace DorsaLor.Network.Request.Planet
{
    public sealed class VisitPlanetRequest : PlanetWithCharIdBaseRequest
    {

        public VisitPlanetRequest(string charId, EventCallback callback) : base(callback)
        {
            m_Request["char_id"] = charId;
        }

    }
}
