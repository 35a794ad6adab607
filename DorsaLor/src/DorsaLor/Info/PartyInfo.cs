/*
 * Keeps the local player's view of one party: id, creator, scene, type, custom match prices and
 * the member list, rebuilt from server JSON messages. Each On* handler takes one server message,
 * changes m_Members in place and raises GUIEventManager events so the interface can follow.
 * Several handlers also leave the player's matchmaking queue through ChechQueue. SetPartyInfo is
 * the shared merge path for full party snapshots, and it drops the whole party when the local
 * player is not among the members. State moves from None to Init (only an id known) to Complete
 * (members loaded), and DeleteParty sets it back to None.
 */
namespace DorsaLor.Info {
    using SimpleJSONExt;
    using DorsaLor.Network;
    using UnityEngine;
    using System.Collections.Generic;

    public class PartyInfo {
        /// <summary>
        /// Number of non-spectator entries at which IsFull reports true. Pending invitees added
        /// with the Player role count as well.
        /// </summary>
        public const int FULL_PARTY = 6;

        /// <summary>
        /// None means no party, Init means only a party id is known, and Complete means the member
        /// list has been loaded. HasParty reads this state.
        /// </summary>
        public enum PartyState {
            None,
            Init,
            Complete
        }

        public enum PartyType {
            Regular,
            CustomMatch
        }

        private PartyState m_State = PartyState.None;
        /// <summary>
        /// Supplies the local player id and name, the current character, the request and game
        /// managers, and the private info used by the handlers.
        /// </summary>
        private PlayerInfo m_PlayerInfo;


        private string m_Id;
        private string m_Name;
        private PartyType m_PartyType;

        /// <summary>
        /// Holds joined members and pending invitees alike. Handlers look up an existing entry by
        /// player id before adding a new one.
        /// </summary>
        private List<PartyMember> m_Members;
        private string m_Creator;
        private CustomMatchMeta m_CustomMatchMeta;

        /// <summary>
        /// Server reason meaning the party no longer exists. OnFailedToJoinParty and
        /// PartyInfoLoaded compare against it.
        /// </summary>
        public const string ERR_NO_PARTY = "no_party";

        /// <summary>
        /// A null payload leaves an empty list in state None. A payload with partyId only records
        /// the id and sets state Init. A payload with id and members is merged in full through
        /// SetPartyInfo before the state is set to Complete.
        /// </summary>
        public PartyInfo(PlayerInfo info, JSONClass data) {
            m_Members = new List<PartyMember>();
            m_PlayerInfo = info;
            if (data == null)
                return;
            if (data.ContainsKey("partyId")) {
                SetState(PartyState.Init);
                m_Id = data["partyId"];
            } else if (data.ContainsKey("id") && data.ContainsKey("members")) {
                m_Id = data["id"];
                SetPartyInfo(data);
                SetState(PartyState.Complete);
            }
        }

        /// <summary>
        /// Spectators take no slot: six players plus two spectators is full, but five players plus
        /// one spectator is not.
        /// </summary>
        public bool IsFull() {
            return m_Members.FindAll(mem => !mem.IsSpectator()).Count == FULL_PARTY;
        }

        public string GetArenaName() {
            return m_Name;
        }

        public CustomMatchMeta GetCustomMatchMeta() {
            return m_CustomMatchMeta;
        }

        public int GetPartyMembersCount() {
            return m_Members != null ? m_Members.Count : 0;
        }

        public string GetPartyId() {
            return m_Id;
        }

        public string GetCreator() {
            return m_Creator;
        }

        /// <summary>
        /// Only a Complete party counts. DeleteParty does not reset m_PartyType, so the HasParty
        /// check is what excludes a deleted custom match.
        /// </summary>
        public bool IsInCustomMatch() {
            return HasParty() && GetPartyType() == PartyType.CustomMatch;
        }

        public PartyType GetPartyType() {
            return m_PartyType;
        }

        public List<PartyMember> GetMembers() {
            return m_Members;
        }

