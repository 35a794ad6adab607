using SimpleJSONExt;

using UnityEngine;
using DorsaLor.Logic;
using DorsaLor.Network.Components;
using DorsaLor.MetaInfo.GameUnits;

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
