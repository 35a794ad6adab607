/*
 * Builds a planet request naming the player to remove by id, stored under the player_id key.
 */
using SimpleJSONExt;

using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public sealed class RemoveFriendRequest : PlanetBaseRequest
    {
        public RemoveFriendRequest(string playerId, EventCallback callback) : base(callback)
        {
            m_Request["player_id"] = playerId;
        }
    }
}
