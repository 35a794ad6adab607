/*
 * Small UI and social contracts: init notification, updating gated by readiness checks, life bars,
 * player selection, pre-arena character slots, JSON parsing, localisation, buffer clearing and
 * tutorial skipping. The DorsaLor part adds an avatar cache and a friend service, which uses a
 * Subscribe and Unsubscribe pattern with IFriendServiceClient.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using SimpleJSONExt;

using RenleRa;

namespace FENNOVO
{
    public interface IInitNotifier
    {
        /// <summary>
        /// Listeners can be added through the event itself or through AddInitListener.
        /// </summary>
        event UnityAction OnInitClbck;

        void AddInitListener(UnityAction ev);
    }

    public interface IUpdateble
    {
        bool isInitialized();

        bool isUpdateAllowed();

        void UpdateObject(float time);
    }

    /// <summary>
    /// A life bar is also an IUpdateble and an IBufferable, so it is updated through UpdateObject
    /// and cleared through ClearForBuffer.
    /// </summary>
    public interface ILifeBar : IUpdateble, IBufferable
    {
        void Hide(bool hide);

        void GiveData(BaseObject obj);
    }

    public interface IPlayerInfo
    {
        string PlayerID { get; }

        UnityAction<string> OnSelect { get; set; }        
    }

    public interface IPreArenaCharacterSlot
    {
        bool IsAccepted();

        bool IsPlayerTeam();

        string GetPlayerId();

        void SetConfirmWait(string playerId);

        void SetAcceptedWait(DorsaLor.Info.PartyMember member);
        
        void SetCanInvite();

        void SetAcceptedFull(DorsaLor.Info.PartyMember member, bool inQueue);

        void SetPlayer(DorsaLor.Info.PlayerInfo playerInfo, HeroType heroType, Room.RoomType rType, List<DorsaLor.Info.ScrollTalent> talents, string activeSkin, bool inQueue);

        /// <summary>
        /// Unlike SetPlayer, this takes each field as its own argument, with spells as a JSONArray.
        /// </summary>
        void SetAcceptedExplicit(string playerId, string playerName, HeroType heroType, Room.RoomType rType, JSONArray spells, string activeSkin, bool online, bool inQueue, int badge);
    }

    public interface IParseJson
    {
        void ParseJson(JSONClass json);

        /// <summary>
        /// The overloads accept either a JSON object or a JSON array.
        /// </summary>
        void ParseJson(JSONArray array);
    }

    public interface ILocalizable
    {
        void Localize();
    }

    public interface IBufferable
    {
        void ClearForBuffer();
    }

    public interface ITutorialSkippable
    {
        void SkipTutorial(bool skip);
    }
}

namespace DorsaLor
{
    public interface IAvatarCache
    {
        /// <summary>
        /// The callback receives a string together with the Texture2D.
        /// </summary>
        void RequestAvatar(string userId, string url, Action<string, UnityEngine.Texture2D> callback);

        void Handle();

        void PurgeNotExisting(IEnumerable<string> actualFriendIds);
    }

    public interface IFriendService
    {
        void RequestFriendList();

        void AcceptFriend(string userId);

        void DeclineFriend(string userId);

        void InviteFriend(string userId);

        void Subscribe(IFriendServiceClient client);

        void Unsubscribe(IFriendServiceClient client);
    }

    public interface IFriendServiceClient
    {
        void OnFriendAdded(FriendData friend);

        void OnFriendRemoved(FriendData friend);

        void OnFriendChanged(FriendData friend);

        void OnFriendRequested(FriendData friend);

        void OnFriendRequestChanged(FriendData friend);

        void OnFriendRequestRemoved(FriendData friend);
    }

    public interface ISocialNetworkCallback
    {
        void OnFriendLoaded(SocialNetwork socialNetwork, SocialNetworkFriend friend);
    }
}
