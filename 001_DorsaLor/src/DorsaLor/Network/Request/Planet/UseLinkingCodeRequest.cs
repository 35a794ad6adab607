using SimpleJSONExt;

using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class UseLinkingCodeRequest : PlanetBaseRequest
    {

        public UseLinkingCodeRequest(string code, EventCallback callback) : base(callback)
        {

            // Sends the linking code as given, with no trimming or validation.
            m_Request["code"] = code;
        }
    }
}
