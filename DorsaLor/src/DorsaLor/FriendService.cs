/*
 * Keeps local lists of friends and incoming friend requests in step with the server and with
 * Facebook, and forwards each change to subscribed clients. Server data arrives through
 * GUIEventManager events subscribed in the constructor, or through RequestFriendList. It is merged
 * by id: new entries are added, existing ones get their info replaced, and entries the server no
 * longer lists are removed. Facebook friends supply avatars, matched by Facebook id and remembered
 * for entries that arrive later. FriendData is a struct, so every change is made on a copy and
 * written back into the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Network;
using UnityEngine.Events;
using DorsaLor.Network.API;

namespace DorsaLor
{
    public sealed class FriendService : IFriendService, ISocialNetworkCallback
    {
        /// <summary>
        /// Minimum seconds between Facebook friend requests, measured with
        /// Time.realtimeSinceStartup.
        /// </summary>
        private const float FB_FRIEND_REQUEST_CD = 300f;

        /// <summary>
        /// Lazily created instance shared through GetFriendService.
        /// </summary>
        private static IFriendService m_Instance;
        private List<IFriendServiceClient> m_Clients = new List<IFriendServiceClient>();
        /// <summary>
        /// Facebook avatars keyed by Facebook id. They are kept so that friends and requests
        /// created later get their avatar at once.
        /// </summary>
        private Dictionary<string, Texture2D> m_KnownAvatars = new Dictionary<string, Texture2D>();
        private List<FriendData> m_FriendList = new List<FriendData>();
        private List<FriendData> m_Requests = new List<FriendData>();
        /// <summary>
        /// A negative value means Facebook has never been asked, so the first RequestFriendList
        /// call always asks.
        /// </summary>
        private float m_LastTimeCall = -1f;
        
        public FriendService()
        {
            // Two different accept events share one handler.
            GUIEventManager.m_OnIncomeFriendRequestCallBack += OnFriendRequest;
            GUIEventManager.m_OnFriendRemovedMeRequestCallBack += OnFriendRemoved;
            GUIEventManager.m_OnFriendsFullInfoLoadedCallBack += OnFriendsInfoLoaded;
            GUIEventManager.m_OnFriendRequestAcceptedCallBack += OnFriendRequestAccepted;
            GUIEventManager.m_OnAcceptedFriendRequestCallBack += OnFriendRequestAccepted;
        }

        public static IFriendService GetFriendService()
        {
            if (m_Instance == null)
            {
                m_Instance = new FriendService();
            }
            return m_Instance;
        }

        /// <summary>
        /// Removes the user's request, notifying clients. Then it either adds a new friend or gives
        /// an existing one the new info. An existing friend's avatar and Facebook id are left as
        /// they were.
        /// </summary>
        private void OnFriendRequestAccepted(Info.FriendInfo info)
        {
            RemoveRequest(info.GetId());

            int friendIndex = FindFriendIndexById(info.GetId(), m_FriendList);
            if (friendIndex < 0)
            {
                FriendData friendData = new FriendData()
                {
                    m_Id = info.GetId(),
                    m_Info = info,
                    m_Avatar = GetKnownAvatar(info),
                    m_FacebookID = GetFacebookId(info)
                };
                m_FriendList.Add(friendData);
                NotifyFriendAdded(friendData);
            }
            else
            {
                var friendData = m_FriendList[friendIndex];
                friendData.m_Info = info;
                m_FriendList[friendIndex] = friendData;
                NotifyFriendChanged(friendData);
            }
        }

        /// <summary>
        /// Friends are merged with the friend callbacks and requests with the request callbacks.
        /// </summary>
        private void OnFriendsInfoLoaded(List<Info.FriendInfo> friends, List<Info.FriendInfo> requests)
        {
            ProcessFriendsFromServer(friends, m_FriendList, NotifyFriendAdded, NotifyFriendChanged, NotifyFriendRemoved);
            ProcessFriendsFromServer(requests, m_Requests, NotifyFriendRequest, NotifyFriendRequestChanged, NotifyFriendRequestRemoved);
        }

        /// <summary>
        /// Same merge, but the lists are read from GameManager's stored friends info.
        /// </summary>
        private void OnFriendsInfoLoaded()
        {
            var friendsInfo = GameManager.GetGameManager().m_LandLord.GetFriendsInfo().GetFriends();
            ProcessFriendsFromServer(friendsInfo, m_FriendList, NotifyFriendAdded, NotifyFriendChanged, NotifyFriendRemoved);

            var friendsRequests = GameManager.GetGameManager().m_LandLord.GetFriendsInfo().GetIncomeRequests();
            ProcessFriendsFromServer(friendsRequests, m_Requests, NotifyFriendRequest, NotifyFriendRequestChanged, NotifyFriendRequestRemoved);
        }

        /// <summary>
        /// Clients are called directly here, so unlike NotifyFriendRemoved there is no IsValid
        /// check. Unknown ids are ignored.
        /// </summary>
        private void OnFriendRemoved(Info.FriendInfo info)
        {
            int friendIndex = FindFriendIndexById(info.GetId(), m_FriendList);
            if (friendIndex >= 0)
            {
                FriendData friendData = m_FriendList[friendIndex];
                m_FriendList.RemoveAt(friendIndex);

                foreach (var client in m_Clients)
                {
                    client.OnFriendRemoved(friendData);
                }
            }
        }

        /// <summary>
        /// A request whose id is already listed is ignored.
        /// </summary>
        private void OnFriendRequest(Info.FriendInfo info)
        {
            int friendIndex = FindFriendIndexById(info.GetId(), m_Requests);
            if (friendIndex < 0)
            {
                FriendData friendData = new FriendData
                {
                    m_Id = info.GetId(),
                    m_Avatar = GetKnownAvatar(info),
                    m_Info = info,
                    m_FacebookID = GetFacebookId(info)
                };
                m_Requests.Add(friendData);
                NotifyFriendRequest(friendData);
            }
        }

        /// <summary>
        /// The local request is dropped at once rather than on a server event. RemoveRequest does
        /// nothing if the id is not listed.
        /// </summary>
        public void AcceptFriend(string userId)
        {
            GameManager.GetGameManager().AcceptFriend(userId);
            RemoveRequest(userId);
        }

        public void DeclineFriend(string userId)
        {
            GameManager.GetGameManager().DeclineFriend(userId);
            RemoveRequest(userId);
        }

        /// <summary>
        /// Only sends the request; the local lists don't change.
        /// </summary>
        public void InviteFriend(string userId)
        {
            GameManager.GetGameManager().m_RequestManager.AddFriend(userId, null);
        }

        private void RemoveRequest(string userId)
        {
            int friendIndex = FindFriendIndexById(userId, m_Requests);
            if (friendIndex >= 0)
            {
                FriendData friendData = m_Requests[friendIndex];
                m_Requests.RemoveAt(friendIndex);

                NotifyFriendRequestRemoved(friendData);
            }
        }

        /// <summary>
        /// One Facebook friend may match both a friend and a pending request, so both lists are
        /// checked.
        /// </summary>
        public void OnFriendLoaded(SocialNetwork socialNetwork, SocialNetworkFriend friend)
        {
            LoadFriendFromSocialNetwork(socialNetwork, friend);
            LoadFriendRequestFromSocialNetwork(socialNetwork, friend);
        }

        private void LoadFriendRequestFromSocialNetwork(SocialNetwork socialNetwork, SocialNetworkFriend friend)
        {
            int requestIndex = FindFriendIndexBySocialNetworkId(socialNetwork, friend.id, m_Requests);
            if (requestIndex >= 0)
            {
                FriendData data = m_Requests[requestIndex];
                data.m_Avatar = friend.avatar;
                m_Requests[requestIndex] = data;
                NotifyFriendRequestChanged(data);
            }
        }

        private void LoadFriendFromSocialNetwork(SocialNetwork socialNetwork, SocialNetworkFriend friend)
        {
            int index = FindFriendIndexBySocialNetworkId(socialNetwork, friend.id, m_FriendList);
            // Stored before the match is used, so the avatar is kept even when no current friend
            // has this Facebook id.
            m_KnownAvatars[friend.id] = friend.avatar;
            if (index >= 0)
            {
                FriendData data = m_FriendList[index];
                data.m_Avatar = friend.avatar;
                m_FriendList[index] = data;
                NotifyFriendChanged(data);
            }
        }

        private void ApplySocialNetworkId(SocialNetwork socialNetwork, ref FriendData friendData, string socialId)
        {
            switch (socialNetwork)
            {
                case SocialNetwork.Facebook:
                    friendData.m_FacebookID = socialId;
                    break;
            }
        }

        /// <summary>
        /// Returns the first index whose Facebook id matches by ordinal comparison, or -1.
        /// </summary>
        private int FindFriendIndexBySocialNetworkId(SocialNetwork socialNetwork, string socialId, List<FriendData> friends)
        {
            for (int i = 0; i < friends.Count; ++i)
            {
                if (string.CompareOrdinal(socialId, friends[i].GetSocialNetworkId(socialNetwork)) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private int FindFriendIndexById(string id, List<FriendData> friends)
        {
            for (int i = 0; i < friends.Count; ++i)
            {
                if (string.CompareOrdinal(id, friends[i].m_Id) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Always re-merges from the locally held server info. Facebook is asked only when logged
        /// in and at least FB_FRIEND_REQUEST_CD seconds have passed. Example: calls at 10 s and 200
        /// s; the first asks and the second only merges (190 &lt; 300). A call at 311 s asks again
        /// (301 ≥ 300).
        /// </summary>
        public void RequestFriendList()
        {        
            OnFriendsInfoLoaded();

            if (IxvotraFB.GetSharedFB().IsLoggedIn())
            {
                var curTime = Time.realtimeSinceStartup;
                var timeFromLastRequest = curTime - m_LastTimeCall;
                if (timeFromLastRequest >= FB_FRIEND_REQUEST_CD || m_LastTimeCall < 0.0f)
                {
                    // Results return through OnFriendLoaded, since this class is the
                    // ISocialNetworkCallback.
                    IxvotraFB.GetSharedFB().RequestFriends(this);
                    m_LastTimeCall = curTime;
                }
            }
        }

        /// <summary>
        /// Adding and updating run before removal, and the removal pass checks every local entry,
        /// including ones just added, against list.
        /// </summary>
        private void ProcessFriendsFromServer(List<Info.FriendInfo> list, List<FriendData> friendList, Action<FriendData> onAdd, Action<FriendData> onChange, Action<FriendData> onRemove)
        {
            AddAndChangeFriends(list, friendList, onAdd, onChange);
            CrosscheckAndRemove(list, friendList, onRemove);
        }

        private void CrosscheckAndRemove(List<Info.FriendInfo> list, List<FriendData> friendList, Action<FriendData> onRemove)
        {
            // i advances only when nothing was removed, so the element shifted into slot i is
            // checked too. Entries with an empty id are never removed. onRemove runs before the
            // entry leaves the list.
            for (int i = 0; i < friendList.Count;)
            {
                if (!string.IsNullOrEmpty(friendList[i].m_Id))
                {
                    if (!IsFriendExistsOnServer(friendList[i].m_Id, list))
                    {
                        FriendData data = friendList[i];
                        onRemove(data);
                        friendList.RemoveAt(i);
                        continue;
                    }
                }
                ++i;
            }
        }

        private bool IsFriendExistsOnServer(string id, List<Info.FriendInfo> list)
        {
            foreach (var item in list)
            {
                if (string.CompareOrdinal(id, item.GetId()) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// New server entries get the known Facebook avatar if there is one. Existing entries only
        /// have m_Info replaced and keep their avatar and Facebook id. Every existing entry
        /// triggers onChange, even when nothing differs.
        /// </summary>
        private void AddAndChangeFriends(List<Info.FriendInfo> list, List<FriendData> friendList, Action<FriendData> onAdd, Action<FriendData> onChange)
        {
            foreach (var friendFromServer in list)
            {
                var friendId = friendFromServer.GetId();
                var index = FindFriendIndexById(friendId, friendList);
                if (index < 0)
                {
                    FriendData data = new FriendData()
                    {
                        m_Id = friendFromServer.GetId(),
                        m_Info = friendFromServer,
                        m_Avatar = GetKnownAvatar(friendFromServer),
                        m_FacebookID = GetFacebookId(friendFromServer),
                    };
                    friendList.Add(data);
                    onAdd(data);
                }
                else
                {
                    FriendData data = friendList[index];
                    data.m_Info = friendFromServer;
                    friendList[index] = data;
                    onChange(data);
                }
            }
        }

        /// <summary>
        /// A new client immediately receives OnFriendAdded and OnFriendRequested for every valid
        /// entry already held, so it doesn't wait for the next sync.
        /// </summary>
        public void Subscribe(IFriendServiceClient client)
        {
            m_Clients.Add(client);
            foreach (var item in m_FriendList)
            {
                if (item.IsValid)
                {
                    client.OnFriendAdded(item);
                }
            }
            foreach (var item in m_Requests)
            {
                if (item.IsValid)
                {
                    client.OnFriendRequested(item);
                }
            }
        }

        public void Unsubscribe(IFriendServiceClient client)
        {
            m_Clients.Remove(client);
        }
        
        /// <summary>
        /// The Notify methods all skip invalid entries, so clients never see an entry whose full
        /// info is not loaded.
        /// </summary>
        private void NotifyFriendAdded(FriendData data)
        {
            if (data.IsValid)
            {
                foreach(var item in m_Clients)
                {
                    item.OnFriendAdded(data);
                }
            }
        }

        private void NotifyFriendChanged(FriendData data)
        {
            if (data.IsValid)
            {
                foreach (var item in m_Clients)
                {
                    item.OnFriendChanged(data);
                }
            }
        }

        public void NotifyFriendRemoved(FriendData data)
        {
            if (data.IsValid)
            {
                foreach (var item in m_Clients)
                {
                    item.OnFriendRemoved(data);
                }
            }
        }

        public void NotifyFriendRequest(FriendData data)
        {
            if (data.IsValid)
            {
                foreach (var item in m_Clients)
                {
                    item.OnFriendRequested(data);
                }
            }
        }

        public void NotifyFriendRequestChanged(FriendData data)
        {
            if (data.IsValid)
            {
                foreach (var item in m_Clients)
                {
                    item.OnFriendRequestChanged(data);
                }
            }
        }

        public void NotifyFriendRequestRemoved(FriendData data)
        {
            if (data.IsValid)
            {
                foreach (var item in m_Clients)
                {
                    item.OnFriendRequestRemoved(data);
                }
            }
        }

        /// <summary>
        /// Null when info is missing or lacks full info, and then no avatar can be looked up.
        /// </summary>
        private string GetFacebookId(Info.FriendInfo info)
        {
            if (info != null && info.HasFullInfo())
            {
                return info.GetFullInfo().GetBinding(BindType.fb);
            }
            return null;
        }

        private Texture2D GetKnownAvatar(Info.FriendInfo info)
        {
            var facebookId = GetFacebookId(info);
            Texture2D avatar;
            if (facebookId != null && m_KnownAvatars.TryGetValue(facebookId, out avatar))
            {
                return avatar;
            }
            return null;
        }
    }
}
