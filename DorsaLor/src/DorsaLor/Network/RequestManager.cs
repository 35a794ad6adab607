/*
 * Tracks the local player's matchmaking and planet-attack state, and sends client requests to the
 * server one at a time through a first-in, first-out list. The public request methods only append
 * a BaseRequest to m_AllRequests. Each call of UpdateRequests moves the head one step: it sends
 * the head, resends it while no reply has come, and, once ResponseRecieved has matched a reply by
 * id, runs the head's CheckResponce and drops it. Queue state lives in one QueueInfo object: the
 * transition methods in the service region write it and the Can/Is checks read it. Timestamps kept
 * per id and name, plus a guild search timestamp, give callers cooldown checks for repeated
 * actions.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Guild;
using DorsaLor.Info;
using DorsaLor.League;
using DorsaLor.Network.InApp;
using DorsaLor.Network.Redis;
using DorsaLor.Network.Request;
using DorsaLor.Network.Request.Achievement;
using DorsaLor.Network.Request.ArenaDungeon;
using DorsaLor.Network.Request.Base;
using DorsaLor.Network.Request.Chat;
using DorsaLor.Network.Request.Construction;
using DorsaLor.Network.Request.Guild;
using DorsaLor.Network.Request.Mail;
using DorsaLor.Network.Request.Planet;
using DorsaLor.Quests.Info;
using ScrollTask = DorsaLor.Quests.Info.ScrollTask;

namespace DorsaLor.Network
{
    /// <summary>
    /// Built with the owning game manager and the local character id. Both are used later: the
    /// character id by CheckForMyPlayer, and the manager for sending requests and for the arena and
    /// party lookups.
    /// </summary>
    public class RequestManager
    {
        /// <summary>
        /// Holds the single matchmaking record for the local player: queue kind, scene, start time
        /// and current state. No method here reassigns m_QueueInfo, so GetQueueInfo always hands
        /// out this same object.
        /// </summary>
        public class QueueInfo
        {
            /// <summary>
            /// Set only by PutInQueue and PutInPartyQueue, or restored by ApplyQueueInfo. It is
            /// null when no scene was passed, and GetQueueInfo(JSONClass) then leaves the scene key
            /// out.
            /// </summary>
            public string m_SceneName;
            /// <summary>
            /// Time.realtimeSinceStartup at the moment of queuing, so it can only be compared with
            /// readings taken in the same process run.
            /// </summary>
            public float m_QueueStartTime;
            /// <summary>
            /// Written by the m_State setter on every assignment, even when the new state equals
            /// the old one.
            /// </summary>
            public float m_LastStateChange;
            public QueueType m_QueueType;

            private QueueState _State;

            public QueueState m_State
            {
                get
                {
                    return _State;
                }
                // Every write refreshes m_LastStateChange to the current real time. That includes
                // a write of an unchanged value and the write made by ApplyQueueInfo.
                set
                {
                    _State = value;
                    m_LastStateChange = Time.realtimeSinceStartup;
                }
            }
        }

        /// <summary>
        /// Used to send requests, to reach the arena manager and the land lord object, and to read
        /// m_MyPlayer when building arena requests.
        /// </summary>
        public GameManager m_MyGameManager;

        private const float SearchGuildDelay = 2.0f;
        /// <summary>
        /// Real time of the last SearchForGuildStarted call. It is zero until then, so the first
        /// CanSearchForGuild check passes once more than 3 seconds of real time have run.
        /// </summary>
        private float m_LastGuildSearchTime;
        private const int REQUEST_CD = 5; // 5 seconds between similar requests
        /// <summary>
        /// Real time of the latest send or resend of the head request. One value is enough because
        /// only the head is ever in flight.
        /// </summary>
        private float m_LastSendRequestTime;

        /// <summary>
        /// Character id of the local player; CheckForMyPlayer compares each GamePlayer against it.
        /// </summary>
        public string m_LandLord;
        /// <summary>
        /// Real seconds UpdateRequests waits without a matching reply before sending the head
        /// request again.
        /// </summary>
        private const float RepeatRequestTime = 05.0f;
        /// <summary>
        /// Kept after the state returns to None, so IsArenaQueue reports the type of the last queue
        /// entered.
        /// </summary>
        public enum QueueType
        {
            Arena,
            Mine,
            Dungeon
        }

        /// <summary>
        /// None must stay the first value, because CanCancelQueue treats every value greater than
        /// None as cancellable.
        /// </summary>
        public enum QueueState
        {
            None,
            InQueue,
            InPartyQueue,
            OnArena,
            WaitingForPlanetToAttack,
            DecidingWhetherToAttack,
            AttackingPlanet
        }
        private QueueInfo m_QueueInfo = new QueueInfo();
        /// <summary>
        /// The outer key is the id and the inner key the name passed to RequestWasSent and
        /// CanSendRequest. The value is the server time of the last send, so each id and name pair
        /// has its own cooldown.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, long>> m_RequestCD = new Dictionary<string, Dictionary<string, long>>();

        private enum GuildStatus
        {
            None,
            Creating,
            Quiting,
            Joining,
            Deleting,
            Inviting,
            Approving,
            ChangeInfo
        }

        /// <summary>
        /// Pending requests in the order they were queued. Only index 0 is sent, matched against
        /// replies and removed; later entries wait, and new ones are appended at the end.
        /// </summary>
        private List<BaseRequest> m_AllRequests = new List<BaseRequest>();

        #region service functions

        public RequestManager(GameManager manager, string landLord)
        {
            m_MyGameManager = manager;
            m_LandLord = landLord;
        }

        /// <summary>
        /// True only when more than 3 seconds of real time have passed since the last guild search
        /// began. At exactly 3 seconds it is still false.
        /// </summary>
        public bool CanSearchForGuild()
        {
            return Time.realtimeSinceStartup - m_LastGuildSearchTime > 3f;
        }

        /// <summary>
        /// SearchGuildsByName calls this, so every search restarts the 3-second window that
        /// CanSearchForGuild checks.
        /// </summary>
        public void SearchForGuildStarted()
        {
            m_LastGuildSearchTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Creates the inner map the first time an id is seen. A later call for the same id and
        /// name overwrites the stored time and restarts that pair's cooldown.
        /// </summary>
        public void RequestWasSent(string id, string name)
        {
            if(!m_RequestCD.ContainsKey(id))
            {
                m_RequestCD.Add(id, new Dictionary<string, long>());
            }
            // Stored as server time, so CanSendRequest can subtract it from a later
            // ServerTime.GetServerTime reading.
            m_RequestCD[id][name] = ServerTime.GetServerTime();
        }

        /// <summary>
        /// Records nothing about the send itself; a caller that sends must then call
        /// RequestWasSent, or the pair never enters its cooldown.
        /// </summary>
        public bool CanSendRequest(string id, string name)
        {
            // A pure check still adds an empty inner map for an unseen id, so the outer dictionary
            // gains one entry per new id.
            if (!m_RequestCD.ContainsKey(id))
            {
                m_RequestCD.Add(id, new Dictionary<string, long>());
            }

            // A pair never recorded passes at once. Otherwise at least REQUEST_CD must have
            // elapsed: sent at 100, a check at 104 gives 4 and false, and a check at 105 gives 5
            // and true.
            if (m_RequestCD[id].ContainsKey(name) == false
                || ServerTime.GetServerTime() - m_RequestCD[id][name] >= REQUEST_CD)
                return true;

            return false;
        }

        /// <summary>
        /// Only a solo queue (InQueue) counts; a party queue or any later state gives false.
        /// </summary>
        public bool CanBeExcluded()
        {
            return m_QueueInfo.m_State == QueueState.InQueue;
        }

        /// <summary>
        /// A new queue entry is allowed only from None. A player who is queued, on an arena or in
        /// any planet-attack state must first be returned to None.
        /// </summary>
        public bool CanAddToQueue()
        {
            return m_QueueInfo.m_State == QueueState.None;
        }

        /// <summary>
        /// Asking for a planet target is allowed from None and again while deciding, so a new
        /// target can be requested instead of landing.
        /// </summary>
        public bool CanAskToAttack()
        {
            return m_QueueInfo.m_State == QueueState.None
                || m_QueueInfo.m_State == QueueState.DecidingWhetherToAttack;
        }

        public bool CanCancelQueue()
        {
            // Depends on the enum order: every state other than None is greater, so any queue,
            // arena or attack state can be cancelled.
            return m_QueueInfo.m_State > QueueState.None;
        }

        /// <summary>
        /// Static form of the check for a state held somewhere else. The instance overload applies
        /// the same two-state test to m_QueueInfo.
        /// </summary>
        public static bool IsInQueue(QueueState state)
        {
            return state == QueueState.InQueue || state == QueueState.InPartyQueue;
        }

        /// <summary>
        /// Returns the live object, not a copy, so a caller's writes change this manager's state.
        /// </summary>
        public QueueInfo GetQueueInfo()
        {
            return m_QueueInfo;
        }

        public bool IsInQueue()
        {
            return m_QueueInfo.m_State == QueueState.InQueue || m_QueueInfo.m_State == QueueState.InPartyQueue;
        }

        /// <summary>
        /// Writes the type and state as enum names under the "queue" key, the scene only when it is
        /// set, and the start time as a float. ApplyQueueInfo reads back the same keys.
        /// </summary>
        public void GetQueueInfo(JSONClass json)
        {
            json["queue"]["type"] = m_QueueInfo.m_QueueType.ToString();
            json["queue"]["state"] = m_QueueInfo.m_State.ToString();
            if (m_QueueInfo.m_SceneName != null)
            {
                json["queue"]["scene"] = m_QueueInfo.m_SceneName;
            }
            json["queue"]["time"].AsFloat = m_QueueInfo.m_QueueStartTime;
        }

        /// <summary>
        /// Restores state saved by GetQueueInfo(JSONClass). When "scene" is missing, the current
        /// scene name is kept rather than cleared. Setting m_State stamps m_LastStateChange with
        /// the current time, not a saved one.
        /// </summary>
        public void ApplyQueueInfo(JSONClass json)
        {
            json = json["queue"].AsObject;
            m_QueueInfo.m_QueueType = EnumHelper.ParseEnum<QueueType>(json["type"]);
            m_QueueInfo.m_State = EnumHelper.ParseEnum<QueueState>(json["state"]);
            if (json.ContainsKey("scene"))
            {
                m_QueueInfo.m_SceneName = json["scene"];
            }
            m_QueueInfo.m_QueueStartTime = json["time"].AsFloat;
        }

        /// <summary>
        /// Starts a solo queue: it overwrites the type, sets InQueue, replaces the scene (null when
        /// omitted) and stamps the start time. It changes local state only and queues no request.
        /// </summary>
        public void PutInQueue(QueueType type, string sceneName = null)
        {
            m_QueueInfo.m_QueueType = type;
            m_QueueInfo.m_State = QueueState.InQueue;
            m_QueueInfo.m_SceneName = sceneName;
            m_QueueInfo.m_QueueStartTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Same as PutInQueue but sets InPartyQueue, so IsInQueue is true while CanBeExcluded is
        /// false.
        /// </summary>
        public void PutInPartyQueue(QueueType type, string sceneName = null)
        {
            m_QueueInfo.m_QueueType = type;
            m_QueueInfo.m_State = QueueState.InPartyQueue;
            m_QueueInfo.m_SceneName = sceneName;
            m_QueueInfo.m_QueueStartTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Changes local state only. True moves to InPartyQueue and false drops to None; the type,
        /// scene and start time keep their values. The overload with a callback queues a server
        /// request instead and leaves the state alone.
        /// </summary>
        public void PartyJoinedArenaQueue(bool joined)
        {
            m_QueueInfo.m_State = joined ? QueueState.InPartyQueue : QueueState.None;
        }

        /// <summary>
        /// Like PlayerCanceledQueue, CreationFailed, PlayerWasExcluded and PlayerReturnedToPlanet,
        /// this only resets the state to None. The type, scene and start time stay as they were.
        /// </summary>
        public void PlayerReturnedFromAttack()
        {
            m_QueueInfo.m_State = QueueState.None;
        }

        /// <summary>
        /// While in this state CanAskToAttack is false, so no second target request is allowed
        /// until the state moves on or returns to None.
        /// </summary>
        public void WaitingForPlanetToAttack()
        {
            m_QueueInfo.m_State = QueueState.WaitingForPlanetToAttack;
        }
        
        public bool IsWaitingForPlanetToAttack()
        {
            return m_QueueInfo.m_State == QueueState.WaitingForPlanetToAttack;
        }

        /// <summary>
        /// Enters the decision phase and starts the arena manager's time calculation.
        /// GetDurationOfPlanetAttackMode then returns the selection time from CommonParameters.
        /// </summary>
        public void DecideIfYouWantToAttack()
        {
            m_QueueInfo.m_State = QueueState.DecidingWhetherToAttack;
            m_MyGameManager.m_ArenaManager.StartArenaTimeCalculation();
        }

        /// <summary>
        /// Returns the selection time while deciding, the attack duration while attacking, and 0 in
        /// every other state, including the queue and arena states.
        /// </summary>
        public int GetDurationOfPlanetAttackMode()
        {
            switch (m_QueueInfo.m_State)
            {
                case QueueState.DecidingWhetherToAttack:
                    return CommonParameters.GetPlanetAttackSelectionTime();
                case QueueState.AttackingPlanet:
                    return CommonParameters.GetPlanetAttackDuration();
            }
            return 0;
        }

        /// <summary>
        /// True once a target exists, both while deciding and while attacking;
        /// WaitingForPlanetToAttack still gives false.
        /// </summary>
        public bool WasTargetForAttackFound()
        {
            return m_QueueInfo.m_State == QueueState.DecidingWhetherToAttack
                || m_QueueInfo.m_State == QueueState.AttackingPlanet;
        }

        public bool CanLandOrCancel()
        {
            return m_QueueInfo.m_State == QueueState.DecidingWhetherToAttack;
        }

        public bool IsAttackingPlanet()
        {
            return m_QueueInfo.m_State == QueueState.AttackingPlanet;
        }

        /// <summary>
        /// Sets AttackingPlanet from whatever state is current, starts the arena manager's time
        /// calculation again as DecideIfYouWantToAttack does, and raises the GUI planet-attack
        /// start event.
        /// </summary>
        public void AttackPlanetStarted()
        {
            m_QueueInfo.m_State = QueueState.AttackingPlanet;
            m_MyGameManager.m_ArenaManager.StartArenaTimeCalculation();
            GUIEventManager.OnPlanetAttackStart();
        }

        /// <summary>
        /// Reads only the type, which survives a reset to None, so this can be true when no queue
        /// is active.
        /// </summary>
        public bool IsArenaQueue()
        {
            return m_QueueInfo.m_QueueType == QueueType.Arena;
        }

        public void PlayerCanceledQueue()
        {
            m_QueueInfo.m_State = QueueState.None;
        }

        /// <summary>
        /// Resets to None and sets the land lord's RanAway from server time. With server time 1000
        /// and a penalty duration of 300, RanAway becomes 1000 + 30 - 300 = 730. No request is
        /// queued here; DenyScene does that.
        /// </summary>
        public void PlayerDeniedScene()
        {
            m_QueueInfo.m_State = QueueState.None;
            m_MyGameManager.m_LandLord.RanAway = ServerTime.GetServerTime() + 30L - CommonParameters.GetArenaRanAwayPenaltyDuration();
        }

        public bool IsOnArena()
        {
            return m_QueueInfo.m_State == QueueState.OnArena;
        }

        /// <summary>
        /// The only method that sets OnArena, the state IsOnArena checks. CanAddToQueue stays false
        /// until a reset method returns the state to None.
        /// </summary>
        public void PlayerWentToScene()
        {
            m_QueueInfo.m_State = QueueState.OnArena;
        }

        public void CreationFailed()
        {
            m_QueueInfo.m_State = QueueState.None;
        }

        public void PlayerWasExcluded()
        {
            m_QueueInfo.m_State = QueueState.None;
        }

        public void PlayerReturnedToPlanet()
        {
            m_QueueInfo.m_State = QueueState.None;
        }

        public string GetQueueSceneName()
        {
            return m_QueueInfo.m_SceneName;
        }

        /// <summary>
        /// When the player's character id equals m_LandLord, that player becomes the game manager's
        /// m_MyPlayer. AskForArena and the party and custom-match requests read m_MyPlayer later.
        /// </summary>
        public void CheckForMyPlayer(GamePlayer player)
        {
            if (player.m_CharacterId == m_LandLord)
                m_MyGameManager.m_MyPlayer = player;
        }

        #endregion

        #region Talents

        /// <summary>
        /// Each request method from here on only appends a new request object to m_AllRequests,
        /// passing its arguments and callback to the constructor. Nothing reaches the server until
        /// UpdateRequests makes that request the head.
        /// </summary>
        public void UpgradeSrcollFinish(string charId, int talentIntId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new UpgradeScrollFinishRequest(charId, talentIntId, callback));
        }

        public void SpeedUpScroll(string charId, int talentIntId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new SpeedUpScrollRequest(charId, talentIntId, callback));
        }

        public void UpgradeScroll(string charId, int talentIntId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new UpgradeScrollRequest(charId, talentIntId, callback));
        }

        public void LearntScrollViewed(int talentId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new LearntScrollViewedRequest(talentId, callback));
        }

        public void ActivateScroll(string charId, int talentIntId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ActivateScrollRequest(charId, talentIntId, callback));
        }

        #endregion

        #region friends

        public void AddFriend(string playerId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new AddFriendRequest(playerId, callback));
        }

        /// <summary>
        /// The callback defaults to null; the request is queued the same way without one.
        /// </summary>
        public void SyncFBFriends(List<string> friends, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new SyncFBFriendsRequest(friends, callback));
        }

        public void GetFriendsInfo(List<string> friends, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetFriendsInfoRequest(friends, callback));
        }

        public void AcceptFriend(string playerId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new AcceptFriendRequest(playerId, callback));
        }

        public void RemoveFriend(string playerId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new RemoveFriendRequest(playerId, callback));
        }

        public void DeclineFriend(string playerId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new DeclineFriendRequest(playerId, callback));
        }

        public void UseLinkingCode(string code, BaseRequest.EventCallback callback=null)
        {
            m_AllRequests.Add(new UseLinkingCodeRequest(code, callback));
        }

        public void CreateLinkingCode(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new CreateLinkingCodeRequest(callback));
        }

        #endregion

        #region Daily Bonus

        public void CollectDailyReward(string charId, int day, float scale, DailyBonus.BonusType bType, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new CollectDailyRewardRequest(charId, day, scale, bType, callback));
        }

        #endregion

        #region Construction

        public void ConstructBuilding(string charId, BuildingType type, BuildingPosition pos, ushort instanceId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ConstructBuildingRequest(charId, type, pos, instanceId, callback));
        }

        public void MoveBuilding(BuildingBase building, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new MoveBuildingRequest(building, callback));
        }

        public void ConstructionFinished(ushort instanceId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ConstructionFinishedRequest(instanceId, callback));
        }

        public void UpgradeBuilding(string charId, ushort instanceId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new UpgradeRequest(charId, instanceId, callback));
        }

        public void RepairTrap(ushort instanceId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new RepairTrapRequest(instanceId, callback));
        }

        /// <summary>
        /// Queues the same RepairTrapRequest type that RepairTrap uses, with 0 in place of an
        /// instance id.
        /// </summary>
        public void RepairAllTraps(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new RepairTrapRequest(0, callback));
        }
        
        /// <summary>
        /// Passes the building object itself rather than an instance id.
        /// </summary>
        public void CollectResources(BuildingProduction mine, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new CollectResourcesRequest(mine, callback));
        }

        public void BoostBuilding(string charId, ushort instanceId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BoostRequest(charId, instanceId, callback));
        }

        public void RemoveObstacle(ushort instanceId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new RemoveObstacleRequest(instanceId, callback));
        }

        public void SpeedUpBuilding(ushort instanceId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new SpeedUpBuildingRequest(instanceId, callback));
        }

        #endregion

        #region Army slots

        public void RemoveMobFromSlot(string army, int buildingId, int slotIndex, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new RemoveMobRequest(army, buildingId, slotIndex, callback));
        }

        public void PutMobInSlot(string army, int buildingId, int slotIndex, MobType mobType, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new PutMobRequest(army, buildingId, slotIndex, mobType, callback));
        }
        
        #endregion

        #region Active Item
        public void PickUpItemRequest(int itemId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new PickUpItemRequest(itemId, callback));
        }
        public void ActivateItemRequest(int slot, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ActivateItemRequest(slot, callback));
        }

        /// <summary>
        /// Overload that also passes a key and a rotation byte to ActivateItemRequest.
        /// </summary>
        public void ActivateItemRequest(int slot, int key, byte rotation, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ActivateItemRequest(slot, key, rotation, callback));
        }
        #endregion

        #region Badges

        public void BuyBadgeRequest(int id, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BuyBadgeRequest(id, callback));
        }

        public void SwitchBadgeRequest(int id, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new SwitchBadgeRequest(id, callback));
        }
        #endregion 
        
        #region Skins

        public void BuySkinRequest(string charId, string skinName, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BuySkinRequest(charId, skinName, callback));
        }

        public void BuyPlanetSkinRequest(string charId, string skinName, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BuyPlanetSkinRequest(charId, skinName, callback));
        }

        public void SwitchPlanetSkinRequest(string skinName, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new SwitchPlanetSkinRequest(skinName, callback));
        }

        public void ChangeSkinRequest(string charId, string skinName, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ChangeSkinRequest(charId, skinName, callback));
        }

        #endregion

        #region Guild

        public void CreateGuild(string charId, string name, GuildApi.GuildType type, string description, GuildApi.GuildRequirements requirements, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new CreateGuildRequest(charId, name, type, description, requirements, callback));
        }
        public void BuyGuildExpRequest(string charId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BuyGuildExpRequest(charId, callback));
        }

        public void UpdateLastViewedGuildLevel(int level, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new UpdateLastViewedGuildLevelRequest(level, callback));
        }
        
        public void UpdateLastViewedGuildRank(CommonParameters.GuildsInfo.GuildRankInfo.Rank rank, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new UpdateLastViewedGuildRankRequest(rank, callback));
        }

        public void JoinGuild(string guild, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new JoinGuildRequest(guild, callback));
        }

        public void ChangeGuildInfo(League.League league, int division, GuildApi.GuildType type, string description, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ChangeGuildInfoRequest(league, division, type, description, callback));
        }

        public void InviteToGuild(string playerId, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new InviteToGuildRequest(playerId, callback));
        }

        #endregion

        #region Character

        public void CreateCharacter(HeroType type, string charId, bool buyInstantly, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new CreateCharRequest(type, charId, buyInstantly, callback));
        }

        public void DeleteCharacter(string charId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new DeleteCharRequest(charId, callback));
        }

        #endregion

        #region Scene info

        /// <summary>
        /// charId defaults to null. It is passed before the callback, matching the request
        /// constructor's argument order.
        /// </summary>
        public void GetSceneInfo(GetSceneInfoRequest.RequestType type, BaseRequest.EventCallback callback, string charId = null)
        {
            m_AllRequests.Add(new GetSceneInfoRequest(type, charId, callback));
        }

        /// <summary>
        /// Passes the chars array together with startIndex and count, so the request is given a
        /// window into that array rather than a single id.
        /// </summary>
        public void GetSceneInfo(GetSceneInfoRequest.RequestType type, BaseRequest.EventCallback callback, JSONArray chars, int startIndex, int count)
        {
            m_AllRequests.Add(new GetSceneInfoRequest(type, chars, startIndex, count, callback));
        }

        #endregion

        #region Guild invites

        public void ApproveGuildInvite(string guild, string inviterId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ApproveGuildInviteRequest(guild, inviterId, callback));
        }

        public void DeclineGuildInvite(string guild, string inviterId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new DeclineGuildInviteRequest(guild, inviterId, callback));
        }

        #endregion

        #region Mail confirmation

        /// <summary>
        /// Queued with a null callback, as are SendConfirmationMail, UpdatePlayerPartyInfo and
        /// GetPartyInfo, so the caller gets no notification for these calls.
        /// </summary>
        public void CheckMailQuestStatus(int questId)
        {
            m_AllRequests.Add(new CheckMailQuestRequest(questId, null));
        }

        public void SendConfirmationMail(int questId)
        {
            m_AllRequests.Add(new SendConfirmationMailRequest(questId, null));
        }

        #endregion

        #region Mails

        public void GetMails(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetMailsRequest(callback));
        }

        public void DeleteMail(string mailId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new DeleteMailRequest(mailId, callback));
        }

        public void ClaimMailReward(string mailId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ClaimMailRewardRequest(mailId, callback));
        }

        #endregion

        #region GuildInfo
        public void GetGuildInfo(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new GetGuildInfoRequest(callback));
        }
        #endregion

        #region league reward

        public void GetLeagueMembers(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetLeagueMembersRequest(callback));
        }

        #endregion

        #region UpdateLoginVersion
        public void UpdateLoginVersionRequest(string charId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new UpdateLoginVersionRequest(charId, callback));
        }
        #endregion

        #region Party

        public void UpdatePlayerPartyInfo(string charId)
        {
            m_AllRequests.Add(new UpdatePlayerPartyInfoRequest(charId, null));
        }

        public void InviteToParty(string charId, string playerId, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new InviteToPartyRequest(charId, playerId, callback));
        }
        
        /// <summary>
        /// Same as the other InviteToParty overload but also passes a party number to the request.
        /// </summary>
        public void InviteToParty(string charId, string playerId, int partyNamber, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new InviteToPartyRequest(charId, playerId, partyNamber, callback));
        }

        public void KickFromParty(string playerId, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new KickFromPartyRequest(playerId, callback));
        }


        public void SwitchPartyNumber(string playerId1, string playerId2, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new SwitchPartyNumberRequest(playerId1, playerId2, callback));
        }

        public void CreateCustomMatchRequest(string charId, string arenaName, Price price, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new CreateCustomMatchRequest(charId, arenaName, price, callback));
        }

        public void BecomeASpectator(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new BecomeASpectatorRequest(callback));
        }

        public void AddSpectator(string playerId, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new AddSpectatorRequest(playerId, callback));
        }

        public void CreateCustomMatchRequest(string charId, string arenaName, Price price, Price forWin, Price forLose, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new CreateCustomMatchRequest(charId, arenaName, price, forWin, forLose, callback));
        }

        public void TransferPlayer(string region, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new TransferRequest(region, callback));
        }


        public void ChangeCustomMatchInfoRequest(string charId, string arenaName, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new ChangeCustomMatchInfoRequest(charId, arenaName, callback));
        }

        public void JoinCustomMatchRequest(string charId, string partyId, int partyNumber, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new JoinCustomMatchRequest(charId, partyId, partyNumber, callback));
        }

        public void AcceptParty(string charId, string playerId, string partyId, PartyMember.PartyRole role, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new AcceptPartyInviteRequest(charId, playerId, partyId, role, callback));
        }

        public void LeaveParty(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new LeavePartyRequest(callback));
        }

        public void DeclinePartyRequest(string playerId, string partyId, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new DeclinePartyInviteRequest(playerId, partyId, callback));
        }
        
        public void GetPartyInfo()
        {
            m_AllRequests.Add(new GetPartyInfoRequest(null));
        }

        /// <summary>
        /// Unlike the one-argument overload, this queues a server request and does not change the
        /// local queue state.
        /// </summary>
        public void PartyJoinedArenaQueue(bool joined, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new JoinCancelPartyArenaQueueRequest(joined, callback));
        }

        #endregion

        #region attack

        public void LeaveGuild(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new LeaveGuildRequest(callback));
        }
        
        public void DeleteGuild(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new DeleteGuildRequest(callback));
        }
        
        public void KickPersonFromGuild(string charId, string name, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new KickPersonFromGuildRequest(charId, name, callback));
        }

        /// <summary>
        /// Queues the search and restarts the guild search timer, so CanSearchForGuild stays false
        /// for the next 3 seconds. It does not check CanSearchForGuild itself.
        /// </summary>
        public void SearchGuildsByName(string searchStr, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new SearchGuildsRequest(searchStr, callback));
            SearchForGuildStarted();
        }

        public void CheckInApps(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new CheckInAppsRequest(callback));
        }

        public void FulFillInApps(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new FulFillInAppsRequest(callback));
        }

        public void GetBattleHistory(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new GetLastBattlesRequest(callback));
        }

        public void GetBattleHistory(string historyId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetLastBattlesRequest(historyId, callback));
        }

        public void GetPlanetAttackHistory(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new GetLastPlanetAttacksRequest(callback));
        }

        public void RedeemCode(string code, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new RedeemCodeRequest(code, callback));
        }

        public void AskForDungeon(string dungeonName, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new AskForDungeonRequest(dungeonName, callback));
        }

        /// <summary>
        /// Reads the current character from m_MyGameManager.m_MyPlayer, so m_MyPlayer must already
        /// be set, for example by CheckForMyPlayer. A null m_MyPlayer makes the GetPlayerInfo call
        /// throw.
        /// </summary>
        private void AskForArenaWithParty(string selectArena, string partyId, JSONArray chars, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new AskForArenaPartyRequest(m_MyGameManager.m_MyPlayer.GetPlayerInfo().CurChar,
                selectArena, partyId, chars, callback));
        }

        /// <summary>
        /// Only the current character is passed; no arena name reaches this request.
        /// </summary>
        void AskForCustomMatch(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new AskForCustomMatchRequest(m_MyGameManager.m_MyPlayer.GetPlayerInfo().CurChar, callback));
        }

        public void UpdateStatForSkipTutorial(string arenaName, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new UpdateStatForSkipTutorialRequest(arenaName, callback));
        }

        /// <summary>
        /// Chooses one of three requests. Without a party it queues AskForArenaRequest for the
        /// current character. A Regular party sends the member ids and party id, and any other
        /// party type asks for a custom match. If a member has no instance id, it logs an error and
        /// queues nothing, so the callback never runs.
        /// </summary>
        public void AskForArena(string selectArena, BaseRequest.EventCallback callback)
        {
            var party = m_MyGameManager.m_LandLord.GetPartyInfo();
            
            // if has party, prepare party request
            if(party.HasParty())
            {
                bool hasErrors = false;
                var chars = new JSONArray();
                // Ids are written in member order, so chars[i] matches member i. The loop stops at
                // the first member without an instance id; the partial array is then discarded.
                for (int i = 0; i < party.GetMembers().Count; i++)
                {
                    var charId = party.GetMembers()[i];
                    chars[i] = charId.GetCharacterId();
                    if (!charId.HasInstanceId())
                    {
                        hasErrors = true;
                        break;
                    }
                }

                if (hasErrors)
                {
                    Debug.LogError("not all users has sent instance information");
                }
                else
                {
                    if (party.GetPartyType() == PartyInfo.PartyType.Regular)
                    {
                        AskForArenaWithParty(selectArena, party.GetPartyId(), chars, callback);
                    }
                    else
                    {
                        // selectArena is not used on this path.
                        AskForCustomMatch(callback);
                    }
                }
            }
            else
            {
                // if no party, prepare newbie request
                m_AllRequests.Add(new AskForArenaRequest(m_MyGameManager.m_MyPlayer.GetPlayerInfo().CurChar,
                    selectArena, callback));
            }
        }

        /// <summary>
        /// The state drops to None at once, before the server answers, so CanAddToQueue is true
        /// again immediately.
        /// </summary>
        public void CancelQueue(string charId, BaseRequest.EventCallback callback)
        {
            PlayerCanceledQueue();
            m_AllRequests.Add(new CancelSceneRequest(charId, callback));
        }

        /// <summary>
        /// Queues the server request only; PlayerDeniedScene handles the local state and the
        /// RanAway value.
        /// </summary>
        public void DenyScene(string charId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new DenySceneRequest(charId, callback));
        }

        public void LeaveScene(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new LeaveSceneRequest(callback));
        }

        public void LeavePlanetAttack(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new LeavePlanetAttackRequest(callback));
        }

        #endregion

        #region achievements

        public void RequestAchievementToComplete(int achId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new AchievementRequest(achId, callback));
        }

        public void RequestAchievementReward(int achId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ClaimRewardRequest(achId, callback));
        }

        #endregion

        #region quests

        public void RequestQuestToComplete(int questId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new QuestCompleteRequest(questId, callback));
        }

        public void RequestLeagueReward(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new LeagueRewardRequest(callback));
        }

        public void InstantUpLeague(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new InstantUpLeagueRequest(callback));
        }

        public void RequestQuestReward(int questId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new QuestRewardRequest(questId, callback));
        }

        #endregion

        #region ScrollQuests

        public void RequestSpeedUpScrollTask(int questId, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new ScrolTaskSpeedUpRequest(questId, callback));
        }
        
        public void ResetScrollTask(ScrollTask.ScrollTaskGroup group, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new ResetScrollTaskRequest(group, callback));
        }

        public void UpdateScrollTasks(string charId, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new UpdateScrollTasksRequest(charId, callback));
        }

        #endregion

        #region buildings

        public void BuyNextBuilder(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BuyNextBuilderRequest(callback));
        }

        #endregion

        #region Landscape

        public void ChangeLandscape(JSONArray newValues, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ChangeLandscapeRequest(newValues, callback));
        }

        #endregion

        #region buy

        public void BuyResources(string charId, PriceType type, int amount, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new BuyResourcesRequest(charId, type, amount, callback));
        }

        public void BuyEditorEnergy(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new BuyEditorEnergyRequest(callback));
        }

        public void BuyChest(string charId, int number, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BuyChestRequest(charId, number, callback));
        }

        public void BuySubscription(CommonParameters.SubsPeriod period, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BuySubscriptionRequest(period, callback));
        }

        public void BuyShield(string type, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new BuyShieldRequest(type, callback));
        }

        #endregion

        #region land
        
        /// <summary>
        /// Gate for LandAtPosition. Its true initial value lets one land request through. Later
        /// calls are ignored until AskForPlanetToAttack or AskForRevenge sets it back to true.
        /// </summary>
        private bool m_LandAtPosition = true;
        
        /// <summary>
        /// A dropped call queues nothing and never invokes its callback. For example, ask for a
        /// target, land, then land again: only the first land request is queued, until another ask
        /// opens the gate.
        /// </summary>
        public void LandAtPosition(int key, BaseRequest.EventCallback callback)
        {
            if (!m_LandAtPosition)
            {
                return;
            }

            m_LandAtPosition = false;
            m_AllRequests.Add(new LandRequest(key, callback));
        }

        /// <summary>
        /// Opens the landing gate before queueing, so one landing is allowed per target request.
        /// </summary>
        public void AskForPlanetToAttack(string charId, BaseRequest.EventCallback callback = null)
        {
            m_LandAtPosition = true;
            m_AllRequests.Add(new AskForPlanetAttackRequest(charId, callback));
        }

        /// <summary>
        /// Opens the landing gate the same way AskForPlanetToAttack does.
        /// </summary>
        public void AskForRevenge(string charId, string targetPlayerId, string historyId, BaseRequest.EventCallback callback = null)
        {
            m_LandAtPosition = true;
            m_AllRequests.Add(new AskForRevengeRequest(charId, targetPlayerId, historyId, callback));
        }

        /// <summary>
        /// Changes neither the landing gate nor the local queue state.
        /// </summary>
        public void CancelPlanetAttack(BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new CancelPlanetAttackRequest(callback));
        }

        #endregion

        #region Mats

        public void ChargeEnergy(string charId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ChargeEnergyRequest(charId, callback));
        }

        #endregion

        #region chat

        public void BanUser(string playerId, int duration, string reason, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new BanUserRequest(playerId, duration, reason, callback));
        }

        public void ReportUser(string reportedId, List<JSONClass> msgs, BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new ReportUserRequest(reportedId, msgs, callback));
        }

        public void GetUserBansHistory(string charId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new UserBansHistoryRequest(charId, callback));
        }

        #endregion

        #region Visit other planet

        public void AskForPlanetToVisit(string charId, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new VisitPlanetRequest(charId, callback));
        }

        #endregion

        #region Ratings
        
        public void GetTopPlayers(RedisApi.RatingType rating, int count, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetTopPlayersRequest(rating, count, callback));
        }

        public void GetPlayersAround(RedisApi.RatingType rating, int itemsAbove, int itemsBelow, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetRatingsRequest(rating, itemsAbove, itemsBelow, callback));
        }

        public void GetPlayersAround(string charId, RedisApi.RatingType rating, int itemsAbove, int itemsBelow, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetRatingsRequest(charId, rating, itemsAbove, itemsBelow, callback));
        }

        public void GetTopGuilds(int count, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetTopGuildsRequest(count, callback));
        }

        public void GetGuildsAround(int itemsAbove, int itemsBelow, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new GetGuildsAroundRequest(itemsAbove, itemsBelow, callback));
        }

        public void GetRandomGuilds(BaseRequest.EventCallback callback = null)
        {
            m_AllRequests.Add(new GetRandomGuildsRequest(callback));
        }

        #region WinRate
        
        public void RequestWinRateStatus(int status, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new WinRateStatusRequest(status, callback));
        }
        #endregion

        #endregion

        #region Miscellaneous

        public void AskToChangeName(string charId, string newName, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new ChangeNameRequest(charId, newName, callback));
        }

        /// <summary>
        /// All three purchase methods build an InAppRequest. They differ only in the extra code and
        /// group, or the bundle name, passed to its constructor.
        /// </summary>
        public void AskToBuyCrystals(string charId, string id, string receipt, string guid, InAppValidationApi.Store store, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new InAppRequest(charId, id, receipt, guid, store, callback));
        }

        public void AskToBuyPremiumCrystals(string charId, string id, string receipt, string guid, string code, string group, InAppValidationApi.Store store, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new InAppRequest(charId, id, receipt, guid, code, group, store, callback));
        }

        public void AskToBuyBundle(string charId, string id, string bundleName, string receipt, string guid, InAppValidationApi.Store store, BaseRequest.EventCallback callback)
        {
            m_AllRequests.Add(new InAppRequest(charId, id, bundleName, receipt, guid, store, callback));
        }

        #endregion

        #region global essentials change
        /// <summary>
        /// Sends the same deltas to every pending ResourcesBasedRequest, including the head even if
        /// it is already waiting for a reply. For example, with two such requests queued and
        /// deltaCrystals of -50, each one receives -50.
        /// </summary>
        public void ApplyResourcesChangeForAllRequests(int deltaMagic, int deltaCrystals, float deltaEnergy, int deltaR, int deltaCoins, ushort id, int deltaEditorEnergy)
        {
            foreach (var request in m_AllRequests)
            {
                // The as cast yields null for any other request type, and those requests are
                // skipped.
                var resourcesBasedRequest = request as ResourcesBasedRequest;
                if (resourcesBasedRequest != null)
                {
                    resourcesBasedRequest.ChangeResources(deltaMagic, deltaCrystals, deltaEnergy, deltaR, deltaCoins, id, deltaEditorEnergy);
                }
            }
        }
        #endregion

        /// <summary>
        /// Matches a reply against the head only, and only while the head is waiting. On a match it
        /// stores the reply and marks the head. Removal happens on the next UpdateRequests call.
        /// </summary>
        public void ResponseRecieved(JSONClass request)
        {
            if (m_AllRequests.Count > 0)
            {
                var targetRequest = m_AllRequests[0];
                var resp = request;
                // Both ids are compared as ints. A resend reuses the same m_Request, so a late
                // reply to either copy carries the same id and matches here. A second reply to an
                // already marked head fails the status test.
                if (targetRequest.m_Request["id"].AsInt == resp["id"].AsInt && targetRequest.m_Status == RequestStatus.WaitingForResponse)
                {
                    targetRequest.m_Status = RequestStatus.ResponseRecieved;
                    targetRequest.m_Responce = resp;
                }
                else
                {
                    // Replies meant for a request that is not at the head are logged and dropped;
                    // they are never stored.
                    Debug.LogError("Strange Response 2");
                }
            }
            else
            {
                // A reply that arrives while nothing is pending is only logged.
                Debug.LogError("Strange Response");
            }
        }

        /// <summary>
        /// Moves the head one step per call, so at most one request is in flight and requests reach
        /// the server in the order they were queued. An empty list makes the call do nothing.
        /// </summary>
        public void UpdateRequests()
        {
            if (m_AllRequests.Count > 0)
            {
                var currentRequest = m_AllRequests[0];

                switch (currentRequest.m_Status)
                {
                    case RequestStatus.New:
                        m_MyGameManager.SendRequestToServer(currentRequest.m_Request);
                        // Marked as waiting right after sending, so the next call either finds a
                        // matched reply or checks the resend timeout.
                        currentRequest.m_Status = RequestStatus.WaitingForResponse;
                        m_LastSendRequestTime = Time.realtimeSinceStartup;
                        break;
                    case RequestStatus.ResponseRecieved:
                        // CheckResponce receives this manager and may queue follow-up requests.
                        // These are appended at the end, and the head is removed only after
                        // CheckResponce returns.
                        currentRequest.CheckResponce(this);
                        m_AllRequests.Remove(currentRequest);
                        break;
                    case RequestStatus.WaitingForResponse:
                        float currentTime = Time.realtimeSinceStartup;
                        // Resends only when more than RepeatRequestTime has passed. Sent at 10.0:
                        // no resend at 15.0, because 5.0 is not more than 5, a resend at 15.1,
                        // then the next no sooner than 20.1. The status stays waiting, so this
                        // repeats until a reply matches.
                        if (currentTime - m_LastSendRequestTime > RepeatRequestTime)
                        {
                            m_LastSendRequestTime = currentTime;
                            Debug.LogWarning("Repeat request..." + currentRequest.m_Request.ToString());
                            m_MyGameManager.SendRequestToServer(currentRequest.m_Request);
                        }
                        break;
                }
            }
        }

    }
}
