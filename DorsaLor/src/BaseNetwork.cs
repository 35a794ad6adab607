/*
 * Extends the UnnyNet networking layer with the client's connection lifecycle: it holds outgoing
 * messages until authorization, converts 16-bit server time, maps level names to scenes, and
 * handles disconnections. ConnectToRoom stores the character id and level name and disconnects if
 * already a client. LoadSavedLevel, run directly or from the disconnect callback chain, loads the
 * scene. The scene-loaded handler then schedules ConnectWhenGameIsReady through GameHelper. On
 * connection an Authorization message carries the password and character id, and the server's
 * AuthorizationComplete assigns view ids and sets the Authorized status. The disconnect handler
 * reads m_ReconnectType and m_LastDisconnectionReason to choose between auto-reconnect, returning
 * to the planet, or showing an error window.
 */
using System;
using System.Collections;
using Fabric.Crashlytics;
using FENNOVO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DorsaLor.Network.API;
using DorsaLor.Scripts;

public class BaseNetwork : UnnyNet
{
    // The time to close the planet if there are no players on it
    private const int PlanetCloseTime_Disconnection = 180;

    private const int PlanetCloseTime_Arena         = 6;

    // the time of one game round
    private const int SceneStartTime = 30;

    // The world need to know when player is going to connect back
    private const int SceneDisconnectionWaitingTime = 60;

    // min time of scene stay
    private const int SceneMinStartTime = 60;

    #region LEVELS

    public const string PlanetScene   = "PlanetScene";
    public const string HexesScene    = "HexesScene";
    public const string _SceneLoader  = "SceneLoader";
    public const string PlanetSceneBR = "PlanetSceneBR";
    #endregion

    // Interpolation
    public static int NetworkInterpolationBackTime = 2;

    public const int NetworkInterpolationBackTimeMin = 0;
    public const int NetworkInterpolationBackTimeMax = 30;

    // Extrapolation
    public const int NetworkExtrapolationTime = 2; // after the time loss is possible

    public static string characterId = "1604_1";

    /// <summary>
    /// Default ports only seed the listening fields; SetInstanceInfo and SetPorts overwrite them.
    /// </summary>
    private const int DEF_PORT  = 6532;
    private const int DEF_WPORT = 6533;

    public int m_ListeningPort    = DEF_PORT;
    public int m_ListeningWebPort = DEF_WPORT;

    /// <summary>
    /// Filled by SetInstanceInfo with the first address DNS returns for the host, and used by
    /// ConnectWhenGameIsReady.
    /// </summary>
    public string m_PublicIP = string.Empty;

    public  int m_TargetFrameRate           = 30;
    /// <summary>
    /// Kept out of Unity serialization; it is sent to the server as the first parameter of the
    /// Authorization message.
    /// </summary>
    [NonSerialized] public string m_ConnectionPassword = "password";

    public  bool m_AutoConnect   = true;
    /// <summary>
    /// Updated only when an unexpected disconnection happens while the local player is on their own
    /// planet.
    /// </summary>
    public  Vector3 m_PlayerLastPos = Vector3.zero;
    [NonSerialized]
    public  MainServer m_MainServer;
    /// <summary>
    /// Assigned in Awake; PrepareNetwork checks it, and IsFrameNew and FrameAdditionalTime
    /// dereference it directly.
    /// </summary>
    public  static BaseNetwork m_Instance;
    /// <summary>
    /// Goes to None on each disconnection, to Connected on connection, and to Authorized only after
    /// an AuthorizationComplete with a nonzero view id.
    /// </summary>
    private enum ClientStatus
    {
        None,
        Connected,
        Authorized
    }

    /// <summary>
    /// ChangingScene marks a deliberate disconnection so the disconnect handler does not try to
    /// reconnect; AutoReconnect means reconnect attempts are being counted.
    /// </summary>
    public enum ReconnectType
    {
        None,
        AutoReconnect,
        ReconnectWithReload,
        ChangingScene
    }

