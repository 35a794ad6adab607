/*
 * Builds a friends info request by copying each friend id into a new JSON array in list order; an
 * empty list sends an empty array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class GetFriendsInfoRequest : BaseRequest
    {
        public GetFriendsInfoRequest(List<string> friends, EventCallback callback)
            : base(callback)
        {
            var arr = new SimpleJSONExt.JSONArray();
            for (int i = 0; i < friends.Count; i++)
            {
                arr.Add(friends[i]);
            }
            m_Request["friends"] = arr;
        }
    }
}
