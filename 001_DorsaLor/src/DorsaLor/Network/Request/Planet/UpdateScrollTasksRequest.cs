using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Logic;
using DorsaLor.Network.Components;

using DorsaLor.MetaInfo.GameUnits;
namespace DorsaLor.Network.Request.Planet
{
    public sealed class UpdateScrollTasksRequest : PlanetBaseRequest
    {

        public UpdateScrollTasksRequest(string charId, EventCallback callback): base(callback)
        {

            // The character id is the only field added, under the "charId" key.
            m_Request["charId"] = charId;
        }

    }
}