    public delegate void EventNetworkStartedCallBack();
    /// <summary>
    /// Static chain invoked on every disconnection. Handlers are added with += and are cleared only
    /// when ConnectToServer() or ReturnAfterLeave resets the field.
    /// </summary>
    private static EventNetworkStartedCallBack m_DisconnectedFromServerCallback;

    private static string m_InstanceId;

    private ClientStatus _ClientStatus;

    /// <summary>
    /// Logs each transition, so status changes show up in the log.
    /// </summary>
    private ClientStatus m_ClientStatus
    {
        get { return _ClientStatus; }
        set
        {
            Debug.Log("Changing status from " + this._ClientStatus + " to " + value);
            _ClientStatus = value;
        }
    }

    /// <summary>
    /// High part of server time, counting periods of the 16-bit m_ServerTime; combined as
    /// hours*65535 + time.
    /// </summary>
    public static ushort m_ServerHours = 0;

    // Actions subscribing on events
    public static UnityAction<ReconnectType> m_OnCntToSrvGlblNtfClbck;
    public static UnityAction<ReconnectType> m_OnDscFromSrvGlblNtfClbck;
    public static UnityAction<string> m_OnClientReconnectToRoomClbck;

    /// <summary>
    /// Until the client is Authorized, only messages with forceSend pass to the base queue; all
    /// others are dropped and false is returned.
    /// </summary>
    public override bool AddMessageToQueue(UnnyNetView view, MessageType type, UnnyNetPlayer player, byte cmdId, bool forceSend, params object[] arg)
    {
        if (m_ClientStatus == ClientStatus.Authorized || forceSend)
        {
            return base.AddMessageToQueue(view, type, player, cmdId, forceSend, arg);
        }
        return false;
    }

    /// <summary>
    /// Gives the manager and its zero player view id 0 with no owner. An authorized client instead
    /// gets server-assigned ids in MessageWasReceived. The arena is prepared only outside the
    /// SceneLoader and Hexes scenes.
    /// </summary>
    public void SetViewIdForGameManager(GameManager manager)
    {
        AssignNetViewId(manager, null, 0);
        AssignNetViewId(manager.m_ZeroPlayer, null, 0);
        manager.InitAfterNetwork();
        if (SceneManager.GetActiveScene().name != _SceneLoader && SceneManager.GetActiveScene().name != HexesScene)
        {
            manager.m_ArenaManager.PrepareArenaForNetwork();
        }
    }

    /// <summary>
    /// Example: hours 2 and server time 100 give 2*65535+100 = 131170 sync frames, multiplied by
    /// the length of one sync frame.
    /// </summary>
    public static float GetTotalTime()
    {
        return (float)((m_ServerHours * 65535) + m_ServerTime) * OneSyncFrameTime();
    }

    /// <summary>
    /// Puts a 16-bit stamp into whichever period lies nearest the current server time. With server
    /// time 10 and stamp 65530 the gap is 65520, at least 32767, so the previous period is used.
    /// With server time 65530 and stamp 5 it uses the next period.
    /// </summary>
    public static double GetTimeFromUX(ushort time)
    {
        if (time - m_ServerTime >= 32767)
        {
            return ((m_ServerHours - 1) * 65535 + time) * OneSyncFrameTime();
        }
        if (m_ServerTime - time >= 32767)
        {
            return ((m_ServerHours + 1) * 65535 + time) * OneSyncFrameTime();
        }
        return ((m_ServerHours * 65535) + time) * OneSyncFrameTime();
    }

    /// <summary>
    /// Handles a single wraparound: stamp 65500 with server time 20 gives 65535-65500+20 = 55 sync
    /// frames. A stamp equal to server time gives 0.
    /// </summary>
    public static float GetTimePassedSince(ushort time) // return time in seconds, passed since specified time
    {
        if (m_ServerTime < time)
        {
            return (65535 - time + m_ServerTime) * OneSyncFrameTime();
        }
        return (m_ServerTime - time) * OneSyncFrameTime();
    }

