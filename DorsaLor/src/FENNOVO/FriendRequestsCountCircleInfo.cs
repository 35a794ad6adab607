/*
 * Number badge that counts pending friend requests. While enabled, it subscribes to the friend
 * service and asks for the friend list. The request callbacks add, replace or remove entries
 * matched by id and set Number to the list size. Disabling unsubscribes and empties the list, so
 * after each enable the count is rebuilt from callbacks.
 */
using System.Collections.Generic;

namespace FENNOVO
{
    public class FriendRequestsCountCircleInfo : NumberCircleAbstractInfo, DorsaLor.IFriendServiceClient
    {
        private DorsaLor.IFriendService m_FriendService;
        private List<DorsaLor.FriendData> m_Requests = new List<DorsaLor.FriendData>();

        protected override void Awake()
        {
            base.Awake();
            // The service is fetched in Awake, which runs before OnEnable uses it.
            m_FriendService = DorsaLor.FriendService.GetFriendService();
        }

        protected void OnEnable()
        {
            m_FriendService.Subscribe(this);
            // This OnEnable hides the base class's, so its update is run here.
            UpdateInfo();
        }

        protected override void UpdateInfo()
        {
            m_FriendService.RequestFriendList();
            // Number is set from the local list at once; later request callbacks update it.
            Number = m_Requests.Count;
        }

        public void OnFriendAdded(DorsaLor.FriendData friend)
        {
        }

        public void OnFriendRemoved(DorsaLor.FriendData friend)
        {
        }

        public void OnFriendChanged(DorsaLor.FriendData friend)
        {
        }

        public void OnFriendRequested(DorsaLor.FriendData friend)
        {
            m_Requests.Add(friend);
            Number = m_Requests.Count;
        }

        public void OnFriendRequestChanged(DorsaLor.FriendData friend)
        {
            // A change for an id that is not in the list is ignored, and the count stays the same.
            int index = FindFriendIndex(friend.m_Id, m_Requests);
            if (index >= 0)
                m_Requests[index] = friend;
            Number = m_Requests.Count;
        }

        public void OnFriendRequestRemoved(DorsaLor.FriendData friend)
        {
            int index = FindFriendIndex(friend.m_Id, m_Requests);
            if (index >= 0)
                m_Requests.RemoveAt(index);
            Number = m_Requests.Count;
        }

        private int FindFriendIndex(string id, List<DorsaLor.FriendData> friends)
        {
            for (int f = 0; f < friends.Count; ++f)
            {
                // Ids are compared by ordinal equality, so matching is case-sensitive.
                if (string.CompareOrdinal(id, friends[f].m_Id) == 0)
                {
                    return f;
                }
            }
            return -1;
        }

        protected void OnDisable()
        {
            m_FriendService.Unsubscribe(this);
            m_Requests.Clear();
        }
    }
}
