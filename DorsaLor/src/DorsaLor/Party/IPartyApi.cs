/*
 * Declares party creation and deletion calls, each with an optional JSON callback defaulting to
 * null.
 */
namespace DorsaLor.Party
{

    public interface IPartyApi
    {
        void CreateParty(string playerId, MainServerLobby.EventCallBackHandlerJson callBack = null);

        void DeleteParty(string playerId, string partyId, MainServerLobby.EventCallBackHandlerJson callBack = null);
    }
}
