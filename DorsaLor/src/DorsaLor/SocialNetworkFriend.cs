using UnityEngine;

namespace DorsaLor
{
    /// <summary>
    /// id is the network's own user ID. It is matched against FriendData social IDs and keys
    /// m_KnownAvatars.
    /// </summary>
    public struct SocialNetworkFriend
    {
        public string id;
        public string fullName;
        public Texture2D avatar;

        public override string ToString()
        {
            return string.Format("SocialNetworkFriend ( id = {0} fullName = \"{1}\" avatar = {2} )", id, fullName, avatar);
        }
    }
}
