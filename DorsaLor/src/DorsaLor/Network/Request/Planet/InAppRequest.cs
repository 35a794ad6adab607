/*
 * Builds an in-app purchase request from a store receipt, with overloads that add a promo code or
 * a bundle name. Because it derives from ResourcesBasedRequest, the resource totals in the reply
 * are compared with the snapshot taken at construction, and the differences are applied locally.
 * The store enum is sent by its member name.
 */
using DorsaLor.Quests;
using SimpleJSONExt;
using DorsaLor.Network.InApp;
using DorsaLor.Network.Request.Base;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class InAppRequest : ResourcesBasedRequest
    {
        public InAppRequest(string charId, string id, string receipt, string guid, 
                InAppValidationApi.Store store, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["item_id"] = id;            
            m_Request["receipt"] = receipt;
            m_Request["store"] = store.ToString();
            m_Request["guid"] = guid;
            m_Request["charId"] = charId;
        }

        public InAppRequest(string charId, string id, string receipt, string guid, string code, string codeGroup, 
                InAppValidationApi.Store store, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["item_id"] = id;
            m_Request["receipt"] = receipt;
            m_Request["store"] = store.ToString();
            m_Request["guid"] = guid;
            m_Request["charId"] = charId;
            m_Request["code"] = code;

            // promoc_group is sent only for a non-empty group, so a null or empty group leaves the
            // key absent, while code is always sent.
            if(!string.IsNullOrEmpty(codeGroup))
                m_Request["promoc_group"] = codeGroup;
        }

        public InAppRequest(string charId, string id, string bundleName, string receipt, string guid, 
                        InAppValidationApi.Store store, BaseRequest.EventCallback callback) : base(callback)
        {
            m_Request["item_id"] = id;
            m_Request["bname"] = bundleName;
            m_Request["receipt"] = receipt;
            m_Request["store"] = store.ToString();
            m_Request["guid"] = guid;
            m_Request["charId"] = charId;
        }
    }
}
