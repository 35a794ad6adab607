/*
 * Draws a minimap of the arena in the UI. Init turns on one of three map panels (Train, MOBA,
 * CaptureTheFlag) by arena mode and creates markers from prefabs for arena objects, buildings and
 * connected players; the markers sit in two dictionaries keyed by the world object. Each
 * UpdateObject call projects every visible marker's world X/Z position onto its panel through
 * m_MapRatio and advances delayed hides. Game events keep markers in sync through the public add,
 * change, kill, resurrect and destroy methods. A ping button arms a message type, the next map
 * click or tap sends one rate-limited ping, and incoming pings create a world object and a map
 * marker.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FENNOVO
{
    public class GUIArenaMap : MonoBehaviour, IUpdateble
    {
        [Header("Train")]
        public GameObject m_ArenaTrain;
        public RectTransform m_RTrsArTrain;
        public RectTransform m_RTrsTrainChars;
        public RectTransform m_RTrsTrainBuildings;
        public RectTransform m_RTrsTrainOther;

        [Header("Moba")]
        public GameObject m_ArenaMoba;
        public RectTransform m_RTrsArMoba;
        public RectTransform m_RTrsMobaBuildings;
        public RectTransform m_RTrsMobaChars;
        public RectTransform m_RTrsMobaOther;

        [Header("Flags")]
        public GameObject m_ArenaFlags;
        public RectTransform m_RTrsArFlags;
        public RectTransform m_RTrsFlagChars;
        public RectTransform m_RTrsFlagBuildings;
        public RectTransform m_RTrsFlagOther;

        public PnlPingButtons m_PnlPingButtons;

        /// <summary>
        /// One marker per player, mob or defensive building. Every insert checks ContainsKey first,
        /// so each object has at most one marker.
        /// </summary>
        private Dictionary<BaseObject, ArenaMapObj> m_Objects;
        /// <summary>
        /// Markers for arena objects such as goblin bases, carts, stations and flags. UpdBuildings
        /// moves them and RemoveArenaObject deletes them.
        /// </summary>
        private Dictionary<ArenaObject, ArenaMapObj> m_Buildings;

        /// <summary>
        /// The prefabs are static, so every instance shares them, and each Awake loads them again.
        /// </summary>
        private static GameObject m_PrfArenaDefense;
        private static GameObject m_PrfArenaChar;
        private static GameObject m_PrfArenaMob;
        private static GameObject m_PrfArenaMapGobHouse;
        private static GameObject m_PrfArenaMapCart;
        private static GameObject m_PrfArenaMapStatStr;
        private static GameObject m_PrfArenaMapStatFn;
        private static GameObject m_PrfArenaMapFlag;

        public bool Visible
        {
            get { return m_Visible; }
            private set { m_Visible = value; }
        }

        private bool m_Visible;
        private bool m_Started;
        private ArenaMode m_AMode;

        /// <summary>
        /// These two lists run in parallel: m_DelayedTimers[i] is the elapsed time for
        /// m_DelayedHide[i]. Entries are always added and removed in pairs.
        /// </summary>
        private List<ArenaMapObj> m_DelayedHide;
        private List<float> m_DelayedTimers;

        /// <summary>
        /// Init sets these containers for the current mode, and new markers are parented under
        /// them. If the Add methods run before Init, they parent to null.
        /// </summary>
        private RectTransform m_RTrsCurrBld;
        private RectTransform m_RTrsCurrChars;
        private RectTransform m_RTrsCurrOther;
        /// <summary>
        /// Panel units per world unit on each axis. Example: a 400x400 panel over a board whose
        /// bounds are 200 (X) by 100 (Z) gives (2, 4).
        /// </summary>
        private Vector2 m_MapRatio;

        /// <summary>
        /// Count is the "no ping armed" sentinel. Clicks are ignored while it holds.
        /// </summary>
        private ArenaManager.ClientArenaMessageType m_PingType = ArenaManager.ClientArenaMessageType.Count;
        /// <summary>
        /// Holds the realtimeSinceStartup of the last sent ping. Starting at 0 means the first ping
        /// passes only once the app has run longer than the cooldown.
        /// </summary>
        private float m_LastPingTime = 0;

        /// <summary>
        /// Seconds a delayed-hide marker keeps showing before UpdDelayed hides it. The comparison
        /// is strictly greater-than.
        /// </summary>
        private static float m_TimeToHide = 5f;

        void Awake()
        {
            // Awake creates the dictionaries and lists, so it must run before Init or any Add
            // method.
            m_PrfArenaDefense = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaMapDefense) as GameObject;
            m_PrfArenaChar = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaMapChar) as GameObject;
            m_PrfArenaMob = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaMapMob) as GameObject;
            m_PrfArenaMapGobHouse = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaMapGobHouse) as GameObject;
            m_PrfArenaMapCart = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaMapCart) as GameObject;
            m_PrfArenaMapStatStr = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaMapStatStr) as GameObject;
            m_PrfArenaMapStatFn = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaMapStatFn) as GameObject;
            m_PrfArenaMapFlag = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.ArenaMapFlag) as GameObject;

            m_Objects = new Dictionary<BaseObject, ArenaMapObj>();
            m_Buildings = new Dictionary<ArenaObject, ArenaMapObj>();

            m_DelayedHide = new List<ArenaMapObj>();
            m_DelayedTimers = new List<float>();

            m_PnlPingButtons.OnPingButtonAction += OnPingButtonAction;

            // Each of the three panels needs an ArenaMapClickHandler. Without one, GetComponent
            // returns null and the subscription throws NullReferenceException.
            ArenaMapClickHandler clickHandler = m_ArenaMoba.GetComponent<ArenaMapClickHandler>();
            clickHandler.OnMapClickAction += OnMapClick;
            clickHandler = m_ArenaTrain.GetComponent<ArenaMapClickHandler>();
            clickHandler.OnMapClickAction += OnMapClick;
            clickHandler = m_ArenaFlags.GetComponent<ArenaMapClickHandler>();
            clickHandler.OnMapClickAction += OnMapClick;

            GUIEventManager.m_OnMapPingAction += OnMapPing;
        }

        /// <summary>
        /// InitPing installs this as the player's gesture handler. A tap, or any gesture while a
        /// ping is armed, is projected to a world point and passed to the Vector3 OnMapClick. That
        /// method still drops it unless a ping is armed.
        /// </summary>
        private void CheckForGesture(GameGestures.GestureTouch touch)
        {
            if (touch.type == GameGestures.GestureType.Tap || m_PingType != ArenaManager.ClientArenaMessageType.Count)
            {
                var physicsManager = GameManager.GetGameManager().m_PhysicsManager;
                var Pos = physicsManager.GetProjectionOfThePoint(touch.GetFirstPoint());
                OnMapClick(Pos);
            }
        }

        /// <summary>
        /// Arms a ping type. The next accepted click uses it up.
        /// </summary>
        public void OnPingButtonAction(ArenaManager.ClientArenaMessageType pingType)
        {
            m_PingType = pingType;
        }

        /// <summary>
        /// Sends one ping at a world position. A click rejected by the cooldown leaves the type
        /// armed. Example: cooldown 3, last ping at 10, click at 12; 13 &gt; 12, so it is refused,
        /// and a click after 13 still sends.
        /// </summary>
        public void OnMapClick(Vector3 pos)
        {
            if (m_PingType == ArenaManager.ClientArenaMessageType.Count)
            {
                return;
            }
            if (m_LastPingTime + CommonParameters.GetPingsColldown() > Time.realtimeSinceStartup)
            {
                return;
            }

            m_LastPingTime = Time.realtimeSinceStartup;

            // The position is packed into a Vector3Short before it goes to the arena manager.
            GUIManager.m_MyGameManager.m_ArenaManager.SendMessage_Ping(new Vector3Short(pos), m_PingType);
            // Disarming after each send means every button press produces at most one ping.
            m_PingType = ArenaManager.ClientArenaMessageType.Count;
        }

        /// <summary>
        /// Takes a position in panel units and divides by m_MapRatio to get world X/Z, with height
        /// 0. Example: ratio (2, 4) and click (20, 20) give world (10, 0, 5).
        /// </summary>
        public void OnMapClick(Vector2 pos)
        {
            if (m_PingType == ArenaManager.ClientArenaMessageType.Count)
            {
                // Returns early so the conversion is skipped when no ping is armed.
                return;
            }
            Vector3 pos3 = Vector3.zero;
            pos3.x = pos.x / m_MapRatio.x;
            pos3.z = pos.y / m_MapRatio.y;

            OnMapClick(pos3);
        }

        /// <summary>
        /// Handles an incoming ping. It spawns the world ping prefab at pos with the configured
        /// lifetime, aims its arrow at the sender for ALERT_InvaderNearby, then adds the matching
        /// minimap marker.
        /// </summary>
        private void OnMapPing(ArenaManager.ClientArenaMessageType type, Vector3 pos, ushort id)
        {
            // The sender is found by mob id and cast to GamePlayer. Only the invader-alert branch
            // uses it.
            var player = GameManager.GetGameManager().GetMobById(id) as GamePlayer;
            var obj = PrefabManager.GetInstantiatedPrefab(type);
            var trans = obj.GetComponent<Transform>();
            var objTimeout = obj.GetComponent<ObjDestruction>();
            objTimeout.m_iTimeOut = CommonParameters.GetPingsTimeOnMap();

            trans.position = pos;

            if (type == ArenaManager.ClientArenaMessageType.ALERT_InvaderNearby)
            {
                var arrow = obj.GetComponent<PingArrow>();
                arrow.SetTarget(player.transform);
            }
            CreatePingOnMap(type, pos);
        }

        /// <summary>
        /// Shared static scratch vector for CreatePingOnMap, UpdObjects and UpdBuildings. Each of
        /// them writes both components before reading it.
        /// </summary>
        private static Vector2 m_TempPos;
        private void CreatePingOnMap(ArenaManager.ClientArenaMessageType type, Vector3 pos)
        {
            var mapPing = PrefabManager.GetInstantiatedPingMapPrefab(type);
            var rTransform = mapPing.GetComponent<RectTransform>();
            var objTimeout = mapPing.GetComponent<ObjDestruction>();

            objTimeout.m_iTimeOut = CommonParameters.GetPingsTimeOnMap();

            // World X/Z is scaled to panel units. For a Team1 player both axes are then negated,
            // turning the map 180 degrees. Example: ratio (2, 4) and world (10, _, 5) give (20,
            // 20), or (-20, -20) for Team1.
            m_TempPos.x = pos.x * m_MapRatio.x;
            m_TempPos.y = pos.z * m_MapRatio.y;
            if (GUIManager.m_MyGameManager.IsMyFriend(GUIManager.m_MyGameManager.m_MyPlayer, BaseObject.MobTag.Team1))
            {
                m_TempPos.x *= -1;
                m_TempPos.y *= -1;
            }

            // The panel is chosen from the arena manager's current mode, not m_AMode. In any other
            // mode the marker keeps no map parent.
            switch (GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode)
            {
                case ArenaMode.MOBA:
                    // SetParent with false keeps local values. Scale is then reset and rotation
                    // copied from this map, so the marker lines up with the panel.
                    rTransform.SetParent(m_RTrsArMoba, false);
                    break;
                case ArenaMode.Train:
                    rTransform.SetParent(m_RTrsArTrain, false);
                    break;
                case ArenaMode.CaptureTheFlag:
                    rTransform.SetParent(m_RTrsArFlags, false);
                    break;
            }
            rTransform.localScale = Vector3.one;
            rTransform.rotation = transform.rotation;
            rTransform.anchoredPosition = m_TempPos;
        }

        /// <summary>
        /// isInitialized reports only this flag, so updates wait for Unity's Start even when Init
        /// has already run.
        /// </summary>
        private void Start()
        {
            m_Started = true;
        }

        /// <summary>
        /// Must run after Awake. It selects the panel and target containers for the arena mode and
        /// computes m_MapRatio. It then fills markers for existing objects and hooks gestures. The
        /// board size comes from the physics manager's force-field collider.
        /// </summary>
        public void Init()
        {
            m_AMode = GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode;
            var board = GUIManager.m_MyGameManager.m_PhysicsManager.m_ForceField.GetComponent<Collider>();

            switch (m_AMode)
            {
                case ArenaMode.MOBA:
                    m_ArenaTrain.SetActive(false);
                    m_ArenaMoba.SetActive(true);
                    m_ArenaFlags.SetActive(false);
                    m_RTrsCurrBld = m_RTrsMobaBuildings;
                    m_RTrsCurrChars = m_RTrsMobaChars;
                    m_RTrsCurrOther = m_RTrsMobaOther;
                    m_MapRatio.x = m_RTrsArMoba.sizeDelta.x;
                    m_MapRatio.y = m_RTrsArMoba.sizeDelta.y;
                    break;
                case ArenaMode.Train:
                    m_ArenaTrain.SetActive(true);
                    m_ArenaMoba.SetActive(false);
                    m_ArenaFlags.SetActive(false);
                    m_RTrsCurrBld = m_RTrsTrainBuildings;
                    m_RTrsCurrChars = m_RTrsTrainChars;
                    m_RTrsCurrOther = m_RTrsTrainOther;
                    m_MapRatio.x = m_RTrsArTrain.sizeDelta.x;
                    m_MapRatio.y = m_RTrsArTrain.sizeDelta.y;
                    break;
                case ArenaMode.CaptureTheFlag:
                    m_ArenaTrain.SetActive(false);
                    m_ArenaMoba.SetActive(false);
                    m_ArenaFlags.SetActive(true);
                    m_RTrsCurrChars = m_RTrsFlagChars;
                    m_RTrsCurrBld = m_RTrsFlagBuildings;
                    m_RTrsCurrOther = m_RTrsFlagOther;
                    m_MapRatio.x = m_RTrsArFlags.sizeDelta.x;
                    m_MapRatio.y = m_RTrsArFlags.sizeDelta.y;
                    break;
                // For an unknown mode all panels are turned off, and the containers and the
                // pre-division ratio keep their earlier values.
                default:
                    m_ArenaTrain.SetActive(false);
                    m_ArenaMoba.SetActive(false);
                    m_ArenaFlags.SetActive(false);
                    break;
            }

            // Panel size divided by board bounds on X and Z, the horizontal plane. A zero-size
            // board gives an infinite or NaN float ratio.
            m_MapRatio.x = m_MapRatio.x / board.bounds.size.x;
            m_MapRatio.y = m_MapRatio.y / board.bounds.size.z;

            // The Add methods skip objects that are already keyed, so calling Init again does not
            // duplicate markers for the same objects.
            InitArenaObjects();
            InitBuildings();
            InitConnectedPlayers();
            InitPing();
        }

        private void InitArenaObjects()
        {
            var aObjects = GUIManager.m_MyGameManager.m_ArenaManager.GetAllArenaObjects();
            if (aObjects != null)
            {
                foreach (var aObj in aObjects)
                {
                    // MapBuff objects never get a marker.
                    if (aObj is MapBuff)
                    {
                        continue;
                    }

                    AddArenaObject(aObj);
                }
            }
        }

        private void InitBuildings()
        {
            var lBuilds = GUIManager.m_MyGameManager.m_BuildingManager.GetAllBuildings();
            // Walks the building dictionary's values. AddObject keeps only the defensive building
            // types.
            var enBld = lBuilds.GetEnumerator();
            while (enBld.MoveNext())
            {
                AddObject(enBld.Current.Value);
            }
        }

        private void InitConnectedPlayers()
        {
            if (GUIManager.m_MyGameManager.m_ArenaManager != null &&
                GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers != null)
            {
                for (int i = 0; i < GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers.Count; i++)
                {
                    // Players without an avatar are skipped here, and AddObject can add them
                    // later.
                    if (GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers[i].avatar != null)
                    {
                        AddObject(GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers[i].avatar);
                    }
                }
            }
        }

        private void InitPing()
        {
            var player = GameManager.GetGameManager().m_MyPlayer;
            if (player != null)
            {
                // Plain assignment, not +=, leaves CheckForGesture as the only handler, so
                // repeated Init calls do not stack it.
                player.m_InputController.OnGesturEvent = null;
                player.m_InputController.OnGesturEvent = CheckForGesture;
            }
        }

        public virtual bool isInitialized()
        {
            return m_Started;
        }

        /// <summary>
        /// Updates need both Start to have run and the map to be shown. Visible changes only
        /// through Hide.
        /// </summary>
        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && Visible;
        }

        public virtual void UpdateObject(float time)
        {
            // Order matters: mob and player markers first, then arena-object markers, then the
            // delayed-hide countdown.
            UpdObjects(time);
            UpdBuildings(time);
            UpdDelayed(time);
        }

        /// <summary>
        /// Moves each visible marker to its object's projected position. Null keys and hidden
        /// markers are skipped. Defense markers also get their own UpdateObject so their state can
        /// refresh each tick.
        /// </summary>
        private void UpdObjects(float time)
        {
            m_TempEnum = m_Objects.GetEnumerator();
            while (m_TempEnum.MoveNext())
            {
                m_TempBobj = m_TempEnum.Current.Key;
                if (m_TempBobj == null) { continue; }

                if (!m_TempEnum.Current.Value.Visible) { continue; }
                // The mirror is applied before the scaling. Both steps are multiplications, so the
                // result equals CreatePingOnMap's scale-then-mirror order.
                m_TempPos.x = m_TempBobj.m_Transform.position.x;
                m_TempPos.y = m_TempBobj.m_Transform.position.z;
                if (GUIManager.m_MyGameManager.IsMyFriend(GUIManager.m_MyGameManager.m_MyPlayer, BaseObject.MobTag.Team1))
                {
                    m_TempPos.x *= -1;
                    m_TempPos.y *= -1;
                }
                m_TempPos.x = m_TempPos.x * m_MapRatio.x;
                m_TempPos.y = m_TempPos.y * m_MapRatio.y;
                m_TempEnum.Current.Value.m_RTransform.anchoredPosition = m_TempPos;

                var mapDef = m_TempEnum.Current.Value as ArenaMapDefense;
                if (mapDef != null)
                {
                    mapDef.UpdateObject(time);
                }
            }
        }

        /// <summary>
        /// Static enumerators and temporaries are shared by every instance. A Dictionary enumerator
        /// throws InvalidOperationException if the dictionary changes mid-loop, so markers must not
        /// be added or removed during these loops.
        /// </summary>
        private static Dictionary<BaseObject, ArenaMapObj>.Enumerator m_TempEnum;
        private static Dictionary<ArenaObject, ArenaMapObj>.Enumerator m_TempBldEnum;
        private static ArenaMapObj m_TempArObj;
        private static BaseObject m_TempBobj;
        private static ArenaObject m_TempAObj;

        /// <summary>
        /// Same projection as UpdObjects, but for arena-object markers, which get no per-marker
        /// update.
        /// </summary>
        private void UpdBuildings(float time)
        {
            m_TempBldEnum = m_Buildings.GetEnumerator();
            while (m_TempBldEnum.MoveNext())
            {
                m_TempAObj = m_TempBldEnum.Current.Key;
                if (m_TempAObj == null) { continue; }

                if (!m_TempBldEnum.Current.Value.Visible) { continue; }
                m_TempPos.x = m_TempAObj.m_Transform.position.x;
                m_TempPos.y = m_TempAObj.m_Transform.position.z;
                if (GUIManager.m_MyGameManager.IsMyFriend(GUIManager.m_MyGameManager.m_MyPlayer, BaseObject.MobTag.Team1))
                {
                    m_TempPos.x *= -1;
                    m_TempPos.y *= -1;
                }
                m_TempPos.x = m_TempPos.x * m_MapRatio.x;
                m_TempPos.y = m_TempPos.y * m_MapRatio.y;
                m_TempBldEnum.Current.Value.m_RTransform.anchoredPosition = m_TempPos;
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet visited. A timer is checked
        /// before it is incremented. Example: starting at 0 with time 1 per call, it reaches 6 on
        /// the sixth call, and the seventh call hides the marker and drops the pair.
        /// </summary>
        private void UpdDelayed(float time)
        {
            if (m_DelayedTimers.Count > 0)
            {
                for (var i = m_DelayedTimers.Count - 1; i >= 0; i--)
                {
                    if (m_DelayedTimers[i] > m_TimeToHide)
                    {
                        // Hide(true) is called on the marker before its pair is removed from both
                        // lists.
                        m_DelayedHide[i].Hide(true);
                        m_DelayedHide.RemoveAt(i);
                        m_DelayedTimers.RemoveAt(i);
                    }
                    else
                    {
                        m_DelayedTimers[i] += time;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a marker prefab by the object's runtime type, taking the first matching test.
        /// FlagTurtle and any unmatched type get no marker. Markers go under the current buildings
        /// container and are rotated in every mode except Train.
        /// </summary>
        private void AddArenaObject(ArenaObject obj)
        {
            if (obj == null || m_Buildings.ContainsKey(obj))
            {
                return;
            }

            if (obj is FlagTurtle)
            {
                return;
            }

            GameObject m_PrfCur = null;


            if (obj is MOBA_GoblinBase)
            {
                m_PrfCur = Instantiate(m_PrfArenaMapGobHouse);
            }
            else if (obj is Train_Cart)
            {
                m_PrfCur = Instantiate(m_PrfArenaMapCart);
            }
            else if (obj is Train_StationStart)
            {
                m_PrfCur = Instantiate(m_PrfArenaMapStatStr);
            }
            else if (obj is Train_StationFinish)
            {
                m_PrfCur = Instantiate(m_PrfArenaMapStatFn);
            }
            else if (obj is ArenaFlag)
            {
                m_PrfCur = Instantiate(m_PrfArenaMapFlag);
            }

            if (m_PrfCur == null)
            {
                return;
            }

            m_PrfCur.transform.SetParent(m_RTrsCurrBld, false);
            var mapObj = m_PrfCur.GetComponent<ArenaMapObj>();
            mapObj.Rotate(GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode != ArenaMode.Train);
            // Capture-style markers mark goblin bases as neutral and take any other object through
            // SetCapture. Plain markers take a flag's own team tag, or None.
            var mapTerr = mapObj as ArenaMapCapture;
            if (mapTerr != null)
            {
                if (obj is MOBA_GoblinBase)
                {
                    mapTerr.SetTag(BaseObject.MobTag.None);
                }
                else
                {
                    mapTerr.SetCapture(obj);
                }
            }
            else
            {
                var flag = obj as ArenaFlag;
                if (flag != null)
                {
                    mapObj.SetTag(flag.m_FlagTag);
                }
                else
                {
                    mapObj.SetTag(BaseObject.MobTag.None);
                }
            }
            // The marker is registered only after it is fully set up. The duplicate check at the
            // top keeps this Add from throwing.
            m_Buildings.Add(obj, mapObj);
        }

        /// <summary>
        /// Only territory flags and finish stations change appearance here. A territory shows its
        /// team only once captured, otherwise None; a finish station shows its current team. Other
        /// types are left as they are.
        /// </summary>
        public void ChangeArenaObject(ArenaObject obj)
        {
            if (obj == null || !m_Buildings.ContainsKey(obj))
            {
                return;
            }
            var mapObj = m_Buildings[obj];

            if (mapObj == null)
            {
                return;
            }
            var territory = obj as TerritoryFlag;
            if (territory != null)
            {
                var tag = BaseObject.MobTag.None;
                if (territory.isCaptured())
                {
                    tag = territory.m_CurrentTeam;
                }
                mapObj.SetTag(tag);
            }
            else
            {
                var stop = obj as Train_StationFinish;
                if (stop != null)
                {
                    mapObj.SetTag(stop.m_CurrTeam);
                }
            }
        }

        /// <summary>
        /// The entry is removed before the null check, so entries whose marker is already null are
        /// still cleared from the dictionary.
        /// </summary>
        public void RemoveArenaObject(ArenaObject obj)
        {
            if (obj == null || !m_Buildings.ContainsKey(obj))
            {
                return;
            }
            var mapObj = m_Buildings[obj];

            m_Buildings.Remove(obj);

            if (mapObj == null)
            {
                return;
            }
            Destroy(mapObj.gameObject);
        }

        /// <summary>
        /// Players get a character marker with their hero type under the characters container.
        /// Other mobs get a mob marker under the other container. Both are hidden when dead or not
        /// visible. Among buildings, only towers, bases and team bosses get a defense marker with
        /// type and HP. The team tag is set last, just before registration.
        /// </summary>
        public void AddObject(BaseObject obj)
        {
            if (obj == null || m_Objects.ContainsKey(obj))
            {
                return;
            }

            GameObject m_PrfCur = null;
            ArenaMapObj mapObj = null;

            if (obj is GameMobBase)
            {
                if (obj is GamePlayer)
                {
                    m_PrfCur = Instantiate(m_PrfArenaChar);
                    m_PrfCur.transform.SetParent(m_RTrsCurrChars, false);
                    var charObj = m_PrfCur.GetComponent<ArenaMapChar>();
                    charObj.SetChar((obj as GamePlayer).m_HeroType);
                    mapObj = charObj;
                }
                else
                {
                    m_PrfCur = Instantiate(m_PrfArenaMob);
                    m_PrfCur.transform.SetParent(m_RTrsCurrOther, false);
                    mapObj = m_PrfCur.GetComponent<ArenaMapObj>();
                }
                var gmob = obj as GameMobBase;
                mapObj.Rotate(GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode != ArenaMode.Train);
                mapObj.Hide(gmob.IsDead() || !gmob.m_Visible);
            }
            else
            {
                var building = obj as BuildingBase;
                if (building == null)
                {
                    return;
                }
                switch (building.m_BuildingType)
                {
                    case BuildingType.MOBA_Tower:
                    case BuildingType.MOBA_Base:
                    case BuildingType.Team_Boss:
                        m_PrfCur = Instantiate(m_PrfArenaDefense);
                        break;
                    default:
                        break;
                }
                if (m_PrfCur == null)
                {
                    return;
                }

                m_PrfCur.transform.SetParent(m_RTrsCurrBld, false);
                var mapDef = m_PrfCur.GetComponent<ArenaMapDefense>();
                mapDef.Rotate(GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode != ArenaMode.Train);
                mapDef.SetBuildingType(building.m_BuildingType);
                mapDef.SetHP(building);
                mapObj = mapDef;
                mapObj.Hide(obj.IsDead());
            }
            if (mapObj != null)
            {
                mapObj.SetTag(obj.mobTag);
                m_Objects.Add(obj, mapObj);
            }
        }

        /// <summary>
        /// Refreshes tag and visibility. A non-mob marker that is waiting in the delayed-hide queue
        /// keeps its current state, so its countdown is not overridden.
        /// </summary>
        public void ObjTagVisChange(BaseObject obj)
        {
            if (obj == null || !m_Objects.ContainsKey(obj))
            {
                return;
            }
            var mapObj = m_Objects[obj];

            if (mapObj == null)
            {
                return;
            }

            mapObj.SetTag(obj.mobTag);
            var gmob = obj as GameMobBase;
            if (gmob != null)
            {
                mapObj.Hide(gmob.IsDead() || !gmob.m_Visible);
            }
            else
            {
                if (m_DelayedHide.Contains(mapObj))
                {
                    return;
                }
                mapObj.Hide(obj.IsDead());
            }
        }

        /// <summary>
        /// Reacts only for the three defensive building types. It updates the HP display, then
        /// visibility unless a delayed hide is pending.
        /// </summary>
        public void ObjHPChange(BaseObject obj)
        {
            var building = obj as BuildingBase;
            if (building == null || !m_Objects.ContainsKey(building))
            {
                return;
            }
            if (building.m_BuildingType == BuildingType.MOBA_Tower ||
                building.m_BuildingType == BuildingType.MOBA_Base ||
                building.m_BuildingType == BuildingType.Team_Boss)
            {
                var mapDef = m_Objects[building] as ArenaMapDefense;
                if (mapDef == null)
                {
                    return;
                }
                mapDef.SetHP(building);
                if (m_DelayedHide.Contains(mapDef))
                {
                    return;
                }
                mapDef.Hide(obj.IsDead());
            }
        }

        /// <summary>
        /// Mob markers update at once. A building's marker is queued with timer 0 only when
        /// delayedKill is true and the building is neither a MOBA base nor a team boss, such as a
        /// tower, so it stays shown for m_TimeToHide. Every other case updates at once.
        /// </summary>
        public void KillObject(BaseObject obj, bool delayedKill)
        {
            if (obj == null || !m_Objects.ContainsKey(obj))
            {
                return;
            }
            var mapObj = m_Objects[obj];

            if (mapObj == null)
            {
                return;
            }
            var gmob = obj as GameMobBase;
            if (gmob != null)
            {
                mapObj.Hide(gmob.IsDead() || !gmob.m_Visible);
            }
            else
            {
                var building = obj as BuildingBase;
                if (building == null || building.m_BuildingType == BuildingType.MOBA_Base || building.m_BuildingType == BuildingType.Team_Boss || !delayedKill)
                {
                    mapObj.Hide(obj.IsDead());
                }
                else
                {
                    m_DelayedHide.Add(mapObj);
                    m_DelayedTimers.Add(0);
                }
            }
        }

        /// <summary>
        /// Recomputes visibility from the object's current state. A marker still in the
        /// delayed-hide queue stays queued, so UpdDelayed can still hide it after this call.
        /// </summary>
        public void ResurrectObject(BaseObject obj)
        {
            if (obj == null || !m_Objects.ContainsKey(obj))
            {
                return;
            }
            var mapObj = m_Objects[obj];
            if (mapObj == null)
            {
                return;
            }
            var gmob = obj as GameMobBase;
            if (gmob != null)
            {
                mapObj.Hide(gmob.IsDead() || !gmob.m_Visible);
            }
            else
            {
                mapObj.Hide(obj.IsDead());
            }
        }

        /// <summary>
        /// The entry is removed before the null check, then the marker's GameObject is destroyed.
        /// </summary>
        public void DestroyObject(BaseObject obj)
        {
            if (obj == null || !m_Objects.ContainsKey(obj))
            {
                return;
            }
            var mapObj = m_Objects[obj];

            m_Objects.Remove(obj);

            if (mapObj == null)
            {
                return;
            }
            Destroy(mapObj.gameObject);
        }

        /// <summary>
        /// Shows or hides the map together with its ping buttons. Visible also gates
        /// isUpdateAllowed, so a hidden map stops moving markers and counting delayed hides.
        /// </summary>
        public void Hide(bool hide)
        {
            gameObject.SetActive(!hide);

            m_PnlPingButtons.gameObject.SetActive(!hide);

            Visible = !hide;
        }

        /// <summary>
        /// Does nothing before Start. The delayed queue is cleared first, so no pending hide
        /// touches destroyed markers. Then all markers are destroyed and the map is hidden.
        /// </summary>
        public void GameManagerDestroy()
        {
            if (!isInitialized())
            {
                return;
            }

            m_DelayedHide.Clear();
            m_DelayedTimers.Clear();

            ClearBuildings();
            ClearObjects();

            Hide(true);
        }

        /// <summary>
        /// Unity's Destroy defers removal to the end of the frame, and the dictionary is cleared
        /// only after the loop, so the enumeration is not invalidated.
        /// </summary>
        private void ClearBuildings()
        {
            m_TempBldEnum = m_Buildings.GetEnumerator();
            while (m_TempBldEnum.MoveNext())
            {
                Destroy(m_TempBldEnum.Current.Value.gameObject);
            }

            m_Buildings.Clear();
        }

        /// <summary>
        /// Same pattern as ClearBuildings for player, mob and defense markers.
        /// </summary>
        private void ClearObjects()
        {
            m_TempEnum = m_Objects.GetEnumerator();
            while (m_TempEnum.MoveNext())
            {
                Destroy(m_TempEnum.Current.Value.gameObject);
            }

            m_Objects.Clear();
        }
    }
}
