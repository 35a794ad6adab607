/*
 * Guild operations: creating, fetching, editing and deleting guilds, sending, approving and
 * declining invites, join requests, removing members and DelegateGM. Results come back through a
 * MainServerLobby.EventCallBackHandlerJson callback that defaults to null on every method, so
 * callers that don't need the reply can leave it out.
 */
using UnityEngine;
using SimpleJSONExt;

using DorsaLor.Common;

namespace DorsaLor.Guild
{
    public interface IGuildApi
    {
        void InviteToGuild(JSONClass data, MainServerLobby.EventCallBackHandlerJson callBack = null);

        /// <summary>
        /// Takes an id and character name for the one being removed, then a separate player id and
        /// character name.
        /// </summary>
        void RemoveCharFromGuild(
            string guildId,
            string idForRemove,
            string charNameForRemove,
            string playerId,
            string charName,
            MainServerLobby.EventCallBackHandlerJson callback = null);

        void GetGuild(string guildId, bool full, MainServerLobby.EventCallBackHandlerJson callback = null);

        void ReqToJoinGuild(JSONClass data, MainServerLobby.EventCallBackHandlerJson callBack = null);

        void CreateGuild(JSONClass json, MainServerLobby.EventCallBackHandlerJson callBack = null);

        void DeleteGuild(string guildId, string playerId, MainServerLobby.EventCallBackHandlerJson callBack = null);

        void DelegateGM(
            string id,
            string idToDelegate,
            string playerId,
            MainServerLobby.EventCallBackHandlerJson callBack = null);

        void ApproveGuildInvite(
            string guildId,
            string inviterId,
            string playerId,
            MainServerLobby.EventCallBackHandlerJson callBack = null);

        void DeclineGuildInvite(
            JSONClass data,
            string playerId,
            MainServerLobby.EventCallBackHandlerJson callBack = null);

        /// <summary>
        /// The league is passed as a string while the division is an int.
        /// </summary>
        void ChangeGuildInfo(
            string guildId,
            string playerId,
            string league,
            int division,
            GuildApi.GuildType type,
            string description,
            MainServerLobby.EventCallBackHandlerJson callback = null);
    }
}
