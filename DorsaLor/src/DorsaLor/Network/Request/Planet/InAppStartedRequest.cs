/*
 * Builds a notice that an in-app purchase was started, sending the item id, store name, character
 * id and Steam id. The callback may be omitted and then defaults to null.
 */
using DorsaLor.Quests;
using SimpleJSONExt;
using DorsaLor.Network.InApp;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class InAppStartedRequest : PlanetWithCharIdBaseRequest
    {
        public InAppStartedRequest(string steamId, string charId, string id, InAppValidationApi.Store store,
                                    BaseRequest.EventCallback callback = null) : base(callback)
        {
            m_Request["item_id"] = id;
            m_Request["store"] = store.ToString();
            m_Request["charId"] = charId;
            m_Request["steamId"] = steamId;
        }
    }
}
