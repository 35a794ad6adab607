/*
 * Serves as the hub of a networked game scene. Awake registers the one static instance and the
 * parent transforms. InitManagers, which runs once, builds the building, physics, request, message
 * and instantiation managers. The first ServerInformation reply then sets the local character,
 * loads the player profiles and ends with SendClientReady. MessageWasReceived accepts an incoming
 * command only when its argument count and runtime types match, and dispatches it to
 * RequestManager, ServerMessagesManager, ArenaManager or the trigger code. Objects are tracked by
 * ushort instance ids, and spell balls and areas are matched across the network by creation time
 * and caster id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.Network;
using DorsaLor.Network.InApp;
using FENNOVO;

/// <summary>
/// Root of a game scene and hub of the player's actions. It holds the scene's managers, keeps every networked
/// object by instance id, carries RequestManager's JSON requests to the game server over its own
/// net view and hands the server's replies and pushed messages back. SceneLoader creates it from the
/// GameManager prefab; GameManagerHex, GameManagerDungeon and GameManagerBattleRoyale change the
/// building manager and a few mode rules.
/// </summary>
public class GameManager : UnnyNetView, FriendsInfo.IFriendsListener
{
    /// <summary>
    /// The Is... helpers below compare these values directly, so a new mode counts only in the
    /// helpers that list it. IsOnMyPlanet, for example, groups Planet, PlanetWalking and
    /// PlanetAttackTest.
    /// </summary>
    public enum GameType
    {
        GameWorld,
        Planet,
        PlanetWalking,
        PlanetAttack,
        PlanetAttackView,
        PlanetAttackTest,
        PlanetAttackReplay,
        PlanetVisit,
        PlanetTutorialDefence,
        ArenaInProgress,
        Hostile,
        Dungeon,
        Replay
    }

    /// <summary>
    /// Chosen per scene through m_WeatherType, which defaults to None.
    /// </summary>
    public enum WeatherType
    {
        None,
        Rain,
        SnowFall,
        SnowStorm
    }

    /// <summary>
    /// Command ids of the GameManager's own net view (its net id comes with AuthorizationComplete).
    /// They go out as bytes, so the order is the wire value; ArenaManager sends ClientArenaMessage
    /// as 1 and ServerWinner as 9 by number. ClientRequest carries one request JSONClass,
    /// ServerResponse its reply ({id, status, error, reconnect}), ServerMessage one pushed message
    /// ({type, id, …}); ServerInformation answers ClientRequestServerInformation with
    /// {charId, player, players}.
    /// </summary>
    public enum UnnyMessages
    {
        ClientRequest,
        ClientArenaMessage,
        ServerResponse,
        ServerMessage,
        ClientRequestServerInformation,
        ServerInformation,
        ClientReady,
        ServerPlayersList,
        ServerArenaMessage,
        ServerWinner,
        ServerEmotion,
        ServerRemoveBallTrigger,
        ServerRemoveAreaTrigger,
        /// <summary>
        /// The client sends this with no arguments from RequestToActivateImmune.
        /// </summary>
        ClientActivateImmune,
        ServerAddPlagueCells,
        ServerShips,
        /// <summary>
        /// Carries seven values: position, mob tag byte, mob type byte, a byte, two ushorts and a
        /// skin string, where an empty string stands for no skin.
        /// </summary>
        ServerInstantiateMob,
        /// <summary>
        /// Carries five values: position, three ushorts and a byte, which go unchanged to
        /// NetworkInstantiate.InstantiateSpellObjectFromServer.
        /// </summary>
        ServerInstantiateSpellObject,
        /// <summary>
        /// Count equals the number of commands listed before it, 18, because the values start at 0
        /// and rise by one.
        /// </summary>
        Count
    }

    public delegate void EventArenaStarted();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at the object being
    /// destroyed, so a newer GameManager that has already awoken keeps its place when an older one
    /// goes away.
    /// </summary>
    private static GameManager m_Instance;
    /// <summary>
    /// How far a player sees: effects and spell messages beyond it are not shown or sent.
    /// </summary>
    private const float c_VisualRadius = 30f;

    /// <summary>
    /// Static, so it outlives the scene along with the DontDestroyOnLoad light that InitCamera
    /// makes; while it is non-null, InitCamera makes no second light.
    /// </summary>
    public static GameObject m_LightSource;
    /// <summary>
    /// Static, so every GameManager shares one matrix; it starts as the identity.
    /// </summary>
    public static Matrix4x4 m_ProjMatrix = Matrix4x4.identity;

    /// <summary>
    /// This is the mode of a prefab that sets no other. Change it through SetGameType so that
    /// GUIEventManager hears of the change.
    /// </summary>
    public GameType m_GameType = GameType.Planet;
    public WeatherType m_WeatherType = WeatherType.None;

    /// <summary>
    /// Cached in Awake before CreateChild runs, because CreateChild and InitManagers parent new
    /// objects under it.
    /// </summary>
    [NonSerialized] public Transform m_Transform;
    /// <summary>
    /// Taken from the same GameObject in Awake, and again in InitManagers if still null.
    /// IsDeathMatch, IsLimitedSpells and DoPlayersHaveTeleport dereference it once the mode is
    /// arena or dungeon, so such scenes need an ArenaManager.
    /// </summary>
    [NonSerialized] public ArenaManager m_ArenaManager;
    /// <summary>
    /// Built by the virtual AddBuildingManager, so a subclass chooses its type; InitManagers
    /// parents it under this object and calls Initialize on it.
    /// </summary>
    [NonSerialized] public BuildingManager m_BuildingManager;
    [NonSerialized] public PhysicsManager m_PhysicsManager;
    /// <summary>
    /// Null until InitManagers runs. UpdateGameManager and AddObjectForTracking check for that, but
    /// the player actions and server pushes below call it directly.
    /// </summary>
    [NonSerialized] public RequestManager m_RequestManager;
    [NonSerialized] public ServerMessagesManager m_ServerMessagesManager;
    [NonSerialized] public LocalEventManager m_EventManager;
    [NonSerialized] public NetworkInstantiate m_NetworkInstantiate;
    /// <summary>
    /// Taken from a child when the prefab has one, otherwise created as a new child in
    /// InitManagers.
    /// </summary>
    [NonSerialized] public ZeroPlayer m_ZeroPlayer;
    [NonSerialized] public GameRecordPlayer m_GameRecordPlayer;
    [NonSerialized] public AIMesh m_AIMesh;
    [NonSerialized] public AllDebris m_Debris;
    [NonSerialized] public MobFairy m_Fairy;
    [NonSerialized] public DorsaLor.AI.MobContext MobContext;

    /// <summary>
    /// The local player's profile and hero. Both stay null until the server information arrives.
    /// </summary>
    [NonSerialized] public PlayerInfo m_LandLord;
    [NonSerialized] public GamePlayer m_MyPlayer;
    /// <summary>
    /// Made only in arena or dungeon scenes when DelayedInfoLoading marks the player's info as a
    /// spectator's.
    /// </summary>
    [NonSerialized] public SpectatorUser m_Spectator;
    /// <summary>
    /// Set from the server's "charId" or by SwitchCharacter. m_MyPlayerId is derived from it only
    /// when the server information arrives, and GetPlayerInfo and the IsPlayerMine callback compare
    /// against it.
    /// </summary>
    [NonSerialized] public string m_MyCharacterId;
    [NonSerialized] public string m_MyPlayerId;

    /// <summary>
    /// Parents of the scene's spells, floor items and sounds.
    /// </summary>
    public Transform m_Spells;
    public Transform m_Items;
    public Transform m_SoundsTransform;
    public string m_DefaultStepsType;
    /// <summary>
    /// Awake sets it to this object, so coroutines started through it are stopped by CleanUp's
    /// StopAllCoroutines.
    /// </summary>
    [NonSerialized] public MonoBehaviour m_CoroutinesHelper;

    public bool m_Paused;
    /// <summary>
    /// MobFoundTarget clears this whenever a mob reports a target.
    /// </summary>
    public bool m_PausedMobs;
    public bool m_TutorialPaused;

    public PrefabGroup[] m_RequiredAssets;
    public DropInfo[] m_CustomDropInfo;
    public EventArenaStarted m_ArenaStartedCallback;

    /// <summary>
    /// Holds every tracked object by instance id. m_AllMobs and m_AllPlayers are subsets that
    /// AddObjectForTracking and RemoveObjectFromTracking keep in step, and id 0 is never stored.
    /// </summary>
    public Dictionary<ushort, BaseObject> m_AllObjects = new Dictionary<ushort, BaseObject>();
    public Dictionary<ushort, GameMobBase> m_AllMobs = new Dictionary<ushort, GameMobBase>();
    public Dictionary<ushort, GamePlayer> m_AllPlayers = new Dictionary<ushort, GamePlayer>();
    public List<ArenaObject> m_AllArenaObject = new List<ArenaObject>();
    /// <summary>
    /// Profiles of every player in the scene by player id. A non-empty list on authorization means
    /// a reconnect.
    /// </summary>
    public Dictionary<string, PlayerInfo> m_PlayersInfo = new Dictionary<string, PlayerInfo>();

    /// <summary>
    /// The last instance id handed out or seen from the server. RequestInstanceId moves past it,
    /// and ApplyInstanceCountIfNecessary only ever raises it.
    /// </summary>
    private ushort m_InstanceCount;
    /// <summary>
    /// Rebuilt by MakeRessurectionAngelsFromRespPoints from the children, inactive ones included.
    /// </summary>
    private List<RessurectionAngel> m_Angels = new List<RessurectionAngel>();
    /// <summary>
    /// AddTower links each new tower both ways with every tower already listed, so three towers
    /// form three linked pairs.
    /// </summary>
    private List<ElectricTower> m_Towers = new List<ElectricTower>();
    /// <summary>
    /// Advanced once per frame by UpdateGameManager through UpdateMover.
    /// </summary>
    private List<ParabolicMover> m_ParabolicMovers = new List<ParabolicMover>();
    /// <summary>
    /// Floor items keyed by their int item instance id, a separate id space from the ushort object
    /// ids.
    /// </summary>
    private Dictionary<int, ItemOnTheFloor> m_DropItems = new Dictionary<int, ItemOnTheFloor>();
    private List<MeshRenderer> m_GlowRenderers = new List<MeshRenderer>();
    private HashSet<GameObject> m_ObjectsWithoutTrigger = new HashSet<GameObject>();
    /// <summary>
    /// Guards InitManagers so that a second call returns without building the managers again.
    /// </summary>
    private bool m_ManagersInitialized;
    /// <summary>
    /// Once LockPlayerOrientation sets it, it stays set for the life of this GameManager.
    /// </summary>
    private bool m_PlayerOrientationLocked;

    #region Triggers

    /// <summary>
    /// A flying spell object, known on every side by its creation time and its caster's instance
    /// id.
    /// </summary>
    public class BallTrigger
    {
        public GameObject m_Object;
        /// <summary>
        /// time is the spell's creation time, and parent is the caster's instance id, or 0 when the
        /// spell has no parent. GetBallTriggerById and SRmvBTr match on this pair.
        /// </summary>
        public ushort time;
        public ushort parent;
        public ElementBase m_Spell;
        public BallMovement m_Movement;
    }

    /// <summary>
    /// A spell area that affects what enters it until its time runs out.
    /// </summary>
    public class AreaTrigger
    {
        public GameObject m_Object;
        /// <summary>
        /// Set only for pooled areas made by PrepareTriggerAreaFullMethod. When it is set,
        /// RemoveAreaTrigger returns the object to the pool; otherwise it only stops the trigger's
        /// collisions.
        /// </summary>
        public PrefabsBuffer.PrefabInfo m_PrefabInfo;
        public ushort time;
        public ushort parent;
        public ElementBase m_Spell;
        /// <summary>
        /// UpdateAreaTriggers counts this down and removes the area on the frame it reaches 0 or
        /// below.
        /// </summary>
        public float m_TimeLeft;
        public SpellTriggerArea m_Trigger;
    }

    /// <summary>
    /// A ball removal queued by AddBallToBeRemoved and carried out by RemoveBallsToBeRemoved during
    /// UpdateGameManager, after the area timers are updated.
    /// </summary>
    private class BallToRemove
    {
        public GameObject m_Object;
        public SpellTriggerBall m_Trigger;
        public SpellTrigger.DestroyType m_Type;
        public Vector3Short m_Direction;
        public BaseObject m_Target;
    }

    /// <summary>
    /// Keyed by the ball's GameObject, so one object has at most one entry, and adding it again
    /// replaces the old entry.
    /// </summary>
    private Dictionary<GameObject, BallTrigger> m_BallTriggers = new Dictionary<GameObject, BallTrigger>();
    private Dictionary<GameObject, AreaTrigger> m_AreaTriggers = new Dictionary<GameObject, AreaTrigger>();
    private List<BallToRemove> m_BallsToRemove = new List<BallToRemove>();

    #endregion

    #region Instance

    /// <summary>
    /// Returns null before any Awake has run and after the registered instance is destroyed.
    /// </summary>
    public static GameManager GetGameManager()
    {
        return m_Instance;
    }

    public static bool IsServer()
    {
        return UnnyNet.IsServer();
    }

    public static string GetPlayerId(string charId)
    {
        return Utils.GetPlayerId(charId);
    }

    /// <summary>
    /// Runs before InitManagers. It registers the static instance, caches the transform and creates
    /// any missing parents for spells, items and sounds. A subclass that overrides it must call
    /// base.Awake, or those fields stay unset.
    /// </summary>
    protected virtual void Awake()
    {
        m_Instance = this;
        m_Transform = transform;
        m_ArenaManager = GetComponent<ArenaManager>();
        m_CoroutinesHelper = this;
        if (m_Spells == null)
            m_Spells = CreateChild("Spells");
        if (m_Items == null)
            m_Items = CreateChild("Items");
        if (m_SoundsTransform == null)
            m_SoundsTransform = CreateChild("Sounds");
    }

    /// <summary>
    /// With worldPositionStays set to false, the new child takes its local transform under the
    /// GameManager instead of keeping its world placement.
    /// </summary>
    private Transform CreateChild(string childName)
    {
        Transform child = new GameObject(childName).transform;
        child.SetParent(m_Transform, false);
        return child;
    }

    /// <summary>
    /// The GUI is told every time this object is destroyed, even when another GameManager already
    /// holds the static instance.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_Instance == this)
            m_Instance = null;
        GUIEventManager.OnGameManagerDestroy();
    }

    /// <summary>
    /// Setting the current type again does nothing, so OnGameTypeChange fires only on a real
    /// change. Assigning m_GameType directly skips the notification.
    /// </summary>
    public void SetGameType(GameType type)
    {
        if (m_GameType == type)
            return;
        m_GameType = type;
        GUIEventManager.OnGameTypeChange();
    }

    /// <summary>
    /// Camera and light live across scenes, so they are made once, from the permanent prefabs.
    /// </summary>
    public static void InitCamera()
    {
        // A set CameraTracker.m_CameraTrm is taken to mean a camera already exists. The
        // instantiated camera is not kept in a field here.
        if (CameraTracker.m_CameraTrm == null)
        {
            GameObject prefab = PrefabManager.GetCameraPrefab();
            if (prefab != null)
            {
                GameObject cameraObject = Instantiate(prefab);
                DontDestroyOnLoad(cameraObject);
            }
        }
        if (m_LightSource == null)
        {
            GameObject lightPrefab = PrefabManager.GetDirLightPrefab();
            if (lightPrefab != null)
            {
                m_LightSource = Instantiate(lightPrefab);
                DontDestroyOnLoad(m_LightSource);
            }
        }
    }

    /// <summary>
    /// Mode subclasses override this to supply their own BuildingManager. InitManagers parents
    /// whatever comes back and then initializes it with this GameManager.
    /// </summary>
    protected virtual BuildingManager AddBuildingManager()
    {
        GameObject buildingsGO = new GameObject("Buildings");
        return buildingsGO.AddComponent<BuildingManager>();
    }

    /// <summary>
    /// Called by SceneLoader once every scene object is built; runs once. The player's character
    /// id arrives later with the server information.
    /// </summary>
    public virtual void InitManagers()
    {
        if (m_ManagersInitialized)
            return;
        m_ManagersInitialized = true;

        if (m_ArenaManager == null)
            m_ArenaManager = GetComponent<ArenaManager>();
        // The building manager is created and parented first, but its Initialize call waits until
        // m_PhysicsManager has been found or added.
        m_BuildingManager = AddBuildingManager();
        m_BuildingManager.transform.SetParent(m_Transform, false);
        m_PhysicsManager = GetComponent<PhysicsManager>();
        if (m_PhysicsManager == null)
            m_PhysicsManager = gameObject.AddComponent<PhysicsManager>();
        m_BuildingManager.Initialize(this);
        m_EventManager = new LocalEventManager();
        // RequestManager gets whatever m_MyCharacterId holds at this point.
        // ServerInformationWasReceived later writes the real id into its m_LandLord field.
        m_RequestManager = new RequestManager(this, m_MyCharacterId);
        m_ServerMessagesManager = new ServerMessagesManager(this);
        m_ZeroPlayer = gameObject.GetComponentInChildren<ZeroPlayer>();
        if (m_ZeroPlayer == null)
        {
            m_ZeroPlayer = new GameObject("ZeroPlayer").AddComponent<ZeroPlayer>();
            m_ZeroPlayer.transform.SetParent(m_Transform, false);
        }
        m_NetworkInstantiate = new NetworkInstantiate(this);
        PrefabManager.InitAll(this);
        if (m_ArenaManager != null)
            m_ArenaManager.PrepareArena(this);
        // The GUI is initialized last, after every manager and the arena preparation are in place.
        if (GUIManager.m_Instance != null)
            GUIManager.m_Instance.Init(this);
    }

    /// <summary>
    /// Called by BaseNetwork when the view ids are given without a server, so the scene runs on
    /// its own.
    /// </summary>
    public virtual void InitAfterNetwork()
    {
        MakePreparationsWhenGameIsReady();
    }

    /// <summary>
    /// Reached from three places: InitAfterNetwork, PreparePlanetWhenPrefabsAreReady after a planet
    /// is built, and InformationWasLoaded for every scene that is neither an own nor an attacked
    /// planet. Subclasses extend it.
    /// </summary>
    protected virtual void MakePreparationsWhenGameIsReady()
    {
        ApplyCameraCollider();
    }

    /// <summary>
    /// Removes the persistent camera's BoxCollider if it has one, and does nothing when there is no
    /// camera. Being virtual, a mode can change this.
    /// </summary>
    protected virtual void ApplyCameraCollider()
    {
        if (CameraTracker.m_CameraTrm == null)
            return;
        BoxCollider cameraCollider = CameraTracker.m_CameraTrm.GetComponent<BoxCollider>();
        if (cameraCollider != null)
            Destroy(cameraCollider);
    }

    /// <summary>
    /// Registered with GameHelper in InformationWasLoaded, so it runs only once the planet's assets
    /// are ready. m_BuildingManager.m_PlanetJson and m_LandLord must both be set by then.
    /// </summary>
    public void PreparePlanetWhenPrefabsAreReady()
    {
        m_BuildingManager.PreparePlanetFromJson(m_BuildingManager.m_PlanetJson, m_LandLord);
        MakePreparationsWhenGameIsReady();
    }

    /// <summary>
    /// The path-finding mesh covers the GameManager's box collider.
    /// </summary>
    public void InitAI()
    {
        // Without a BoxCollider on the GameManager no mesh is built, and m_AIMesh keeps its
        // previous value.
        BoxCollider area = GetComponent<BoxCollider>();
        if (area == null)
            return;
        m_AIMesh = new AIMesh(area, this);
        m_AIMesh.m_MyGameManager = this;
        m_AIMesh.BuildMesh();
    }

    /// <summary>
    /// Before the scene is left: requests, triggers and objects are dropped. leaveArena also
    /// forgets the players, so the next authorization asks for the full information again.
    /// </summary>
    public void CleanUp(bool leaveArena)
    {
        StopAllCoroutines();
        // RemoveAllTriggers hands every tracked area and ball object back to PrefabsBuffer. The
        // queued ball removals are then dropped without being carried out or sent.
        RemoveAllTriggers();
        m_BallsToRemove.Clear();
        m_ParabolicMovers.Clear();
        // Floor items are only forgotten here; their objects are not destroyed.
        m_DropItems.Clear();
        if (leaveArena)
            m_PlayersInfo.Clear();
    }

    #endregion

    #region Update

    /// <summary>
    /// Driven by BaseNetwork every frame while no prefabs are loading.
    /// </summary>
    public virtual void UpdateGameManager(float deltaTime)
    {
        if (m_RequestManager != null)
            m_RequestManager.UpdateRequests();
        if (m_ArenaManager != null)
            m_ArenaManager.UpdateArena(deltaTime);

        // Area timers run before the queued ball removals. Both can send removal messages when
        // this side is responsible for decisions.
        UpdateAreaTriggers(deltaTime);
        RemoveBallsToBeRemoved();

        // Walking backwards with a fresh bounds check keeps the loop valid if an UpdateMover call
        // removes movers from the list. A removal shifts only later entries, which were already
        // visited, and the check skips indices past the new end.
        for (int i = m_ParabolicMovers.Count - 1; i >= 0; --i)
        {
            if (i < m_ParabolicMovers.Count)
                m_ParabolicMovers[i].UpdateMover();
        }
    }

    /// <summary>
    /// Does nothing in this class; modes that need a fixed-step update override it.
    /// </summary>
    public virtual void FixedUpdateGameManager(float deltaTime)
    {
    }

    #endregion

    #region Server requests

    /// <summary>
    /// Carries one of RequestManager's JSON requests to the game server. The reply comes back as
    /// ServerResponse and goes to RequestManager.ResponseRecieved.
    /// </summary>
    public void SendRequestToServer(JSONClass request)
    {
        // ReliableFragmented lets a large JSON request be split across packets and still arrive
        // whole.
        SendMessageToServer(UnnyNet.MessageType.ReliableFragmented, (byte)UnnyMessages.ClientRequest, request);
    }

    /// <summary>
    /// Asks for the player's and the scene's information after the first authorization.
    /// </summary>
    public void RequestServerInformation()
    {
        // Sent with no arguments. The reply comes back as ServerInformation and reaches
        // ServerInformationWasReceived through MessageWasReceived.
        SendMessageToServer(UnnyNet.MessageType.Reliable, (byte)UnnyMessages.ClientRequestServerInformation);
    }

    /// <summary>
    /// Tells the server that the scene and the player's information are loaded, so it can start
    /// sending the scene's state.
    /// </summary>
    public void SendClientReady()
    {
        SendMessageToServer(UnnyNet.MessageType.Reliable, (byte)UnnyMessages.ClientReady);
    }

    /// <summary>
    /// Server information: "charId" is the character this client plays, "player" the local
    /// player's profile (on an attacked planet with the target's name and rating), "players" the
    /// others on an arena or the defender of an attacked planet.
    /// </summary>
    private void ServerInformationWasReceived(JSONClass json)
    {
        // "charId" is optional. A reply without it leaves m_MyCharacterId, m_MyPlayerId and
        // RequestManager's landlord as they were.
        if (json.ContainsKey("charId"))
        {
            m_MyCharacterId = json["charId"];
            m_MyPlayerId = GetPlayerId(m_MyCharacterId);
            m_RequestManager.m_LandLord = m_MyCharacterId;
        }
        JSONClass myInfo = json["player"].AsObject;
        JSONArray players = json["players"].AsArray;
        DelayedInfoLoading loading = new DelayedInfoLoading();
        // The branch follows m_GameType: arena or dungeon first, then PlanetAttack only (not
        // PlanetAttackView), and every other type is loaded as a planet.
        if (IsArenaOrDungeon())
        {
            if (DelayedInfoLoading.IsSpectator(myInfo))
                m_Spectator = new SpectatorUser();
            loading.LoadInfoForArena(this, myInfo, players, InformationWasLoaded);
        }
        else if (m_GameType == GameType.PlanetAttack)
        {
            // In PlanetAttack mode each information reply replaces m_AttackInfo with the target's
            // name and rating before the loader starts.
            m_BuildingManager.m_AttackInfo = new PAttackInfo();
            m_BuildingManager.m_AttackInfo.m_TargetDisplayableName = myInfo[JSONConstants.TargetName];
            m_BuildingManager.m_AttackInfo.m_TargetRating = new Rating(myInfo[JSONConstants.Target_World_Rating]);
            loading.LoadInfoForPlanetAttack(this, myInfo, players, InformationWasLoaded);
        }
        else
        {
            loading.LoadInfoForPlanet(this, myInfo, InformationWasLoaded);
        }
    }

    /// <summary>
    /// A planet (own, attacked or visited) is built once its bundles are loaded, as in replays;
    /// then the server may start sending the scene. An attacked target is loaded by now, so the
    /// player may land on it or cancel.
    /// </summary>
    private void InformationWasLoaded()
    {
        if (IsPlanetAttack())
            m_RequestManager.DecideIfYouWantToAttack();
        if (IsOnMyPlanet() || IsPlanetAttack())
        {
            // Own planets, including walking and test attack, and attacked planets wait for their
            // assets; their building and preparations run later in
            // PreparePlanetWhenPrefabsAreReady. Other scenes prepare at once.
            PrefabManager.m_Instance.PreparePlanetAssets(this);
            GameHelper.m_Instance.AddCallbackWhenGameIsReady(PreparePlanetWhenPrefabsAreReady);
        }
        else
        {
            MakePreparationsWhenGameIsReady();
        }
        // ClientReady is sent right away in both branches, before a planet has finished building.
        SendClientReady();
    }

    /// <summary>
    /// Builds the profile of a player from its json and keeps it by player id. The local player's
    /// profile gets the scene services through the callbacks.
    /// </summary>
    public PlayerInfo UpdatePlayerInfo(JSONClass json)
    {
        // The callbacks are lambdas over this GameManager, so a profile reads the current managers
        // and player each time it calls them rather than values copied now. The User callback
        // always returns null.
        PlayerInfo.CallBacks cbs = new PlayerInfo.CallBacks();
        cbs.CoroutineStart = routine => StartCoroutine(routine);
        cbs.CoroutineStop = routine => StopCoroutine(routine);
        cbs.RequestManager = () => m_RequestManager;
        cbs.GameType = () => m_GameType;
        cbs.LevelName = GetLevelName;
        cbs.BuildingManager = () => m_BuildingManager;
        cbs.GameManager = () => this;
        cbs.User = () => null;
        cbs.IsPlayerMine = playerId => string.Equals(playerId, m_MyPlayerId);
        cbs.MobFairy = () => m_Fairy;
        cbs.CurrentGamePlayer = () => m_MyPlayer;
        cbs.FriendsListener = () => this;
        cbs.IsSameGameManager = building => building != null && building.m_MyGameManager == this;
        PlayerInfo info;
        // A known player id goes to the stored profile's Update, whose result is returned, and the
        // callbacks built above are not used. A json without "player_id" is always parsed anew; if
        // Parse gives no PlayerId, the result is returned without being cached.
        string playerId = json["player_id"];
        if (playerId != null && m_PlayersInfo.TryGetValue(playerId, out info))
            return info.Update(json);
        info = PlayerInfo.Parse(json, cbs);
        if (info.PlayerId != null)
            m_PlayersInfo[info.PlayerId] = info;
        return info;
    }

    /// <summary>
    /// Friends of the local player, the only profile that carries a "friends" section: the
    /// profiles missing from the cache are fetched and handed back to its FriendsInfo.
    /// </summary>
    public void OnRefreshFriendsCache(List<string> friends)
    {
        m_RequestManager.GetFriendsInfo(friends, FriendsInfoWasLoaded);
    }

    /// <summary>
    /// Failed requests, or a missing local profile, are ignored. Otherwise the reply's "friends"
    /// array goes to the landlord's FriendsInfo.
    /// </summary>
    private void FriendsInfoWasLoaded(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success && m_LandLord != null)
            m_LandLord.GetFriendsInfo().RefreshFriendsInfo(request.m_Responce["friends"].AsArray);
    }

    public void OnFriendsFullInfoLoaded(List<FriendInfo> friends, List<FriendInfo> requests)
    {
        GUIEventManager.OnFriendsFullInfoLoaded(friends, requests);
    }

    /// <summary>
    /// Profiles of the other players, keyed by character id.
    /// </summary>
    public void PrepareAllCharInfo(JSONClass playersJson)
    {
        // Each key is a character id converted to a player id. Players already known are skipped,
        // so this never refreshes an existing profile, and values that are not JSON objects are
        // ignored.
        foreach (KeyValuePair<string, JSONNode> pair in playersJson)
        {
            string playerId = GetPlayerId(pair.Key);
            if (!m_PlayersInfo.ContainsKey(playerId) && pair.Value.AsObject != null)
                UpdatePlayerInfo(pair.Value.AsObject);
        }
    }

    /// <summary>
    /// A null id or the local player's id returns m_LandLord without looking in m_PlayersInfo. An
    /// unknown id returns null.
    /// </summary>
    public PlayerInfo GetPlayerInfo(string playerId = null)
    {
        if (playerId == null || string.Equals(playerId, m_MyPlayerId))
            return m_LandLord;
        PlayerInfo info;
        m_PlayersInfo.TryGetValue(playerId, out info);
        return info;
    }

    /// <summary>
    /// The base class decodes the arguments first. Each case accepts a message only when m_DataSize
    /// and every argument's runtime type match exactly, so a byte sent where a ushort is expected
    /// is rejected and reported under the command's name. Commands without a case fall through, and
    /// the decoded arguments are returned either way.
    /// </summary>
    public override object[] MessageWasReceived(byte cmdId, UnnyNet.MessageInfo info)
    {
        object[] arg = base.MessageWasReceived(cmdId, info);
        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.ServerResponse:
                if (info.m_DataSize == 1 && arg[0] is JSONClass)
                    m_RequestManager.ResponseRecieved(arg[0] as JSONClass);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerMessage:
                if (info.m_DataSize == 1 && arg[0] is JSONClass)
                    m_ServerMessagesManager.ApplyReceivedMessage(arg[0] as JSONClass);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerInformation:
                if (info.m_DataSize == 1 && arg[0] is JSONClass)
                    ServerInformationWasReceived(arg[0] as JSONClass);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            // ServerPlayersList, ServerWinner, ServerEmotion and ServerArenaMessage go to
            // m_ArenaManager, which must exist in any scene that receives them.
            case UnnyMessages.ServerPlayersList:
                if (info.m_DataSize == 1 && arg[0] is JSONClass)
                    m_ArenaManager.SPlrLst(arg[0] as JSONClass);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerWinner:
                // Needs a boxed byte followed by a boxed int: the pair (byte)2 and 150 passes,
                // while (byte)2 with a short 150 is rejected.
                if (info.m_DataSize == 2 && arg[0] is byte && arg[1] is int)
                    m_ArenaManager.SWnnr((byte)arg[0], (int)arg[1]);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerEmotion:
                if (info.m_DataSize == 2 && arg[0] is byte && arg[1] is ushort)
                    m_ArenaManager.ServerMessageEmotion((byte)arg[0], (ushort)arg[1]);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerArenaMessage:
                if (info.m_DataSize == 3 && arg[0] is byte && arg[1] is ushort && arg[2] is Vector3Short)
                    m_ArenaManager.ServerMessageArena((byte)arg[0], (ushort)arg[1], (Vector3Short)arg[2]);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerRemoveBallTrigger:
                if (info.m_DataSize == 6 && arg[0] is ushort && arg[1] is ushort && arg[2] is Vector3Short && arg[3] is ushort && arg[4] is byte && arg[5] is byte)
                    SRmvBTr((ushort)arg[0], (ushort)arg[1], (Vector3Short)arg[2], (ushort)arg[3], (byte)arg[4], (byte)arg[5]);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerRemoveAreaTrigger:
                if (info.m_DataSize == 5 && arg[0] is ushort && arg[1] is ushort && arg[2] is ushort && arg[3] is byte && arg[4] is byte)
                    SRmvATr((ushort)arg[0], (ushort)arg[1], (ushort)arg[2], (byte)arg[3], (byte)arg[4]);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerInstantiateMob:
                // The two enum values are unboxed as byte and then converted, which works whatever
                // the enums' underlying types are. An empty skin string becomes null, and the mob
                // is created with Vector3.zero and null for the last two parameters.
                if (info.m_DataSize == 7 && arg[0] is Vector3Short && arg[1] is byte && arg[2] is byte && arg[3] is byte && arg[4] is ushort && arg[5] is ushort && arg[6] is string)
                {
                    string skin = (string)arg[6];
                    m_NetworkInstantiate.InstantiateMobEverywhere(((Vector3Short)arg[0]).GetFloatVector(), (BaseObject.MobTag)(byte)arg[1], (MobType)(byte)arg[2],
                        (byte)arg[3], (ushort)arg[4], (ushort)arg[5], skin.Length == 0 ? null : skin, Vector3.zero, null);
                }
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
            case UnnyMessages.ServerInstantiateSpellObject:
                if (info.m_DataSize == 5 && arg[0] is Vector3Short && arg[1] is ushort && arg[2] is ushort && arg[3] is ushort && arg[4] is byte)
                    m_NetworkInstantiate.InstantiateSpellObjectFromServer((Vector3Short)arg[0], (ushort)arg[1], (ushort)arg[2], (ushort)arg[3], (byte)arg[4]);
                else
                    UnnyNet.WrongParameterError(this, ((UnnyMessages)cmdId).ToString());
                break;
        }
        return arg;
    }

    #endregion

    #region RPC

    /// <summary>
    /// Nothing is sent on the server or for a null view; a client sends the command reliably to the
    /// server.
    /// </summary>
    public void SendRPCToServer(UnnyNetView item, byte message, params object[] args)
    {
        if (IsServer() || item == null)
            return;
        item.SendMessageToServer(UnnyNet.MessageType.Reliable, message, args);
    }

    /// <summary>
    /// Overload for a player's own commands: the BaseObject.UnnyMessages value is cast to its byte.
    /// </summary>
    public void SendRPCToServer(GamePlayer item, BaseObject.UnnyMessages message, params object[] args)
    {
        SendRPCToServer(item, (byte)message, args);
    }

    /// <summary>
    /// Sends one of the GameManager's own commands.
    /// </summary>
    public void SendRPCToServer(byte message, params object[] args)
    {
        SendRPCToServer(this, message, args);
    }

    public UnnyNetPlayer[] GetAllConnections()
    {
        return UnnyNet.GetAllPlayersArray();
    }

    /// <summary>
    /// Only the server talks to every connection; on a client this does nothing.
    /// </summary>
    public void SendRPCToAllConnection(UnnyNetView item, byte message, params object[] args)
    {
        if (!IsServer())
            return;
        item.SendMessageRPC(UnnyNet.MessageType.Reliable, GetAllConnections(), message, args);
    }

    public void SendRPCToAllConnection(GamePlayer item, BaseObject.UnnyMessages message, params object[] args)
    {
        SendRPCToAllConnection(item, (byte)message, args);
    }

    public void SendRPCToAllConnection(byte message, params object[] args)
    {
        SendRPCToAllConnection(this, message, args);
    }

    /// <summary>
    /// Same as SendRPCToAllConnection but sent ReliableSequenced, so the messages arrive reliably
    /// and in the order sent.
    /// </summary>
    public void SendSequencedRPCToAllConnection(UnnyNetView item, byte message, params object[] args)
    {
        if (!IsServer())
            return;
        item.SendMessageRPC(UnnyNet.MessageType.ReliableSequenced, GetAllConnections(), message, args);
    }

    public void SendSequencedRPCToAllConnection(GamePlayer item, BaseObject.UnnyMessages message, params object[] args)
    {
        SendSequencedRPCToAllConnection(item, (byte)message, args);
    }

    /// <summary>
    /// Reaches only the given connections and is sent Unreliable, so a message can be lost without
    /// being resent.
    /// </summary>
    public void SendRPCToPlayers(UnnyNetView item, byte message, UnnyNetPlayer[] connections, params object[] args)
    {
        if (!IsServer())
            return;
        item.SendMessageRPC(UnnyNet.MessageType.Unreliable, connections, message, args);
    }

    /// <summary>
    /// A null player is skipped as well as any call from a client.
    /// </summary>
    public void SendRPCToOnePlayer(UnnyNetView item, byte message, UnnyNetPlayer player, params object[] args)
    {
        if (!IsServer() || player == null)
            return;
        item.SendMessageRPC(UnnyNet.MessageType.Reliable, player, message, args);
    }

    /// <summary>
    /// Spell effects matter only to players who can see them: the caster's owner and the players
    /// within the visual radius of the caster.
    /// </summary>
    public void SendSpellsRPCOnlyToCloseTargets(BaseObject item, ElementBase spell, byte message, params object[] args)
    {
        // Connections with no GamePlayer yet are included, and so is the caster's owner; others
        // are included only within the squared radius. With 30 that is 900, so a player offset
        // (20, 0, 25) from the caster, at 1025 squared, is left out. The search over m_AllPlayers
        // runs once per connection.
        if (!IsServer())
            return;
        float radiusSqr = GetVisualRadiusSqr();
        List<UnnyNetPlayer> players = new List<UnnyNetPlayer>();
        foreach (UnnyNetPlayer connection in GetAllConnections())
        {
            GamePlayer player = null;
            foreach (GamePlayer p in m_AllPlayers.Values)
            {
                if (p.m_Owner == connection)
                {
                    player = p;
                    break;
                }
            }
            if (player == null || connection == item.m_Owner
                || (player.m_Transform.position - item.m_Transform.position).sqrMagnitude <= radiusSqr)
            {
                players.Add(connection);
            }
        }
        item.SendMessageRPC(UnnyNet.MessageType.Reliable, players.ToArray(), message, args);
    }

    #endregion

    #region Mode

    public string GetLevelName()
    {
        return SceneLoader.m_LoadingLevelName;
    }

    /// <summary>
    /// The side that runs the rules: the server, or the client when no network runs at all
    /// (offline scenes and replays).
    /// </summary>
    public bool IsResponsibleForDecisions()
    {
        return IsServer() || !UnnyNet.IsClient();
    }

    public bool IsOnMyPlanet()
    {
        // PlanetAttackTest counts as an own planet, so InformationWasLoaded prepares its assets as
        // it would for an own planet.
        return m_GameType == GameType.Planet || m_GameType == GameType.PlanetWalking || m_GameType == GameType.PlanetAttackTest;
    }

    public bool IsPlanetBuilding()
    {
        return m_GameType == GameType.Planet;
    }

    public bool IsPlanetWalking()
    {
        return m_GameType == GameType.PlanetWalking;
    }

    /// <summary>
    /// Also true while the attacker looks at the planet from above (PlanetAttackView).
    /// </summary>
    public bool IsPlanetAttack()
    {
        return m_GameType == GameType.PlanetAttack || m_GameType == GameType.PlanetAttackView;
    }

    public bool IsPlanetTestAttack()
    {
        return m_GameType == GameType.PlanetAttackTest;
    }

    public bool IsPlanetAttackReplay()
    {
        return m_GameType == GameType.PlanetAttackReplay;
    }

    public bool IsPlanetVisit()
    {
        return m_GameType == GameType.PlanetVisit;
    }

    public bool IsPlanetTutorialDefence()
    {
        return m_GameType == GameType.PlanetTutorialDefence;
    }

    public bool IsArena()
    {
        return m_GameType == GameType.ArenaInProgress || m_GameType == GameType.Hostile;
    }

    public bool IsDungeon()
    {
        return m_GameType == GameType.Dungeon;
    }

    public bool IsArenaOrDungeon()
    {
        return IsArena() || IsDungeon();
    }

    /// <summary>
    /// No fighting while the player builds, walks or visits a planet.
    /// </summary>
    public bool IsPeacefulMode()
    {
        // GameWorld is included. PlanetAttack, PlanetAttackTest, tutorial defence and every arena
        // or dungeon type are not peaceful.
        return m_GameType == GameType.Planet || m_GameType == GameType.PlanetWalking || m_GameType == GameType.PlanetVisit || m_GameType == GameType.GameWorld;
    }

    public bool IsDeathMatch()
    {
        // Only the arena types with FreeForAll or TeamDeathMatch qualify, so a dungeon is never a
        // death match.
        return IsArena() && (m_ArenaManager.m_ArenaMode == ArenaMode.FreeForAll || m_ArenaManager.m_ArenaMode == ArenaMode.TeamDeathMatch);
    }

    /// <summary>
    /// In free-for-all every player is on its own, so teams can't share one collision layer.
    /// </summary>
    public bool IsOneTeamLayerMode()
    {
        return IsArena() && m_ArenaManager.m_ArenaMode == ArenaMode.FreeForAll;
    }

    /// <summary>
    /// Battle royale limits spells and removes resurrection and teleport. Outside arenas
    /// resurrection is always allowed, and teleport needs an arena or dungeon that is not battle
    /// royale.
    /// </summary>
    public bool IsLimitedSpells()
    {
        return IsArena() && m_ArenaManager.IsBattleRoyale();
    }

    public bool DoPlayersHaveResurrection()
    {
        return !IsArena() || !m_ArenaManager.IsBattleRoyale();
    }

    public bool DoPlayersHaveTeleport()
    {
        return IsArenaOrDungeon() && !m_ArenaManager.IsBattleRoyale();
    }

    public bool CanChangeOrientationOfAPlayer()
    {
        return !m_PlayerOrientationLocked;
    }

    /// <summary>
    /// Tutorials keep the hero facing where they put it.
    /// </summary>
    public void LockPlayerOrientation()
    {
        m_PlayerOrientationLocked = true;
    }

    public bool IsShowStatistics()
    {
        return IsArena();
    }

    /// <summary>
    /// The server always syncs; a client syncs only while connected, so offline scenes skip it.
    /// </summary>
    public bool IsSynchRequired()
    {
        return IsServer() || UnnyNet.IsConnected();
    }

    public virtual bool CanPlayAllAnnounces()
    {
        return true;
    }

    /// <summary>
    /// The base scales of 1 leave building HP and damage unchanged; subclasses change them by mode.
    /// </summary>
    public virtual float GetBuildingsHPScale()
    {
        return 1;
    }

    public virtual int GetBuildingsDamageScale()
    {
        return 1;
    }

    /// <summary>
    /// Does nothing in this class; a mode subclass can read its own extra fields here.
    /// </summary>
    public virtual void DeserializeAdditionalInfo(JSONClass json)
    {
    }

    #endregion

    #region Teams

    /// <summary>
    /// Base rule: every tag except None is hostile. Subclasses may override it, and every IsMyEnemy
    /// overload below goes through it.
    /// </summary>
    public virtual bool IsMyEnemyMob(BaseObject.MobTag target)
    {
        return target != BaseObject.MobTag.None;
    }

    /// <summary>
    /// Equal tags are friends, None included, so two untagged objects count as friends here.
    /// </summary>
    public bool IsMyFriend(BaseObject.MobTag first, BaseObject.MobTag second)
    {
        return first == second;
    }

    public bool IsMyFriend(BaseObject target, BaseObject.MobTag tag)
    {
        return target != null && IsMyFriend(target.mobTag, tag);
    }

    /// <summary>
    /// In free-for-all a player is a friend only of itself and its own summons.
    /// </summary>
    public bool IsMyFriend(BaseObject target, BaseObject owner)
    {
        if (target == null || owner == null)
            return false;
        if (target == owner)
            return true;
        // For example, in free-for-all two players both tagged Team1 are not friends, while two
        // Team1 mobs still are.
        if (IsOneTeamLayerMode() && (target is GamePlayer || owner is GamePlayer))
            return false;
        return IsMyFriend(target.mobTag, owner.mobTag);
    }

    /// <summary>
    /// Friend of the local player (or of the defender's side when there is none).
    /// </summary>
    public bool IsMyFriend(BaseObject target)
    {
        if (m_MyPlayer != null)
            return IsMyFriend(target, m_MyPlayer);
        return IsMyFriend(target, BaseObject.MobTag.Team1);
    }

    /// <summary>
    /// An object is never its own enemy. When either side is untagged, the other side's tag decides
    /// through IsMyEnemyMob, and two untagged objects are never enemies: an untagged mob against a
    /// Team2 player is an enemy under the base rule. Otherwise an enemy is whatever is not a
    /// friend, so the free-for-all rule carries over.
    /// </summary>
    public bool IsMyEnemy(BaseObject target, BaseObject owner)
    {
        if (target == null || owner == null || target == owner)
            return false;
        if (target.mobTag == BaseObject.MobTag.None || owner.mobTag == BaseObject.MobTag.None)
            return IsMyEnemyMob(target.mobTag == BaseObject.MobTag.None ? owner.mobTag : target.mobTag) && target.mobTag != owner.mobTag;
        return !IsMyFriend(target, owner);
    }

    /// <summary>
    /// Equal tags are never enemies. Otherwise the tag that is not None is passed to IsMyEnemyMob.
    /// </summary>
    public bool IsMyEnemy(BaseObject.MobTag first, BaseObject.MobTag second)
    {
        return first != second && IsMyEnemyMob(first == BaseObject.MobTag.None ? second : first);
    }

    /// <summary>
    /// A spectator (null owner) counts every side but Team1 as the enemy.
    /// </summary>
    public bool IsMyEnemy(BaseObject owner, BaseObject.MobTag tag)
    {
        return owner != null ? IsMyEnemy(owner.mobTag, tag) : IsMyEnemy(BaseObject.MobTag.Team1, tag);
    }

    /// <summary>
    /// With no local player, anything not tagged Team1 is an enemy, untagged objects included; a
    /// null target is not.
    /// </summary>
    public bool IsMyEnemy(BaseObject target)
    {
        if (m_MyPlayer != null)
            return IsMyEnemy(target, m_MyPlayer);
        return target != null && target.mobTag != BaseObject.MobTag.Team1;
    }

    #endregion

    #region Objects

    /// <summary>
    /// The ushort counter wraps, 0 is skipped and ids still in m_AllObjects are skipped. With the
    /// counter at 65534 and id 65535 taken, the loop tries 65535, then 0, and returns 1 if that id
    /// is free.
    /// </summary>
    public ushort RequestInstanceId()
    {
        do
        {
            ++m_InstanceCount;
        }
        while (m_InstanceCount == 0 || m_AllObjects.ContainsKey(m_InstanceCount));
        return m_InstanceCount;
    }

    public ushort GetInstanceCount()
    {
        return m_InstanceCount;
    }

    /// <summary>
    /// Sets the counter outright, even to a lower value; RequestInstanceId still skips ids that are
    /// in use.
    /// </summary>
    public void SetInstanceCount(ushort count)
    {
        m_InstanceCount = count;
    }

    /// <summary>
    /// Ids given by the server move the counter on, so local ids never collide with them.
    /// </summary>
    public void ApplyInstanceCountIfNecessary(ushort instanceId)
    {
        // With the counter at 10, a server id of 25 raises it to 25 and the next local id is 26; a
        // server id of 7 leaves it at 10.
        if (instanceId > m_InstanceCount)
            m_InstanceCount = instanceId;
    }

    /// <summary>
    /// An object with id 0 is not tracked. Reusing an id replaces the entry in m_AllObjects and in
    /// the map of the new object's own kind. A player also lets RequestManager check whether it is
    /// the local one, and a building is handed to the building manager when that manager exists.
    /// </summary>
    public void AddObjectForTracking(BaseObject obj)
    {
        if (obj.m_InstanceId == 0)
            return;
        m_AllObjects[obj.m_InstanceId] = obj;
        GameMobBase mob = obj as GameMobBase;
        if (mob != null)
            m_AllMobs[obj.m_InstanceId] = mob;
        GamePlayer player = obj as GamePlayer;
        if (player != null)
        {
            m_AllPlayers[obj.m_InstanceId] = player;
            if (m_RequestManager != null)
                m_RequestManager.CheckForMyPlayer(player);
        }
        BuildingBase building = obj as BuildingBase;
        if (building != null && m_BuildingManager != null)
            m_BuildingManager.AddConstructedBuilding(building);
    }

    /// <summary>
    /// The entry is removed only while the id still maps to this very object, so a stale object
    /// whose id has been reused cannot remove the newer one.
    /// </summary>
    public void RemoveObjectFromTracking(BaseObject obj)
    {
        BaseObject tracked;
        if (m_AllObjects.TryGetValue(obj.m_InstanceId, out tracked) && tracked == obj)
        {
            m_AllObjects.Remove(obj.m_InstanceId);
            m_AllMobs.Remove(obj.m_InstanceId);
            m_AllPlayers.Remove(obj.m_InstanceId);
        }
    }

    /// <summary>
    /// Mobs that were after obj look for another target.
    /// </summary>
    public void RemoveObjectFromAllTargets(BaseObject obj)
    {
        // The loop enumerates m_AllMobs directly, so ClearTarget must not add or remove tracked
        // mobs.
        foreach (GameMobBase mob in m_AllMobs.Values)
            mob.ClearTarget(obj);
    }

    public BaseObject GetObjectById(ushort id)
    {
        BaseObject obj;
        m_AllObjects.TryGetValue(id, out obj);
        return obj;
    }

    public GameMobBase GetMobById(ushort id)
    {
        GameMobBase mob;
        m_AllMobs.TryGetValue(id, out mob);
        return mob;
    }

    public GamePlayer GetPlayerById(ushort id)
    {
        GamePlayer player;
        m_AllPlayers.TryGetValue(id, out player);
        return player;
    }

    /// <summary>
    /// Linear search over the tracked players; the first with an equal character id is returned, or
    /// null when none matches.
    /// </summary>
    public GamePlayer GetGamePlayer(string charId)
    {
        foreach (GamePlayer player in m_AllPlayers.Values)
        {
            if (string.Equals(player.m_CharacterId, charId))
                return player;
        }
        return null;
    }

    public Dictionary<ushort, GameMobBase> GetMobs()
    {
        return m_AllMobs;
    }

    public void RemoveAllMobs()
    {
        // The values are copied first so the loop stays valid if destroying a mob changes
        // m_AllMobs. Players are kept.
        List<GameMobBase> mobs = new List<GameMobBase>(m_AllMobs.Values);
        foreach (GameMobBase mob in mobs)
        {
            if (!(mob is GamePlayer))
                mob.DestroyObjectInstantly();
        }
    }

    public void MobFoundTarget(BaseObject mob)
    {
        m_PausedMobs = false;
    }

    /// <summary>
    /// Returns 30 squared, 900, for comparison with sqrMagnitude values without taking square
    /// roots.
    /// </summary>
    public float GetVisualRadiusSqr()
    {
        return c_VisualRadius * c_VisualRadius;
    }

    public float GetDistanceToPlayer(Vector3 position)
    {
        // With no local player the distance is float.MaxValue, which is farther than any radius.
        if (m_MyPlayer == null)
            return float.MaxValue;
        return (m_MyPlayer.m_Transform.position - position).magnitude;
    }

    /// <summary>
    /// Points near the local player (or anywhere without one) are worth showing effects for.
    /// </summary>
    public bool IsPointVisible(Vector3 localPosition)
    {
        if (m_MyPlayer == null)
            return true;
        return (m_MyPlayer.GetLocalPosition() - localPosition).sqrMagnitude <= GetVisualRadiusSqr();
    }

    /// <summary>
    /// Four times the squared radius is twice the radius, so this accepts points within 60 units of
    /// the local player.
    /// </summary>
    public bool IsPointCloseToBeVisible(Vector3 localPosition)
    {
        if (m_MyPlayer == null)
            return true;
        return (m_MyPlayer.GetLocalPosition() - localPosition).sqrMagnitude <= 4 * GetVisualRadiusSqr();
    }

    /// <summary>
    /// Collects the living mobs that IsMyEnemy counts as enemies of owner, within radius of the
    /// given world position, in dictionary order.
    /// </summary>
    public List<GameMobBase> GetAllEnemiesInRadius(BaseObject owner, Vector3 position, float radius)
    {
        List<GameMobBase> result = new List<GameMobBase>();
        float radiusSqr = radius * radius;
        foreach (GameMobBase mob in m_AllMobs.Values)
        {
            if (!mob.IsDead() && IsMyEnemy(mob, owner) && (mob.m_Transform.position - position).sqrMagnitude <= radiusSqr)
                result.Add(mob);
        }
        return result;
    }

    /// <summary>
    /// The owner is left out by the explicit check, even though IsMyFriend counts an object as its
    /// own friend.
    /// </summary>
    public List<GameMobBase> GetAllFriendInRadius(BaseObject owner, Vector3 position, float radius)
    {
        List<GameMobBase> result = new List<GameMobBase>();
        float radiusSqr = radius * radius;
        foreach (GameMobBase mob in m_AllMobs.Values)
        {
            if (mob != owner && !mob.IsDead() && IsMyFriend(mob, owner) && (mob.m_Transform.position - position).sqrMagnitude <= radiusSqr)
                result.Add(mob);
        }
        return result;
    }

    /// <summary>
    /// Visible enemies within visualRadius, and enemies within hearRadius even when hidden.
    /// </summary>
    public List<BaseObject> GetAnyVisualEnemies(BaseObject owner, float visualRadius, float hearRadius)
    {
        // Searches every tracked object, not only mobs. With visualRadius 10 and hearRadius 3, a
        // hidden enemy 2 away is found, a hidden one 5 away is not, and a visible one 5 away is.
        List<BaseObject> result = new List<BaseObject>();
        Vector3 position = owner.GetLocalPosition();
        foreach (BaseObject obj in m_AllObjects.Values)
        {
            if (obj.IsDead() || !IsMyEnemy(obj, owner))
                continue;
            float distanceSqr = (obj.GetLocalPosition() - position).sqrMagnitude;
            if (distanceSqr <= hearRadius * hearRadius || (distanceSqr <= visualRadius * visualRadius && obj.IsVisible()))
                result.Add(obj);
        }
        return result;
    }

    /// <summary>
    /// Returns the first match in dictionary order, not the closest. Both bounds are included: with
    /// min 2 and max 5, any squared distance from 4 to 25 passes.
    /// </summary>
    public BaseObject GetAnyEnemyInRange(BaseObject owner, Vector3 position, float minDistance, float maxDistance)
    {
        foreach (BaseObject obj in m_AllObjects.Values)
        {
            if (obj.IsDead() || !IsMyEnemy(obj, owner))
                continue;
            float distanceSqr = (obj.GetLocalPosition() - position).sqrMagnitude;
            if (distanceSqr >= minDistance * minDistance && distanceSqr <= maxDistance * maxDistance)
                return obj;
        }
        return null;
    }

    public void TurnOffAllBars()
    {
        foreach (BaseObject obj in m_AllObjects.Values)
            GUIEventManager.OnBarHide(obj, true);
    }

    /// <summary>
    /// Renderers that glow (GeneralGlowAnimation registers its children).
    /// </summary>
    public void AddGlowMaterial(MeshRenderer glowRenderer)
    {
        if (!m_GlowRenderers.Contains(glowRenderer))
            m_GlowRenderers.Add(glowRenderer);
    }

    public void AddParabolicMover(ParabolicMover mover)
    {
        if (!m_ParabolicMovers.Contains(mover))
            m_ParabolicMovers.Add(mover);
    }

    public void RemoveParabolicMover(ParabolicMover mover)
    {
        m_ParabolicMovers.Remove(mover);
    }

    /// <summary>
    /// Each link is made before the new tower joins the list, so on its first registration it is
    /// never linked to itself.
    /// </summary>
    public void AddTower(ElectricTower tower)
    {
        foreach (ElectricTower other in m_Towers)
        {
            other.AddNeighborTower(tower);
            tower.AddNeighborTower(other);
        }
        m_Towers.Add(tower);
    }

    /// <summary>
    /// The tower leaves the list first; then each remaining tower drops it as a neighbour.
    /// </summary>
    public void TowerWasDestroyed(ElectricTower tower)
    {
        m_Towers.Remove(tower);
        foreach (ElectricTower other in m_Towers)
            other.RemoveNeighborTower(tower);
    }

    /// <summary>
    /// Traps of the defender stay hidden from the attacker.
    /// </summary>
    public bool DoINeedToHideTrap(BaseObject trap)
    {
        // Applies only in PlanetAttack or PlanetAttackView with a local player, and only to traps
        // that IsMyEnemy counts as hostile to that player.
        return IsPlanetAttack() && m_MyPlayer != null && IsMyEnemy(trap, m_MyPlayer);
    }

    #endregion

    #region Angels

    /// <summary>
    /// Passing true to GetComponentsInChildren includes inactive children, so angels hidden by
    /// SetAngelsVisible(false) are found again when the list is rebuilt.
    /// </summary>
    public void MakeRessurectionAngelsFromRespPoints()
    {
        m_Angels.Clear();
        foreach (RessurectionAngel angel in GetComponentsInChildren<RessurectionAngel>(true))
        {
            angel.InitWithGameManager(this);
            m_Angels.Add(angel);
        }
    }

    public void SetAngelsVisible(bool visible)
    {
        foreach (RessurectionAngel angel in m_Angels)
            angel.gameObject.SetActive(visible);
    }

    /// <summary>
    /// A dead player sees the angels it can rise at.
    /// </summary>
    public void SetDeathAngelsVisible()
    {
        SetAngelsVisible(true);
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
    /// Count-1. Inactive angels can be picked here, unlike in GetClosestAngel.
    /// </summary>
    public RessurectionAngel GetRandomAngel()
    {
        if (m_Angels.Count == 0)
            return null;
        return m_Angels[UnityEngine.Random.Range(0, m_Angels.Count)];
    }

    /// <summary>
    /// Angels that report themselves inactive are skipped; the result is null when none is active
    /// or the list is empty.
    /// </summary>
    public RessurectionAngel GetClosestAngel(BaseObject mob)
    {
        RessurectionAngel closest = null;
        float best = float.MaxValue;
        foreach (RessurectionAngel angel in m_Angels)
        {
            if (!angel.IsAngelActive())
                continue;
            float d = (angel.transform.position - mob.m_Transform.position).sqrMagnitude;
            if (d < best)
            {
                best = d;
                closest = angel;
            }
        }
        return closest;
    }

    /// <summary>
    /// Returns false when the player is alive. The arena info gives no extra time per death, so
    /// the penalty is 0.
    /// </summary>
    public bool GetDeathInfo(GamePlayer player, out float ressurectTime, out float deathTimePeriod, out int deathsCount, out int deathsPenalty)
    {
        ressurectTime = 0;
        deathTimePeriod = 0;
        deathsCount = 0;
        deathsPenalty = 0;
        if (player == null || !player.IsDead())
            return false;
        // Needs m_ArenaManager once the player is dead. deathsCount stays 0 when the arena has no
        // record for the player.
        deathTimePeriod = m_ArenaManager.m_FullDeathTime;
        ressurectTime = player.GetTimeToRessurectionLeft();
        PlayersInfo info = m_ArenaManager.GetPlayerInfo(player);
        if (info != null)
            deathsCount = info.m_DeathsCount;
        return true;
    }

    #endregion

    #region Triggers

    /// <summary>
    /// spell must not be null, because its parent is read. Adding the same object again replaces
    /// the earlier ball.
    /// </summary>
    public void AddBallTrigger(GameObject obj, ushort creationTime, ElementBase spell, BallMovement movement)
    {
        BallTrigger ball = new BallTrigger();
        ball.m_Object = obj;
        ball.time = creationTime;
        ball.parent = spell.m_Parent != null ? spell.m_Parent.m_InstanceId : (ushort)0;
        ball.m_Spell = spell;
        ball.m_Movement = movement;
        m_BallTriggers[obj] = ball;
    }

    public BallTrigger GetBallTrigger(GameObject obj)
    {
        BallTrigger ball;
        m_BallTriggers.TryGetValue(obj, out ball);
        return ball;
    }

    /// <summary>
    /// Linear search; the first ball with both the same time and the same caster id is returned.
    /// </summary>
    public GameObject GetBallTriggerById(ushort time, ushort parent)
    {
        foreach (BallTrigger ball in m_BallTriggers.Values)
        {
            if (ball.time == time && ball.parent == parent)
                return ball.m_Object;
        }
        return null;
    }

    /// <summary>
    /// Sends nothing over the network; RemoveBallTrigger announces the removal before calling this.
    /// </summary>
    public void DestroyBallTrigger(GameObject obj, SpellTrigger.DestroyType type)
    {
        m_BallTriggers.Remove(obj);
        PrefabsBuffer.LetPrefabGo(obj);
    }

    /// <summary>
    /// The deciding side tells everyone where and how the ball ended.
    /// </summary>
    public void RemoveBallTrigger(GameObject obj, Vector3Short direction, ushort mobId, bool c_SendDestroyRequest, SpellTrigger.DestroyType type)
    {
        // An untracked object is ignored, so a ball that is already gone, for example after the
        // server's SRmvBTr, is not announced twice. The six values sent line up with the checks
        // MessageWasReceived applies to ServerRemoveBallTrigger.
        BallTrigger ball = GetBallTrigger(obj);
        if (ball == null)
            return;
        if (c_SendDestroyRequest && IsResponsibleForDecisions())
        {
            SendRPCToAllConnection(this, (byte)UnnyMessages.ServerRemoveBallTrigger, ball.time, ball.parent, direction, mobId,
                ball.m_Spell.GetSpellUniqueId(), (byte)type);
        }
        DestroyBallTrigger(obj, type);
    }

    /// <summary>
    /// Defers removal to the next UpdateGameManager. With a trigger, the trigger's DestroyBall
    /// handles it; without one, RemoveBallTrigger removes and announces the ball with the target's
    /// id, or 0.
    /// </summary>
    public void AddBallToBeRemoved(GameObject obj, SpellTriggerBall trigger, SpellTrigger.DestroyType type = SpellTrigger.DestroyType.Normal, Vector3Short direction = default(Vector3Short), BaseObject target = null)
    {
        BallToRemove ball = new BallToRemove();
        ball.m_Object = obj;
        ball.m_Trigger = trigger;
        ball.m_Type = type;
        ball.m_Direction = direction;
        ball.m_Target = target;
        m_BallsToRemove.Add(ball);
    }

    private void RemoveBallsToBeRemoved()
    {
        if (m_BallsToRemove.Count == 0)
            return;
        // The queue is swapped for a new list before the loop, so removals queued while these run
        // wait for the next frame instead of changing the list being walked.
        List<BallToRemove> balls = m_BallsToRemove;
        m_BallsToRemove = new List<BallToRemove>();
        foreach (BallToRemove ball in balls)
        {
            if (ball.m_Trigger != null)
            {
                ball.m_Trigger.DestroyBall(ball.m_Type, ball.m_Direction, ball.m_Target);
            }
            else
            {
                ushort targetId = ball.m_Target != null ? ball.m_Target.m_InstanceId : (ushort)0;
                RemoveBallTrigger(ball.m_Object, ball.m_Direction, targetId, true, ball.m_Type);
            }
        }
    }

    /// <summary>
    /// Server: a ball ended. time and parent find it; the spell shows its end at direction.
    /// </summary>
    public void SRmvBTr(ushort time, ushort parent, Vector3Short direction, ushort mobId, byte spellId, byte type)
    {
        // A ball no longer known here is ignored, and the type byte is cast back to DestroyType.
        GameObject obj = GetBallTriggerById(time, parent);
        if (obj != null)
            DestroyBallTrigger(obj, (SpellTrigger.DestroyType)type);
    }

    /// <summary>
    /// Registers an area so it can be found by its creation time and caster and given back when
    /// its time is over. The trigger, if any, does the hitting (SpellTriggerArea).
    /// </summary>
    public void AddAreaTrigger(GameObject obj, ushort creationTime, ElementBase spell, float duration, SpellTriggerArea trigger = null)
    {
        AreaTrigger area = new AreaTrigger();
        area.m_Object = obj;
        area.time = creationTime;
        // Unlike a ball, an area's spell may be null; its parent is then 0 and its removal is
        // never announced.
        area.parent = spell != null && spell.m_Parent != null ? spell.m_Parent.m_InstanceId : (ushort)0;
        area.m_Spell = spell;
        area.m_TimeLeft = duration;
        area.m_Trigger = trigger;
        m_AreaTriggers[obj] = area;
    }

    public void PrepareTriggerArea(PrefabsBuffer.PrefabInfo info, ElementBase spell, float duration, float period = float.MaxValue, bool destroyPlayers = false, bool instantTrigger = false)
    {
        // Passes creation time 0, so areas made this way are matched by time 0 and their caster's
        // id.
        PrepareTriggerAreaFullMethod(0, info, spell, duration, period, destroyPlayers, instantTrigger);
    }

    /// <summary>
    /// A pooled area spell: its trigger hits what enters it every period for duration seconds.
    /// </summary>
    public void PrepareTriggerAreaFullMethod(ushort creationTime, PrefabsBuffer.PrefabInfo info, ElementBase spell, float duration, float period, bool destroyPlayers = false, bool instantTrigger = false)
    {
        if (info == null)
            return;
        PrefabBufferAdvanced.PrefabInfoAreaSpell areaInfo = info as PrefabBufferAdvanced.PrefabInfoAreaSpell;
        // A PrefabInfoAreaSpell already holds its SpellTriggerArea, and other prefab infos look it
        // up on the object. With no trigger at all, the area is only timed.
        SpellTriggerArea trigger = areaInfo != null ? areaInfo.m_TriggerArea : info.m_GameObject.GetComponent<SpellTriggerArea>();
        if (trigger != null)
            trigger.SetEffect(spell, duration, period, destroyPlayers, instantTrigger);
        AddAreaTrigger(info.m_GameObject, creationTime, spell, duration, trigger);
        // Set after AddAreaTrigger; this field is what marks the area as pooled for
        // RemoveAreaTrigger.
        m_AreaTriggers[info.m_GameObject].m_PrefabInfo = info;
    }

    /// <summary>
    /// Scene objects (trampolines, traps) are areas that are not pooled and are not given back when
    /// they end.
    /// </summary>
    public void PrepareTriggerAreaFullMethod_SceneObjects(ushort creationTime, GameObject obj, ElementBase spell, float duration, float period, bool destroyPlayers = false, bool instantTrigger = false)
    {
        // A SpellTriggerArea is added when the object has none, so SetEffect always has a trigger.
        // m_PrefabInfo stays null, so removal only stops collisions.
        SpellTriggerArea trigger = obj.GetComponent<SpellTriggerArea>();
        if (trigger == null)
            trigger = obj.AddComponent<SpellTriggerArea>();
        trigger.SetEffect(spell, duration, period, destroyPlayers, instantTrigger);
        AddAreaTrigger(obj, creationTime, spell, duration, trigger);
    }

    /// <summary>
    /// The entry leaves the map before anything is sent, so a second call for the same object does
    /// nothing. The deciding side announces only areas with a spell. A pooled area then goes back
    /// to PrefabsBuffer, while a scene area stops its collisions and stays in the scene.
    /// </summary>
    public void RemoveAreaTrigger(GameObject obj, SpellTrigger.DestroyType type, ushort mobId)
    {
        AreaTrigger area;
        if (!m_AreaTriggers.TryGetValue(obj, out area))
            return;
        m_AreaTriggers.Remove(obj);
        if (IsResponsibleForDecisions() && area.m_Spell != null)
        {
            SendRPCToAllConnection(this, (byte)UnnyMessages.ServerRemoveAreaTrigger, area.time, area.parent, mobId,
                area.m_Spell.GetSpellUniqueId(), (byte)type);
        }
        if (area.m_PrefabInfo != null)
            PrefabsBuffer.LetPrefabGo(obj);
        else if (area.m_Trigger != null)
            area.m_Trigger.StopCollisions();
    }

    public void SRmvATr(ushort time, ushort parent, ushort mobId, byte spellId, byte type)
    {
        // Returns right after the first match, because RemoveAreaTrigger changes m_AreaTriggers
        // and the enumeration could not continue.
        foreach (AreaTrigger area in m_AreaTriggers.Values)
        {
            if (area.time == time && area.parent == parent)
            {
                RemoveAreaTrigger(area.m_Object, (SpellTrigger.DestroyType)type, mobId);
                return;
            }
        }
    }

    private void UpdateAreaTriggers(float deltaTime)
    {
        if (m_AreaTriggers.Count == 0)
            return;
        // Finished areas are collected first and removed after the loop, because removal edits the
        // dictionary being enumerated. An area with 0.05 left and a 0.1 frame reaches -0.05 and is
        // removed that frame with DestroyType.Normal and mob id 0.
        List<GameObject> finished = null;
        foreach (AreaTrigger area in m_AreaTriggers.Values)
        {
            area.m_TimeLeft -= deltaTime;
            if (area.m_TimeLeft <= 0)
            {
                if (finished == null)
                    finished = new List<GameObject>();
                finished.Add(area.m_Object);
            }
        }
        if (finished == null)
            return;
        foreach (GameObject obj in finished)
            RemoveAreaTrigger(obj, SpellTrigger.DestroyType.Normal, 0);
    }

    /// <summary>
    /// After a reconnect the server lists the triggers that still exist; the others are gone.
    /// </summary>
    public void ClearOldTriggers(JSONArray can_trs, JSONArray cant_trs)
    {
        // Areas are checked against can_trs and balls against cant_trs; a null array keeps nothing
        // of its kind. Areas go through RemoveAreaTrigger, which returns them to the pool and may
        // announce them, while balls are destroyed without a message.
        List<GameObject> old = new List<GameObject>();
        foreach (AreaTrigger area in m_AreaTriggers.Values)
        {
            if (!ContainsTrigger(can_trs, area.time, area.parent))
                old.Add(area.m_Object);
        }
        foreach (GameObject obj in old)
            RemoveAreaTrigger(obj, SpellTrigger.DestroyType.Instant, 0);

        old.Clear();
        foreach (BallTrigger ball in m_BallTriggers.Values)
        {
            if (!ContainsTrigger(cant_trs, ball.time, ball.parent))
                old.Add(ball.m_Object);
        }
        foreach (GameObject obj in old)
            DestroyBallTrigger(obj, SpellTrigger.DestroyType.Instant);
    }

    private static bool ContainsTrigger(JSONArray triggers, ushort time, ushort parent)
    {
        // Each entry's "time" and "parent" are compared as ints with the ushort values, so {time:
        // 300, parent: 12} matches a trigger created at 300 by caster 12.
        if (triggers == null)
            return false;
        for (int i = 0; i < triggers.Count; ++i)
        {
            if (triggers[i]["time"].AsInt == time && triggers[i]["parent"].AsInt == parent)
                return true;
        }
        return false;
    }

    public void RemoveAllTriggers()
    {
        // Keys are copied and the maps cleared before the objects go back to PrefabsBuffer;
        // nothing is announced.
        List<GameObject> areas = new List<GameObject>(m_AreaTriggers.Keys);
        m_AreaTriggers.Clear();
        foreach (GameObject obj in areas)
            PrefabsBuffer.LetPrefabGo(obj);
        List<GameObject> balls = new List<GameObject>(m_BallTriggers.Keys);
        m_BallTriggers.Clear();
        foreach (GameObject obj in balls)
            PrefabsBuffer.LetPrefabGo(obj);
    }

    public void AddObjectWithoutTrigger(GameObject obj)
    {
        m_ObjectsWithoutTrigger.Add(obj);
    }

    public void RemoveObjectWithoutTrigger(GameObject obj)
    {
        m_ObjectsWithoutTrigger.Remove(obj);
    }

    #endregion

    #region Items

    /// <summary>
    /// Keyed by the item's instance id; an item with the same id replaces the earlier entry without
    /// destroying it.
    /// </summary>
    public void AddDropItem(ItemOnTheFloor item)
    {
        m_DropItems[item.m_ItemInstanceId] = item;
    }

    public void RemoveDropItem(ItemOnTheFloor item, GamePlayer player)
    {
        m_DropItems.Remove(item.m_ItemInstanceId);
    }

    /// <summary>
    /// The item is forgotten and destroyed locally, nothing is sent, and null is ignored.
    /// </summary>
    public void DestroyItemWithoutSync(ItemOnTheFloor item)
    {
        if (item == null)
            return;
        m_DropItems.Remove(item.m_ItemInstanceId);
        item.DestroyItem(this);
    }

    /// <summary>
    /// The items on the floor, keyed by instance id: "id" item, "s" stack, "x/y/z" position, "c"
    /// cell (ItemOnTheFloor.Serialize). Local items the server doesn't list are removed.
    /// </summary>
    public void DeserializeItems(JSONClass j)
    {
        // Works in two passes. First, local items whose id is not a key in j are destroyed; then
        // each key not yet known is dropped on the floor. Keys must be decimal ints, since
        // int.Parse throws on anything else. With local items {5, 9} and keys {"9","12"}, 5 is
        // destroyed, 9 is kept as it is and 12 is created.
        List<ItemOnTheFloor> old = new List<ItemOnTheFloor>(m_DropItems.Values);
        foreach (ItemOnTheFloor item in old)
        {
            if (!j.ContainsKey(item.m_ItemInstanceId.ToString()))
                DestroyItemWithoutSync(item);
        }
        foreach (KeyValuePair<string, JSONNode> pair in j)
        {
            int instanceId = int.Parse(pair.Key);
            if (m_DropItems.ContainsKey(instanceId))
                continue;
            JSONNode node = pair.Value;
            ItemOnTheFloor.DropItemOnTheFloor(node["c"].AsInt, new Vector3Short(node).GetFloatVector(), this, instanceId,
                (ushort)node["s"].AsInt, node["id"].AsInt, false);
        }
    }

    #endregion

    #region Player actions

    /// <summary>
    /// Needs m_LandLord, and returns whatever the profile reports.
    /// </summary>
    public InstanceErrors TryToTakeCrystals(int price)
    {
        return m_LandLord.TryToTakeCrystals(price);
    }

    /// <summary>
    /// Unlocks a hero for its price (the instant price needs no hero building), taken before the
    /// request. The new character arrives in the CC push (OnCharCreated).
    /// </summary>
    public InstanceErrors CreateCharacter(HeroType type, bool buyInstantly)
    {
        // Checks run in order: profile present, hero not owned, hero building present unless
        // buying instantly, then the price. A player who already has the hero gets
        // AlreadyHaveThisItem even with buyInstantly.
        if (m_LandLord == null)
            return InstanceErrors.NoLandlord;
        if (m_LandLord.HasCharacter(type))
            return InstanceErrors.AlreadyHaveThisItem;
        if (!buyInstantly && !m_BuildingManager.DoIHaveBuildingForHero(type))
            return InstanceErrors.NoHeroAltar;
        InstanceErrors error = m_LandLord.TryToTakeResources(buyInstantly ? CommonParameters.GetCharsInfo().GetInstantPrice(type) : CommonParameters.GetCharsInfo().GetPrice(type));
        if (error != InstanceErrors.NoError)
            return error;
        m_RequestManager.CreateCharacter(type, m_LandLord.CurChar, buyInstantly, GUIEventManager.OnCreateChar);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Another hero of the same player: the scene is entered again with that character.
    /// </summary>
    public void SwitchCharacter(string charId)
    {
        // An unknown character, or the one already in play, fails with OnSwitchCharacter(false,
        // false). Otherwise both ids are switched before reconnecting to the same level.
        if (m_LandLord == null || !m_LandLord.HasCharacter(charId) || string.Equals(charId, m_MyCharacterId))
        {
            GUIEventManager.OnSwitchCharacter(false, false);
            return;
        }
        m_MyCharacterId = charId;
        m_LandLord.CurChar = charId;
        GUIEventManager.OnSwitchCharacter(true, false);
        BaseNetwork.m_Instance.ConnectToRoom(GetLevelName(), charId);
    }

    /// <summary>
    /// The outgoing request is recorded locally before the server is asked, and no callback handles
    /// the reply.
    /// </summary>
    public InstanceErrors AddFriend(string playerId)
    {
        if (m_LandLord == null)
            return InstanceErrors.NoLandlord;
        InstanceErrors error = m_LandLord.GetFriendsInfo().CanAddFriend(playerId);
        if (error != InstanceErrors.NoError)
            return error;
        m_LandLord.GetFriendsInfo().AddOutcomeFriendRequest(playerId);
        m_RequestManager.AddFriend(playerId, null);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Needs m_LandLord, and a refused removal returns silently. Otherwise the friend leaves the
    /// local list, the server and the chat, and the GUI gets the removed entry.
    /// </summary>
    public void RemoveFriend(string playerId)
    {
        if (m_LandLord.GetFriendsInfo().CanRemoveFriend(playerId) != InstanceErrors.NoError)
            return;
        FriendInfo friend = m_LandLord.GetFriendsInfo().RemoveFriend(playerId);
        m_RequestManager.RemoveFriend(playerId, null);
        DorsaLor.Network.Chat.Chat.GetInstance().RemoveFriend(playerId);
        GUIEventManager.OnFriendRemovedMeRequest(friend);
    }

    /// <summary>
    /// The server and the chat are told whenever the request can be accepted; the GUI hears only
    /// when AcceptFriendRequest returns an entry.
    /// </summary>
    public void AcceptFriend(string playerId)
    {
        if (m_LandLord.GetFriendsInfo().CanAcceptFriendRequest(playerId) != InstanceErrors.NoError)
            return;
        FriendInfo friend = m_LandLord.GetFriendsInfo().AcceptFriendRequest(playerId);
        m_RequestManager.AcceptFriend(playerId, null);
        DorsaLor.Network.Chat.Chat.GetInstance().AcceptFriendSubscribe(playerId);
        if (friend != null)
            GUIEventManager.OnFriendRequestAccepted(friend);
    }

    /// <summary>
    /// Local state changes first, then the server is told; the chat is not involved.
    /// </summary>
    public void DeclineFriend(string playerId)
    {
        if (m_LandLord.GetFriendsInfo().CanDeclineFriendRequest(playerId) != InstanceErrors.NoError)
            return;
        m_LandLord.GetFriendsInfo().DeclineFriendRequest(playerId);
        m_RequestManager.DeclineFriend(playerId, null);
    }

    /// <summary>
    /// Both overloads send the current character as the inviter; the second also passes
    /// partyNumber.
    /// </summary>
    public void InviteToParty(string playerId)
    {
        m_RequestManager.InviteToParty(m_LandLord.CurChar, playerId);
    }

    public void InviteToParty(string playerId, int partyNumber)
    {
        m_RequestManager.InviteToParty(m_LandLord.CurChar, playerId, partyNumber);
    }

    public void KickFromParty(string playerId)
    {
        m_RequestManager.KickFromParty(playerId);
    }

    public void LeaveParty()
    {
        m_RequestManager.LeaveParty();
    }

    public void SwitchPartyNumber(string playerId1, string playerId2)
    {
        m_RequestManager.SwitchPartyNumber(playerId1, playerId2);
    }

    public void UpdatePlayerPartyInfo()
    {
        m_RequestManager.UpdatePlayerPartyInfo(m_LandLord.CurChar);
    }

    /// <summary>
    /// Passes 0 as the third argument. On failure the reply goes to the party info; on success
    /// nothing more happens here.
    /// </summary>
    public void JoinCustomMatch(string partyId)
    {
        m_RequestManager.JoinCustomMatchRequest(m_LandLord.CurChar, partyId, 0, request =>
        {
            if (request.m_Status == RequestStatus.Failed)
                m_LandLord.GetPartyInfo().OnFailedToJoinParty(request.m_Responce);
        });
    }

    /// <summary>
    /// Returns NoError as soon as the request is sent; a later failure shows the reply's "reason"
    /// through the GUI.
    /// </summary>
    public InstanceErrors ChangeCustomMatchInfo(string arenaName)
    {
        if (m_LandLord == null)
            return InstanceErrors.NoLandlord;
        if (string.IsNullOrEmpty(arenaName))
            return InstanceErrors.WrongParameters;
        m_RequestManager.ChangeCustomMatchInfoRequest(m_LandLord.CurChar, arenaName, request =>
        {
            if (request.m_Status == RequestStatus.Failed)
                GUIEventManager.OnCustomMatchChangedInfoFailed(request.m_Responce["reason"]);
        });
        return InstanceErrors.NoError;
    }

    public void BanUser(string playerId, int duration, string reason)
    {
        m_RequestManager.BanUser(playerId, duration, reason);
    }

    public void CreateLinkingCode()
    {
        m_RequestManager.CreateLinkingCode();
    }

    /// <summary>
    /// Only failure is handled in this callback, showing the reply's "error" through the GUI.
    /// </summary>
    public void UseLinkingCode(string code)
    {
        m_RequestManager.UseLinkingCode(code, request =>
        {
            if (request.m_Status == RequestStatus.Failed)
                GUIEventManager.OnLinkingCodeUsedWithError(request.m_Responce["error"]);
        });
    }

    /// <summary>
    /// The badge's crystals are taken before asking; the badge joins the player's badges once the
    /// server confirms the purchase; the badge screen hears the answer either way.
    /// </summary>
    public InstanceErrors BuyBadge(int id)
    {
        // The checks run before any crystals are taken: profile, then badge not yet owned, then
        // the price ShopParameters gives for id.
        if (m_LandLord == null)
            return InstanceErrors.NoLandlord;
        if (m_LandLord.GetBadgesInfo().HasBadge(id))
            return InstanceErrors.AlreadyHaveThisItem;
        InstanceErrors error = m_LandLord.TryToTakeCrystals(ShopParameters.GetBadges().GetBadge(id).GetPrice());
        if (error != InstanceErrors.NoError)
            return error;
        m_RequestManager.BuyBadgeRequest(id, request =>
        {
            if (request.m_Status == RequestStatus.Success)
                m_LandLord.GetBadgesInfo().AddBadge(id);
            GUIEventManager.OnBuyBadge(request.m_Status);
        });
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Emblem, border and colour go to the server packed into one int.
    /// </summary>
    public void SwitchBadge(BadgeData badge)
    {
        // The badge becomes active locally before the server answers, and the answer only reaches
        // the GUI. Needs m_LandLord.
        int packed = badge.ToInt();
        m_LandLord.GetBadgesInfo().SetActive(packed);
        m_RequestManager.SwitchBadgeRequest(packed, request => GUIEventManager.OnSwitchBadge(request.m_Status));
    }

    /// <summary>
    /// Only an owned skin that is not the current one is asked for. Once the server agrees it
    /// becomes current and the planet room is joined again, as after buying a skin.
    /// </summary>
    public InstanceErrors SwitchPlanetSkin(string skin)
    {
        if (m_LandLord == null)
            return InstanceErrors.NoLandlord;
        if (string.Equals(m_LandLord.PlanetInfo.CurrentSkin, skin))
            return InstanceErrors.ThisSkinIsAlreadyActive;
        if (!m_LandLord.PlanetInfo.HasSkin(skin))
            return InstanceErrors.YouDontHaveThisSkin;
        // On failure nothing changes, and the caller has already received NoError. On success the
        // loader splash is shown and PlanetScene is joined again with the current character.
        m_RequestManager.SwitchPlanetSkinRequest(skin, request =>
        {
            if (request.m_Status != RequestStatus.Success)
                return;
            m_LandLord.PlanetInfo.CurrentSkin = skin;
            GUIManager.ShowLoader(PrefabUnsorted.LoaderSplash2, false);
            BaseNetwork.m_Instance.ConnectToRoom("PlanetScene", m_MyCharacterId, true);
        });
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Looking for an opponent costs one energy and the search price in magic.
    /// </summary>
    public InstanceErrors HasEnoughResourcesForAttack()
    {
        // Checks run in order: profile, energy, magic. With 0 energy the result is NotEnoughEnergy
        // even when magic is short too.
        if (m_LandLord == null)
            return InstanceErrors.NoLandlord;
        if (m_LandLord.Energy < 1)
            return InstanceErrors.NotEnoughEnergy;
        if (!m_LandLord.HasEnoughMagicForAttack())
            return InstanceErrors.NotEnoughMagic;
        return InstanceErrors.NoError;
    }

    public InstanceErrors AskForRevenge(string charId, string targetPlayerId, string historyId, BaseRequest.EventCallback callback)
    {
        // Resources are checked before the request rate. WaitingForPlanetToAttack is set only when
        // both pass, just before the request goes out.
        InstanceErrors error = HasEnoughResourcesForAttack();
        if (error != InstanceErrors.NoError)
            return error;
        if (!m_RequestManager.CanAskToAttack())
            return InstanceErrors.CantRequestInfoVeryOften;
        m_RequestManager.WaitingForPlanetToAttack();
        m_RequestManager.AskForRevenge(charId, targetPlayerId, historyId, callback);
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// A rehearsal attack on the player's own planet. Buildings and traps start with their HP
    /// divided by the given numbers (0 keeps it full).
    /// </summary>
    public void TestAttackOnMyPlanet(int buildingsHPDivider, int trapsHPDivider, bool showGUI = false)
    {
        // The mode changes first, then each building's HP is divided: divider 2 halves it, and a
        // TrapBuilding uses trapsHPDivider instead of buildingsHPDivider.
        SetGameType(GameType.PlanetAttackTest);
        foreach (BuildingBase building in m_BuildingManager.GetAllBuildings().Values)
        {
            int divider = building is TrapBuilding ? trapsHPDivider : buildingsHPDivider;
            if (divider > 0)
                building.HitPoints = building.MaxHitPoints / divider;
        }
        if (showGUI)
            GUIManager.m_Instance.ChangeGUIToPlanetAttackWalkMode(true);
    }

    /// <summary>
    /// After a tutorial fight the planet's buildings are whole again.
    /// </summary>
    public void ResetPlanet(bool restoreHP)
    {
        // The mode returns to Planet either way; HP is restored only when restoreHP is true.
        SetGameType(GameType.Planet);
        if (!restoreHP)
            return;
        foreach (BuildingBase building in m_BuildingManager.GetAllBuildings().Values)
            building.HitPoints = building.MaxHitPoints;
    }

    public void StartTutorialDefence()
    {
        SetGameType(GameType.PlanetTutorialDefence);
    }

    /// <summary>
    /// A scripted quest is done; the server confirms with the QCom push.
    /// </summary>
    public void RequestQuestToComplete(int questId)
    {
        m_RequestManager.RequestQuestToComplete(questId, null);
    }

    public void LeaveSceneRequest()
    {
        m_RequestManager.LeaveScene(null);
    }

    public void LeavePlanetRequest()
    {
        m_RequestManager.LeavePlanetAttack(null);
    }

    public static void SReturnToPlanet()
    {
        BaseNetwork.m_Instance.OnReturnToPlanet();
    }

    /// <summary>
    /// From building the planet to walking on it, with the explore window: the building camera
    /// lets go and the hero takes the input; instantly skips the camera and window animations.
    /// </summary>
    public void SwitchToWalkingMode(bool walking, bool instantly = false)
    {
        if (!walking)
        {
            SwitchToBuildingPlanet();
            return;
        }
        // Needs m_MyPlayer, InputControllerBuildings.m_Instance and GUIManager.m_Instance. The
        // mode is set before the building manager, input and GUI are switched.
        SetGameType(GameType.PlanetWalking);
        m_BuildingManager.ModeWasChangedToWalking();
        InputControllerBuildings.m_Instance.Deactivate();
        m_MyPlayer.SetInputActive(true, !instantly);
        GUIManager.m_Instance.ChangeGUIToPlanetAttackWalkMode(!instantly);
    }

    /// <summary>
    /// The hero lets go of the input and the building camera takes it back. The GUI side is
    /// switched by GUIManager.SwitchToPlanetViewMode.
    /// </summary>
    public void SwitchToBuildingPlanet()
    {
        // Needs m_MyPlayer and InputControllerBuildings.m_Instance.
        SetGameType(GameType.Planet);
        m_MyPlayer.SetInputActive(false);
        InputControllerBuildings.m_Instance.Activate(true);
    }

    /// <summary>
    /// Moving between PlanetAttack and PlanetAttackView keeps IsPlanetAttack true in both modes.
    /// </summary>
    public void SwitchToPlanetAttack()
    {
        SetGameType(GameType.PlanetAttack);
    }

    public void SwitchToPlanetViewWhileAttack()
    {
        SetGameType(GameType.PlanetAttackView);
    }

    public void SwitchToPlanetAttackFromView()
    {
        SetGameType(GameType.PlanetAttack);
    }

    /// <summary>
    /// With animate, the camera turns toward the player's transform; otherwise it jumps to the
    /// player's position. Nothing happens without a player or a building input controller.
    /// </summary>
    public void RotateCameraToPlayer(bool animate, bool tutorial = false)
    {
        if (m_MyPlayer == null || InputControllerBuildings.m_Instance == null)
            return;
        if (animate)
            InputControllerBuildings.m_Instance.RotateToTransform(null, m_MyPlayer.m_Transform, tutorial);
        else
            InputControllerBuildings.m_Instance.SetCameraAtPoint(m_MyPlayer.m_Transform.position, false);
    }

    public void RotateCameraToSelectedBuilding()
    {
        if (m_BuildingManager.m_SelectedBuilding != null && InputControllerBuildings.m_Instance != null)
            InputControllerBuildings.m_Instance.RotateToTransform(null, m_BuildingManager.m_SelectedBuilding.transform);
    }

    public void RequestToActivateImmune()
    {
        // Sent through this GameManager's own view with no arguments; on the server nothing is
        // sent.
        SendRPCToServer((byte)UnnyMessages.ClientActivateImmune);
    }

    /// <summary>
    /// The shield lasts the daily bonus duration times scale, added to a shield still running.
    /// </summary>
    public void ActivateShieldFromDailyBonus(float scale)
    {
        // The shield extends from the later of now and its current end, and duration times scale
        // is rounded by adding 0.5 before truncating. With a shield ending 100 after now, duration
        // 3600 and scale 1.5, the new end is now + 100 + 5400.
        long start = Math.Max(ServerTime.GetServerTime(), m_LandLord.GetShieldEndTime());
        m_LandLord.SetShieldEndTime(start + (long)(DailyBonus.GetBonusBoostDuration() * scale + 0.5f));
    }

    public void OnChatNewMail()
    {
        // Mail is fetched only when the profile already has mail loaded.
        if (m_LandLord != null && m_LandLord.GetMyMail() != null)
            m_RequestManager.GetMails(null);
    }

    #endregion

    #region Server push

    /// <summary>
    /// CreationFailed, PlayerWasExcluded and ArenaWasCanceled each tell RequestManager first, then
    /// the GUI.
    /// </summary>
    public void CreationFailed(string reason)
    {
        m_RequestManager.CreationFailed();
        GUIEventManager.OnArenaSceneCreateFail(reason);
    }

    public void PlayerWasExcluded()
    {
        m_RequestManager.PlayerWasExcluded();
        GUIEventManager.OnArenaConfirmFailed(true);
    }

    public void ArenaWasCanceled()
    {
        m_RequestManager.PlayerCanceledQueue();
        GUIEventManager.OnArenaWasCanceled();
    }

    /// <summary>
    /// The matched arena is ready: the player goes there with the current character.
    /// </summary>
    public void SceneIsReady(JSONClass json)
    {
        // The connection details from "ip", "port", "wport" and "pas" are set before ConnectToRoom
        // joins the room named "name".
        m_RequestManager.PlayerWentToScene();
        GUIEventManager.OnArenaSceneIsReady(json);
        BaseNetwork.m_Instance.SetInstanceInfo(json["ip"], json["port"].AsInt, json["wport"].AsInt, json["pas"]);
        BaseNetwork.m_Instance.ConnectToRoom(json["name"], m_MyCharacterId);
    }

    /// <summary>
    /// Another player's planet is shown in place of the own one; a visit from a visit swaps it.
    /// </summary>
    public void VisitOtherPlanet(JSONClass info)
    {
        // With a VisitManager present, the game type is left unchanged.
        if (VisitManager.m_Instance != null)
        {
            m_BuildingManager.VisitPlanetFromVisitMode(info);
            return;
        }
        SetGameType(GameType.PlanetVisit);
        m_BuildingManager.VisitPlanetFromJson(info);
    }

    public void OnCharCreated(JSONClass json)
    {
        // The new character's json is added to the profile; the GUI gets OnSwitchCharacter(true,
        // true), unlike SwitchCharacter's (true, false).
        m_LandLord.AddCharacterInfo(json["character"].AsObject);
        GUIEventManager.OnSwitchCharacter(true, true);
    }

    public void OnCharDeleted(JSONClass json)
    {
        m_LandLord.DeleteCharacter(json["charId"]);
    }

    public void OnPlanetAttacksHistoryReceived(JSONClass json)
    {
        GUIEventManager.OnPlanetAttackHistory(json);
    }

    /// <summary>
    /// The player was banned in the chat: the chat keeps the ban until it ends.
    /// </summary>
    public void OnUserWasBanned(JSONClass ban)
    {
        DorsaLor.Network.Chat.Chat.GetInstance().Baned(ban);
        GUIEventManager.OnBanned();
    }

    /// <summary>
    /// A player's chat ban: the chat tells the global room of it.
    /// </summary>
    public void OnBanned(JSONClass chat)
    {
        DorsaLor.Network.Chat.Chat.GetInstance().SendChatBanMessage(chat["player_id"], chat["reason"], chat["duration"].AsInt, chat["name"]);
        GUIEventManager.OnBanned();
    }

    public void OnCodeRedeemed(JSONClass json)
    {
        // Only a "status" of "ok" applies "value" to the profile; the GUI sees every reply.
        if (string.Equals((string)json["status"], "ok"))
            m_LandLord.OnPromocodeRedeemed(json["value"].AsObject);
        GUIEventManager.OnPromoCodeRedeem(json);
    }

    /// <summary>
    /// A purchase confirmed by the server; an item the shop doesn't know shows nothing.
    /// </summary>
    public void OnCrystalsBought(string item, InAppValidationApi.Store store)
    {
        ShopParameters.InAppPurchase purchase = ShopParameters.GetPurchase(item);
        if (purchase != null)
            GUIEventManager.OnCrystalsBought(purchase);
    }

    /// <summary>
    /// Crystal values are summed with int.Parse and heroes are parsed as HeroType; planet skins are
    /// added to the profile at once with an empty JSON value. Items Crystals "100", Crystals "50"
    /// and one Hero give the GUI 150 crystals and one hero.
    /// </summary>
    public void OnBundleBought(string item, ShopParameters.ShopBundle bundle, JSONClass meta)
    {
        int crystals = 0;
        List<HeroType> heroes = new List<HeroType>();
        foreach (ShopParameters.ShopBundleItem bundleItem in bundle.GetItems())
        {
            if (bundleItem.GetItemType() == ShopParameters.ShopBundleItem.ShopBundleItemType.Crystals)
                crystals += int.Parse(bundleItem.GetValue());
            else if (bundleItem.GetItemType() == ShopParameters.ShopBundleItem.ShopBundleItemType.Hero)
                heroes.Add(EnumHelper.ParseEnum<HeroType>(bundleItem.GetValue()));
            else if (bundleItem.GetItemType() == ShopParameters.ShopBundleItem.ShopBundleItemType.PlanetSkin)
                m_LandLord.PlanetInfo.Skins[bundleItem.GetValue()] = new JSONClass();
        }
        GUIEventManager.OnPackBoughtClbck(bundle.GetName(), crystals, heroes, true);
    }

    /// <summary>
    /// The store purchases the server found (FULFILL or REVOKE) are shown; the purchase window asks
    /// to fulfil them once the player has seen them.
    /// </summary>
    public void OnInAppsChecked(JSONClass json)
    {
        GUIEventManager.OnInAppsBought(GetInApps(json));
    }

    public void OnFulFillInApps(JSONClass json)
    {
        GUIEventManager.OnInAppsFulFilled(GetInApps(json));
    }

    /// <summary>
    /// The push's in-apps by item id; an item the shop doesn't know is left out.
    /// </summary>
    private static Dictionary<ShopParameters.InAppPurchase, string> GetInApps(JSONClass json)
    {
        // Values are the json strings keyed by purchase; a purchase reached from two keys keeps
        // the last value.
        Dictionary<ShopParameters.InAppPurchase, string> items = new Dictionary<ShopParameters.InAppPurchase, string>();
        foreach (KeyValuePair<string, JSONNode> pair in json[JSONConstants.InApps].AsObject)
        {
            ShopParameters.InAppPurchase purchase = ShopParameters.GetPurchase(pair.Key);
            if (purchase != null)
                items[purchase] = (string)pair.Value;
        }
        return items;
    }

    /// <summary>
    /// A request already pending, or from a friend, changes nothing and is not shown again.
    /// </summary>
    public void OnIncomeFriendRequest(JSONClass friend)
    {
        FriendInfo info = m_LandLord.GetFriendsInfo().AddIncomeFriendRequest(friend);
        if (info != null)
            GUIEventManager.OnIncomeFriendRequest(info);
    }

    /// <summary>
    /// A null result means nothing new, so the chat and GUI are skipped.
    /// </summary>
    public void OnAcceptedFriendRequest(JSONClass friend)
    {
        FriendInfo info = m_LandLord.GetFriendsInfo().OnAcceptedFriend(friend);
        if (info == null)
            return;
        DorsaLor.Network.Chat.Chat.GetInstance().AddFriend(info.GetId());
        GUIEventManager.OnAcceptedFriendRequestCallBack(info);
    }

    /// <summary>
    /// The chat and GUI are updated only when the profile reports a change; the GUI gets a new
    /// FriendInfo built from the push.
    /// </summary>
    public void OnFriendRemovedMeRequest(JSONClass friend)
    {
        if (!m_LandLord.GetFriendsInfo().OnRemovedMeFromFriends(friend))
            return;
        DorsaLor.Network.Chat.Chat.GetInstance().RemoveFriend(friend["id"]);
        GUIEventManager.OnFriendRemovedMeRequest(new FriendInfo(friend));
    }

    /// <summary>
    /// This and OnFBFriendsSynced both replace the friends data from the "friends" array.
    /// </summary>
    public void OnFriendsInfo(JSONClass json)
    {
        m_LandLord.GetFriendsInfo().RefreshFriendsInfo(json["friends"].AsArray);
    }

    public void OnFBFriendsSynced(JSONClass value)
    {
        m_LandLord.GetFriendsInfo().RefreshFriendsInfo(value["friends"].AsArray);
    }

    public void OnLinkingCodeCreated(JSONClass json)
    {
        GUIEventManager.OnLinkingCodeCreated(json["code"]);
    }

    public void OnLinkingCodeUsed(JSONClass value)
    {
        GUIEventManager.OnLinkingCodeUsed(value["id"], value["pas"]);
    }

    /// <summary>
    /// Guild pushes go straight to the GUI with fields taken from the json; no local state changes
    /// here.
    /// </summary>
    public void OnInvitedToGuild(JSONClass guild)
    {
        GUIEventManager.OnInvitedToGuild(guild["name"], guild["id"], guild["inviter_name"], guild["inviter_id"]);
    }

    public void OnInviteToGuild(JSONClass guild)
    {
        GUIEventManager.OnInviteToGuildResult(guild["result"]);
    }

    public void OnApproveInviteToGuild(JSONClass guild)
    {
        GUIEventManager.OnApproveInviteToGuild();
    }

    public void OnDeclineInviteToGuild(JSONClass guild)
    {
        GUIEventManager.OnDeclineInviteToGuild();
    }

    public void OnInviteToGuildApproved(JSONClass guild)
    {
        GUIEventManager.OnInviteToGuildApproved(guild["player_name"], guild["player_id"]);
    }

    public void OnInviteToGuildDeclined(JSONClass guild)
    {
        GUIEventManager.OnInviteToGuildDeclined(guild["player_name"], guild["player_id"]);
    }

    /// <summary>
    /// The changed profile is not read; the GUI reloads the guild info.
    /// </summary>
    public void OnGuildChanged(PlayerInfo info)
    {
        GUIEventManager.OnGuildInfoLoad();
    }

    public void OnUpdateLastViewedGuildRank(CommonParameters.GuildsInfo.GuildRankInfo.Rank rank)
    {
        m_RequestManager.UpdateLastViewedGuildRank(rank);
    }

    public void OnUpdateLastViewedGuildLevel(int level)
    {
        m_RequestManager.UpdateLastViewedGuildLevel(level);
    }

    /// <summary>
    /// Party pushes go to the landlord's PartyInfo. OnLeaveParty and OnKickFromParty both end in
    /// PartyInfo.OnLeaveParty, and OnSwitchPartyNumber and OnSwitchedPartyNumber share one handler.
    /// </summary>
    public void OnInvitedToParty(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnInvitedToParty(party);
    }

    public void OnInviteToParty(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnPlayerInvite(party);
    }

    public void OnAcceptInviteToParty(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnAcceptInvite(party);
    }

    public void OnPlayerAcceptedInvite(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnPlayerAcceptedInvite(party);
    }

    public void OnPartyInfo(JSONClass party)
    {
        m_LandLord.GetPartyInfo().PartyInfoLoaded(party);
    }

    public void OnLeaveParty(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnLeaveParty();
    }

    public void OnKickFromParty(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnLeaveParty();
    }

    public void OnPlayerKickFromParty(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnPlayerWasKicked(party);
    }

    public void OnPlayerLeftParty(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnPlayerLeftParty(party);
    }

    public void OnPlayerStatusChanged(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnPlayerStatusChanged(party);
    }

    /// <summary>
    /// Besides the party info, the GUI gets the decliner's "id" and "name".
    /// </summary>
    public void OnPlayerDeclinedInviteParty(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnPlayerDeclinedInvite(party);
        GUIEventManager.OnPartyReject(new OnDeclineInviteArgs(party["id"], party["name"]));
    }

    public void OnCreateCustomMatch(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnCreateCustomMatch(party);
        GUIEventManager.OnCustomMatchStarted();
    }

    public void OnSwitchPartyNumber(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnSwitchPartyNumber(party);
    }

    public void OnSwitchedPartyNumber(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnSwitchPartyNumber(party);
    }

    public void OnJoinCustomMatch(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnJoinCustomMatch(party);
    }

    public void OnPlayerJoinedCustomMatch(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnPlayerJoinedCustomMatch(party);
    }

    public void OnChangeCustomMatchInfo(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnChangeCustomMatchInfo(party);
        GUIEventManager.OnCustomMatchChangedInfo();
    }

    public void OnChangedCustomMatchInfo(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnChangeCustomMatchInfo(party);
    }

    /// <summary>
    /// The profile is marked as a spectator before the GUI is told.
    /// </summary>
    public void OnBecomeASpectator(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnBecomeSpectator();
        GUIEventManager.OnBecomeASpectator();
    }

    public void OnAddSpectator(JSONClass party)
    {
        m_LandLord.GetPartyInfo().OnPlayerStatusChanged(party);
    }

    public void OnSpecatorGameStarted()
    {
        GUIEventManager.OnSpecatorGameStarted();
    }

    /// <summary>
    /// Whatever the party and its type, RequestManager.PartyJoinedArenaQueue is called with false.
    /// </summary>
    public void OnPartyDeleted(string partyId, PartyInfo.PartyType partyType)
    {
        m_RequestManager.PartyJoinedArenaQueue(false);
    }

    public void OnAchievementCompleted(JSONClass json)
    {
        // The achievement id is read as an int from "ach_id".
        m_LandLord.PlayerAchievements.OnAchievementCompleted(json["ach_id"].AsInt);
    }

    /// <summary>
    /// The seconds value goes to the GUI unchanged.
    /// </summary>
    public void OnInstanceReload(int seconds)
    {
        GUIEventManager.OnInstanceReload(seconds);
    }

    /// <summary>
    /// The league json goes unchanged to the landlord's league info.
    /// </summary>
    public void OnInstantLeagueUp(JSONClass league)
    {
        m_LandLord.GetLeagueInfo().OnInstantLeagueUp(league);
    }

    #endregion
}
