/*
 * A single lazily made instance holds the state that lies between the requests this class sends
 * and the callbacks its clients receive. Requests go out through the game manager's
 * RequestManager. m_Waiting holds slots with an invite out, m_Shown the player id each slot was
 * last shown with, and m_ShownSize and m_ShownSpectators the counts last reported. InvitePlayer
 * and the decline listener tell clients about waits and refusals at once. Accepted members,
 * departures, disbands and size changes reach the clients only when Handle compares the live party
 * against these maps, so Handle has to keep being called.
 */
using System.Collections.Generic;
using DorsaLor.Info;
using DorsaLor.Network;
using DorsaLor.Network.Chat;
using UnityEngine;

namespace FENNOVO
{
    /// <summary>
    /// Assembles the player's team for the arena or a custom match over the party the server
    /// keeps: invites into slots, spectators, the queue, and invites posted to the chat. Handle
    /// (every frame) compares the party with what the clients were last told and tells them the
    /// changes. A slot is a team (party number) and a place in it, in the party's member order.
    /// </summary>
    public class AssembleTeamService : IAssembleTeamService
    {
        /// <summary>
        /// Created on first access, and only then registered for party-reject events, so the
        /// decline listener is added once, together with the instance.
        /// </summary>
        private static AssembleTeamService m_Instance;

        private readonly List<IAssembleTeamClient> m_Clients = new List<IAssembleTeamClient>();
        /// <summary>
        /// Maps a slot to the player id the clients were last told of; a slot missing here is one
        /// the clients see as empty.
        /// </summary>
        private readonly Dictionary<AssembleTeamSlot, string> m_Shown = new Dictionary<AssembleTeamSlot, string>();
        /// <summary>
        /// Maps a slot to the id of the player invited into it. Nothing stops the same player from
        /// being waited for under two slots if invited twice.
        /// </summary>
        private readonly Dictionary<AssembleTeamSlot, string> m_Waiting = new Dictionary<AssembleTeamSlot, string>();
        /// <summary>
        /// Realtime of the last chat invite per room. Its keys are also the rooms Leave sends
        /// cancellations to, and nothing here removes them.
        /// </summary>
        private readonly Dictionary<ChatRoom.ChatType, float> m_LastChatInvite = new Dictionary<ChatRoom.ChatType, float>();
        /// <summary>
        /// Counts last passed to the clients. SetSizes reports only changes, and both start at 0.
        /// </summary>
        private int m_ShownSize;
        private int m_ShownSpectators;
        /// <summary>
        /// Whether the last Handle saw a party, so the disband work runs once when the party goes
        /// away rather than on every call without a party.
        /// </summary>
        private bool m_HadParty;

