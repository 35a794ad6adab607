/*
 * Kinds of chat events, from login and errors through roster, presence, messages, guild, party,
 * mail, bans and achievements. The 25 members take values 0 to 24 in declaration order, so adding
 * one anywhere but the end renumbers later members.
 */
namespace DorsaLor.Network.Chat.Events
{
    public enum EventType
    {
        OnLogin,
        OnAuthError,
        OnError,
        OnSubscribeError,
        OnRosterEnd,
        OnReceiveXml,
        OnSendXml,
        OnMessagePrivateChat,
        FriendOnUnavailable,
        FriendOnAvailable,
        OnMessageGroupChat,
        OnRosterItem,
        OnDisconnect,
        OnKickedFromGuild,
        OnJoinedGuild,
        OnNewMail,
        OnJoinedRoom,
        OnLeaveParty,
        OnBanned,
        OnCreateRoom,
        OnMeJoinedGuild,
        OnPresenceAvailable,
        OnPresenceUnavailable,
        OnAchievementGained,
        OnFriendSubscribe
    }
}
