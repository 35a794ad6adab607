/*
 * Builds a planet request tied to a character, putting the given character id under charId.
 */
using SimpleJSONExt;
using UnityEngine;
namespace DorsaLor.Network.Request.Planet
{
    public sealed class UpdateLoginVersionRequest : PlanetWithCharIdBaseRequest
    {
        public UpdateLoginVersionRequest(string charId, EventCallback callback) : base(callback)
        {
            m_Request["charId"] = charId;
        }
    }
}
