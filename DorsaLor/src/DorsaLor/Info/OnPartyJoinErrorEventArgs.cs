/*
 * Carries the id of a party that could not be joined and the error type, for the join-error event
 * raised in PartyInfo.OnFailedToJoinParty.
 */
namespace DorsaLor.Info {
    public class OnPartyJoinErrorEventArgs : PartyEventArgs {
        public enum ErrorType {
            NO_PARTY,
        }

        public OnPartyJoinErrorEventArgs(string partyId, ErrorType errorType) {
            PartyId = partyId;
            Error = errorType;
        }

        public ErrorType Error { get; private set; }
        public string PartyId { get; private set; }
    }
}
