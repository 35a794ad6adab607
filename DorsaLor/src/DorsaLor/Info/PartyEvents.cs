/*
 * Payload classes for party events, all deriving from the empty `PartyEventArgs` so that one
 * handler type can receive any of them. Each carries the ids and names of the players involved.
 * Leave events also carry the party id. Invites carry the party id plus accept and decline
 * callbacks for the receiver to run, and member updates carry a `PartyMember`.
 */
using UnityEngine.Events;

namespace DorsaLor.Info
{
    public class PartyEventArgs
    {
    }

    public class OnPartyJoinedEventArgs : PartyEventArgs
    {
        public OnPartyJoinedEventArgs(string id, string name)
        {
            PlayerId = id;
            PlayerName = name;
        }

        public string PlayerId { get; private set; }
        public string PlayerName { get; private set; }
    }

    public class OnDeclineInviteArgs : PartyEventArgs
    {
        public OnDeclineInviteArgs(string id, string name, DeclineReason reason)
        {
            PlayerId = id;
            PlayerName = name;
            Reason = reason;
        }

        /// <summary>
        /// Decline events raised without a reason report `DeclineReason.None`.
        /// </summary>
        public OnDeclineInviteArgs(string id, string name)
        {
            PlayerId = id;
            PlayerName = name;
            Reason = DeclineReason.None;
        }

        public string PlayerId { get; set; }
        public string PlayerName { get; set; }
        public DeclineReason Reason { get; set; }
    }

    public class OnLeavePartyArgs : PartyEventArgs
    {
        public OnLeavePartyArgs(string id, string name, string partyId)
        {
            PlayerId = id;
            PartyId = partyId;
            PlayerName = name;
        }

        public string PlayerId { get; set; }
        public string PartyId { get; set; }
        public string PlayerName { get; set; }
    }

    public class OnOfflinePartyArgs : PartyEventArgs
    {
        public OnOfflinePartyArgs(string id)
        {
            PlayerId = id;
        }

        public string PlayerId { get; set; }
    }

    public class OnPartyInvitedEventArgs : PartyEventArgs
    {
        /// <summary>
        /// The receiver answers the invite by calling either Accept or Decline, which were supplied
        /// by whoever raised the event.
        /// </summary>
        public OnPartyInvitedEventArgs(string playerId, string name, string partyId, UnityAction accept,
            UnityAction decline)
        {
            PlayerId = playerId;
            PlayerName = name;
            PartyId = partyId;
            Accept = accept;
            Decline = decline;
        }

        public UnityAction Accept { get; private set; }
        public UnityAction Decline { get; private set; }
        public string PlayerId { get; private set; }
        public string PlayerName { get; private set; }
        public string PartyId { get; private set; }
    }

    public class OnUpdatePartyMemberInfoArgs : PartyEventArgs
    {
        public OnUpdatePartyMemberInfoArgs(PartyMember member)
        {
            Member = member;
        }

        public PartyMember Member { get; private set; }
    }
}
