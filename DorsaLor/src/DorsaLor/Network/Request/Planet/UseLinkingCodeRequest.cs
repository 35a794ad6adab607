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

        // A refused code is told by the linking window (OnLinkingCodeUsedWithError), not the error dialog.
        protected override bool IsErrorMessage() { return false; }
    }
}