    /// <summary>
    /// Returns true whenever m_Instance was null, even if the prefab failed to load. m_Instance
    /// itself is set in Awake, not here.
    /// </summary>
    public static bool PrepareNetwork()
    {
        if (m_Instance == null)
        {
            GameObject obj = Resources.Load("PermanentPrefabs/Network") as GameObject;
            if (obj != null)
            {
                obj = (GameObject)Instantiate(obj);
                obj.name = "Network";
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The fields change only after DNS resolution succeeds, so on a SocketException they keep
    /// their old values; the error is sent to Crashlytics and rethrown. Other exceptions propagate
    /// without being logged.
    /// </summary>
    public void SetInstanceInfo(string host, int port, string password)
    {
        try
        {
            m_PublicIP = System.Net.Dns.GetHostAddresses(host)[0].ToString();
            m_ListeningPort = port;
            m_ConnectionPassword = password;
        }
        catch (System.Net.Sockets.SocketException exception)
        {
            Crashlytics.RecordCustomException("SetInstanceInfo: SocketException", exception.Message + " for host[" + host + "]", Environment.StackTrace);
            throw exception;
        }
    }

    /// <summary>
    /// The web port is set only after the three-argument overload returns, so it also stays
    /// unchanged if resolution throws.
    /// </summary>
    public void SetInstanceInfo(string host, int port, int webPort, string password)
    {
        SetInstanceInfo(host, port, password);
        m_ListeningWebPort = webPort;
    }

    /// <summary>
    /// Stored in a static field, so the id is shared by every BaseNetwork instance.
    /// </summary>
    public void SetInstanceId(string instanceId)
    {
        m_InstanceId = instanceId;
    }

    public string GetInstanceId()
    {
        return m_InstanceId;
    }

    public static bool IsFrameNew()
    {
        return m_Instance.m_CurrentPhysicsFrame == 0;
    }


    /// <summary>
    /// Half of the current physics frame index: frame 0 gives 0 and frame 1 gives 0.5.
    /// </summary>
    public static float FrameAdditionalTime()
    {
        return m_Instance.m_CurrentPhysicsFrame / 2f;
    }

    /// <summary>
    /// On clients the GameManager is advanced with the base class's last delta time, and skipped
    /// while PrefabsBuffer reports loading.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (m_MainServer == null)
        {
            GameManager gameManager = GameManager.GetGameManager();
            if (gameManager != null && !PrefabsBuffer.IsLoadingNow())
            {
                gameManager.UpdateGameManager(m_LastDeltaTime);
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (m_MainServer == null)
        {
            GameManager gameManager = GameManager.GetGameManager();
            if (gameManager != null && !PrefabsBuffer.IsLoadingNow())
            {
                gameManager.FixedUpdateGameManager(m_LastFixedDeltaTime);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Asset cache entries expire after 14*24*60*60 = 1,209,600 seconds.
        Caching.expirationDelay = 14 * 24 * 60 * 60;
        m_Instance = this;

        // Survives scene loads, so the registered listeners and the pending connection state
        // persist across LoadScene calls.
        DontDestroyOnLoad(gameObject);

        UnnyNet.AddListenerDisconnectedFromServer(IxvotraNet_OnDisconnectedFromServer);

        UnnyNet.AddListenerFailedToConnect(_OnFailedToConnect);

        UnnyNet.AddListenerConnectedToServer(IxvotraNet_OnConnectedToServer);
        AnalyticsEvents.InitAnalytics();
    }

    /// <summary>
    /// Waits for the end of the frame before opening the error window; that window's action retries
    /// through ConnectWhenGameIsReady.
    /// </summary>
    private IEnumerator WaitForFrameToShowErrorWindow()
    {
        yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        GUIManager.m_Instance.ShowConnectionErrorMessage(ConnectWhenGameIsReady, "FailedToConnect", string.Empty);
    }

    private void _OnFailedToConnect(UnityEngine.Networking.NetworkError error)
    {
        StartCoroutine(WaitForFrameToShowErrorWindow());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AnalyticsEvents.CloseAnalytics();
    }

    /// <summary>
    /// Each character is 0x41 plus floor(26 * random value); for example 0.5 gives 65+13 = 78,
    /// which is 'N'.
    /// </summary>
    public static string RandomString(int size)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        char ch;
        for (int i = 0; i < size; i++)
        {
            ch = System.Convert.ToChar(System.Convert.ToInt32(Mathf.Floor(0x1A * UnityEngine.Random.value + 0x41)));
            builder.Append(ch);
        }
        return builder.ToString();
    }

    public void InitializeServer()
    {
        Debug.LogWarning("Starting server on port : " + m_ListeningPort + ":" + m_ListeningWebPort);
        StartServer(m_ListeningPort, m_ListeningWebPort);
    }

    /// <summary>
    /// If either port is 0, both stored ports stay unchanged.
    /// </summary>
    public void SetPorts(int port, int wPort)
    {
        Debug.Log("Ports : " + port + ":" + wPort);

        if (port == 0 || wPort == 0)
        {
            return;
        }

        m_ListeningPort     = port;
        m_ListeningWebPort  = wPort;
    }

    /// <summary>
    /// Defers server start until GameHelper reports the game is ready.
    /// </summary>
    private void StartServer()
    {
        GameHelper.m_Instance.AddCallbackWhenGameIsReady(InitializeServer);
    }

    private void DecConnectingReference()
    {
        GameHelper.m_Instance.DecReferencesCount("Connecting To Server...");
    }

    /// <summary>
    /// The frame rate comes from the player preference, not from m_TargetFrameRate. Every scene
    /// load then runs the Scene overload of OnGameLevelWasLoaded.
    /// </summary>
    private void Start()
    {
        Application.targetFrameRate = PlayerPrefsHelper.Is60Fps ? 60 : 30;
        SceneManager.sceneLoaded += OnGameLevelWasLoaded;
        IxvotraNotifications.InitNotifications();
        PrefabsBuffer.InitBuffer();
    }

    /// <summary>
    /// PrefabsBuffer is told before the load; the sceneLoaded handler later calls NewMapWasLoaded.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
        PrefabsBuffer.NewMapStartedToLoad();
        SceneManager.LoadScene(sceneName);
    }

    private int m_DisconnectionsCount;

    private string m_ConnectingID;

    public int GetLastDisconnects() { return m_DisconnectionsCount; }

    /// <summary>
    /// An empty name or PlanetScene loads PlanetScene, and "Planet_BattleRoyale" loads
    /// PlanetSceneBR. Hex-based levels load HexesScene, and any other name goes through the
    /// SceneLoader scene, which keeps m_LoadingLevelName. The disconnection count is reset for each
    /// load.
    /// </summary>
    public void LoadSavedLevel()
    {
        // This method sets next load level to SceneLoader and start it
        Debug.Log("Conenct to room levelName: " + SceneLoader.m_LoadingLevelName);
        PrefabsBuffer.PreparePrefabsForClearance();
        m_DisconnectionsCount = 0;
        if (string.IsNullOrEmpty(SceneLoader.m_LoadingLevelName) || string.Equals(SceneLoader.m_LoadingLevelName, PlanetScene))
        {
            LoadScene(PlanetScene);
        }
        else if (string.Equals(SceneLoader.m_LoadingLevelName, "Planet_BattleRoyale"))
        {
            LoadScene(PlanetSceneBR);
        }
        else if (ArenasInfo.IsHexBasedScene(SceneLoader.m_LoadingLevelName))
        {
            LoadScene(HexesScene);
        }
        else
        {
            LoadScene(_SceneLoader);
        }
    }

    /// <summary>
    /// True while a character id waits to be sent in the next Authorization.
    /// </summary>
    public bool CanGoBackToMyPlanet()
    {
        return m_ConnectingID != null;
    }

    /// <summary>
    /// Does nothing without a known character id. Listeners hear the target level first, and then
    /// ConnectToRoom disconnects and reloads.
    /// </summary>
    public void ClientWasAskedToReconnect()
    {
        GameManager manager = GameManager.GetGameManager();
        if (manager != null && manager.m_MyCharacterId != null)
        {
            // Client want to connect to planet (central or owner) because of some reconnect reasons.
            // before the it we can invoke action. For example everything that is connected to RUIRegisterWindowManager should be closed
            if (m_OnClientReconnectToRoomClbck != null)
            {
                m_OnClientReconnectToRoomClbck(SceneLoader.m_LoadingLevelName);
            }

            // If there is no levelName - then load the planet
            if (string.IsNullOrEmpty(SceneLoader.m_LoadingLevelName))
            {
                ConnectToRoom(PlanetScene, manager.m_MyCharacterId);
            }
            else
            {
                ConnectToRoom(SceneLoader.m_LoadingLevelName, manager.m_MyCharacterId);
            }
        }
    }

    /// <summary>
    /// Passes immediatelyConnect false, so no LoadSavedLevel is queued. Off a live connection,
    /// nothing is loaded.
    /// </summary>
    public void ClientWasAskedToReconnectWithDelay()
    {
        GameManager manager = GameManager.GetGameManager();
        if (manager != null && manager.m_MyCharacterId != null)
        {
            // If there is no levelName - then load the planet
            if (string.IsNullOrEmpty(SceneLoader.m_LoadingLevelName))
            {
                ConnectToRoom(PlanetScene, manager.m_MyCharacterId, false);
            }
            else
            {
                ConnectToRoom(SceneLoader.m_LoadingLevelName, manager.m_MyCharacterId, false);
            }
        }
    }

    /// <summary>
    /// Uses CleanUp(true), unlike the other paths that use false. ChangingScene stops the
    /// disconnect handler from reconnecting, and no callback is queued here.
    /// </summary>
    public void DisconnectFromArena() // if we arrive from reconnect status, we should disconnect and return to "normal" - to planet. this is called as result of a user action.
    {
        if (GameManager.GetGameManager() != null)
        {
                GameManager.GetGameManager().CleanUp(true);
        }
        m_ReconnectType = ReconnectType.ChangingScene;
        if (IsClient())
        {
                DisconnectFromServer();
        }
    }

    /// <summary>
    /// Clients first disconnect and load the level from the disconnect callback. Non-clients load
    /// immediately, or only record the target when immediatelyConnect is false.
    /// </summary>
    public void ConnectToRoom(string levelName, string charId = null, bool immediatelyConnect = true)
    {
        Debug.Log(">>ConnectToRoom " + levelName + ":" + charId );

        // Read later by the GameObject overload of OnGameLevelWasLoaded to decide whether to
        // connect, then sent in Authorization.
        m_ConnectingID = charId;
        SceneLoader.m_LoadingLevelName = levelName;
        SceneLoader.m_SceneLoadedCallback = OnGameLevelWasLoaded;

        if (GameManager.GetGameManager() != null)
        {
            GameManager.GetGameManager().CleanUp(false);
        }

        if (IsClient())
        {
            // Set before disconnecting so the disconnect handler treats this as a deliberate scene
            // change and skips auto-reconnect.
            m_ReconnectType = ReconnectType.ChangingScene;
            
            // The world will try to connect after disconnection
            if (immediatelyConnect)
            {
                m_DisconnectedFromServerCallback += LoadSavedLevel;
            }

            DisconnectFromServer();
        }
        else if (immediatelyConnect)
        {
            LoadSavedLevel();
        }
    }

    private void ConnectWhenGameIsReady()
    {
        Debug.Log("Connect to " + m_PublicIP + ":" + m_ListeningPort + ": web = " + m_ListeningWebPort + ": char = " +  m_ConnectingID);
        ConnectToServer(m_PublicIP, m_ListeningPort, m_ListeningWebPort);
    }

    /// <summary>
    /// Clears queued disconnect handlers first so that LoadSavedLevel or ReturnAfterLeave do not
    /// fire again on a later disconnection.
    /// </summary>
    private void ConnectToServer() // For first connection by password
    {
        m_DisconnectedFromServerCallback = null;
        GameHelper.m_Instance.AddCallbackWhenGameIsReady(ConnectWhenGameIsReady);
    }
    
    /// <summary>
    /// For hex-based levels the connection step runs here and the SceneLoader callback is cleared.
    /// Other levels keep the callback stored in SceneLoader.m_SceneLoadedCallback.
    /// </summary>
    void OnGameLevelWasLoaded(Scene scene, LoadSceneMode mode)
    {
        PrefabsBuffer.NewMapWasLoaded();
        if (ArenasInfo.IsHexBasedScene(SceneLoader.m_LoadingLevelName))
        {
            OnGameLevelWasLoaded(null);
            SceneLoader.m_SceneLoadedCallback = null;
        }
    }

    /// <summary>
    /// With a null character id, the GameObject overload only logs when the level loads and does
    /// not connect.
    /// </summary>
    private void LoadSceneForReplay(string levelName)
    {
        m_ConnectingID = null;
        SceneLoader.m_LoadingLevelName = levelName;
        SceneLoader.m_SceneLoadedCallback = OnGameLevelWasLoaded;
    }

    /// <summary>
    /// Returns false, doing nothing, when there is no character id. Otherwise the id is handed to
    /// the lobby through ReturnAfterLeave, run after disconnection when connected.
    /// </summary>
    public bool OnReturnToPlanet()
    {
        GameManager manager = GameManager.GetGameManager();
        if (manager != null && manager.m_MyCharacterId != null)
        {
            m_ConnectingID = manager.m_MyCharacterId;

            if (GameManager.GetGameManager() != null)
            {
                GameManager.GetGameManager().CleanUp(false);
            }

            if (IsClient())
            {
                m_ReconnectType = ReconnectType.ChangingScene;
                m_DisconnectedFromServerCallback += ReturnAfterLeave;
                DisconnectFromServer();
            }
            else
            {
                ReturnAfterLeave();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the disconnect chain it may be running from, then heads to the lobby with the
    /// character id stored on APIClient.
    /// </summary>
    void ReturnAfterLeave()
    {
        APIClient.Instance.UseLobbyToReconnectWithChar = m_ConnectingID;
        m_ConnectingID = null;
        m_DisconnectedFromServerCallback = null;
        OnGoToLobby();
    }

    public void OnGoToLobby()
    {
        Debug.Log("OnGoToLobby " + IsClient());
        if (IsClient())
        {
            Debug.Log("Disconnecct");
            m_ReconnectType = ReconnectType.ChangingScene;
            
            m_DisconnectedFromServerCallback += ReturnToLobby;

            DisconnectFromServer();
        }
        else
        {
            ReturnToLobby();
        }
    }

    /// <summary>
    /// The root object is ignored; a connection starts only if a character id is pending.
    /// </summary>
    void OnGameLevelWasLoaded(GameObject m_Root)
    {
        if (m_ConnectingID != null)
        {
            ConnectToServer();
        }
        else
        {
            Debug.Log("m_ConnectingID is null");
        }
    }

    /// <summary>
    /// Set from the server's disconnect message and reset to NoReason at the end of every
    /// disconnection handling.
    /// </summary>
    private DisconnectionReason m_LastDisconnectionReason = DisconnectionReason.NoReason;

    /// <summary>
    /// Numbering starts at 3, so the three commands use cmdId 3, 4 and 5.
    /// </summary>
    private enum IxvotraMessages
    {
        Authorization           = 3,
        AuthorizationComplete,
        ServerTellClientToDisconnect
    }

    public enum DisconnectionReason
    {
        NoReason,
        AnotherClient
    }

    /// <summary>
    /// Counts reconnect attempts in the AutoReconnect state; TryToReconnect gives up when it
    /// reaches AutoReconnectAttempts.
    /// </summary>
    private int                       m_AutoReconnectAttemptNumber      = 0;
    private const int                 AutoReconnectAttempts             = 3;
    private ReconnectType             _ReconnectType                    = ReconnectType.None;

    private ReconnectType m_ReconnectType
    {
        set
        {
            _ReconnectType = value;
        }
        get
        {
            return _ReconnectType;
        }
    }

    /// <summary>
    /// Clears the reconnect state before loading the "APILogin" scene.
    /// </summary>
    public void ReturnToLobby()
    {
        m_ReconnectType = ReconnectType.None;
        SceneLoader.m_LoadingLevelName = "APILogin";
        LoadScene(SceneLoader.m_LoadingLevelName);
    }

    /// <summary>
    /// The id is a new GUID, then "_*_", then the device name, stored both on the GameManager and
    /// as the pending id.
    /// </summary>
    private void ApplyGUIDForName()
    {
        GameManager.GetGameManager().m_MyCharacterId = m_ConnectingID = System.Guid.NewGuid().ToString() + "_*_" + SystemInfo.deviceName;
    }

    /// <summary>
    /// When base-class state asks for a disconnect as soon as the connection completes, the client
    /// drops the pending id and disconnects as a scene change.
    /// </summary>
    private void IxvotraNet_OnConnectedToServer(UnityEngine.Networking.NetworkError error)
    {
        Debug.Log("IxvotraNet_OnConnectedToServer id = " + m_ConnectingID);
        m_ClientStatus = ClientStatus.Connected;
        if (m_WaitingForConnectionToDisconnect)
        {
            m_ReconnectType = ReconnectType.ChangingScene;
            m_ConnectingID = null; // This client won't going to reconnect to room
            m_WaitingForConnectionToDisconnect = false;
            DisconnectFromServer();
        }
        // It sends global event about conneciton a new connection to server
        // The invoking should be sent before the characterId will be clean from BaseNetwork.
        // It is important for reconnect cases, when reconnect action is assosiated with showing characterId in GUI
        else
        {
            // Reconnect reason is "Changing world" and global event is bound 
            if (m_OnCntToSrvGlblNtfClbck != null)
            {
                m_OnCntToSrvGlblNtfClbck(m_ReconnectType);
            }

            // Forced because status is only Connected here, and AddMessageToQueue would otherwise
            // drop it.
            SendMessageRPCForced(MessageType.Reliable, m_ServerPlayer, (byte)IxvotraMessages.Authorization, m_ConnectionPassword, m_ConnectingID);
            // The id is consumed once sent, so CanGoBackToMyPlanet turns false.
            m_ConnectingID = null;
        }
    }

    /// <summary>
    /// The first disconnection moves from None to AutoReconnect with attempt 0 and connects; later
    /// ones raise the counter to 1 and 2 and connect. At 3 it gives up and returns to the planet.
    /// Other reconnect types return without connecting. A successful authorization resets the type
    /// to None, which restarts the sequence.
    /// </summary>
    private void TryToReconnect()
    {
        Debug.Log("Trying to reconnect ... " + m_ReconnectType + " attempt = " + m_AutoReconnectAttemptNumber);
        switch (m_ReconnectType)
        {
            case ReconnectType.None:
                m_ReconnectType = ReconnectType.AutoReconnect;
                m_AutoReconnectAttemptNumber = 0;
                break;
            case ReconnectType.AutoReconnect:
                m_AutoReconnectAttemptNumber++;
                if (m_AutoReconnectAttemptNumber >= AutoReconnectAttempts)
                {
                    Debug.LogError("Can't connect any more");
                    GameManager.SReturnToPlanet();
                    return;
                }
                break;
            default:
                return;
        }
        ConnectWhenGameIsReady();
    }

    private void IxvotraNet_OnDisconnectedFromServer(UnityEngine.Networking.NetworkError error)
    {
        m_DisconnectionsCount++;
        m_ClientStatus = ClientStatus.None;
        Debug.Log("uLink_OnDisconnectedFromServer " + m_ReconnectType + ":" + m_LastDisconnectionReason);
        // Read before the callbacks run, because handlers such as ReturnToLobby reset
        // m_ReconnectType.
        bool changingScene = m_ReconnectType == ReconnectType.ChangingScene;

        if (m_DisconnectedFromServerCallback!=null)
        {
            m_DisconnectedFromServerCallback();
        }
        
        if (m_LastDisconnectionReason != DisconnectionReason.AnotherClient)
        {
            if (!changingScene)
            {
                GameManager manager = GameManager.GetGameManager();
                if (manager != null && manager.m_MyCharacterId != null)
                {
                    if (WasPauseTooLong() == false)
                    {
                        if (manager.IsOnMyPlanet() && manager.m_MyPlayer != null)
                        {
                            // The position is saved only when the player is on their own planet.
                            m_PlayerLastPos = manager.m_MyPlayer.m_Transform.position;
                        }
                        m_ConnectingID = manager.m_MyCharacterId;
                        // The manager's coroutines are stopped before reconnecting.
                        manager.StopAllCoroutines();
                        TryToReconnect();

                        // Log the event to the global server about disconnection
                        if (m_OnDscFromSrvGlblNtfClbck != null)
                        {
                            // Runs after TryToReconnect, so listeners receive the updated
                            // reconnect type.
                            m_OnDscFromSrvGlblNtfClbck(m_ReconnectType);
                        }
                    }
                    else
                    {
                        GameManager.SReturnToPlanet();                        
                    }
                }
                else
                {
                    // Without a character id there is nothing to reconnect with, so an error
                    // window offers a return to the lobby and names the active scene.
                    GUIManager.m_Instance.ShowConnectionErrorMessage(ReturnToLobby, "DisconnectedFromServer", SceneManager.GetActiveScene().name);
                }
            }
        }
        else
        {
            // Being replaced by another client skips reconnection entirely and opens a critical
            // window leading to the lobby.
            GUIManager.m_Instance.OpenCritical("win_warn", "win_another_client", "win_ok", GUIManager.m_Instance.GoToLobby, false);
        }
        // Only AutoReconnect persists across disconnections, which lets the attempt counter keep
        // accumulating.
        if (m_ReconnectType != ReconnectType.AutoReconnect)
        {
            m_ReconnectType = ReconnectType.None;
        }
        m_LastDisconnectionReason = DisconnectionReason.NoReason;
    }

    /// <summary>
    /// The reason travels as one byte and is read back on the client in MessageWasReceived.
    /// </summary>
    public void TellClientToDisconnect(UnnyNetPlayer player, DisconnectionReason reason)
    {
        SendMessageRPC(MessageType.Reliable, player, (byte)IxvotraMessages.ServerTellClientToDisconnect, (byte)reason);
    }

    /// <summary>
    /// The base class parses the parameters first, and each command checks the data size and types
    /// before use. A mismatch reports WrongParameterError, and the parameters are returned
    /// unchanged.
    /// </summary>
    public override object[] MessageWasReceived(byte cmdId, MessageInfo info)
    {
        object[] prms = base.MessageWasReceived(cmdId, info);
        switch ((IxvotraMessages)cmdId)
        {
            case IxvotraMessages.ServerTellClientToDisconnect:
                if (info.m_DataSize == 1 && prms[0] is byte)
                {
                    m_LastDisconnectionReason = (DisconnectionReason)(byte)prms[0];
                    DisconnectFromServer();
                }
                else
                {
                    WrongParameterError(this, ((IxvotraMessages)cmdId).ToString());
                }
                break;
            case IxvotraMessages.AuthorizationComplete:
                if (info.m_DataSize == 2 && prms[0] is ushort && prms[1] is ushort)
                {
                    // A first view id of 0 means the server rejected the password or character id;
                    // the status then stays Connected.
                    if ((ushort)prms[0] == 0)
                    {
                        Debug.LogError("Wrong password or charId in " + (IxvotraMessages)cmdId);
                    }
                    else 
                    {
                        m_ClientStatus = ClientStatus.Authorized;
                        
                        GameManager manager = GameManager.GetGameManager();
                        AssignNetViewId(manager, m_Owner, (ushort)prms[0]);
                        AssignNetViewId(manager.m_ZeroPlayer, m_Owner, (ushort)prms[1]);
                        // Angels are hidden on every successful authorization, whether it is a
                        // first connect or a reconnect.
                        manager.SetAngelsVisible(false); // This false shows, that we check that we get this every time new instance or user authorize
                        // If player info is already known the client only reports ready; otherwise
                        // it asks the server for full information first.
                        if (manager.m_PlayersInfo.Count > 0)
                        {
                            manager.SendClientReady();
                        }
                        else
                        {
                            manager.RequestServerInformation();
                        }
                        
                        // Resetting to None ends any auto-reconnect sequence.
                        m_ReconnectType = ReconnectType.None;
                    }
                }
                else
                {
                    WrongParameterError(this, ((IxvotraMessages)cmdId).ToString());
                }
                break;
        }
        return prms;
    }
}
