/*
 * Argument types for chat events. Each has a parameterless constructor and settable properties, so
 * the raiser fills it in with an object initializer. The types for login, roster end and
 * disconnect carry no data, so the event's type is the whole message.
 */
using System;
using UnityEngine;

namespace DorsaLor.Network.Chat.Events
{
    public class OnJoinedRoomArgs : EventArgs
    {
        public OnJoinedRoomArgs() { }
        /// <summary>
        /// The joined room, for handlers that need more than an id string.
        /// </summary>
        public ChatRoom Room { get; set; }
    }
    public class OnFriendSubscribeEventArgs : EventArgs
    {
        public OnFriendSubscribeEventArgs() { }

        public string PlayerId { get; set; }
    }

    public class OnJoinedEventArgs : EventArgs
    {
        public OnJoinedEventArgs() { }
        public string PlayerId { get; set; }
        /// <summary>
        /// Sits next to PlayerId, so a join event names both the player and a second identifier.
        /// </summary>
        public string Id { get; set; }
    }
    public class OnAchievementGainedEventArgs : EventArgs
    {
        public OnAchievementGainedEventArgs() { }
        public string PlayerId { get; set; }
        public string AchId { get; set; }
    }
    public class OnBannedEventArgs : EventArgs
    {
        public OnBannedEventArgs() { }
        public string Reason { get; set; }
        /// <summary>
        /// Lets a handler tell which chat category the ban applies to.
        /// </summary>
        public ChatRoom.ChatType ChatType { get; set; }
    }

    public class OnKickFromGuildArgs : EventArgs
    {
        public OnKickFromGuildArgs() { }

        public string PlayerId { get; set; }
    }

    public class OnLoginEventArgs : EventArgs
    {
        /// <summary>
        /// Empty by design: the login signal is carried entirely by the event type.
        /// </summary>
        public OnLoginEventArgs() { }
    }

    public class OnRosterEndEventArgs : EventArgs
    {
        public OnRosterEndEventArgs() { }
    }

    public class OnDisconnectArgs : EventArgs
    {
        public OnDisconnectArgs() { }
    }
}