        /// <summary>
        /// Linear search by the local player id. Returns null when the player has no entry, for
        /// example after DeleteParty has cleared the list.
        /// </summary>
        public PartyMember GetMe() {
            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), m_PlayerInfo.PlayerId)) {
                    return m_Members[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Falls back to RoomType.None when the local player has no entry.
        /// </summary>
        public Room.RoomType GetMyPartyMemberRoomType() {
            PartyMember partyMe = GetMe();
            return partyMe != null ? partyMe.GetRoomType() : Room.RoomType.None;
        }

        public PartyMember GetMember(string id) {
            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), id)) {
                    return m_Members[i];
                }
            }
            return null;
        }

        /// <summary>
        /// With complete true (the default), only state Complete counts. With false, Init counts as
        /// well.
        /// </summary>
        public bool HasParty(bool complete = true) {
            return complete ? m_State == PartyState.Complete : m_State != PartyState.None;
        }

        private void SetState(PartyState state) {
            m_State = state;
        }

        /// <summary>
        /// Only issues the request. Nothing here changes until a reply is handled.
        /// </summary>
        public void UpdateInformation() {
            m_PlayerInfo.RequestManager.GetPartyInfo();
        }

        /// <summary>
        /// Local data is cleared first, then any queue is cancelled, then the interface is told.
        /// DeleteParty keeps m_Id, so the leave event still carries the old party id.
        /// </summary>
        public void OnLeaveParty() {
            DeleteParty();
            ChechQueue();
            GUIEventManager.OnPartyLeave(new OnLeavePartyArgs(
                    m_PlayerInfo.PlayerId,
                    m_PlayerInfo.m_PlayerName,
                    m_Id));
        }

        /// <summary>
        /// Bound as the decline callback of the invite event raised in OnInvitedToParty.
        /// </summary>
        private void DeclineInvite(string playerId, string partyId) {
            m_PlayerInfo.RequestManager.DeclinePartyRequest(playerId, partyId);
        }

        /// <summary>
        /// Bound as the accept callback of the invite event. The role comes from the invite
        /// message.
        /// </summary>
        private void AcceptInvite(string playerId, string partyId, PartyMember.PartyRole role) {
            m_PlayerInfo.RequestManager.AcceptParty(m_PlayerInfo.CurChar, playerId, partyId, role);
        }

        /// <summary>
        /// Merges the snapshot returned on acceptance, announces the local player as joined, then
        /// leaves any matchmaking queue.
        /// </summary>
        public void OnAcceptInvite(JSONClass json) {
            SetPartyInfo(json);
            GUIEventManager.OnPartyJoin(new OnPartyJoinedEventArgs(
                    m_PlayerInfo.PlayerId,
                    m_PlayerInfo.m_PlayerName));
            ChechQueue();
        }

        /// <summary>
        /// Same steps as OnAcceptInvite, applied to the reply for joining a custom match.
        /// </summary>
        public void OnJoinCustomMatch(JSONClass json) {
            SetPartyInfo(json);
            GUIEventManager.OnPartyJoin(new OnPartyJoinedEventArgs(
                    m_PlayerInfo.PlayerId,
                    m_PlayerInfo.m_PlayerName));
            ChechQueue();
        }

        /// <summary>
        /// Acts only when value.partyId is present and the reason equals ERR_NO_PARTY. Any other
        /// reason is ignored without an event.
        /// </summary>
        public void OnFailedToJoinParty(JSONClass json) {
            if (json.ContainsKey("value") && json["value"].AsObject != null && json["value"].AsObject.ContainsKey("partyId")) {
                string partyId = json["value"]["partyId"].Value;

                string reason = json["reason"].Value;
                if (reason == ERR_NO_PARTY) {
                    GUIEventManager.OnPartyJoinError(new OnPartyJoinErrorEventArgs(partyId,
                        OnPartyJoinErrorEventArgs.ErrorType.NO_PARTY));
                }
            }
        }

        /// <summary>
        /// Cancels matchmaking for the current character only if queued. The callback given to
        /// CancelQueue raises the arena-cancel event.
        /// </summary>
        private void ChechQueue() {
            if (m_PlayerInfo.RequestManager.IsInQueue()) {
                m_PlayerInfo.RequestManager.CancelQueue(m_PlayerInfo.CurChar, request => { GUIEventManager.OnArenaCancel(); });
            }
        }

        /// <summary>
        /// Scalar fields change only when their key is present, so a partial message keeps the
        /// earlier id, creator, scene, type and custom match data. Members are matched by id and
        /// either updated in place or created. Invitees are added only if no entry exists. If the
        /// local player is absent from members, the whole party is dropped. Otherwise the chat
        /// party id is stored, the state becomes Complete and join events fire for the newly
        /// created members.
        /// </summary>
        public void SetPartyInfo(JSONClass data) {
            if (data.ContainsKey("id")) {
                m_Id = data["id"];
            }
            if (data.ContainsKey("creator")) {
                m_Creator = data["creator"];
            }
            if (data.ContainsKey("scene")) {
                m_Name = data["scene"];
            }
            if (data.ContainsKey("type")) {
                m_PartyType = EnumHelper.ParseEnum<PartyType>(data["type"]);
            }

            if (m_Members == null) {
                m_Members = new List<PartyMember>();
            }
            if (data.ContainsKey("cmMeta")) {
                m_CustomMatchMeta = new CustomMatchMeta(data["cmMeta"].AsObject);
            }

            bool isMe = false;
            JSONArray members = data["members"].AsArray;
            JSONArray invites = data["invites"].AsArray;
            // Collects only members created in this call, so known members do not get a second
            // join event. The local player is put in front: if A, me and B all arrive new, the
            // events go me, A, B.
            var joinedMembers = new List<PartyMember>();
            for (int i = 0; i < members.Count; ++i) {
                PartyMember member = null;
                for (int j = 0; j < m_Members.Count; ++j) {
                    if (string.Equals(m_Members[j].GetPlayerId(), members[i]["id"])) {
                        member = m_Members[j];
                        break;
                    }
                }

                if (member != null) {
                    member.UpdateInfo(members[i].AsObject);
                } else {
                    member = new PartyMember(members[i].AsObject);
                    m_Members.Add(member);

                    if (string.Equals(member.GetPlayerId(), m_PlayerInfo.PlayerId)) {
                        joinedMembers.Insert(0, member);
                    } else {
                        joinedMembers.Add(member);
                    }
                }

                // isMe is set for the local player whether its entry was new or updated.
                if (string.Equals(member.GetPlayerId(), m_PlayerInfo.PlayerId)) {
                    isMe = true;
                }
            }

            if (invites != null) {
                for (int i = 0; i < invites.Count; ++i) {
                    PartyMember member = null;
                    for (int j = 0; j < m_Members.Count; ++j) {
                        if (string.Equals(m_Members[j].GetPlayerId(), invites[i]["id"])) {
                            member = m_Members[j];
                            break;
                        }
                    }
                    // Entries already present, whether joined or invited, are left untouched. New
                    // invitees get the Player role when none is given.
                    if (member == null) {
                        JSONClass invData = invites[i].AsObject;
                        PartyMember.PartyRole role = invData.ContainsKey("role") ? EnumHelper.ParseEnum<PartyMember.PartyRole>(invData["role"]) : PartyMember.PartyRole.Player;
                        member = new PartyMember(invData["id"], invData["name"], invData["partyNumber"].AsInt, role);
                        m_Members.Add(member);
                    }
                }
            }

            // Absence from the members array means the local player is no longer in this party, so
            // local data is dropped.
            if (!isMe) {
                DeleteParty();
            } else {
                // Stores the party id under chat.party in the private info. DeleteParty removes
                // that node again.
                m_PlayerInfo.GetPrivateInfo()["chat"]["party"]["partyId"] = m_Id;
                SetState(PartyState.Complete);
                for (int i = 0; i < joinedMembers.Count; ++i) {
                    GUIEventManager.OnPartyJoin(new OnPartyJoinedEventArgs(
                            joinedMembers[i].GetPlayerId(),
                            joinedMembers[i].GetPlayerName()));

                    // When the creator is newly seen as a spectator and is already in a queue
                    // state, the game manager starts the spectator game.
                    if (string.Equals(joinedMembers[i].GetPlayerId(), GetCreator()) && joinedMembers[i].IsSpectator()) {
                        if (joinedMembers[i].GetQueueState() == RequestManager.QueueState.InPartyQueue ||
                            joinedMembers[i].GetQueueState() == RequestManager.QueueState.InQueue) {
                            m_PlayerInfo.GameManager.OnSpecatorGameStarted();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the leaver by id. The whole party is then dropped if the leaver was the local
        /// player, if one entry remains, or if the creator of a custom match left. Example: in a
        /// party of me and A, A leaving leaves one entry, so the party is deleted and two leave
        /// events fire, mine first and then A's.
        /// </summary>
        public void OnPlayerLeftParty(JSONClass json) {
            string playerId = json["id"];
            string partyId = json["partyId"];
            // Stays empty if the leaver had no entry. The leave event is raised anyway.
            string playerName = string.Empty;
            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), playerId)) {
                    playerName = m_Members[i].GetPlayerName();
                    m_Members.RemoveAt(i);
                    break;
                }
            }
            if (string.Equals(playerId, m_PlayerInfo.PlayerId) ||
                m_Members.Count == 1 ||
            (GetPartyType() == PartyType.CustomMatch && string.Equals(playerId, GetCreator()))) {
                DeleteParty();
                if (!string.Equals(playerId, m_PlayerInfo.PlayerId)) {
                    GUIEventManager.OnPartyLeave(new OnLeavePartyArgs(m_PlayerInfo.PlayerId,
                            m_PlayerInfo.m_PlayerName,
                            partyId));
                }
            }

            // Queue cancellation runs whether or not the party was dropped.
            ChechQueue();

            GUIEventManager.OnPartyLeave(new OnLeavePartyArgs(playerId, playerName, partyId));
        }

        /// <summary>
        /// There are two cases. If the invite targets the local player, the interface gets accept
        /// and decline callbacks bound to the inviter and the party. Otherwise another player was
        /// invited into this party, and an entry is added for them with a join event, unless one
        /// already exists.
        /// </summary>
        public void OnInvitedToParty(JSONClass json) {
            string playerId = json["id"];
            string name = json["name"];
            if (string.Equals(playerId, m_PlayerInfo.PlayerId)) {
                string partyId = json["partyId"];
                string inviterPlayerId = json["inviterId"];
                string invitorName = json["inviterName"];
                PartyMember.PartyRole role = json.ContainsKey("role") ? EnumHelper.ParseEnum<PartyMember.PartyRole>(json["role"]) : PartyMember.PartyRole.Player;

                GUIEventManager.OnPartyInvite(new OnPartyInvitedEventArgs(
                        inviterPlayerId,
                        invitorName,
                        partyId, () => AcceptInvite(inviterPlayerId, partyId, role),
                        () => DeclineInvite(inviterPlayerId, partyId)));
            } else {
                bool exists = false;
                for (int i = 0; i < m_Members.Count; ++i) {
                    if (string.Equals(m_Members[i].GetPlayerId(), playerId)) {
                        exists = true;
                        break;
                    }
                }

                if (!exists) {
                    var partyNumber = json["partyNumber"].AsInt;
                    PartyMember.PartyRole role = json.ContainsKey("role") ? EnumHelper.ParseEnum<PartyMember.PartyRole>(json["role"]) : PartyMember.PartyRole.Player;
                    var invitedMember = new PartyMember(playerId, name, partyNumber, role);
                    m_Members.Add(invitedMember);
                    GUIEventManager.OnPartyJoin(new OnPartyJoinedEventArgs(
                            invitedMember.GetPlayerId(),
                            invitedMember.GetPlayerName()));
                }
            }
        }

        /// <summary>
        /// Swaps the party numbers of two members found by id: numbers 2 and 5 become 5 and 2. If
        /// either member is missing, nothing changes and an error is logged. Because of the
        /// else-if, equal ids leave memberTwo null, so no swap happens.
        /// </summary>
        public void OnSwitchPartyNumber(JSONClass json) {
            string memberOneId = json["player_id1"];
            string memberTwoId = json["player_id2"];

            PartyMember memberOne = null;
            PartyMember memberTwo = null;

            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), memberOneId)) {
                    memberOne = m_Members[i];
                } else if (string.Equals(m_Members[i].GetPlayerId(), memberTwoId)) {
                    memberTwo = m_Members[i];
                }
            }

            if (memberOne != null && memberTwo != null) {
                int tmp = memberOne.GetPartyNumber();
                memberOne.SetPartyNumber(memberTwo.GetPartyNumber());
                memberTwo.SetPartyNumber(tmp);

                GUIEventManager.OnPartyNumberSwitch(memberOne, memberTwo);
            } else {
                Debug.LogError("OnSwitchPartyNumber: null member " + memberOne + ", " + memberTwo);
            }
        }

        /// <summary>
        /// Resets every member's queue state locally and raises one update event per member. No
        /// request is sent.
        /// </summary>
        public void CancelQueueForAll() {
            for (int i = 0; i < m_Members.Count; ++i) {
                m_Members[i].CancelQueueState();
                GUIEventManager.OnUpdateCharPartyInfo(new OnUpdatePartyMemberInfoArgs(m_Members[i]));
            }
        }

        /// <summary>
        /// Follows OnPlayerLeftParty without the custom match creator rule. Here the kicked
        /// player's leave event is raised before the queue check instead of after it.
        /// </summary>
        public void OnPlayerWasKicked(JSONClass json) {
            string playerId = json["id"];
            string partyId = json["partyId"];
            string playerName = string.Empty;
            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), playerId)) {
                    playerName = m_Members[i].GetPlayerName();
                    m_Members.RemoveAt(i);
                    break;
                }
            }
            if (string.Equals(playerId, m_PlayerInfo.PlayerId) || m_Members.Count == 1) {
                DeleteParty();
                if (!string.Equals(playerId, m_PlayerInfo.PlayerId)) {
                    GUIEventManager.OnPartyLeave(new OnLeavePartyArgs(m_PlayerInfo.PlayerId,
                            m_PlayerInfo.m_PlayerName,
                            partyId));
                }
            }
            GUIEventManager.OnPartyLeave(new OnLeavePartyArgs(playerId, playerName, partyId));
            ChechQueue();
        }

        public void OnPlayerJoinedCustomMatch(JSONClass json) {
            AddPlayer(json);
        }

        public void OnPlayerAcceptedInvite(JSONClass json) {
            AddPlayer(json);
        }

        /// <summary>
        /// Shared by the custom-match join and invite-accept messages. An existing entry, such as a
        /// pending invitee, is updated from the message; otherwise a new member is parsed. A join
        /// event fires in both cases, and then any queue is cancelled.
        /// </summary>
        private void AddPlayer(JSONClass data) {
            string id = data["id"];
            PartyMember member = null;
            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), id)) {
                    member = m_Members[i];
                    member.UpdateInfo(data);
                    break;
                }
            }
            if (member == null) {
                member = new PartyMember(data);
                m_Members.Add(member);
            }
            GUIEventManager.OnPartyJoin(new OnPartyJoinedEventArgs(
                    member.GetPlayerId(),
                    member.GetPlayerName()));
            ChechQueue();
        }

        /// <summary>
        /// Removes the decliner. If one entry remains, the party is dropped and a leave event is
        /// raised for the local player. No event is raised for the decliner.
        /// </summary>
        public void OnPlayerDeclinedInvite(JSONClass json) {
            string playerId = json["id"];
            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), playerId)) {
                    m_Members.RemoveAt(i);
                    break;
                }
            }
            if (m_Members.Count == 1) {
                DeleteParty();
                string partyId = json["partyId"];
                GUIEventManager.OnPartyLeave(new OnLeavePartyArgs(
                        m_PlayerInfo.PlayerId,
                        m_PlayerInfo.m_PlayerName,
                        partyId));
            }
        }

        /// <summary>
        /// Changes only the local entry. Nothing is sent and no event is raised.
        /// </summary>
        public void OnBecomeSpectator() {
            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), m_PlayerInfo.PlayerId)) {
                    m_Members[i].BecomeSpectator();
                    break;
                }
            }
        }

        /// <summary>
        /// Handles the reply to an invite sent by the local player. If the server created a party
        /// for it, that snapshot is merged first, so the invitee is added to the new party. The
        /// invitee is then added unless already present. No interface event is raised here.
        /// </summary>
        public void OnPlayerInvite(JSONClass json) {
            if (json != null) {
                bool created = json["created"].AsBool;
                if (created) {
                    SetPartyInfo(json["party"].AsObject);
                }
                string playerId = json["id"];
                string name = json["name"];
                int partyNumber = json["partyNumber"].AsInt;
                bool exists = false;
                for (int i = 0; i < m_Members.Count; ++i) {
                    if (string.Equals(m_Members[i].GetPlayerId(), playerId)) {
                        exists = true;
                        break;
                    }
                }

                if (!exists) {
                    PartyMember.PartyRole role = json.ContainsKey("role") ? EnumHelper.ParseEnum<PartyMember.PartyRole>(json["role"]) : PartyMember.PartyRole.Player;
                    m_Members.Add(new PartyMember(playerId, name, partyNumber, role));
                }
            } else {
                Debug.LogError("OnPlayerInvite: json in null");
            }
        }

        /// <summary>
        /// The local player must be among the snapshot's members, or SetPartyInfo drops the party
        /// again.
        /// </summary>
        public void OnCreateCustomMatch(JSONClass json) {
            if (json != null) {
                SetPartyInfo(json);
            } else {
                Debug.LogError("OnCreateCustomMatch: json in null");
            }
        }

        /// <summary>
        /// The queue state is read before UpdateInfo so that a change can be detected. A change on
        /// a creator who is a spectator raises the spectator-game event. The update event fires
        /// only if the member was found.
        /// </summary>
        public void OnPlayerStatusChanged(JSONClass data) {
            PartyMember member = null;
            string playerId = data["id"];
            for (int i = 0; i < m_Members.Count; ++i) {
                if (string.Equals(m_Members[i].GetPlayerId(), playerId)) {
                    member = m_Members[i];
                    var state = member.GetQueueState();
                    member.UpdateInfo(data);
                    if (state != member.GetQueueState() && string.Equals(member.GetPlayerId(), GetCreator()) &&
                        member.IsSpectator()) {
                        GUIEventManager.OnSpecatorGameStarted();
                    }
                    break;
                }
            }
            if (member != null) {
                GUIEventManager.OnUpdateCharPartyInfo(new OnUpdatePartyMemberInfoArgs(member));
            }
        }

        /// <summary>
        /// Only the scene name is taken from the info object.
        /// </summary>
        public void OnChangeCustomMatchInfo(JSONClass value) {
            JSONClass info = value["info"].AsObject;
            if (info.ContainsKey("scene")) {
                m_Name = info["scene"];
            }
        }

        /// <summary>
        /// A status of ok merges value as a snapshot. Any other status logs the reason, and only
        /// ERR_NO_PARTY drops the local party; other errors leave the current state untouched.
        /// </summary>
        public void PartyInfoLoaded(JSONClass json) {
            if (json != null) {
                bool returnToParty = false;
                if (json.ContainsKey("status") && ((string)json["status"]).Equals("ok")) {
                    SetPartyInfo(json["value"].AsObject);
                } else {
                    string reason = json["reason"];
                    Debug.LogError("error during loading party info: " + reason);
                    switch (reason)
                    {
                        case ERR_NO_PARTY:
                            returnToParty = true;
                            break;
                    }
                }
                if (returnToParty) {
                    DeleteParty();
                }
            } else {
                Debug.LogError("PartyInfoLoaded: json in null");
            }
        }

        /// <summary>
        /// Creator status is checked before the list is cleared, because GetMe needs the list. The
        /// method removes the chat party node, empties the members and sets state None, but keeps
        /// m_Id, m_Creator, m_Name, the type and the custom match data. The game manager is told
        /// only when the local player was the creator, and it receives the old id and type.
        /// </summary>
        public void DeleteParty() {
            PartyMember me = GetMe();
            bool wasCreator = false;
            if (me != null && string.Equals(m_Creator, me.GetPlayerId())) {
                wasCreator = true;
            }
            JSONClass privInfo = m_PlayerInfo.GetPrivateInfo();
            if (privInfo != null && privInfo.ContainsKey("chat") && privInfo["chat"].AsObject.ContainsKey("party")) {
                privInfo["chat"].Remove("party");
            }
            m_Members.Clear();
            SetState(PartyState.None);
            if (wasCreator) {
                m_PlayerInfo.GameManager.OnPartyDeleted(m_Id, m_PartyType);
            }
        }
    }
}