        public static AssembleTeamService Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new AssembleTeamService();
                    GUIEventManager.AddPartyRejectListener(m_Instance.OnInviteDeclined);
                }
                return m_Instance;
            }
        }

        private static GameManager GetGameManager()
        {
            return GameManager.GetGameManager();
        }

        /// <summary>
        /// These helpers pass null along the chain when the game manager, landlord or party is
        /// missing, so each caller needs a single null check.
        /// </summary>
        private static PlayerInfo GetLandLord()
        {
            GameManager gm = GetGameManager();
            return gm == null ? null : gm.m_LandLord;
        }

        private static PartyInfo GetParty()
        {
            PlayerInfo landLord = GetLandLord();
            return landLord == null ? null : landLord.GetPartyInfo();
        }

        private static bool HasParty()
        {
            PartyInfo party = GetParty();
            return party != null && party.HasParty();
        }

        public void Subscribe(IAssembleTeamClient client)
        {
            if (!m_Clients.Contains(client))
            {
                m_Clients.Add(client);
            }
        }

        public void Unsubscribe(IAssembleTeamClient client)
        {
            m_Clients.Remove(client);
        }

        /// <summary>
        /// Player slots are in the player's own team, enemy slots in the other one.
        /// </summary>
        private static int GetPartyNumber(AssemblingTeam team)
        {
            // Without a party, or when the player is not found in it, the player's team is the
            // default player team.
            int mine = GUICanvasPreArena.DEFAULT_PLAYER_TEAM;
            PartyInfo party = GetParty();
            if (party != null && party.HasParty() && party.GetMe() != null)
            {
                mine = party.GetMe().GetPartyNumber();
            }
            if (team == AssemblingTeam.Player)
            {
                return mine;
            }
            // The enemy team is whichever default the player's team is not. For example, mine
            // equal to DEFAULT_ENEMY_TEAM gives DEFAULT_PLAYER_TEAM, and any other party number
            // also maps the enemy to DEFAULT_PLAYER_TEAM.
            return mine == GUICanvasPreArena.DEFAULT_PLAYER_TEAM ? GUICanvasPreArena.DEFAULT_ENEMY_TEAM : GUICanvasPreArena.DEFAULT_PLAYER_TEAM;
        }

        public void InvitePlayer(AssembleTeamSlot slot, string playerId)
        {
            PlayerInfo landLord = GetLandLord();
            if (landLord == null)
            {
                return;
            }
            // The game manager is non-null here because the landlord was reached through it.
            GetGameManager().m_RequestManager.InviteToParty(landLord.CurChar, playerId, GetPartyNumber(slot.m_Team));
            // The slot is marked as waiting before any server answer, and a second invite into the
            // same slot replaces the first id.
            m_Waiting[slot] = playerId;
            for (int i = 0; i < m_Clients.Count; i++)
            {
                m_Clients[i].OnMemberWait(slot, playerId);
            }
        }

        private void OnInviteDeclined(OnDeclineInviteArgs args)
        {
            // Iterates over a copy because entries are removed inside the loop; every slot waiting
            // for the declining player is cleared, not just the first.
            foreach (KeyValuePair<AssembleTeamSlot, string> pair in new List<KeyValuePair<AssembleTeamSlot, string>>(m_Waiting))
            {
                if (string.Equals(pair.Value, args.PlayerId))
                {
                    m_Waiting.Remove(pair.Key);
                    ClearSlot(pair.Key);
                }
            }
        }

        public void InviteSpectrator(string playerId)
        {
            if (GetGameManager() != null)
            {
                // Spectator invites are not tracked in m_Waiting; a new spectator reaches the
                // clients only as a changed count from Handle.
                GetGameManager().m_RequestManager.AddSpectator(playerId);
            }
        }

        public void SendInviteToChat(ChatRoom.ChatType channel)
        {
            PlayerInfo landLord = GetLandLord();
            PartyInfo party = GetParty();
            if (landLord == null || party == null || !CanSendInviteToChat(channel))
            {
                return;
            }
            Chat.GetInstance().SendCustomMatchMessage(landLord, party.GetArenaName(), channel);
            // Stamped only after a send, so a refused call does not restart the cooldown.
            m_LastChatInvite[channel] = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Once in GUICanvasPreArena.TIMEOUT_BETWEEN_CHAT_MESSAGES_SEC a room; the guild room only
        /// for a guild member.
        /// </summary>
        public bool CanSendInviteToChat(ChatRoom.ChatType channel)
        {
            PlayerInfo landLord = GetLandLord();
            if (landLord == null || !Chat.GetInstance().IsLogin() || Chat.GetInstance().GetRoom(channel) == null)
            {
                return false;
            }
            if (channel == ChatRoom.ChatType.Guild && landLord.Guild == null)
            {
                return false;
            }
            float last;
            // A room never used is allowed at once. For example, with a 30-second timeout, a last
            // invite at 100 s and the clock now at 120 s, 20 < 30 refuses the send.
            return !m_LastChatInvite.TryGetValue(channel, out last)
                || Time.realtimeSinceStartup - last >= GUICanvasPreArena.TIMEOUT_BETWEEN_CHAT_MESSAGES_SEC;
        }

        public InstanceErrors CreateCustomMatch(string arena, Price forEnter)
        {
            InstanceErrors err = CheckCustomMatch(forEnter);
            if (err == InstanceErrors.NoError)
            {
                // The landlord and game manager are non-null here, since CheckCustomMatch returns
                // NoLandlord when there is no landlord.
                GetGameManager().m_RequestManager.CreateCustomMatchRequest(GetLandLord().CurChar, arena, forEnter);
            }
            return err;
        }

        public InstanceErrors CreateCustomMatch(string arena, Price forEnter, Price forWin, Price forLose)
        {
            InstanceErrors err = CheckCustomMatch(forEnter);
            if (err == InstanceErrors.NoError)
            {
                // Only the entry fee was checked; the win and lose prices are passed on as given.
                GetGameManager().m_RequestManager.CreateCustomMatchRequest(GetLandLord().CurChar, arena, forEnter, forWin, forLose);
            }
            return err;
        }

        /// <summary>
        /// The creator must be able to pay the entry fee; the server takes it.
        /// </summary>
        private static InstanceErrors CheckCustomMatch(Price forEnter)
        {
            PlayerInfo landLord = GetLandLord();
            if (landLord == null)
            {
                return InstanceErrors.NoLandlord;
            }
            return landLord.IsResourcesEnoughWithError(forEnter);
        }

        /// <summary>
        /// The leader leaving a custom match cancels its invites in the rooms they went to.
        /// </summary>
        public void Leave()
        {
            if (GetGameManager() != null && HasParty())
            {
                PartyInfo party = GetParty();
                // Only the party's creator, inside a custom match, sends cancellations, one for
                // each room key in m_LastChatInvite.
                if (party.IsInCustomMatch() && string.Equals(GetLandLord().PlayerId, party.GetCreator()))
                {
                    foreach (ChatRoom.ChatType channel in m_LastChatInvite.Keys)
                    {
                        Chat.GetInstance().SendCustomMatchCanceledMessage(party.GetPartyId(), channel);
                    }
                }
                // Leaving the party follows for every player with a party, creator or not.
                GetGameManager().m_RequestManager.LeaveParty();
            }
        }

        public bool IsPlayerSpectrator()
        {
            PartyInfo party = GetParty();
            return party != null && party.HasParty() && party.GetMe() != null && party.GetMe().IsSpectator();
        }

        /// <summary>
        /// Joins the queue through the arena portal, which queues the party when there is one.
        /// </summary>
        public void JoinQueue(string arenaName)
        {
            GameManager gm = GetGameManager();
            if (gm == null || gm.m_BuildingManager == null || gm.m_BuildingManager.m_ArenaPortal == null)
            {
                return;
            }
            // The portal asks only while the queue is free, and for a party only once every member
            // has sent its instance: the clients hear of a queue only when a request goes out.
            bool asks = gm.m_RequestManager.CanAddToQueue()
                && (!HasParty() || GetParty().GetMembers().TrueForAll(m => m.HasInstanceId()));
            // The portal is asked even when asks is false, because asks decides only whether
            // clients hear of a queue. It is worked out before this call, so it reflects the state
            // before the portal acts.
            gm.m_BuildingManager.m_ArenaPortal.AskForArena(arenaName);
            if (!asks)
            {
                return;
            }
            for (int i = 0; i < m_Clients.Count; i++)
            {
                m_Clients[i].OnEnterQueue();
            }
        }

        public void LeaveQueue()
        {
            GameManager gm = GetGameManager();
            if (gm == null || gm.m_BuildingManager == null || gm.m_BuildingManager.m_ArenaPortal == null)
            {
                return;
            }
            gm.m_BuildingManager.m_ArenaPortal.CancelArena();
            if (HasParty())
            {
                // Every member's queue is cancelled as well as the portal's own; no client
                // callback is made here.
                GetParty().CancelQueueForAll();
            }
        }

        /// <summary>
        /// A party member tells the party whether they are ready to queue.
        /// </summary>
        public void SetPlayerQueryState(bool state)
        {
            GameManager gm = GetGameManager();
            if (gm == null || !HasParty())
            {
                return;
            }
            gm.m_RequestManager.PartyJoinedArenaQueue(state);
            gm.m_RequestManager.PartyJoinedArenaQueue(state, null);
        }

        /// <summary>
        /// Players in the party (spectators not counted), 1 without a party.
        /// </summary>
        public int CountMembers()
        {
            if (!HasParty())
            {
                // For example, two players and one spectator give 2.
                return 1;
            }
            return GetParty().GetMembers().FindAll(m => m.IsPlayer()).Count;
        }

        public bool isPartyFull()
        {
            return HasParty() && GetParty().IsFull();
        }

        public void Handle()
        {
            PartyInfo party = GetParty();
            bool hasParty = party != null && party.HasParty();
            if (!hasParty)
            {
                // On the change from party to none, this clears every shown slot, drops pending
                // invites, tells clients of the disband and resets the counts to 1 player and 0
                // spectators.
                if (m_HadParty)
                {
                    m_HadParty = false;
                    // Keys are copied because ClearSlot removes them from m_Shown.
                    foreach (AssembleTeamSlot slot in new List<AssembleTeamSlot>(m_Shown.Keys))
                    {
                        ClearSlot(slot);
                    }
                    m_Waiting.Clear();
                    for (int i = 0; i < m_Clients.Count; i++)
                    {
                        m_Clients[i].OnPartyDisbanded();
                    }
                    SetSizes(1, 0);
                }
                return;
            }
            m_HadParty = true;

            Dictionary<AssembleTeamSlot, PartyMember> now = new Dictionary<AssembleTeamSlot, PartyMember>();
            int playerTeam = GetPartyNumber(AssemblingTeam.Player);
            // places holds one counter per team, indexed by the team's enum value, giving each
            // member the next place in its team. For example, members mine, other, mine, spectator
            // give Player 0, Enemy 0, Player 1 and one spectator.
            int[] places = new int[2];
            int spectators = 0;
            List<PartyMember> members = party.GetMembers();
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].IsSpectator())
                {
                    spectators++;
                    continue;
                }
                // Any party number other than the player's counts as the enemy team.
                AssemblingTeam team = members[i].GetPartyNumber() == playerTeam ? AssemblingTeam.Player : AssemblingTeam.Enemy;
                now[new AssembleTeamSlot(team, places[(int)team]++)] = members[i];
            }

            foreach (AssembleTeamSlot slot in new List<AssembleTeamSlot>(m_Shown.Keys))
            {
                // A shown slot that is no longer filled is cleared unless an invite into it is
                // still out, so a waiting mark lasts until an accept or a decline.
                if (!now.ContainsKey(slot) && !m_Waiting.ContainsKey(slot))
                {
                    ClearSlot(slot);
                }
            }
            foreach (KeyValuePair<AssembleTeamSlot, PartyMember> pair in now)
            {
                PartyMember member = pair.Value;
                string shown;
                // Skips slots whose shown player is unchanged and not awaited, so clients are
                // called only for changes.
                if (m_Shown.TryGetValue(pair.Key, out shown) && string.Equals(shown, member.GetPlayerId()) && !m_Waiting.ContainsKey(pair.Key))
                {
                    continue;
                }
                // An invitee is waited for until it accepts, with the instance it plays from, under
                // the slot it was invited into, which its place in the member order need not be.
                if (m_Waiting.ContainsValue(member.GetPlayerId()) && !member.HasInstanceId())
                {
                    // Such a member is left out of m_Shown for now and is looked at again on the
                    // next call.
                    continue;
                }
                foreach (KeyValuePair<AssembleTeamSlot, string> wait in new List<KeyValuePair<AssembleTeamSlot, string>>(m_Waiting))
                {
                    // Once the invitee counts, waits for it under any other slot are dropped and
                    // cleared. For example, invited into Player slot 2 but placed at Player 1,
                    // slot 2 is cleared and slot 1 is shown.
                    if (string.Equals(wait.Value, member.GetPlayerId()) && !wait.Key.Equals(pair.Key))
                    {
                        m_Waiting.Remove(wait.Key);
                        ClearSlot(wait.Key);
                    }
                }
                // The slot's own wait ends here, even when it was held for a different player than
                // the one now in it.
                m_Waiting.Remove(pair.Key);
                m_Shown[pair.Key] = member.GetPlayerId();
                // Guild name and id are null for a member without a guild, and the in-queue flag
                // comes from the member's queue state.
                TeamMemberData data = new TeamMemberData(member.GetHeroType(), member.GetPlayerName(),
                    member.HasGuild() ? member.GetGuildInfo().GetName() : null,
                    member.HasGuild() ? member.GetGuildInfo().GetId() : null,
                    member.GetActiveSkin(), member.IsOnline(), RequestManager.IsInQueue(member.GetQueueState()), member.GetBadgeInfo().BadgeId);
                for (int i = 0; i < m_Clients.Count; i++)
                {
                    m_Clients[i].OnMemberAccepted(pair.Key, member.GetPlayerId(), data);
                }
            }
            // The size counts players of both teams and excludes spectators.
            SetSizes(places[(int)AssemblingTeam.Player] + places[(int)AssemblingTeam.Enemy], spectators);
        }

        private void ClearSlot(AssembleTeamSlot slot)
        {
            m_Shown.Remove(slot);
            for (int i = 0; i < m_Clients.Count; i++)
            {
                // Clients are told even when the slot was never in m_Shown, as when a declined
                // invite clears a slot that only waited.
                m_Clients[i].OnClearMemberSlot(slot);
            }
        }

        private void SetSizes(int size, int spectators)
        {
            // Each count is compared on its own, so a change in one does not resend the other.
            if (size != m_ShownSize)
            {
                m_ShownSize = size;
                for (int i = 0; i < m_Clients.Count; i++)
                {
                    m_Clients[i].OnPartyChangeSize(size);
                }
            }
            if (spectators != m_ShownSpectators)
            {
                m_ShownSpectators = spectators;
                for (int i = 0; i < m_Clients.Count; i++)
                {
                    m_Clients[i].OnSpectratorCountChange(spectators);
                }
            }
        }
    }
}
