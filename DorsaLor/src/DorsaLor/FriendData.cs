/*
 * Value type for one friend or friend request: server id, Facebook id, server info and avatar
 * texture. It also offers a static online check against the chat's friend list.
 */
using UnityEngine;

namespace DorsaLor
{
    public struct FriendData
    {
        public string m_Id;
        public string m_FacebookID;
        public Info.FriendInfo m_Info;
        public Texture2D m_Avatar;

        /// <summary>
        /// Only Facebook is mapped; any other network gives null.
        /// </summary>
        public string GetSocialNetworkId(SocialNetwork socialNetwork)
        {
            switch (socialNetwork)
            {
                case SocialNetwork.Facebook:
                    return m_FacebookID;
            }
            return null;
        }

        public bool IsValid
        {
            // Clients are notified only about entries that pass this: a non-empty id and info
            // whose full info is loaded.
            get { return !string.IsNullOrEmpty(m_Id) && m_Info != null && m_Info.HasFullInfo(); }
        }

        public override string ToString()
        {
            return string.Format("FriendData ( id = {0} facebookId = {1} info = \"{2}\" avatar = {3} )", m_Id, m_FacebookID, m_Info, m_Avatar);
        }

        /// <summary>
        /// Scans the chat's friends linearly. Returns false when the chat instance or its list is
        /// null, or when no online entry has this player id.
        /// </summary>
        public static bool IsFriendOnline(string playerId)
        {
            var chat = Network.Chat.Chat.GetInstance();
            if (chat != null)
            {
                var chatFriends = chat.GetFriends();
                if (chatFriends != null)
                {
                    foreach (var chatFriend in chatFriends)
                    {
                        if(chatFriend != null && chatFriend.IsOnline() && chatFriend.GetPlayerId() == playerId)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
