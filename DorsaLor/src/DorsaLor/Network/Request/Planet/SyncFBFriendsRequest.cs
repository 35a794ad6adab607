/*
 * Copies each friend id, in list order, into a JSON array sent under the friends key.
 */
using System.Collections.Generic;

using SimpleJSONExt;

using UnityEngine;
namespace DorsaLor.Network.Request.Planet
{
    public sealed class SyncFBFriendsRequest : PlanetBaseRequest
    {

        public SyncFBFriendsRequest(List<string> friends, EventCallback callback) : base(callback)
        {

          
                var friendsArr = new JSONArray();
                // An empty list yields an empty array; a null list throws here before the field is
                // set.
                for (int i = 0; i < friends.Count; i++)
                {
                    friendsArr.Add(friends[i]);
                }
                m_Request["friends"] = friendsArr;
                
        }
    }
}
