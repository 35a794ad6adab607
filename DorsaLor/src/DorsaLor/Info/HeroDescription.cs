/*
 * Shared enums for play experience, update timing and talent learning progress, plus CallBacks, a
 * struct of delegates that hand out game services and start or stop coroutines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Network;

namespace DorsaLor.Info
{
    public enum PlayExperience
    {
        Newbie,
        Medium,
        Expert,
    }

    public enum UpdateType
    {
        Immediately,
        Periodically,
        AfterScene,
        Sync,
    }

    public enum LearningTalentState
    {
        Learning,
        Finished,
        Viewed,
    }

    /// <summary>
    /// A struct's fields default to null, so invoking any delegate here that was never assigned
    /// throws a NullReferenceException.
    /// </summary>
    public struct CallBacks
    {
        public Func<GameManager.GameType> GameType;
        public Func<string> LevelName;
        public Func<BuildingManager> BuildingManager;
        public Func<RequestManager> RequestManager;
        public Func<BuildingBase, bool> IsSameGameManager;
        public Func<GameManager> GameManager;
        public Func<SpectatorUser> User;
        public Action<System.Collections.IEnumerator> CoroutineStart;
        public Action<System.Collections.IEnumerator> CoroutineStop;
        public Func<FriendsInfo.IFriendsListener> FriendsListener;
        public Func<GamePlayer> CurrentGamePlayer;
        public Func<MobFairy> MobFairy;
        public Func<string, bool> IsPlayerMine;
    }
}
