/*
 * Chat client contract: Configure takes user, password and JSON metadata and, like AddSubscriber
 * and Clear, returns the chat so setup calls chain, with Connect, Reconnect, Close and a per-step
 * FixedUpdate taking a delta. Rooms, friends and friend requests, ban state and special messages
 * for custom matches, chat bans and achievements are all reached through this one interface, with
 * ChatState reporting the current phase.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.Network.Chat.Events;
using PlayerPrivileges = DorsaLor.Info.PlayerPrivileges;

namespace DorsaLor.Network.Chat
{
    public interface IChat
    {
        BanInfo GetBanInfo();
        bool IsBaned();
        void Baned(JSONClass banInfo);
        void ReAddEvent(Event ev);

        IChat Configure(string user, string pas, JSONClass metaData);
        IChat AddSubscriber(ChatEvents subscriber);

        bool IsConfigured();
        void ChangeChat(string language);
        void FixedUpdate(float delta);
        void SwitchToPrerelease();

        ChatState GetState();
        bool IsLogin();
        IChat Clear();
        bool IsClosed();
        void Connect();
        void Reconnect();
        Dictionary<string, ChatRoom> GetChats();

        /// <summary>
        /// One of three SendMessage overloads: this one sends to a room with the sender's id, name,
        /// badge and privilege status; the next adds guild id, name and type; the friendId overload
        /// addresses a friend instead of a room.
        /// </summary>
        void SendMessage(ChatRoom chat, string playerId, string charName, int badge, PlayerPrivileges.Status status,
            string message);

        void SendMessage(ChatRoom chat,
            string playerId, string charName, int badge, PlayerPrivileges.Status status,
            string guildId, string guildName, GuildApi.GuildType guildType, string message);

        void SendCustomMatchCanceledMessage(string partyId, ChatRoom.ChatType type);
        /// <summary>
        /// Uses the Global chat type unless another ChatType is passed.
        /// </summary>
        void SendCustomMatchMessage(PlayerInfo info, string arenaName, ChatRoom.ChatType type = ChatRoom.ChatType.Global);
        void SendChatBanMessage(string playerId, string reason, int duraton, string name);

        void AddFriend(string playerId);
        void RemoveFriend(string playerId);

        void AcceptFriendSubscribe(string playerId);
        void DeclineFriendSubscribe(string playerId);

        void SyncFriends(List<FriendInfo> friends);

        List<ChatFriend> GetFriends();

        void SendMessage(string friendId, string playerId, string charName, int badge, PlayerPrivileges.Status status,
            string message);

        void JoinGuildRoom(string name);
        void JoinGlobalRoom(string name);
        ChatRoom GetRoom(ChatRoom.ChatType type);
        void Close(bool force);
        void SendAchievementGainedMessage(int achId);
    }

    /// <summary>
    /// None is first and so is the default; Closed and ForceClosed are separate values, so a check
    /// for Closed alone does not match ForceClosed.
    /// </summary>
    public enum ChatState
    {
        None,
        Auth,
        Logining,
        Logined,
        Closed,
        Configured,
        ForceClosed
    }
}
