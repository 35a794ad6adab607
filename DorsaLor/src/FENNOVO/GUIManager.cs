/*
 * Keeps the game's UI in one persistent scene object: a stack of canvas windows whose top entry is
 * the current window, a FIFO queue of deferred "event" windows, and a set of shared panels and a
 * tutorial overlay that are moved onto whichever window is shown. Awake subscribes to network and
 * GUI events and loads shared assets. Init(GameManager) resets per-scene state and opens the
 * starting window, and AfterPlayerInit later drains queued event windows once the player is ready.
 * Opening and closing go through OpenWindow/ShowWindow and the window's own Close/Hide calls,
 * which report back through WindowWasOpened and WindowWasClosed to keep the stack and event
 * blockers in step. UpdateObject is not a Unity message, so its per-frame window, panel and key
 * handling runs only when some other object calls it with a time step; LateUpdate is driven by
 * Unity.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DorsaLor;
using DorsaLor.Info;
using DorsaLor.Network;
using DorsaLor.Network.API;
using DorsaLor.Scripts;
using DorsaLor.League;
using DorsaLor.Quests;
using FENNOVO;

namespace FENNOVO
{
    public class GUIManager : MonoBehaviour
    {

        #region Shields
        /// <summary>
        /// Starts true, so CanShowShields reports false until HideShield(false) is called;
        /// GameManagerDestroy sets it back to hidden for the next scene.
        /// </summary>
        private static bool m_HideShield = true;

        public static bool CanShowShields()
        {
            return !m_HideShield;
        }
        public static void HideShield(bool hide)
        {
            m_HideShield = hide;
        }
        #endregion Shields

        /// <summary>
        /// True while the talk window is showing; ShowTalk and ChangeTalk show it, and HideTalk,
        /// Init and GameManagerDestroy hide it.
        /// </summary>
        public bool isWaitForEndOfConversation()
        {
            return !m_WinTalk.Hidden();
        }

        /// <summary>
        /// Something on the EventSystem counts as pressed only while the full-screen blocker is
        /// off, so during BlockAllUI(true) this reports false even when an object is selected.
        /// </summary>
        public bool isGUIPressed()
        {
            return m_EventSystem.currentSelectedGameObject != null && !m_WinBlocker.activeSelf;
        }

        /// <summary>
        /// Asks GUICanvasWindow.isRunningWindow about the type of the top stack window; with an
        /// empty stack the answer is false.
        /// </summary>
        public bool isAllowedToRun()
        {
            GUICanvasWindow currWin = GetCurrWindow();
            if (currWin != null)
            {
                return GUICanvasWindow.isRunningWindow(currWin.m_WType);
            }
            return false;
        }

        #region Canvas rtrs

        /// <summary>
        /// Its currentSelectedGameObject is what isGUIPressed tests.
        /// </summary>
        public EventSystem m_EventSystem;
        public ScaleManager m_ScaleManager;
        /// <summary>
        /// Its sizeDelta.y is the reference height that Start uses to compute m_WinScale.
        /// </summary>
        public RectTransform m_RTrsScreenParent;

        /// <summary>
        /// These RectTransforms are what GetCanvasRTrsByType returns for each CanvasType; types
        /// without an entry there get null.
        /// </summary>
        [Header("Canvas rtrs")]
        public RectTransform m_RTrsCanScr1;
        public RectTransform m_RTrsCanScr2;
        public RectTransform m_RTrsCanScr3;

        [Space(10)]
        public RectTransform m_RTrsCanCam0;
        public RectTransform m_RTrsCanCam02;

        public RectTransform m_RTrsCanCam1;
        public RectTransform m_RTrsCanCam11;
        public RectTransform m_RTrsCanCam2;
        public RectTransform m_RTrsCanCam3;

        #endregion Canvas rtrs

        #region Canvas

        /// <summary>
        /// The Canvas components matched to the same CanvasType values by GetCanvasByType;
        /// m_CanScr2 and m_CanScr3 also have their sortingOrder switched in Init.
        /// </summary>
        [Header("Canvas")]
        public Canvas m_CanScr1;
        public Canvas m_CanScr2;
        public Canvas m_CanScr3;

        [Space(10)]
        public Canvas m_CanCam0;
        public Canvas m_CanCam02;

        public Canvas m_CanCam1;
        public Canvas m_CanCam11;
        public Canvas m_CanCam2;
        public Canvas m_CanCam3;

        #endregion

        #region Com/Over rtrs

        /// <summary>
        /// Per Screen canvas, a "common" and an "over" parent; GetComOverParentRTrsByType chooses
        /// between them, and InstantiateWindow places every runtime-created window under
        /// m_RTrsScrCom2.
        /// </summary>
        [Header("Com/Over rtrs")]
        public RectTransform m_RTrsScrCom1;
        public RectTransform m_RTrsScrOver1;

        public RectTransform m_RTrsScrCom2;
        public RectTransform m_RTrsScrOver2;

        public RectTransform m_RTrsScrCom3;
        public RectTransform m_RTrsScrOver3;

        #endregion Com/Over rtrs

        #region CanvasGroup

        /// <summary>
        /// Faded and made non-interactive by HideCommCanGroups while a talk is shown; that method
        /// sets alpha, interactable and blocksRaycasts on five groups, and m_CanGrpCamCom11 is not
        /// one of them.
        /// </summary>
        [Header("Canvas group Screen")]
        public CanvasGroup m_CanGrpScrCom1;
        public CanvasGroup m_CanGrpScrCom2;
        public CanvasGroup m_CanGrpScrCom3;

        [Header("Canvas group camera")]
        public CanvasGroup m_CanGrpCamCom1;
        public CanvasGroup m_CanGrpCamCom11;
        public CanvasGroup m_CanGrpCamCom2;

        #endregion CanvasGroup

        #region Windows

        /// <summary>
        /// Objects that get GameDestroyed() from GameManagerDestroy; SubscribeToGameDestroy keeps
        /// each entry unique and the list is never cleared here.
        /// </summary>
        private List<IGameDestroyable> m_Destroyable = new List<IGameDestroyable>();

        /// <summary>
        /// Base window types of event windows that were shown immediately and are still open.
        /// OpenEventWindow adds them, WindowWasClosed removes them by the closed window's own type,
        /// Init and GameManagerDestroy clear them. While any entry exists CanInvokeEventWindow
        /// returns false, so further event windows are queued instead of shown.
        /// </summary>
        private List<GUICanvasWindow.WindowType> m_EventBlockers = new List<GUICanvasWindow.WindowType>();
        /// <summary>
        /// Pending event window types. OpenEventWindow inserts new entries at index 0 and
        /// TryShowEventWindow takes the last one, so the oldest request is shown first: queuing
        /// Rate then Mail gives [Mail, Rate] and Rate comes out first. Init keeps this queue; only
        /// a change of player in AfterPlayerInit clears it.
        /// </summary>
        private List<GUICanvasWindow.WindowType> m_EventWindows = new List<GUICanvasWindow.WindowType>();

        /// <summary>
        /// The window stack; the last element is the current window. OpenWindow and ShowWindow
        /// remove an existing entry before re-adding it at the end, so one window instance appears
        /// at most once, and WindowWasClosed removes closed windows.
        /// </summary>
        private List<GUICanvasWindow> m_Windows = new List<GUICanvasWindow>();

        /// <summary>
        /// Receivers of Localize() when UpdateLocalization sees a different stored language;
        /// SubscribeToLocalChange keeps them unique.
        /// </summary>
        private List<ILocalizable> m_Localizables = new List<ILocalizable>();

        /// <summary>
        /// Set once in Start; NonSerialized so no Inspector value overrides it.
        /// </summary>
        [NonSerialized]
        public float m_WinScale;

        /// <summary>
        /// Window instances assigned in the scene; GetWindowByType maps WindowType values onto
        /// these fields, in several cases more than one type onto the same instance.
        /// </summary>
        [Header("Windows")]
        public GUICanvasWorld m_WinWorld;
        public GUICanvasWindow m_WinAttack;
        public GUICanvasWindow m_WinAuthorize;
        public GUICanvasWindow m_WinConflict;
        public GUICanvasWindow m_WinAchievements;
        public GUICanvasWindow m_WinBattleManager;
        public GUICanvasWindow m_WinSettings;

        [Space(10)]
        public GUICanvasWindow m_WinGuildManager;
        public GUICanvasWindow m_WinChangeName;
        public GUICanvasWindow m_WinBuilding;
        public GUICanvasWindow m_WinUseCrystals;
        public GUICanvasWindow m_WinBuyChest;
        public GUICanvasWindow m_WinStatistics;

        /// <summary>
        /// A single push window serves every yes/no dialog opened through OpenDoubleGeneric and
        /// OpenDoubleGeneric_New, so opening a new dialog overwrites the data of one already
        /// showing.
        /// </summary>
        public GUICanvasPush m_WinPush;
        public GUICanvasInputBox m_WinInputBox;

        public GUICanvasWindow m_WinArenaAssaultOver;
        public GUICanvasWindow m_WinPlanetAssaultOver;

        [Space(10)]
        public GUICanvasWorldBuilding m_WinWorldBld;
        /// <summary>
        /// Switched on in Awake and used by ShowScreenMessage for every message raised through
        /// GUIEventManager.
        /// </summary>
        public GUICanvasMessage m_WinMessage;
        /// <summary>
        /// Shown by ShowTalk and ChangeTalk and hidden by HideTalk; its hidden state is what
        /// isWaitForEndOfConversation reports.
        /// </summary>
        public GUICanvasTalk m_WinTalk;
        /// <summary>
        /// Turned on by the disconnect callback and off by the connect callback registered in
        /// Awake.
        /// </summary>
        public GameObject m_WinNoInternet;

        /// <summary>
        /// Generic starter popup reused by the error, retry and share messages; callers activate
        /// its GameObject before filling it.
        /// </summary>
        [Space(10)]
        public GUICanvasStarter m_WinStarter;
        public GUICanvasWait m_WinWait;
        /// <summary>
        /// Static and not serialized: ShowLoader creates it from a prefab on first use, and the
        /// static loader methods work without an instance of this class.
        /// </summary>
        private static GUICanvasLoader m_WinLoader;
        /// <summary>
        /// Overlay activated by BlockAllUI(true); while active it also makes isGUIPressed report
        /// false.
        /// </summary>
        public GameObject m_WinBlocker;

        /// <summary>
        /// Full-screen background shown and hidden by ResolveBackground and told about resolution
        /// changes in UpdateScale.
        /// </summary>
        [Header("new UI windows")]
        public GUICanvasBackground m_WinBack;

        public GUICanvasWindow m_WinMenu;
        public GUICanvasWindow m_WinPlanet;
        public GUICanvasWindow m_WinArmy;
        public GUICanvasWindow m_WinForum;
        public GUICanvasWindow m_WinExplore;
        public GUICanvasWindow m_WinShop;

        [Space(10)]
        public GUICanvasWindow m_WinPreArena;
        public GUICanvasWindow m_WinSelectArena;
        public GUICanvasWindow m_WinAssembleTeam;
        public GUICanvasWindow m_WinBuildShop;
        public GUICanvasWindow m_WinServers;

        [Space(10)]
        public GUICanvasWindow m_WinPromoCode;
        public GUICanvasWindow m_WinReceiveChest;
        public GUICanvasWindow m_WinReceiveScrollChest;
        public GUICanvasWindow m_WinBattleActivities;
        public GUICanvasWindow m_WinLeaguesInfo;
        public GUICanvasWindow m_WinLeaguesDrop;
        public GUICanvasWindow m_WinLeagueUpdate;
        public GUICanvasWindow m_WinLeagueChange;
        public GUICanvasWindow m_WinDiscountPacks;
        public GUICanvasWindow m_WinPackBought;
        public GUICanvasWindow m_WinGuildBonuses;
        public GUICanvasWindow m_WinWelcome;
        public GUICanvasWindow m_WinLanguageSelect;
        public GUICanvasWindow m_WinLinkDevice;
        public GUICanvasWindow m_WinRate;
        public GUICanvasWindow m_WinRatingExplain;
        public GUICanvasWindow m_WinGuildUp;
        public GUICanvasWindow m_WinRankUp;
        public GUICanvasWindow m_WinAccTransfer;
        public GUICanvasWindow m_WinScrollTree;
        public GUICanvasWindow m_WinLearnTalent;
        public GUICanvasWindow m_WinLearnHero;
        public GUICanvasWindow m_WinDailyTask;
        public GUICanvasWindow m_WinEmailAuth;
        public GUICanvasWindow m_WinRecivePurchase;
        public GUICanvasWindow m_WinGiveCrystals;
        public GUICanvasWindow m_WinAccountsManager;
        public GUICanvasWindow m_WinTournamentRegistration;
        public GUICanvasWindow m_WinChatRoomSelect;
        public GUICanvasWindow m_WinMail;
        public GUICanvasWindow m_WinResolution;
        public GUICanvasWindow m_WinBadges;
        public GUICanvasWindow m_WinInformation;
        public GUICanvasWindow m_WinExperience;
        public GUICanvasWindow m_WinBattleHistory;
        public GUICanvasWindow m_WinSpendResources;
        public GUICanvasWindow m_WinStartGame;
        public GUICanvasWindow m_WinGuildChange;
        public GUICanvasWindow m_WinSeasonOver;

        #endregion Windows

        #region Constants

        /// <summary>
        /// GUI_BLOCK_TIME and BLD_TIMER_UPD_TIME are public values for use outside this class;
        /// nothing here reads them.
        /// </summary>
        public const float GUI_BLOCK_TIME = 2.0f;

        public const float BLD_TIMER_UPD_TIME = 1.0f;

        //permissions
        public const int HERO_MIN = 3;
        public const int HERO_MAX = 9;

        public const short MAX_MESSAGE_LENGTH = 150;

        public static float CamWin_Distance = 10f;

        public const short GLD_MIN_NAME = 3;
        public const short GLD_MAX_NAME = 20;

        public const short PCODE_MIN = 1;
        public const short PCODE_MAX = 20;

        #endregion Constants

        /// <summary>
        /// Set in Start when height/width is below 0.7: 1920x1080 gives 0.5625 and true, 1024x768
        /// gives 0.75 and false.
        /// </summary>
        public static bool SmallScreen;

        /// <summary>
        /// Set in Awake and cleared in OnApplicationQuit; many handlers call back through it
        /// instead of through this.
        /// </summary>
        public static GUIManager m_Instance;
        public static GUIManager Instance { get { return m_Instance; } }
        /// <summary>
        /// Length of a blocking BlockAllUI(true); CalcAllUIBlock counts m_AllUIBlockTime down by
        /// the time step given to UpdateObject and unblocks at zero.
        /// </summary>
        private const float ALLUI_BLOCK_TIME = 2.5f;
        /// <summary>
        /// Remaining seconds of the current block; reset to 2.5 on every block and to 0 on every
        /// unblock.
        /// </summary>
        private float m_AllUIBlockTime;
        /// <summary>
        /// Whether the blocker is active right now, including temporary changes made by talk
        /// handling.
        /// </summary>
        private bool m_AllUIBlocked;

        /// <summary>
        /// Static and set only by Init; null outside a game scene, which makes the static
        /// CanUpdate... checks return false and makes Init raise the screen canvases.
        /// </summary>
        public static GameManager m_MyGameManager;
        /// <summary>
        /// A window that is about to open; while set, CanInvokeEventWindow returns false so an
        /// event window cannot cut in during a transition. WindowWasOpened clears it when that
        /// window or one of its type opens.
        /// </summary>
        private GUICanvasWindow m_NextWindowToOpen;

        /// <summary>
        /// Player id seen by the last AfterPlayerInit; a different id clears both event lists so
        /// queued windows do not carry over to another account.
        /// </summary>
        private string m_PlayerId = string.Empty;

        #region Clicks

        /// <summary>
        /// realtimeSinceStartup of the last accepted click in ButtonClick; rejected clicks leave it
        /// unchanged.
        /// </summary>
        private float m_LastClickTime;

        /// <summary>
        /// Whether the previous ButtonClick call was a window click; updated on every call,
        /// accepted or not.
        /// </summary>
        private bool m_LastWindow;

        /// <summary>
        /// Minimum gap between accepted clicks unless both this and the previous click were window
        /// clicks.
        /// </summary>
        private float m_ClickInterval = 0.1f;

        /// <summary>
        /// Longer gap used when a window click follows a window click.
        /// </summary>
        private float m_WinClickInterval = 0.5f;

        #endregion Clicks

        #region Panels

        /// <summary>
        /// The lasting block state that talk handling restores; BlockAllUI with temp=true changes
        /// the blocker without touching it.
        /// </summary>
        private bool m_BlockAllUI;

        /// <summary>
        /// Backing fields for panels created on first use; UpdateObject and
        /// GetJoystickInitialPosition read these fields directly so that they never trigger
        /// creation.
        /// </summary>
        private GUIJoystick _Joystick;
        private GUITut _Tut;

        /// <summary>
        /// Backing fields for panels that the properties below recreate when the field is null or
        /// the component is disabled.
        /// </summary>
        private GUIRequestManager m_RequestManager;
        private PnlActions m_ActionPanel;
        private PnlPopup m_PopupPanel;
        private PnlGroupInvite m_PnlGroupInvite;
        private PnlAchievementComplete m_PnlAchievementComplete;
        private PnlTalents m_PnlTalents;
        private PnlForumMessage m_PnlForumMessage;
        private PnlPartyIsReady m_PnlPartyIsReady;
        private GUIGestures _GUIGestures;
        private BattleHistory _BattleHistory;
        private RatingHistory _RatingHistory;
        private LeagueHistory _LeagueHistory;
        private LeagueChange m_LeagueChange;
        private GUIPing _GUIPing;
        private GUIMessageStack m_MessageStack;

        #endregion Panels

        #region Canvas scale & pos
        /// <summary>
        /// Screen size at the last scale update; UpdateScale compares against it to detect a
        /// resolution change.
        /// </summary>
        private int m_CurrScreenWidth;
        private int m_CurrScreenHeigh;

        #endregion Canvas scale & pos

        #region Guild Icons

        /// <summary>
        /// Five guild icons and one special icon, loaded as prefab components in Awake and shared
        /// statically.
        /// </summary>
        public static Image[] m_GuildIcons;
        public static Image m_SpecialGuildIcon;

        #endregion Guild Icons

        #region Canvas sort order
        /// <summary>
        /// Initial sort orders captured in Awake so Init can restore them after raising the
        /// canvases to the "over" values.
        /// </summary>
        private int m_CanScr3IniSortOrder;
        /// <summary>
        /// 15000 for Screen3 and 14000 for Screen2 keeps Screen3 drawn above Screen2 while both are
        /// raised.
        /// </summary>
        private int m_CanScr3OverSortOrder = 15000;

        private int m_CanScr2IniSortOrder;
        private int m_CanScr2OverSortOrder = 14000;

        #endregion CanSortOrder

        /// <summary>
        /// True from construction and after every Init; AfterPlayerInit does its work only while it
        /// is set and clears it first, and CanInvokeEventWindow refuses while it is set, so event
        /// windows wait for player init.
        /// </summary>
        private bool m_SceneWasReloaded = true;

        #region Localization
        /// <summary>
        /// Language applied by the last localization pass; Awake reads it first so only later
        /// changes trigger Localize().
        /// </summary>
        private SystemLanguage m_CurrLanguage;
        #endregion Localization

        /// <summary>
        /// Polling period of CheckResolution.
        /// </summary>
        private const float c_WaitForResolutionCheck = 3f;
        /// <summary>
        /// Delay between PlayerInit_New and AfterPlayerInit on the player's own planet.
        /// </summary>
        private const float c_WaitForQuestsTime = 3f; // wait for completing quests

        #region TalentGrid
        /// <summary>
        /// Created once by InitTalentGridsForHeroes and reused across scene reloads.
        /// </summary>
        private TalentGridNew m_TalentGrid;
        #endregion
        /// <summary>
        /// Reused list refilled by SortHeroesToShow; GetSortedHeroesToShow hands out this same
        /// instance.
        /// </summary>
        private List<HeroType> m_HeroesToShow;
        /// <summary>
        /// Static flag read when opening the PreArena scene window through the new scene path.
        /// </summary>
        public static bool m_PreArenaZoomed = false;

        /// <summary>
        /// Set only through TutorialSkip, which also forwards the value to the visible current
        /// window.
        /// </summary>
        public bool AllowTutorialSkip { get; private set; } = false;
        /// <summary>
        /// Window made non-interactive by JoyStarted; JoyEnded restores this same window even if
        /// another has come on top meanwhile.
        /// </summary>
        private GUICanvasWindow m_WinToLock;

        #region Panels Properties


        /// <summary>
        /// Instantiated from its prefab on first access and kept; unlike most panels below it is
        /// not recreated when the component is disabled.
        /// </summary>
        public GUIJoystick m_Joystick
        {
            get
            {
                return _Joystick ?? (_Joystick = InstantiatePanel<GUIJoystick>(PrefabUnsorted.BtnJoystick));
            }
            private set
            {
                _Joystick = value;
            }
        }

        /// <summary>
        /// Created on first access; Init and GameManagerDestroy call Stop on it, so those calls
        /// also create it if it does not exist yet.
        /// </summary>
        public GUITut m_Tut
        {
            get
            {
                return _Tut ?? (_Tut = InstantiatePanel<GUITut>(PrefabUnsorted.Tutorial));
            }
            private set
            {
               _Tut = value;
            }
        }

        /// <summary>
        /// Recreated when the field is null or the component is disabled; the new panel starts
        /// unparented until AddRequestToWindow gives it a window.
        /// </summary>
        private GUIRequestManager RequestManager
        {
            get
            {
                if (m_RequestManager == null || !m_RequestManager.enabled)
                {
                    m_RequestManager = InstantiatePanel<GUIRequestManager>(PrefabUnsorted.PnlRequest);
                }
                return m_RequestManager;
            }
            set { m_RequestManager = value; }
        }

        /// <summary>
        /// Same recreate-on-null-or-disabled rule; AddActionPnlToWindow reaches it through
        /// m_Instance and parents it to the listed window types.
        /// </summary>
        public PnlActions ActionPanel
        {
            get
            {
                if (m_ActionPanel == null || !m_ActionPanel.enabled)
                {
                    m_ActionPanel = InstantiatePanel<PnlActions>(PrefabUnsorted.PnlActions);
                }
                return m_ActionPanel;
            }
            private set { m_ActionPanel = value; }
        }

        /// <summary>
        /// Created on demand like the other panels; nothing in this class parents it.
        /// </summary>
        public PnlPopup PopupPanel
        {
            get
            {
                if (m_PopupPanel == null || !m_PopupPanel.enabled)
                {
                    m_PopupPanel = InstantiatePanel<PnlPopup>(PrefabUnsorted.PnlPopup);
                }
                return m_PopupPanel;
            }
        }

        /// <summary>
        /// Created on demand; AddPnlInviteToWindow only checks its conditions and does not touch
        /// this panel.
        /// </summary>
        public PnlGroupInvite PnlGroupInvite
        {
            get
            {
                if (m_PnlGroupInvite == null || !m_PnlGroupInvite.enabled)
                {
                    m_PnlGroupInvite = InstantiatePanel<PnlGroupInvite>(PrefabUnsorted.PnlGroupInvite);
                }
                return m_PnlGroupInvite;
            }
            private set { m_PnlGroupInvite = value; }
        }

        public PnlAchievementComplete PnlAchievementComplete
        {
            get
            {
                if (m_PnlAchievementComplete == null || !m_PnlAchievementComplete.enabled)
                {
                    m_PnlAchievementComplete = InstantiatePanel<PnlAchievementComplete>(PrefabUnsorted.PnlAchievementComplete);
                }
                return m_PnlAchievementComplete;
            }
            private set { m_PnlAchievementComplete = value; }
        }

        public PnlTalents PnlTalents
        {
            get
            {
                if (m_PnlTalents == null || !m_PnlTalents.enabled)
                {
                    m_PnlTalents = InstantiatePanel<PnlTalents>(PrefabUnsorted.PnlTalents);
                }
                return m_PnlTalents;
            }
            private set { m_PnlTalents = value; }
        }

        public PnlForumMessage PnlForumMessage
        {
            get
            {
                if (m_PnlForumMessage == null || !m_PnlForumMessage.enabled)
                {
                    m_PnlForumMessage = InstantiatePanel<PnlForumMessage>(PrefabUnsorted.PnlForumMessage);
                }
                return m_PnlForumMessage;
            }
            private set { m_PnlForumMessage = value; }
        }

        public PnlPartyIsReady PnlPartyIsReady
        {
            get
            {
                if (m_PnlPartyIsReady == null || !m_PnlPartyIsReady.enabled)
                {
                    m_PnlPartyIsReady = InstantiatePanel<PnlPartyIsReady>(PrefabUnsorted.PnlPartyIsReady);
                }
                return m_PnlPartyIsReady;
            }
            private set { m_PnlPartyIsReady = value; }
        }

        /// <summary>
        /// Created on demand with the same null-or-disabled rule.
        /// </summary>
        public GUIGestures m_GUIGestures
        {
            get
            {
                if (_GUIGestures == null || !_GUIGestures.enabled)
                {
                    _GUIGestures = InstantiatePanel<GUIGestures>(PrefabUnsorted.GUIGestures);
                }
                return _GUIGestures;
            }
            private set { _GUIGestures = value; }
        }

        /// <summary>
        /// Created or cleared by RequestBattleHistory only when on the player's own planet, so this
        /// stays null until the first AfterPlayerInit there.
        /// </summary>
        public BattleHistory m_BattleHistory
        {
            get { return _BattleHistory; }
            private set { _BattleHistory = value; }
        }

        public RatingHistory m_RatingHistory
        {
            get { return _RatingHistory; }
            private set { _RatingHistory = value; }
        }

        /// <summary>
        /// Set up by RequestLeagueHistory and RequestLeagueChange under the same own-planet rule,
        /// so both may be null before then.
        /// </summary>
        public LeagueHistory m_LeagueHistory
        {
            get
            {
                return _LeagueHistory;
            }
            private set
            {
                _LeagueHistory = value;
            }
        }
        public LeagueChange LeagueChange
        {
            get
            {
                return m_LeagueChange;
            }
            private set
            {
                m_LeagueChange = value;
            }
        }


        /// <summary>
        /// Created on demand and attached to Planet and Explore windows by AddGUIPingToWindow.
        /// </summary>
        public GUIPing m_GUIPing
        {
            get
            {
                if (_GUIPing == null || !_GUIPing.enabled)
                {
                    _GUIPing = InstantiatePanel<GUIPing>(PrefabUnsorted.GUIPing);
                }
                return _GUIPing;
            }
            private set
            {
                _GUIPing = value;
            }
        }

        /// <summary>
        /// Only a null check here, so a disabled stack is kept; BuildingSelect and
        /// BuildingStateChange call Pop on it through m_Instance.
        /// </summary>
        public GUIMessageStack MessageStack
        {
            get
            {
                if (m_MessageStack == null)
                {
                    m_MessageStack = InstantiatePanel<GUIMessageStack>(PrefabUnsorted.GuiMessageStack);
                }
                return m_MessageStack;
            }
            private set { m_MessageStack = value; }
        }

        #endregion Panels Properties

        #region MonoBehaviour

        /// <summary>
        /// The steps run in order: cache language, publish the instance, survive scene loads, hook
        /// network and GUI events, load guild icons, cache screen size and initial sort orders,
        /// then start resolution polling.
        /// </summary>
        private void Awake()
        {
            m_CurrLanguage = PlayerPrefsHelper.GetLanguage();
            // Published before any subscription so handlers that call back through m_Instance find
            // it.
            m_Instance = this;
            // The object persists across scene loads, which is why per-scene state is reset in
            // Init and GameManagerDestroy rather than by reloading.
            DontDestroyOnLoad(gameObject);

            // Connect and disconnect only toggle the no-internet overlay; reconnecting to a room
            // shows the splash loader.
            BaseNetwork.m_OnCntToSrvGlblNtfClbck += ConnectToServer;
            BaseNetwork.m_OnDscFromSrvGlblNtfClbck += DisconnectFromServer;
            BaseNetwork.m_OnClientReconnectToRoomClbck += ReconnectToScene;

            SubscribeToGUIEvents();

            // Turned on here so ShowScreenMessage can display messages from the first event
            // onward.
            m_WinMessage.Switch(true);
            InstantiateMinorGUIElements();

            // Cached now so the first UpdateScale call, made at once by CheckResolution, sees no
            // change and returns false.
            m_CurrScreenWidth = Screen.width;
            m_CurrScreenHeigh = Screen.height;
            // Read before any Init, because Init overwrites these sort orders when no game manager
            // is present.
            m_CanScr3IniSortOrder = m_CanScr3.sortingOrder;
            m_CanScr2IniSortOrder = m_CanScr2.sortingOrder;

            // Started only here; GameManagerDestroy's StopAllCoroutines ends it as well.
            StartCoroutine(CheckResolution());
        }

        /// <summary>
        /// Hooks GUIEventManager callbacks to this instance's handlers; OnDestroy removes only the
        /// game-manager-destroy listener.
        /// </summary>
        private void SubscribeToGUIEvents()
        {
            GUIEventManager.m_OnPlayerInitClbck += PlayerInit_New;
            GUIEventManager.m_OnArenaSceneCreateFailClbck += ArenaCreateFail;
            GUIEventManager.AddMessageShowListener(ShowScreenMessage);
            GUIEventManager.AddGameManagerDestroyListener(GameManagerDestroy);
            GUIEventManager.m_OnCameraStartForTutorialClbck += HideUIForTutorial;
            GUIEventManager.m_OnGuildDeleteClbck += GuildDelete;
            GUIEventManager.m_OnGuildRankChangedClbck += GuildRankChange;
            GUIEventManager.m_OnGuildLevelChangedClbck += GuildLevelChange;
            GUIEventManager.m_OnStonesTransferdClbck += StoneTransfer;
            GUIEventManager.m_OnClaimLeagueRewardResponseClbck += ClaimLeagueReward;
            GUIEventManager.m_OnSeasonLeagueUpdateClbck += SeasonOver;
            GUIEventManager.m_OnInAppsBoughtClbck += OpenReceivePurchase;
            GUIEventManager.m_OnCrystalsBoughtClbck += OnCrystalsBought;
            GUIEventManager.m_OnInputStart += JoyStarted;
            GUIEventManager.m_OnInputMove += JoyMoved;
            GUIEventManager.m_OnInputEnd += JoyEnded;
            GUIEventManager.m_OnCreateCharClbck += LearnHeroResponse;
            GUIEventManager.m_OnTalentResearchStartClbck += TalentResearchStart;
            GUIEventManager.m_OnTalentResearchEndClbck += TalentResearchEnd;
            GUIEventManager.m_OnTalentSpeedUpResponseClbck += TalentSpeedUpResponse;
            GUIEventManager.m_OnBuyChestClbck += OnBuyChest;
            GUIEventManager.m_OnScrollTaskClaimRewardClbck += OnScrollTaskClaimChest;
            GUIEventManager.m_OnSpeedUpScrollTaskClbck += OnSpeedUpScrollTask;
            GUIEventManager.m_OnQuestClaimRewardClbck += QuestClaimReward;
            GUIEventManager.m_OnQuestAddClbck += QuestAdd;
            GUIEventManager.m_OnCustomMatchStarted += OnCustomMatchStarted;
            GUIEventManager.m_OnCustomMatchFailedToStart += OnCustomMatchFailedToStart;
            GUIEventManager.m_OnInitChatClbck += InitChat;
            GUIEventManager.m_OnPartyJoinError += PartyJoinError;

            // An anonymous handler, so it cannot be removed later; UpdateScale itself does nothing
            // unless the screen size changed.
            GUIEventManager.m_OnResolutionChange += (res) => {
                UpdateScale();
            };

            GUIEventManager.m_OnArenaInfoLoadClbck += ArenaInfoLoad;
			GUIEventManager.m_OnSpectatorPressPlayClbck += OnSpectatorPressPlay;
            GUIEventManager.m_OnBattleHistoryAnswerClbck += HistoryAnswer;
            GUIEventManager.AddAchieveCompleteListener(OnAchievementComplete);
            GUIEventManager.m_OnTryToRevengeClbck += TryRevenge;
        }

        /// <summary>
        /// Reacts only to a successful request for an id that AchievementManager knows; otherwise
        /// nothing is shown.
        /// </summary>
        private void OnAchievementComplete(int id, RequestStatus status)
        {
			AchievementGroup _AchievementGroup = AchievementManager.GetAchieveByID(id);
			if (_AchievementGroup != null && status == RequestStatus.Success)
			{
                ShowAchievementCompleteMessage(_AchievementGroup);
                ShowAchievementEffectOnPlayer();
			}
        }

        /// <summary>
        /// Moves the achievement panel under the Screen1 canvas with worldPositionStays false so
        /// its local layout is kept, then shows it.
        /// </summary>
        private void ShowAchievementCompleteMessage(AchievementGroup achievement)
        {
            PnlAchievementComplete achivenentComplete = PnlAchievementComplete;
            RectTransform _RTransform = GetCanvasRTrsByType(GUICanvasWindow.CanvasType.Screen1);
            achivenentComplete.transform.SetParent(_RTransform, false);
            achivenentComplete.Show(achievement);
        }

        /// <summary>
        /// Plays the effect on the local player when one exists; in menus without a player nothing
        /// happens.
        /// </summary>
        private void ShowAchievementEffectOnPlayer()
        {
            GamePlayer _GamePlayer = GameManager.GetGameManager().m_MyPlayer;
            if (_GamePlayer != null)
            {
                _GamePlayer.ShowAchievementEffect();
            }
        }

        /// <summary>
        /// Duplicates are ignored, so one object is localized once per language change.
        /// </summary>
        public void SubscribeToLocalChange(ILocalizable loc)
        {
            if (m_Localizables.Contains(loc))
            {
                return;
            }
            m_Localizables.Add(loc);
        }

        /// <summary>
        /// Removing an unregistered object is a no-op.
        /// </summary>
        public void UnSubscribeFromLocalChange(ILocalizable loc)
        {
            if (m_Localizables.Contains(loc))
            {
                m_Localizables.Remove(loc);
            }
        }

        public void SubscribeToScaleChange(ICanParentScale scale)
        {

        }

        public void UnSubscribeFromScaleChange(ICanParentScale scale)
        {

        }

        /// <summary>
        /// Duplicates are ignored, so each object receives GameDestroyed once per destroy event.
        /// </summary>
        public void SubscribeToGameDestroy(IGameDestroyable des)
        {
            if (m_Destroyable.Contains(des))
            {
                return;
            }
            m_Destroyable.Add(des);
        }
        public void UnSubscribeFromGameDestroy(IGameDestroyable des)
        {
            if (m_Destroyable.Contains(des))
            {
                m_Destroyable.Remove(des);
            }
        }

        /// <summary>
        /// Returns the RectTransform field for each CanvasType; any type not listed yields null.
        /// </summary>
        public RectTransform GetCanvasRTrsByType(GUICanvasWindow.CanvasType ctype)
        {
            switch (ctype)
            {
                case GUICanvasWindow.CanvasType.Screen1:
                    return m_RTrsCanScr1;
                case GUICanvasWindow.CanvasType.Screen2:
                    return m_RTrsCanScr2;
                case GUICanvasWindow.CanvasType.Screen3:
                    return m_RTrsCanScr3;
                case GUICanvasWindow.CanvasType.Camera0:
                    return m_RTrsCanCam0;
                case GUICanvasWindow.CanvasType.Camera1:
                    return m_RTrsCanCam1;
                case GUICanvasWindow.CanvasType.Camera11:
                    return m_RTrsCanCam11;
                case GUICanvasWindow.CanvasType.Camera2:
                    return m_RTrsCanCam2;
                case GUICanvasWindow.CanvasType.Camera3:
                    return m_RTrsCanCam3;
                case GUICanvasWindow.CanvasType.Camera02:
                    return m_RTrsCanCam02;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same mapping as GetCanvasRTrsByType but to the Canvas components, again null for
        /// unlisted types.
        /// </summary>
        public Canvas GetCanvasByType(GUICanvasWindow.CanvasType ctype)
        {
            switch (ctype)
            {
                case GUICanvasWindow.CanvasType.Screen1:
                    return m_CanScr1;
                case GUICanvasWindow.CanvasType.Screen2:
                    return m_CanScr2;
                case GUICanvasWindow.CanvasType.Screen3:
                    return m_CanScr3;
                case GUICanvasWindow.CanvasType.Camera0:
                    return m_CanCam0;
                case GUICanvasWindow.CanvasType.Camera1:
                    return m_CanCam1;
                case GUICanvasWindow.CanvasType.Camera11:
                    return m_CanCam11;
                case GUICanvasWindow.CanvasType.Camera2:
                    return m_CanCam2;
                case GUICanvasWindow.CanvasType.Camera3:
                    return m_CanCam3;
                case GUICanvasWindow.CanvasType.Camera02:
                    return m_CanCam02;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only Screen1 to Screen3 have common/over parents; every camera type returns null.
        /// </summary>
        public RectTransform GetComOverParentRTrsByType(GUICanvasWindow.CanvasType ctype, bool common = true)
        {
            switch (ctype)
            {
                case GUICanvasWindow.CanvasType.Screen1:
                    return common ? m_RTrsScrCom1 : m_RTrsScrOver1;
                case GUICanvasWindow.CanvasType.Screen2:
                    return common ? m_RTrsScrCom2 : m_RTrsScrOver2;
                case GUICanvasWindow.CanvasType.Screen3:
                    return common ? m_RTrsScrCom3 : m_RTrsScrOver3;
                case GUICanvasWindow.CanvasType.Camera1:
                case GUICanvasWindow.CanvasType.Camera2:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Polls every three seconds for resolution changes; the loop never exits on its own.
        /// </summary>
        private IEnumerator CheckResolution()
        {
            while (true)
            {
                UpdateScale();
                yield return new WaitForSeconds(c_WaitForResolutionCheck);
            }
        }

        /// <summary>
        /// Returns true only when Screen.width or Screen.height differs from the cached pair. It
        /// then updates the cache, notifies the scale manager, the world-building canvas, the
        /// background and each stacked window, and finally re-attaches the tutorial to the current
        /// window.
        /// </summary>
        public bool UpdateScale()
        {
            if (m_CurrScreenHeigh != Screen.height || m_CurrScreenWidth != Screen.width)
            {
                m_CurrScreenHeigh = Screen.height;
                m_CurrScreenWidth = Screen.width;

				// Updating the cache first means a second call in the same frame returns false.
				m_ScaleManager.ScaleChange();
                m_WinWorldBld.ScaleChange();
                m_WinBack.ScaleChange();

                for (int i = 0; i < m_Windows.Count; i++)
                {
                    m_Windows[i].ScaleChange();
                }
                // The tutorial goes back onto the top window so its layout follows the new scale.
                AddTutToWindow();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs after Awake, when the parent RectTransform has its size.
        /// </summary>
        private void Start()
        {
            SmallScreen = ((float)Screen.height / (float)Screen.width) < 0.7f;
            // All operands are int, so each division truncates before the float store: with
            // sizeDelta.y 1080 on 1920x1080, 1080*1920/1080 = 1920 and 1920/1920 = 1, giving 1.0.
            m_WinScale = Screen.width / ((int)m_RTrsScreenParent.sizeDelta.y * Screen.width / Screen.height);
        }
        #endregion MonoBehaviour

        #region Network

        /// <summary>
        /// rtype is not used; any successful connection hides the no-internet overlay.
        /// </summary>
        private void ConnectToServer(BaseNetwork.ReconnectType rtype)
        {
            m_WinNoInternet.SetActive(false);
        }

        /// <summary>
        /// Any disconnect shows the overlay, whatever the reconnect type.
        /// </summary>
        private void DisconnectFromServer(BaseNetwork.ReconnectType rtype)
        {
            m_WinNoInternet.SetActive(true);
        }

        /// <summary>
        /// Always the generic splash loader; the scene name does not choose a loader here.
        /// </summary>
        private void ReconnectToScene(string sceneName)
        {
            ShowLoader(PrefabUnsorted.LoaderSplash2);
        }

        #endregion Network

        #region Arena

        /// <summary>
        /// Reads m_MyGameManager without a null check, so it needs Init to have set a manager.
        /// </summary>
        public bool isSpectator()
        {
            return (m_MyGameManager.m_Spectator != null);
        }

        /// <summary>
        /// Acts only in arena scenes and only for spectators: their chat is set up with the
        /// manager's player id and the loader hidden. Non-spectators reach HideLoader through
        /// AfterPlayerInit.
        /// </summary>
        private void ArenaInfoLoad()
        {
            if (!CanUpdateArenaGUI()) return;
            if (isSpectator())
            {
                InitChat(m_MyGameManager.m_MyPlayerId);
                HideLoader();
            }
        }


        #endregion Arena

        /// <summary>
        /// Returns false and does nothing when the manager or its landlord is missing; otherwise
        /// chat starts at once and AfterPlayerInit follows, after three seconds on the own planet
        /// or immediately elsewhere.
        /// </summary>
        private bool PlayerInit_New(GamePlayer player, bool afterCreation)
        {
            if (m_MyGameManager == null || m_MyGameManager.m_LandLord == null)
            {
                return false;
            }

            // Achievement completion is checked only on the own planet and only when achievement
            // data exists.
            if (m_MyGameManager.IsOnMyPlanet() && m_MyGameManager.m_LandLord.PlayerAchievements != null)
            {
                m_MyGameManager.m_LandLord.PlayerAchievements.ChechAchievementCompletion();
            }

            InitChat(m_MyGameManager.m_LandLord.PlayerId);

            // On the own planet the delay gives quests time to complete before event windows are
            // decided.
            if (m_MyGameManager.IsOnMyPlanet())
            {
                StartCoroutine(WaitForQuests());
            }
            else
            {
                AfterPlayerInit();
            }

            return true;
        }

        private void InitChat(string playerId)
        {
            ChatHistory_New.InitChatHistory(playerId);
        }

        private IEnumerator WaitForQuests()
        {
            yield return new WaitForSeconds(c_WaitForQuestsTime);

            AfterPlayerInit();
        }

        /// <summary>
        /// Runs its body once per Init, guarded by m_SceneWasReloaded, which it clears first.
        /// Because the flag is cleared before anything else, event windows requested during this
        /// method can already be shown at once if the other conditions allow.
        /// </summary>
        private void AfterPlayerInit()
        {
            if (m_SceneWasReloaded)
            {
                SetSceneReload(false);
                // Creates the talent grid on the first pass only.
                InitTalentGridsForHeroes();

                // When the landlord id differs from the stored one, queued and blocked events are
                // dropped, but only if an earlier player was stored; the first player of a session
                // keeps the queue.
                if (!String.Equals(m_PlayerId, m_MyGameManager.m_LandLord.PlayerId))
                {
                    if (!String.IsNullOrEmpty(m_PlayerId))
                    {
                        ClearAllEvents();
                    }
                    m_PlayerId = m_MyGameManager.m_LandLord.PlayerId;
                }

                // A queued PreArena event is dropped when an active quest is already complete.
                TryRemoveEventWindowByReason(GUICanvasWindow.WindowType.PreArena);
                // Rate is queued, not shown, so it waits its turn behind older queued events.
                if (GUICanvasRate.NeedToShow())
                {
                    OpenEventWindow(GUICanvasWindow.WindowType.Rate, false);
                }

                // Missing statistics count as "not in tutorial", so news can still be queued.
                bool noTutorialInfo = true;
                if (m_MyGameManager.m_LandLord.PlayerStatistics != null)
                {
                    noTutorialInfo = !m_MyGameManager.m_LandLord.PlayerStatistics.IsTutorial();
                }

                // News opens the Mail event only outside the tutorial, but the flag is cleared
                // either way, so news skipped during the tutorial is not shown later.
                if (PlayerPrefsHelper.IsNeedToShowNews)
                {
                    if (noTutorialInfo)
                    {
                        OpenEventWindow(GUICanvasWindow.WindowType.Mail, false);
                    }
                    PlayerPrefsHelper.IsNeedToShowNews = false;
                }

                // Shows the oldest queued event now if CanInvokeEventWindow allows, without
                // animating the current window out.
                TryShowEventWindow(false);

                // The loader stays up until this point, so players do not see the scene before the
                // first windows are settled.
                HideLoader();

                // These run in this order; each history request returns early away from the own
                // planet.
                RequestBattleHistory();
                RequestRatingHistory();
                RequestLeagueHistory();
                RequestLeagueChange();
                // Other players are announced after the histories are set up.
                InitOtherPlayers();

                // Other listeners learn of completed init last, after windows and loader are
                // settled.
                GUIEventManager.OnSceneLoadPlayerInit();
            }
        }

        /// <summary>
        /// Any open window is closed when a camera starts for the tutorial.
        /// </summary>
        private void HideUIForTutorial()
        {
            CloseAllWindows();
        }

        private void SetSceneReload(bool reload)
        {
            m_SceneWasReloaded = reload;
        }

        #region TalentGrid

        /// <summary>
        /// True for seven hero types and false for all others.
        /// </summary>
        public static bool isIncludedHero(HeroType ht)
        {
            switch (ht)
            {
                case HeroType.Destruction:
                case HeroType.Electric:
                case HeroType.Frost:
                case HeroType.Monk:
                case HeroType.Mage:
                case HeroType.Archer:
                case HeroType.Ninja:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Removes toRemove from the queue only when a reason holds; PreArena is the only type with
        /// a rule, any other type is left queued.
        /// </summary>
        private void TryRemoveEventWindowByReason(GUICanvasWindow.WindowType toRemove)
        {
            if (m_EventWindows == null || m_EventWindows.Count == 0)
            {
                return;
            }

            bool needRemove = false;
            // For PreArena the removal needs quest data, PreArena still in the queue, and at least
            // one active quest that is complete or in complete status.
            switch (toRemove)
            {
                case GUICanvasWindow.WindowType.PreArena:
                    {
                        if (m_MyGameManager.m_LandLord.PlayerQuests != null)
                        {
                            if (m_MyGameManager.m_LandLord.PlayerQuests.ActiveQuests != null)
                            {
                                if (isWindowInEvents(GUICanvasWindow.WindowType.PreArena))
                                {
                                    Dictionary<int, QuestBase> activeQuests = m_MyGameManager.m_LandLord.PlayerQuests.ActiveQuests;
                                    foreach (var quest in activeQuests)
                                    {
                                        // The loop keeps running after a hit; one completed quest
                                        // is enough.
                                        if (quest.Value.IsComplete() || quest.Value.IsInCompleteStatus())
                                        {
                                            needRemove = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            if (needRemove)
            {
                RemoveFromEventWindows(toRemove);
            }
        }

        public TalentGridNew TalentGrid
        {
            get
            {
                return m_TalentGrid;
            }
            private set
            {
                m_TalentGrid = value;
            }
        }

        /// <summary>
        /// Only the first call creates a grid; later reloads keep the existing one and its state.
        /// </summary>
        private void InitTalentGridsForHeroes()
        {
            if (m_TalentGrid == null)
            {
                m_TalentGrid = new TalentGridNew();
            }
        }

        /// <summary>
        /// Fills the list with the shown hero types, owned heroes first in id order, then unowned
        /// heroes in id order. With ids 0..4 shown and 1 and 3 owned: 0 -&gt; [0], 1 -&gt; insert
        /// at 0 -&gt; [1,0], 2 -&gt; [1,0,2], 3 -&gt; insert at 1 -&gt; [1,3,0,2], 4 -&gt;
        /// [1,3,0,2,4].
        /// </summary>
        private void SortHeroesToShow()
        {
            if (m_HeroesToShow == null)
            {
                m_HeroesToShow = new List<HeroType>();
            }
            m_HeroesToShow.Clear();

            // The loop casts 0..14 to HeroType, so only the first fifteen enum values are
            // considered.
            int totalCount = 15;
            HeroType hero = HeroType.Destruction;
            int index = 0;

            for (int i = 0; i < totalCount; i++)
            {
                hero = (HeroType)i;
                // Types not shown in the GUI are left out entirely.
                if (PlayerInfo.isCharacterShowInGUI(hero))
                {
                    DorsaLor.Info.CharacterInfo characterInfo = m_MyGameManager.m_LandLord.GetCharacter(hero);
                    if (characterInfo != null)
                    {
                        // index marks the end of the owned block, so each owned hero goes right
                        // after the previous owned one.
                        m_HeroesToShow.Insert(index, hero);
                        index++;
                    }
                    else
                    {
                        m_HeroesToShow.Add(hero);
                    }
                }
            }
        }

        /// <summary>
        /// Re-sorts on every call and returns the shared list, so a caller holding an earlier
        /// result sees it refilled.
        /// </summary>
        public List<HeroType> GetSortedHeroesToShow()
        {
            SortHeroesToShow();
            return m_HeroesToShow;
        }

        #endregion TalentGrid


        /// <summary>
        /// Resets per-scene UI state and opens the starting window for the given manager; pass null
        /// when there is no game scene. The queue of pending event windows is kept, while blockers
        /// and the pending next window are cleared.
        /// </summary>
        public void Init(GameManager manager)
        {
            m_MyGameManager = manager;
            // Blockers belong to windows of the previous scene, which are about to be closed.
            m_EventBlockers.Clear();
            m_NextWindowToOpen = null;
            // Talk, tutorial, skip permission, UI block and hidden canvas groups from the previous
            // scene are undone before any window opens.
            m_WinTalk.Hide();
            m_Tut.Stop();
            TutorialSkip(false);
            BlockAllUI(false);
            HideCommCanGroups(false);

            // Closes every stacked window without animation; each close must drop out of m_Windows
            // or this loop never ends.
            CloseAllWindows();
            Debug.Log(" >>> GUIman Init - gameman " + m_MyGameManager);

            // Marks the scene as fresh so AfterPlayerInit runs again and event windows wait until
            // then.
            SetSceneReload(true);

            // With no manager the world-building canvas is hidden and the two screen canvases are
            // raised to the high sort orders.
            if (m_MyGameManager == null)
            {
                m_WinWorldBld.Switch(false);
                m_CanScr3.sortingOrder = m_CanScr3OverSortOrder;
                m_CanScr2.sortingOrder = m_CanScr2OverSortOrder;
            }
            else
            {
                // With a manager the sort orders captured in Awake are restored.
                m_CanScr3.sortingOrder = m_CanScr3IniSortOrder;
                m_CanScr2.sortingOrder = m_CanScr2IniSortOrder;

                Debug.Log(" >>> GUIman Init - type " + m_MyGameManager.m_GameType);

                m_WinWorld.Switch(true);
                // On the own planet the start window is Planet in building mode and Explore
                // otherwise, and the world-building canvas is shown; elsewhere Explore opens and
                // that canvas is hidden.
                if (m_MyGameManager.IsOnMyPlanet())
                {
                    if (m_MyGameManager.IsPlanetBuilding())
                    {
                        OpenWindow(GUICanvasWindow.WindowType.Planet, false);
                    }
                    else
                    {
                        OpenWindow(GUICanvasWindow.WindowType.Explore, false);
                    }
                    m_WinWorldBld.Switch(true);
                }
                else
                {
                    OpenWindow(GUICanvasWindow.WindowType.Explore, false);
                    m_WinWorldBld.Switch(false);
                }
            }
            // Localizes subscribers only if the stored language changed since the last pass.
            UpdateLocalization();
        }

        /// <summary>
        /// Compares the stored language with the cached one; on a change every registered object
        /// localizes once.
        /// </summary>
        private void UpdateLocalization()
        {
            SystemLanguage locLang = PlayerPrefsHelper.GetLanguage();
            if (m_CurrLanguage != locLang)
            {
                m_CurrLanguage = locLang;
                for (int i = 0; i < m_Localizables.Count; i++)
                {
                    m_Localizables[i].Localize();
                }
            }
        }

        /// <summary>
        /// Only planet history answers are handled, and only on the own planet.
        /// </summary>
        private void HistoryAnswer(BattleHistory.HisType hisType)
        {
            switch (hisType)
            {
                case BattleHistory.HisType.Planet:
                    {
                        if (!m_MyGameManager.IsOnMyPlanet())
                        {
                            return;
                        }
                        // When the history says there is something to show, BattleHistory is
                        // opened as an immediate event window unless it is already in the stack.
                        if (m_BattleHistory.ShowBattleHistory())
                        {
                            GUICanvasWindow.WindowType _WType = GUICanvasWindow.WindowType.BattleHistory;
							// A BattleHistory window already stacked, visible or hidden,
							// suppresses the new event.
							bool _CanShow = isWindowInStack(_WType);
                            if (_CanShow)
                            {
                                return;
                            }
                            OpenEventWindow(_WType, true);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Own planet only: reuses the history object after clearing it, or creates it, then sends
        /// a planet history request.
        /// </summary>
        private void RequestBattleHistory()
        {
            if (!m_MyGameManager.IsOnMyPlanet())
            {
                return;
            }

            if (_BattleHistory == null)
            {
                _BattleHistory = new BattleHistory();
            }
            else
            {
                _BattleHistory.ClearData();
            }

            // The answer arrives through the BattleHistory event handled by HistoryAnswer.
            _BattleHistory.SendRequest(BattleHistory.HisType.Planet);
        }

        /// <summary>
        /// Own planet only: prepares the rating history object; unlike the battle history, no
        /// request is sent here.
        /// </summary>
        private void RequestRatingHistory()
        {
            if (!m_MyGameManager.IsOnMyPlanet())
            {
                return;
            }

            if (_RatingHistory == null)
            {
                _RatingHistory = new RatingHistory();
            }
            else
            {
                _RatingHistory.ClearData();
            }
        }

        /// <summary>
        /// Own planet only: prepares the league history object without sending a request.
        /// </summary>
        private void RequestLeagueHistory()
        {
            if (!m_MyGameManager.IsOnMyPlanet())
            {
                return;
            }

            if (_LeagueHistory == null)
            {
                _LeagueHistory = new LeagueHistory();
            }
            else
            {
                _LeagueHistory.ClearData();
            }
        }

        /// <summary>
        /// Own planet only: prepares the league change object and then sends its request.
        /// </summary>
        private void RequestLeagueChange()
        {
            if (!m_MyGameManager.IsOnMyPlanet())
            {
                return;
            }

            if (m_LeagueChange == null)
            {
                m_LeagueChange = new LeagueChange();
            }
            else
            {
                m_LeagueChange.ClearData();
            }
            m_LeagueChange.SendRequest(true);
        }

        /// <summary>
        /// Skipped in arenas and dungeons; elsewhere each connected player except the local
        /// character is announced through GUIEventManager.
        /// </summary>
        private void InitOtherPlayers()
        {
            if (m_MyGameManager.IsArenaOrDungeon())
            {
                return;
            }

            var it = m_MyGameManager.m_ArenaManager.m_ConnectedPlayers.GetEnumerator();
            while (it.MoveNext())
            {
                // The local character is matched by character id and skipped.
                if (string.Equals(it.Current.m_CharId, m_MyGameManager.m_MyPlayer.m_CharacterId))
                {
                    continue;
                }
                GUIEventManager.OnInitOtherPlayer(it.Current.avatar);
            }
        }

        public int GetFoodClickCount()
        {
            return 0;
        }

        public int GetHintClickCount()
        {
            return 0;
        }

        /// <summary>
        /// These static checks all return false while no manager is set, so callers can use them
        /// before Init or after a destroy.
        /// </summary>
        public static bool CanUpdateMyPeacefulPlanetGUI()
        {
            return m_MyGameManager != null && (m_MyGameManager.IsPlanetWalking() || m_MyGameManager.IsPlanetBuilding());
        }

        public static bool CanUpdateMyPlanetGUI()
        {
            return m_MyGameManager != null && m_MyGameManager.IsOnMyPlanet();
        }

        public static bool CanUpdateArenaGUI()
        {
            return m_MyGameManager != null && m_MyGameManager.IsArena();
        }

        public static bool CanUpdateDungGUI()
        {
            return m_MyGameManager != null && m_MyGameManager.IsDungeon();
        }

        public static bool CanUpdateArenaDungGUI()
        {
            return m_MyGameManager != null && (m_MyGameManager.IsArena() || m_MyGameManager.IsDungeon());
        }

        /// <summary>
        /// Picks a loader by substring, checking in the order shown, so the first match wins: a
        /// name like "PlanetScene_2" gives LoaderAttackPlanet, and a name matching nothing gives
        /// LoaderSplash2.
        /// </summary>
        public static PrefabUnsorted SceneNameToLoader(string name)
        {
            // string.Contains here is case-sensitive.
            if (name.Contains("PlanetScene"))
            {
                return PrefabUnsorted.LoaderAttackPlanet;
            }
            if (name.Contains("New_GoblinArena"))
            {
                return PrefabUnsorted.LoaderArenaMoba;
            }
            if (name.Contains("New_TrainArena"))
            {
                return PrefabUnsorted.LoaderArenaTrain;
            }
            if (name.Contains("New_FlagArena"))
            {
                return PrefabUnsorted.LoaderArenaFlag;
            }
            if (name.Contains("Planet_BattleRoyale"))
            {
                return PrefabUnsorted.LoaderArenaBattleRoyal;
            }

            return PrefabUnsorted.LoaderSplash2;
        }

        #region Windows

        /// <summary>
        /// Logs the current stack trace, shows the starter popup with a Retry button that closes on
        /// click, and reports the reason and error to analytics.
        /// </summary>
        public void ShowConnectionErrorMessage(UnityEngine.Events.UnityAction callback, string reason, string error)
        {
            Debug.LogError("!!ShowConnectionErrorMessage " + Environment.StackTrace);
            // The reason is appended in parentheses after the fixed text.
            ShowWinStarter("Connection Error", "Please check your internet connection and try again. (" + reason + ")", "Retry", callback, true);
			AnalyticsEvents.SendConnectionErrorEvent(reason, error);
        }

        /// <summary>
        /// Shows the starter popup with the localized OK text; analytics gets the reason with an
        /// empty error unless sendToAnalytics is false.
        /// </summary>
        public void ShowOKErrorMessage(string header, UnityEngine.Events.UnityAction callback, string reason, bool sendToAnalytics = true)
        {
            ShowWinStarter(header, reason, LocalizationManager.c_Ok, callback);
            if (sendToAnalytics)
            {
                AnalyticsEvents.SendConnectionErrorEvent(reason, string.Empty);
            }
        }

        /// <summary>
        /// Uses the timed variant of the starter popup; analytics is sent only when asked.
        /// </summary>
        public void ShowRetryMessage(string header, UnityEngine.Events.UnityAction callback, string message, bool sendToAnalytics)
        {
            m_WinStarter.gameObject.SetActive(true);
            // The button text is a fixed "Retry".
            m_WinStarter.SetTimedInfo(header, message, "Retry",  callback);

            if (sendToAnalytics)
            {
                AnalyticsEvents.SendConnectionErrorEvent(message, string.Empty);
            }
        }

        /// <summary>
        /// The GameObject is activated before SetInfo so the popup is live when its content is set.
        /// </summary>
        public void ShowWinStarter(string header, string message, string btnText, UnityEngine.Events.UnityAction callback = null, bool closeOnButtonClick = true)
        {
            m_WinStarter.gameObject.SetActive(true);
            m_WinStarter.SetInfo(header, message, btnText, callback, closeOnButtonClick);
        }
		
		public void SwitchWaitWithTimer(bool loader = true)
		{
			m_WinWait.ShowWaitWithTimer(loader);
		}

        public void SwitchWait(bool show, bool loader = true)
        {
            m_WinWait.Switch(show, loader);
        }

        /// <summary>
        /// False until ShowLoader has created the loader at least once.
        /// </summary>
        public static bool IsSplashLoaderShown()
        {
            return m_WinLoader != null && m_WinLoader.Visible;
        }

        /// <summary>
        /// Static so it works before or without an instance; the loader is created from its window
        /// prefab on first call.
        /// </summary>
        public static void ShowLoader(PrefabUnsorted type, bool showHint = false)
        {
            if (m_WinLoader == null)
            {
                UnityEngine.Object prefab = PrefabManager.LoadWindowPrefab(PrefabWindow.WinLoader);
                GameObject loaderObj = (Instantiate(prefab) as GameObject);
                m_WinLoader = loaderObj.GetComponent<GUICanvasLoader>();
                // Deactivated right after creation so that only Show makes it visible.
                m_WinLoader.gameObject.SetActive(false);
            }
            m_WinLoader.Show(type, showHint);
        }

        /// <summary>
        /// This and the following loader methods are no-ops when the loader does not exist or is
        /// not visible.
        /// </summary>
        public static void ShowLoaderHint()
        {
            if (m_WinLoader == null || !m_WinLoader.Visible)
            {
                return;
            }
            m_WinLoader.ShowHint();
        }

        public static void HideLoaderHint()
        {
            if (m_WinLoader == null || !m_WinLoader.Visible)
            {
                return;
            }
            m_WinLoader.HideHint();
        }

        public static void ShowLoaderMessage(string message)
        {
            if (m_WinLoader == null || !m_WinLoader.Visible)
            {
                return;
            }
            m_WinLoader.ShowMessage(message);
        }

        public static void HideLoaderMessage()
        {
            if (m_WinLoader == null || !m_WinLoader.Visible)
            {
                return;
            }
            m_WinLoader.HideMessage();
        }

        /// <summary>
        /// Hiding an absent or hidden loader does nothing, so callers can call it freely.
        /// </summary>
        public static void HideLoader()
        {
            if (m_WinLoader == null || !m_WinLoader.Visible)
            {
                return;
            }
            m_WinLoader.Hide();
        }

        /// <summary>
        /// Reads the backing field so asking for the position never creates a joystick; 0 when none
        /// exists.
        /// </summary>
        public float GetJoystickInitialPosition()
        {
            if (_Joystick != null) return _Joystick.GetInitialPosX();
            return 0f;
        }

        /// <summary>
        /// Loads the prefab, instantiates it with no parent and returns its T component; the
        /// callers later parent the panel with SetParent.
        /// </summary>
        private T InstantiatePanel<T>(PrefabUnsorted unsorted) where T : MonoBehaviour
        {
            UnityEngine.Object prefab = PrefabManager.LoadUnsortedPrefab(unsorted);
            // The "as" cast yields null when the loaded object is not a GameObject.
            GameObject panelObj = Instantiate(prefab) as GameObject;
            return panelObj.GetComponent<T>();
        }

        private void InstantiateMinorGUIElements()
        {
            PrepareGuildIcons();
        }

        /// <summary>
        /// Fills exactly five slots, indexes 0 to 4, from the guild icon prefabs, plus one special
        /// icon.
        /// </summary>
        private void PrepareGuildIcons()
        {
            // The size 5 must match the modulo in GetGuildIcon(int).
            m_GuildIcons = new Image[5];
            for (int i = 0; i < m_GuildIcons.Length; i++)
            {
                m_GuildIcons[i] = (PrefabManager.LoadGuildIconPrefab(i) as GameObject).GetComponent<Image>();
            }
            m_SpecialGuildIcon = (PrefabManager.LoadSpecialGuildIconPrefab() as GameObject).GetComponent<Image>();
        }

        /// <summary>
        /// A non-numeric id fails TryParse and stays 0, which gives icon 0.
        /// </summary>
        public static Image GetGuildIcon(string guildId)
        {
            int id = 0;
            int.TryParse(guildId, out id);
            return GetGuildIcon(id);
        }

        /// <summary>
        /// Picks an icon by remainder: id 17 gives 17 % 5 = 2. The id must not be negative, because
        /// C# % keeps the sign and -3 % 5 is -3.
        /// </summary>
        public static Image GetGuildIcon(int guildId)
        {
            int index = guildId % 5;
            return m_GuildIcons[index];
        }

        public static Image GetSpecialGuildIcon()
        {
            return m_SpecialGuildIcon;
        }

        /// <summary>
        /// Makes a fresh window from its prefab on every call, unlike the scene windows held in
        /// fields, and parents it under the Screen2 common parent.
        /// </summary>
        private GUICanvasWindow InstantiateWindow(PrefabWindow type)
        {
            UnityEngine.Object prefab = PrefabManager.LoadWindowPrefab(type);
            GameObject winObj = Instantiate(prefab) as GameObject;
            GUICanvasWindow window = winObj.GetComponent<GUICanvasWindow>();
            // default parents for Screen windows are Screen2 common
            RectTransform parent = GetComOverParentRTrsByType(GUICanvasWindow.CanvasType.Screen2);
            // If the parent is missing the window is still returned, unparented, after an error
            // log.
            if (parent != null)
            {
                window.transform.SetParent(parent, false);
            }
            else
            {
                Debug.LogError("parent null");
            }
            return window;
        }

        /// <summary>
        /// Types without a window are ignored and leave any earlier pending window in place.
        /// </summary>
        public void SetNextWindowToOpen(GUICanvasWindow.WindowType wt)
        {
            GUICanvasWindow gui = GetWindowByType(wt);
            if (gui != null)
            {
                m_NextWindowToOpen = gui;
            }
        }

        /// <summary>
        /// Marks the current top as the window to reopen next; does nothing on an empty stack.
        /// </summary>
        public void SetPrevWindowToOpenAsNext()
        {
            GUICanvasWindow curr = GetCurrWindow();
            if (curr != null)
            {
                m_NextWindowToOpen = curr;
            }
        }

        /// <summary>
        /// Bookkeeping for a closed window: its type leaves the blocker list and the window leaves
        /// the stack. CloseAllWindows and its variants loop until the stack shrinks, so they rely
        /// on each Close leading here.
        /// </summary>
        public void WindowWasClosed(GUICanvasWindow remove)
        {
            // Removal is by the window's own type, while AddEventBlocker stores base types.
            if (m_EventBlockers.Contains(remove.m_WType))
            {
                m_EventBlockers.Remove(remove.m_WType);
            }

            // Removing from the stack changes what GetCurrWindow returns from now on.
            if (m_Windows.Contains(remove))
            {
                m_Windows.Remove(remove);
            }
        }

        /// <summary>
        /// Clears the pending next window when the opened window matches it by type or by instance,
        /// then tries the next queued event window.
        /// </summary>
        public void WindowWasOpened(GUICanvasWindow win)
        {
            // Clearing first matters: CanInvokeEventWindow refuses while a next window is pending.
            if (m_NextWindowToOpen != null)
            {
                if (m_NextWindowToOpen.m_WType == win.m_WType || m_NextWindowToOpen == win)
                {
                    m_NextWindowToOpen = null;
                }
            }

            // Uses the default animations, unlike the call at the end of AfterPlayerInit.
            TryShowEventWindow();
        }

        /// <summary>
        /// Attempts the oldest queued event window right away; if CanInvokeEventWindow refuses,
        /// OpenEventWindow leaves the queue as it is.
        /// </summary>
        public void TryShowEventWindow(bool animateCurr = true, bool animateNext = true, bool allowInTutorial = false)
        {
            if (m_EventWindows != null && m_EventWindows.Count > 0)
            {
                bool now = true;

                // The last element is the oldest because new entries are inserted at index 0.
                GUICanvasWindow.WindowType next = m_EventWindows[m_EventWindows.Count - 1];

                // The entry is removed from the queue only when OpenEventWindow actually proceeds.
                OpenEventWindow(next, now, animateCurr, animateNext, allowInTutorial);
            }
        }

        /// <summary>
        /// Removing a type that is not queued does nothing.
        /// </summary>
        private void RemoveFromEventWindows(GUICanvasWindow.WindowType wt)
        {
            if (m_EventWindows == null)
            {
                return;
            }
            if (m_EventWindows.Contains(wt))
            {
                m_EventWindows.Remove(wt);
            }
        }

        /// <summary>
        /// Drops both queued and blocking event types; used when the player changes.
        /// </summary>
        private void ClearAllEvents()
        {
            m_EventWindows.Clear();
            m_EventBlockers.Clear();
        }

        /// <summary>
        /// False for an empty queue without scanning.
        /// </summary>
        private bool isWindowInEvents(GUICanvasWindow.WindowType wt)
        {
            if (m_EventWindows != null && m_EventWindows.Count > 0)
            {
                return m_EventWindows.Contains(wt);
            }
            return false;
        }

        /// <summary>
        /// Null is ignored; callers remove an existing entry first, since this adds without a
        /// duplicate check.
        /// </summary>
        private void AddWindowToStack(GUICanvasWindow add)
        {
            if (add == null)
            {
                return;
            }
            m_Windows.Add(add);
        }

        /// <summary>
        /// Searches the whole stack, visible and hidden windows alike, by exact type.
        /// </summary>
        private bool isWindowInStack(GUICanvasWindow.WindowType winType)
        {
            for (int i = 0; i < m_Windows.Count; i++)
            {
                if (m_Windows[i].m_WType == winType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The top of the stack, or null when nothing is stacked.
        /// </summary>
        public GUICanvasWindow GetCurrWindow()
        {
            if (m_Windows.Count == 0)
            {
                return null;
            }
            return m_Windows[m_Windows.Count - 1];
        }

        /// <summary>
        /// The current window closes or hides itself and opens the requested type; with an empty
        /// stack the type is opened directly.
        /// </summary>
        public void CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType wtype, bool animated, bool close)
        {
            GUICanvasWindow currWin = GetCurrWindow();

            if (currWin != null)
            {
                if (close)
                {
                    currWin.CloseAndOpen(wtype, animated);
                }
                else
                {
                    currWin.HideAndOpen(wtype, animated);
                }
            }
            else
            {
                OpenWindow(wtype, animated);
            }
        }

        /// <summary>
        /// Same as the overload above, but with separate animation flags for the outgoing and
        /// incoming window.
        /// </summary>
        public void CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType wtype, bool animateCurr, bool animateNext, bool close)
        {
            GUICanvasWindow currWin = GetCurrWindow();

            if (currWin != null)
            {
                currWin.CloseOrHideWinAndOpen(wtype, animateCurr, animateNext, close);
            }
            else
            {
                OpenWindow(wtype, animateNext);
            }
        }

        /// <summary>
        /// Forwards to the _New version using the same animation flag for both windows.
        /// </summary>
        public void SwitchCurrWinAndOpenWithScene(bool close, GUICanvasWindow.WindowType winToOpen, bool animated = true, bool unnyverse = false, bool alreadyBlured = false, bool old = true)
        {
            SwitchCurrWinAndOpenWithScene_New(close, winToOpen, animated, animated, alreadyBlured, old);
        }

        /// <summary>
        /// Switches from the current window to winToOpen, loading a 3D scene for scene windows
        /// behind a blur. Windows that are not scene windows take the plain close-or-hide path.
        /// old=false uses the newer ordering, and old=true closes the current window at once and
        /// opens the target after the scene loads.
        /// </summary>
        public void SwitchCurrWinAndOpenWithScene_New(bool close, GUICanvasWindow.WindowType winToOpen, bool animateCurr, bool animateNext, bool alreadyBlured, bool old)
        {
            GUICanvasWindow currWin = GetCurrWindow();

            // With an empty stack nothing opens; an already active blur is turned off only on the
            // old path.
            if (currWin == null)
            {
                Debug.LogError("currWin == null, smth is wrong");
                if (alreadyBlured && old)
                {
                    m_WinWait.SwitchBlur(false);
                }
                return;
            }

            // Plain windows need no 3D scene.
            if (!isSceneWindow(winToOpen))
            {
                CloseOrHideCurrWinAndOpen(winToOpen, animateCurr, animateNext, close);
                return;
            }

            // New path: the target is marked as the next window so no event window can cut in
            // while the scene loads.
            if (!old)
            {
                GUI3DWorld.SceneType sceneType = GetSceneByWindowType(winToOpen);
                if (sceneType != GUI3DWorld.SceneType.None)
                {
                    // If the target has no scene type, nothing at all happens on this path.
                    SetNextWindowToOpen(winToOpen);

                    GUICanvasWindow win = GetWindowByType(winToOpen);

                    // An already initialized PreArena window that was left zoomed gets the close
                    // view back.
                    if (win.Awaken)
                    {
                        if (win.m_WType == GUICanvasWindow.WindowType.PreArena)
                        {
                            if (m_PreArenaZoomed)
                                GUI3DWorld_New.ChangeCloseView(true);
                        }
                    }

                    UnityEngine.Events.UnityAction openScene = null;

                    // From one scene window to another the windows switch first and the new scene
                    // loads afterward, the blur being cleared when it is ready.
                    if (isSceneWindow(currWin.m_WType))
                    {
                        openScene = () =>
                        {
                            if (currWin != null)
                            {
                                currWin.CloseOrHideWinAndOpen(winToOpen, animateCurr, animateNext, close);
                            }
                            GUI3DWorld.OpenGUI3DScene(sceneType, () => { m_WinWait.SwitchBlur(false); });
                        };
                    }
                    else
                    {
                        // From a plain window the scene loads first; once it is ready the blur is
                        // cleared and only then the windows switch.
                        openScene = () =>
                        {
                            GUI3DWorld.OpenGUI3DScene(sceneType, () =>
                            {
                                m_WinWait.SwitchBlur(false);
                                if (currWin != null)
                                {
                                    currWin.CloseOrHideWinAndOpen(winToOpen, animateCurr, animateNext, close);
                                }
                            });
                        };
                    }

                    // When the caller already turned the blur on the action runs at once;
                    // otherwise it is handed to SwitchBlur(true, …) together with turning the blur
                    // on.
                    if (alreadyBlured)
                    {
                        openScene();
                    }
                    else
                    {
                        m_WinWait.SwitchBlur(true, openScene);
                    }
                }
            }
            else
            {
                // Old path: the current window closes or hides right away, before any blur or
                // scene work.
                if (currWin != null)
                {
                    if (close)
                    {
                        currWin.Close(animateCurr);
                    }
                    else
                    {
                        currWin.Hide(animateCurr);
                    }
                }
                // Marking the target as next keeps event windows out until it has opened.
                SetNextWindowToOpen(winToOpen);

                // Once the scene for winToOpen is ready, the blur is cleared and the window opens
                // without animation.
                UnityEngine.Events.UnityAction openWinWithScene = () =>
                {
                    GUI3DWorld.SceneType sceneType = GetSceneByWindowType(winToOpen);
                    if (sceneType != GUI3DWorld.SceneType.None)
                    {
                        GUI3DWorld.OpenGUI3DScene(sceneType, () =>
                        {
                            m_WinWait.SwitchBlur(false);
                            OpenWindow(winToOpen, false);
                        });
                    }
                };

                // Same blur rule as on the new path.
                if (alreadyBlured)
                {
                    openWinWithScene();
                }
                else
                {
                    m_WinWait.SwitchBlur(true, openWinWithScene);
                }
            }
        }

        /// <summary>
        /// Reference comparison with the top of the stack; null or an empty stack gives false.
        /// </summary>
        public bool isWindowOnTop(GUICanvasWindow window)
        {
            if (window == null || m_Windows.Count == 0)
            {
                return false;
            }

            GUICanvasWindow top = GetCurrWindow();

            return top == window;
        }

        /// <summary>
        /// Closes from the top without animation until the stack is empty; each Close must remove
        /// its window through WindowWasClosed for the loop to end.
        /// </summary>
        public void CloseAllWindows()
        {
            // Reading the top again on each pass means windows opened during a close are closed as
            // well.
            while (m_Windows.Count > 0)
            {
                GUICanvasWindow curr = GetCurrWindow();
                if (curr != null)
                {
                    curr.Close(false);
                }
            }
        }

        /// <summary>
        /// Closes from the top until the first window of exact type Planet, which stays open
        /// together with everything below it.
        /// </summary>
        public void CloseAllWindowsButPlanetView(bool animate = false)
        {
            while (m_Windows.Count > 0)
            {
                GUICanvasWindow curr = GetCurrWindow();
                // Any other type, Explore included, is closed on the way down.
                if (curr != null && curr.m_WType != GUICanvasWindow.WindowType.Planet)
                {
                    curr.Close(animate);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Closes from the top until a window whose base type matches wt's base type is on top;
        /// with stack [A, B, C] where only A matches, C and then B close and A stays.
        /// </summary>
        public void CloseAllWindowsBut(GUICanvasWindow.WindowType wt, bool animate)
        {
            GUICanvasWindow.WindowType tmp;
            GUICanvasWindow.WindowType baseWt = GUICanvasWindow.GetBaseWType(wt);
            while (m_Windows.Count > 0)
            {
                GUICanvasWindow curr = GetCurrWindow();
                if (curr != null)
                {
                    tmp = GUICanvasWindow.GetBaseWType(curr.m_WType);
                    // Comparing base types lets a variant window stop the loop as well as the
                    // exact type.
                    if (tmp != baseWt)
                    {
                        curr.Close(animate);
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        #region PreArena Shortcuts

        /// <summary>
        /// Walks the stack from the top toward the Shop: an existing Shop stops the walk, a scene
        /// window gets the Shop opened over it, other windows close or hide, and a Planet or
        /// Explore window hides and opens the Shop.
        /// </summary>
        public void CollapseWindowsAndShowShop(bool animateStack, bool animateShop)
        {
            GUICanvasWindow curr = null;

            // Going from the top index down stays valid when a closed window drops out of
            // m_Windows, since only indexes above i change.
            for (int i = m_Windows.Count - 1; i >= 0; i--)
            {
                curr = m_Windows[i];
                if (curr != null)
                {
                    // A Shop already in the stack ends the walk, and the windows below it are left
                    // alone.
                    if (curr.m_WType == GUICanvasWindow.WindowType.Shop)
                    {
                        break;
                    }
                    else if (isSceneWindow(curr.m_WType))
                    {

                        // A scene window is kept in place and the Shop opens over it, so the 3D
                        // scene is not reloaded.
                        curr.FakeHideAndOpen(GUICanvasWindow.WindowType.Shop, animateShop);
                        break;
                    }
                    else if (curr.m_WType != GUICanvasWindow.WindowType.Planet && curr.m_WType != GUICanvasWindow.WindowType.Explore)
                    {
                        // Every other window except Planet and Explore is closed or hidden on the
                        // way down.
                        curr.CloseOrHide(animateStack, true);
                    }
                    else
                    {
                        // Planet and Explore are hidden rather than closed so they remain on the
                        // stack under the Shop.
                        curr.CloseOrHideWinAndOpen(GUICanvasWindow.WindowType.Shop, animateStack, animateShop, false);
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Ignored with an empty stack or when the top's base type is Building or ArmyManager;
        /// otherwise jumps to the PreArena window.
        /// </summary>
        private void OnSpectatorPressPlay()
        {
            GUICanvasWindow currWin = GetCurrWindow();

            if (currWin != null)
            {
                GUICanvasWindow.WindowType top = GUICanvasWindow.GetBaseWType(currWin.m_WType);
                // These two windows keep the player where they are.
                if (top == GUICanvasWindow.WindowType.Building || top == GUICanvasWindow.WindowType.ArmyManager)
                {
                    return;
                }
				JumpToPreArenaFromAnyWhere(GUICanvasWindow.WindowType.PreArena);
            }
        }

        /// <summary>
        /// Only on the own planet and only for PreArena-family types. With a Forum on top that was
        /// opened from PreArena, that parent is reopened; with any other non-PreArena top, the
        /// stack collapses to the start window and wType opens.
        /// </summary>
        public void JumpToPreArenaFromAnyWhere(GUICanvasWindow.WindowType wType)
        {
            if (!m_MyGameManager.IsOnMyPlanet())
            {
                return;
            }
            // Other window types are ignored here.
            if (!GUICanvasWindow.isPreArenaWindowType(wType))
            {
                return;
            }
            GUICanvasWindow curr = GetCurrWindow();
            // An empty stack leaves both branches below idle.
            bool isForum = curr != null && curr.m_WType == GUICanvasWindow.WindowType.Forum;

            // in case current is forum
            if (isForum)
            {
                // The forum's parent decides whether it came from PreArena.
                bool fromPreArena = curr.m_Parent != null && curr.m_Parent.GetWinType() == GUICanvasWindow.WindowType.PreArena;

                // The forum closes and its PreArena parent opens again.
                if (fromPreArena)
                {
                    CloseOrHideCurrWinAndOpen(curr.m_Parent.GetWinType(), true, true);
                }
                else
                {
                    // A forum opened elsewhere collapses to the start window before wType opens.
                    CloseAndOpenInitialOrSpecified(wType, true);
                }
            }
            // in case current is not forum
            else if (curr != null && curr.m_WType != GUICanvasWindow.WindowType.PreArena)
            {
                // A top of exact type PreArena is left alone; other PreArena-family types such as
                // PreRevenge still trigger the switch.
                CloseAndOpenInitialOrSpecified(wType, true);
            }
        }

        /// <summary>
        /// Collapses the stack to the start window of the current game mode and opens specified,
        /// inside a blur; with no manager nothing happens.
        /// </summary>
        public void CloseAndOpenInitialOrSpecified(GUICanvasWindow.WindowType specified, bool animateNext = true, bool ignoreSpecified = false)
        {
            if (m_MyGameManager != null)
            {
                // Count serves as "no start window"; then no stacked window matches the start
                // window and the walk stops only on specified.
                GUICanvasWindow.WindowType initial = GUICanvasWindow.WindowType.Count;
                switch (m_MyGameManager.m_GameType)
                {
                    case GameManager.GameType.GameWorld:
                        {
                            initial = GUICanvasWindow.WindowType.Planet;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                // Outside GameWorld, Explore becomes the start window on the own planet and in
                // arenas or dungeons.
                if (initial == GUICanvasWindow.WindowType.Count)
                {
                    if (m_MyGameManager.IsOnMyPlanet() || m_MyGameManager.IsArenaOrDungeon())
                    {
                        initial = GUICanvasWindow.WindowType.Explore;
                    }
                }

                // With ignoreSpecified the start window is both the start window and the target.
                if (ignoreSpecified)
                {
                    specified = initial;
                }

                GUICanvasWindow curr = null;

                // All stack work runs inside the action passed with the blur. Example in GameWorld
                // with stack [Planet, Shop, Generic] and specified PreArena: Generic and Shop
                // close, Planet is the start window but not the target, and since PreArena is a
                // scene window the Planet is hidden and PreArena opens with its scene.
                UnityEngine.Events.UnityAction cancel = () =>
                {
                    while (m_Windows.Count > 0)
                    {
                        curr = GetCurrWindow();
                        if (curr != null)
                        {
                            // Windows that are neither the start window nor the target close
                            // without animation.
                            if (curr.m_WType != initial && curr.m_WType != specified)
                            {
                                curr.Close(false);                                
                            }
                            else
                            {
                                // Reached the start window while the target is something else:
                                // scene targets go through the new scene path with alreadyBlured
                                // true, plain targets open over it.
                                if (curr.m_WType == initial && curr.m_WType != specified)
                                {
                                    // Passes old=false, so the scene path marks the target as next
                                    // and clears the blur when done.
                                    if (isSceneWindow(specified))
                                    {
                                        SwitchCurrWinAndOpenWithScene(false, specified, animateNext, false, true, false);
                                    }
                                    else
                                    {
                                        SetNextWindowToOpen(specified);
                                        m_Instance.m_WinWait.SwitchBlur(false);
                                        OpenWindow(specified, animateNext);
                                    }
                                }
                                else
                                {
                                    // The target itself, or a start window equal to it, is on top;
                                    // both branches here clear the blur and reopen it the same
                                    // way.
                                    if (isSceneWindow(specified))
                                    {
                                        SetNextWindowToOpen(specified);
                                        m_Instance.m_WinWait.SwitchBlur(false);
                                        OpenWindow(specified, animateNext);
                                    }
                                    else
                                    {
                                        SetNextWindowToOpen(specified);
                                        m_Instance.m_WinWait.SwitchBlur(false);
                                        OpenWindow(specified, animateNext);
                                    }
                                    
                                }
                                break;
                            }
                        }
                        else
                        {
                            m_Instance.m_WinWait.SwitchBlur(false);
                            break;
                        }
                    }
                };

                // The action is handed to SwitchBlur together with turning the blur on.
                m_Instance.m_WinWait.SwitchBlur(true, cancel);
            }
        }

        #endregion PreArena Shortcuts

        // the parameter - window which opens
        private void ShowWindow(GUICanvasWindow addWindow, bool animate = true)
        {
            // Draws the window above its siblings, moves it to the top of the stack, then shows it
            // with the previous top as argument.
            addWindow.transform.SetAsLastSibling();
            if (m_Windows.Contains(addWindow))
            {
                m_Windows.Remove(addWindow);
            }
            GUICanvasWindow currWin = GetCurrWindow();
            AddWindowToStack(addWindow);
            addWindow.Show(currWin, animate);
            if (!GUICanvasWindow.isNewWindow(addWindow.GetWinType()))
            {
                AddJoystickToWindow(addWindow);
                AddGUIPingToWindow(addWindow);
                AddRequestToWindow(addWindow);
                AddActionPnlToWindow(addWindow);
                AddForumBtnToWindow(addWindow);
                AddPreArenaBtnToWindow(addWindow);
                AddPnlInviteToWindow(addWindow);
                AddPnlTalents(addWindow);

                AddTutToWindow(addWindow);
            }
        }

        /// <summary>
        /// Attaches the shared panels and tutorial to windows flagged as new; older windows get
        /// them inside OpenWindow, ShowWindow and TryOpenCurrWindow instead.
        /// </summary>
        public void AddAttachables(GUICanvasWindow parent)
        {
            if (parent == null || parent.isInActiveAnyway())
            {
                return;
            }
            if (!GUICanvasWindow.isNewWindow(parent.m_WType))
            {
                return;
            }
            AddJoystickToWindow(parent);
            AddGUIPingToWindow(parent);
            AddRequestToWindow(parent);
            AddActionPnlToWindow(parent);
            AddForumBtnToWindow(parent);
            AddPreArenaBtnToWindow(parent);
            AddPnlInviteToWindow(parent);
            AddPnlTalents(parent);

            AddTutToWindow(parent, true);
        }

        /// <summary>
        /// Needs a manager and an active window; only the listed base types receive the action
        /// panel.
        /// </summary>
        private void AddActionPnlToWindow(GUICanvasWindow window)
        {
            if (m_MyGameManager == null)
            {
                return;
            }
            if (window == null || window.isInActiveAnyway())
            {
                return;
            }

            // The switch uses the base type, so variants of these windows qualify too.
            switch (GUICanvasWindow.GetBaseWType(window.m_WType))
            {
                case GUICanvasWindow.WindowType.PreArena:
                case GUICanvasWindow.WindowType.AssembleTeam:
                case GUICanvasWindow.WindowType.GuildManager:
                case GUICanvasWindow.WindowType.Statistics:
                case GUICanvasWindow.WindowType.Forum:
                case GUICanvasWindow.WindowType.BattleActivities:
                case GUICanvasWindow.WindowType.BattleHistory:
                    m_Instance.ActionPanel.SetParent(window);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every active window gets the forum message panel.
        /// </summary>
        private void AddForumBtnToWindow(GUICanvasWindow window)
        {
            if (window == null || window.isInActiveAnyway())
            {
                return;
            }
            PnlForumMessage.SetParent(window);
        }

        /// <summary>
        /// Own planet only, and never on short-lived dialog windows.
        /// </summary>
        private void AddPreArenaBtnToWindow(GUICanvasWindow window)
        {
            if (window == null || window.isInActiveAnyway())
            {
                return;
            }
            // Away from the own planet this panel is never attached.
            if (isLobbyOrArena())
            {
                return;
            }
            if (isTempoparyWindow(window.GetWinType()))
            {
                return;
            }

            PnlPartyIsReady.SetParent(window);
        }

        /// <summary>
        /// True with no manager as well as anywhere other than the own planet.
        /// </summary>
        private bool isLobbyOrArena()
        {
            return m_MyGameManager == null || !m_MyGameManager.IsOnMyPlanet();
        }

        /// <summary>
        /// The generic dialogs, crystal confirmations and input box count as temporary.
        /// </summary>
        private bool isTempoparyWindow(GUICanvasWindow.WindowType wtype)
        {
            switch (wtype)
            {
                case GUICanvasWindow.WindowType.Generic:
                case GUICanvasWindow.WindowType.DoubleGeneric:
                case GUICanvasWindow.WindowType.UseCrystals:
                case GUICanvasWindow.WindowType.InputBox:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only a window of exact type Explore receives the joystick.
        /// </summary>
        private void AddJoystickToWindow(GUICanvasWindow window)
        {
            if (window == null || window.isInActiveAnyway())
            {
                return;
            }
            // The m_Joystick property creates the joystick on first use.
            switch (window.m_WType)
            {
                case GUICanvasWindow.WindowType.Explore:
                    m_Joystick.SetParent(window);
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Own planet only, and never on event windows or the listed dialogs; the panel is parented
        /// through the window's scale parent rather than the window itself.
        /// </summary>
        private void AddRequestToWindow(GUICanvasWindow window)
        {
            if (m_MyGameManager == null || !m_MyGameManager.IsOnMyPlanet())
            {
                return;
            }
            if (window == null || window.isInActiveAnyway())
            {
                return;
            }
            // Event windows are those implementing IEventable plus DiscountPacks and PackBought.
            if (isEventWindow(window.m_WType))
            {
                return;
            }

            // Dialogs listed here keep the request panel where it already is.
            switch (window.m_WType)
            {
                case GUICanvasWindow.WindowType.Generic:
                case GUICanvasWindow.WindowType.DoubleGeneric:
                case GUICanvasWindow.WindowType.UseCrystals:
                case GUICanvasWindow.WindowType.BuyChest:
                case GUICanvasWindow.WindowType.PromoCode:
                case GUICanvasWindow.WindowType.ReceiveChest:
                case GUICanvasWindow.WindowType.ReceiveScrollChest:
                    break;
                default:
                    // GetCanParentScale supplies the parent, unlike the other panels that take the
                    // window directly.
                    RequestManager.SetParent(window.GetCanParentScale());
                    break;
            }
        }

        private void AddPnlInviteToWindow(GUICanvasWindow window)
        {
            if (m_MyGameManager == null || !m_MyGameManager.IsOnMyPlanet())
            {
                return;
            }
            if (window == null || window.isInActiveAnyway())
            {
                return;
            }
        }

        /// <summary>
        /// Own planet only; the talents panel attaches to Planet windows.
        /// </summary>
        private void AddPnlTalents(GUICanvasWindow win)
        {
            if (m_MyGameManager == null || !m_MyGameManager.IsOnMyPlanet())
            {
                return;
            }
            if (win == null || win.isInActiveAnyway())
            {
                return;
            }
            switch (win.m_WType)
            {
                case GUICanvasWindow.WindowType.Planet:
                    PnlTalents.SetParent(win);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The ping panel shows on Planet and Explore only.
        /// </summary>
        private void AddGUIPingToWindow(GUICanvasWindow window)
        {
            if (window == null || window.isInActiveAnyway())
            {
                return;
            }
            switch (window.m_WType)
            {
                case GUICanvasWindow.WindowType.Planet:
                case GUICanvasWindow.WindowType.Explore:
                    m_GUIPing.SetParent(window);
                    break;
                default:
                    break;
            }
        }

        #region Wins

        /// <summary>
        /// Builds a localized yes/no dialog; lanName fills the placeholder of the "win_ls_m2" text
        /// through string.Format, and "no" has no callback.
        /// </summary>
        public void OpenChangeLanguage(UnityEngine.Events.UnityAction affirmClbck, string lanName)
        {
            string header = LocalizationManager.GetLocalization("win_ls_h");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            // string.Format throws if the localized text has a malformed placeholder.
            string mess = string.Format(LocalizationManager.GetLocalization("win_ls_m2"), lanName);
            OpenDoubleGeneric(affirmClbck, null, header, yes, no, mess);
        }

        /// <summary>
        /// Same pattern for the chat room question, with the room name in the message.
        /// </summary>
        public void OpenChangeChatRoom(UnityEngine.Events.UnityAction affirmClbck, string lanName)
        {
            string header = LocalizationManager.GetLocalization("win_cr_h");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = string.Format(LocalizationManager.GetLocalization("win_cr_m"), lanName);
            OpenDoubleGeneric(affirmClbck, null, header, yes, no, mess);
        }

        /// <summary>
        /// Asks before leaving for external help; only the yes answer has a callback.
        /// </summary>
        public void OpenForumLink(UnityEngine.Events.UnityAction affirmClbck)
        {
            string header = LocalizationManager.GetLocalization("ma_HelpAndSupport");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("win_set_open_external");
            OpenDoubleGeneric(affirmClbck, null, header, yes, no, mess);
        }

        /// <summary>
        /// Passes caller texts straight through; both answers may have callbacks.
        /// </summary>
        public void OpenSkipQuest(UnityEngine.Events.UnityAction affirm, UnityEngine.Events.UnityAction cancel, string header, string mess, string yes, string no)
        {
            OpenDoubleGeneric(affirm, cancel, header, yes, no, mess);
        }

        /// <summary>
        /// Region change confirmation; no callback for "no".
        /// </summary>
        public void OpenChangeRegion(UnityEngine.Events.UnityAction affirmClbck)
        {
            string header = LocalizationManager.GetLocalization("wg_rg_h");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("wg_rg_m");
            OpenDoubleGeneric(affirmClbck, null, header, yes, no, mess);
        }

        /// <summary>
        /// Uses the newer dialog path with allowExit true. Note its argument order is (header,
        /// message, yes, no), while OpenDoubleGeneric takes (header, yes, no, message).
        /// </summary>
        public void OpenPickTransferOrChange(UnityEngine.Events.UnityAction transferClbk, UnityEngine.Events.UnityAction changeClbck, string header, string message, string affirm, string deny)
        {
            OpenDoubleGeneric_New(transferClbk, changeClbck, header, message, affirm, deny, true);
        }

        /// <summary>
        /// The bind type name is formatted into the localized warning text.
        /// </summary>
        public void OpenAccountBindWarning(UnityEngine.Events.UnityAction transferClbk, BindType bindType)
        {
            string message = string.Format(LocalizationManager.GetLocalization("win_cf_warn"), LocalizationManager.GetBindTypeLocalization(bindType));
            string affirm = LocalizationManager.GetLocalization("win_continue");
            string deny = LocalizationManager.GetLocalization("win_cancel");
            OpenDoubleGeneric_New(transferClbk, null, LocalizationManager.c_Warn, message, affirm, deny, true);
        }

        /// <summary>
        /// Same newer dialog path for applying planet editor changes.
        /// </summary>
        public void OpenApplyPlanetEditorChanges(UnityEngine.Events.UnityAction apply, UnityEngine.Events.UnityAction cancel, string header, string message, string affirm, string deny)
        {
            OpenDoubleGeneric_New(apply, cancel, header, message, affirm, deny, true);
        }

        public void OpenAskBuyDecoration(UnityEngine.Events.UnityAction accept, UnityEngine.Events.UnityAction cancel, string header, string message, string affirm, string deny)
        {
            OpenDoubleGeneric_New(accept, cancel, header, message, affirm, deny, true);
        }

        /// <summary>
        /// Exit confirmation; only yes has a callback.
        /// </summary>
        public void OpenAskToExit(UnityEngine.Events.UnityAction affirmClbck)
        {
            string header = LocalizationManager.GetLocalization("wg_ex_h");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("wg_ex_m");
            OpenDoubleGeneric(affirmClbck, null, header, yes, no, mess);
        }

        /// <summary>
        /// Push notification question; both answers can act.
        /// </summary>
        public void OpenPush(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck)
        {
            string header = LocalizationManager.GetLocalization("win_ps_hdr");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("win_ps_msg");
            OpenDoubleGeneric(affirmClbck, denyClbck, header, yes, no, mess);
        }

        public void OpenDeleteGuild(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck)
        {
            string header = LocalizationManager.GetLocalization("deleteg_h");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("deleteg_m");
            OpenDoubleGeneric(affirmClbck, denyClbck, header, yes, no, mess);
        }

        /// <summary>
        /// A yes/no dialog with caller text and standard button labels.
        /// </summary>
        public void OpenYesNo(UnityEngine.Events.UnityAction affimCallback, UnityEngine.Events.UnityAction denyCallback, string header, string message)
        {
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            OpenDoubleGeneric(affimCallback, denyCallback, header, yes, no, message);
        }

        public void OpenLeaveGuild(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck)
        {
            string header = LocalizationManager.GetLocalization("leaveg_h");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("leaveg_m");
            OpenDoubleGeneric(affirmClbck, denyClbck, header, yes, no, mess);
        }

        public void OpenKickFromGuild(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck)
        {
            string header = LocalizationManager.GetLocalization("kickg_h");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("kickg_m");
            OpenDoubleGeneric(affirmClbck, denyClbck, header, yes, no, mess);
        }

        /// <summary>
        /// Header texts for mute, remove-friend and report come from the action panel localization
        /// of the matching bubble action.
        /// </summary>
        public void OpenMutePlayer(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck)
        {
            string header = LocalizationManager.GetActionPanelLocalization(PnlActions.BubbleAction.MutePlayer);
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("win_cht_mp");
            OpenDoubleGeneric(affirmClbck, denyClbck, header, yes, no, mess);
        }

        public void OpenRemoveFriend(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck)
        {
            string header = LocalizationManager.GetActionPanelLocalization(PnlActions.BubbleAction.RemoveFriend);
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("win_cht_rf");
            OpenDoubleGeneric(affirmClbck, denyClbck, header, yes, no, mess);
        }

        public void OpenReportPlayer(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck)
        {
            string header = LocalizationManager.GetActionPanelLocalization(PnlActions.BubbleAction.ReportPlayer);
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("win_cht_rp");
            OpenDoubleGeneric(affirmClbck, denyClbck, header, yes, no, mess);
        }

        public void OpenRetreatPlanetAttack(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck)
        {
            string header = LocalizationManager.GetLocalization("retreat_h");
            string yes = LocalizationManager.c_Yes;
            string no = LocalizationManager.c_No;
            string mess = LocalizationManager.GetLocalization("retreat_m");
            OpenDoubleGeneric(affirmClbck, denyClbck, header, yes, no, mess);
        }

        /// <summary>
        /// Fills the shared push window through GiveData and then shows it.
        /// </summary>
        private void OpenDoubleGeneric_New(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck, string header, string message, string yes, string no, bool allowExit)
        {
            // The data goes in before ShowWindow so the window opens with its content.
            m_WinPush.GiveData(affirmClbck, denyClbck, header, message, yes, no, allowExit);
            ShowWindow(m_WinPush);
        }

        /// <summary>
        /// Older data path through GiveData_Old; allowExit defaults to false.
        /// </summary>
        private void OpenDoubleGeneric(UnityEngine.Events.UnityAction affirmClbck, UnityEngine.Events.UnityAction denyClbck, string header, string yes, string no, string message, bool allowExit = false)
        {
            // Note the different order of message and button texts between the two GiveData calls.
            m_WinPush.GiveData_Old(affirmClbck, denyClbck, header, message, yes, no, allowExit);
            ShowWindow(m_WinPush);
        }

        #region IB

        /// <summary>
        /// The input box is shown first and set up afterward, the reverse of the push dialogs.
        /// </summary>
        public void OpenInputBox(Action<string> onEntered, string title, string caption, InputField.ContentType type = InputField.ContentType.Standard)
        {
            ShowWindow(m_WinInputBox);
            m_WinInputBox.Setup(title, caption, onEntered, type);
        }

        #endregion IB

        #region Building

        /// <summary>
        /// Casts the building window and sets its mode before showing it; OpenInfo below does the
        /// same with Info mode.
        /// </summary>
        public void OpenUpgrade()
        {
            GUICanvasBuilding building = m_WinBuilding as GUICanvasBuilding;
            building.SetWindowMode(GUICanvasBuilding.BuildingMode.Upgrade);
            ShowWindow(m_WinBuilding);
        }

        public void OpenInfo()
        {
            GUICanvasBuilding building = m_WinBuilding as GUICanvasBuilding;
            building.SetWindowMode(GUICanvasBuilding.BuildingMode.Info);
            ShowWindow(m_WinBuilding);
        }

        #endregion Building

        /// <summary>
        /// Failed purchases are ignored. When DiscountPacks is on top, the pack data is passed to
        /// the result window and DiscountPacks closes; otherwise the current window is hidden and
        /// PackBought opens without new pack data.
        /// </summary>
        public void PackBought(string packName, int crystalCount, List<HeroType> heroes, bool success)
        {
            if (!success)
            {
                return;
            }
            GUICanvasWindow curr = GetCurrWindow();
            // Reads the top window directly, so it assumes the stack is not empty.
            if (curr.m_WType == GUICanvasWindow.WindowType.DiscountPacks)
            {
                GUICanvasPackBought window = m_WinPackBought as GUICanvasPackBought;
                window.SetPack(packName, crystalCount, heroes);
                SwitchCurrWinAndOpenWithScene(true, GUICanvasWindow.WindowType.PackBought, true, false, false, true);
            }
            else
            {
                // Both calls use the old scene path with animation and no blur set up in advance.
                SwitchCurrWinAndOpenWithScene(false, GUICanvasWindow.WindowType.PackBought, true, false, false, true);
            }
        }

        /// <summary>
        /// Chest purchases go to the chest window; every other product opens the crystal window in
        /// resource-buying mode.
        /// </summary>
        public void OpenUseCrystalsForProduct(ShopParameters.ProductPurchase product)
        {
            if (product is ShopParameters.ChestPurchase)
            {
                OpenBuyChest(product);
            }
            else
            {
                OpenUseCrystals(null, product, GUICanvasUseCrystals.UseType.BuyResources);
            }
        }

        public void OpenUseCrystalsForBuilding(BuildingBase building, GUICanvasUseCrystals.UseType type)
        {
            OpenUseCrystals(building, null, type);
        }

        /// <summary>
        /// These helpers open the crystal window first and set its parameters after it is shown.
        /// </summary>
        public void OpenCreateGuildForCrystals(UnityEngine.Events.UnityAction callback)
        {
            // OpenWindow moves the shared crystal window to the top even if it was already
            // stacked.
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.CreateGuild, callback);
        }

        public void OpenBuyPlanetSkinForCrystals(string name, int price, UnityEngine.Events.UnityAction callback)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.BuyPlanetSkin, name, price, callback);
        }

        public void OpenBuyHeroSkinForCrystals(SimpleJSONExt.JSONClass json, string name, UnityEngine.Events.UnityAction callback)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.BuySkin, json, name, callback);
        }

        public void OpenBuyBuilderForCrystals(UnityEngine.Events.UnityAction callback)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.BuyBuilder, callback);
        }

        public void OpenBuyExperienceForCrystals(int price, UnityEngine.Events.UnityAction callback)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.BuyExperience, callback, price);
        }

        public void OpenChargeShipForCrystals(int price, UnityEngine.Events.UnityAction callback)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.ChargeShip, callback, price);
        }

        public void OpenUseCrystalsForTalentResearch(UnityEngine.Events.UnityAction callback, int resource)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.ResearchTalent, callback, resource);
        }

        public void OpenUseCrystalsForTalentSpeedUp(int price, UnityEngine.Events.UnityAction callback)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.SpeedUpTalent, callback, price);
        }

        public void OpenUseCrystalsForChestSpeedUp(int price, UnityEngine.Events.UnityAction callback)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.SpeedUpChest, callback, price);
        }

        public void OpenUseCrystalsForBadge(int price, UnityEngine.Events.UnityAction callback)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.Badge, callback, price);
        }

        #region Private

        /// <summary>
        /// Only Upgrade, SpeedUp and Construct get building parameters and only BuyResources gets
        /// product parameters; other use types open the window without setting parameters here.
        /// </summary>
        private void OpenUseCrystals(BuildingBase building, ShopParameters.ProductPurchase product, GUICanvasUseCrystals.UseType type)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            switch (type)
            {
                case GUICanvasUseCrystals.UseType.Upgrade:
                case GUICanvasUseCrystals.UseType.SpeedUp:
                case GUICanvasUseCrystals.UseType.Construct:
                    winUse.SetParams(building, type);
                    break;
                case GUICanvasUseCrystals.UseType.BuyResources:
                    winUse.SetParams(product);
                    break;
            }
        }

        public void OpenUseCrystalsForHeroUnlock(UnityEngine.Events.UnityAction callback, int resource)
        {
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
            GUICanvasUseCrystals winUse = m_WinUseCrystals as GUICanvasUseCrystals;
            winUse.SetParams(GUICanvasUseCrystals.UseType.HeroUnlock, callback, resource);
        }

        /// <summary>
        /// Unlike the helpers above, the data is given before the window opens.
        /// </summary>
        public void OpenUseCrystalsForAnything(Price price, UnityEngine.Events.UnityAction callback, string header, string message, bool allowHideBuy = false)
        {
            m_WinUseCrystals.GiveData(price, callback, header, message, allowHideBuy);
            OpenWindow(GUICanvasWindow.WindowType.UseCrystals, true);
        }

        #endregion Private

        /// <summary>
        /// The product is known to be a chest purchase here, since only OpenUseCrystalsForProduct
        /// calls this with one.
        /// </summary>
        private void OpenBuyChest(ShopParameters.ProductPurchase product)
        {
            OpenWindow(GUICanvasWindow.WindowType.BuyChest, true);
            GUICanvasBuyChest buyChest = m_WinBuyChest as GUICanvasBuyChest;
            buyChest.SetParams(product as ShopParameters.ChestPurchase);
        }

        // for daily chest
        public void OpenBuyChest(DorsaLor.Quests.Info.ScrollTask.ScrollTaskCommonInfo scrollTask)
        {
            // Parameters come from a scroll task instead of a shop product, after the window is
            // open.
            OpenWindow(GUICanvasWindow.WindowType.BuyChest, true);
            GUICanvasBuyChest buyChest = m_WinBuyChest as GUICanvasBuyChest;
            buyChest.SetParams(scrollTask);
        }

        /// <summary>
        /// Opens the purchase result window and passes one purchase together with its code and
        /// group.
        /// </summary>
        public void OpenReceivePurchase(ShopParameters.InAppPurchase appPurchase, string code, string group)
        {
            OpenWindow(GUICanvasWindow.WindowType.ReceivePurchase, true);
            GUICanvasReceivePurchase recivePurchase = m_WinRecivePurchase as GUICanvasReceivePurchase;
            recivePurchase.GiveData(appPurchase, code, group);
        }

        /// <summary>
        /// Crystal purchases use the same result window with no code.
        /// </summary>
        public void OnCrystalsBought(ShopParameters.InAppPurchase appPurchase)
        {
            OpenWindow(GUICanvasWindow.WindowType.ReceivePurchase, true);
            GUICanvasReceivePurchase recivePurchase = m_WinRecivePurchase as GUICanvasReceivePurchase;
            recivePurchase.GiveData(appPurchase);
        }


        /// <summary>
        /// Several purchases at once, each with its code.
        /// </summary>
        public void OpenReceivePurchase(Dictionary<ShopParameters.InAppPurchase, string> items)
        {
            OpenWindow(GUICanvasWindow.WindowType.ReceivePurchase, true);
            GUICanvasReceivePurchase recivePurchase = m_WinRecivePurchase as GUICanvasReceivePurchase;
            recivePurchase.GiveData(items);
        }

        /// <summary>
        /// Fills the [email] and [btn_check] tokens of the confirmation text and shows it in a new
        /// generic window.
        /// </summary>
        public void SendEmail()
        {
            string mail = PlayerPrefsHelper.GetMail();
            string buttonLoc = LocalizationManager.GetLocalization("w_check");
            string message = LocalizationManager.GetLocalization("win_ea_confirm");
            // Tokens missing from the localized text simply stay unreplaced.
            message = message.Replace("[email]", mail);
            message = message.Replace("[btn_check]", buttonLoc);

            // Every call instantiates a new generic window rather than reusing one.
            GUICanvasGenericWin gw = InstantiateWindow(PrefabWindow.WinGeneric) as GUICanvasGenericWin;
            ShowWindow(gw);
            gw.CloseAction = null;
            gw.Action = null;
            gw.SetHeader(LocalizationManager.c_Info);
            gw.SetMessage(message);
            gw.SetButtonText(LocalizationManager.c_Ok);
        }

        /// <summary>
        /// The reason is not shown; the player sees a fixed localized failure message in a new
        /// generic window.
        /// </summary>
        private void ArenaCreateFail(string reason)
        {
            GUICanvasGenericWin gw = InstantiateWindow(PrefabWindow.WinGeneric) as GUICanvasGenericWin;
            ShowWindow(gw);
            gw.CloseAction = null;
            gw.Action = null;
            gw.SetHeader(LocalizationManager.GetLocalization("win_error"));
            gw.SetMessage(LocalizationManager.GetLocalization("wg_acf_m"));
            gw.SetButtonText(LocalizationManager.c_Ok);
        }

        /// <summary>
        /// A one-button info window with caller text; neither button action is set.
        /// </summary>
        public void ShowGenericMessage(string header, string message)
        {
            GUICanvasGenericWin gw = InstantiateWindow(PrefabWindow.WinGeneric) as GUICanvasGenericWin;
            ShowWindow(gw);
            gw.CloseAction = null;
            gw.Action = null;
            gw.SetHeader(header);
            gw.SetMessage(message);
            gw.SetButtonText(LocalizationManager.c_Ok);
        }

        /// <summary>
        /// Only the OK button runs the callback; closing does not.
        /// </summary>
        public void OpenSwitchPlanetSkin(string planetSkin, UnityEngine.Events.UnityAction callback)
        {
            GUICanvasGenericWin gw = InstantiateWindow(PrefabWindow.WinGeneric) as GUICanvasGenericWin;
            ShowWindow(gw);
            gw.CloseAction = null;
            gw.Action = callback;
            gw.SetHeader(LocalizationManager.GetMosaicActionLocalization(MosaicButton.MosaicAction.PlanetSkin));
            gw.SetMessage(string.Format(LocalizationManager.GetLocalization("win_ps_sw"), LocalizationManager.GetSkinNameLocalization(planetSkin)));
            gw.SetButtonText(LocalizationManager.c_Ok);
        }

        /// <summary>
        /// Returns the window so the caller can update its progress text; the texts here are passed
        /// through GetLocalization as keys.
        /// </summary>
        public GUICanvasGenericWin OpenArenaAssetLoad()
        {
            GUICanvasGenericWin gw = InstantiateWindow(PrefabWindow.WinGeneric) as GUICanvasGenericWin;
            ShowWindow(gw);
            gw.CloseAction = null;
            gw.Action = null;
            gw.SetHeader(LocalizationManager.GetLocalization("Loading assets"));
            gw.SetMessage(LocalizationManager.GetLocalization("0%"));
            gw.SetButtonText(LocalizationManager.GetLocalization("Close"));
            return gw;
        }

        /// <summary>
        /// Critical windows cannot be dismissed by the background, and their close button is shown
        /// only when isClosable is true; CloseAction is not assigned here.
        /// </summary>
        private void OpenCriticalWindow(string header, string message, string btnText, UnityEngine.Events.UnityAction callback, bool isClosable)
        {
            GUICanvasGenericWin gw = InstantiateWindow(PrefabWindow.WinGeneric) as GUICanvasGenericWin;
            ShowWindow(gw);
            gw.Action = callback;
            gw.SetHeader(header);
            gw.SetMessage(message);
            gw.SetButtonText(btnText);
            // Turning off the background button keeps a tap outside the window from dismissing it.
            gw.SetAllowBackgroundButton(false);
            gw.SetExitButton(isClosable);
        }

        /// <summary>
        /// All three texts are localization keys here, translated before use.
        /// </summary>
        public void OpenCritical(string header, string message, string btnText, UnityEngine.Events.UnityAction callback, bool isClosable)
        {
            header = LocalizationManager.GetLocalization(header);
            message = LocalizationManager.GetLocalization(message);
            btnText = LocalizationManager.GetLocalization(btnText);
            OpenCriticalWindow(header, message, btnText, callback, isClosable);
        }

        /// <summary>
        /// Builds the message from "win_error_code" by replacing [code] with the error name and,
        /// when a request is given, its type: NotEnoughMagic with a null request gives
        /// "NotEnoughMagic".
        /// </summary>
        public void OpenCritical(BaseRequest req, InstanceErrors instanceErrors, UnityEngine.Events.UnityAction callback = null, bool isClosable = true, string btnText = "win_ok")
        {
            Debug.Log("OpenCritical " + (req == null ? string.Empty : req.GetType().ToString()));
            string message = LocalizationManager.GetLocalization("win_error_code");
            btnText = LocalizationManager.GetLocalization(btnText);
            // The request type name follows a colon only when a request is present.
            message = message.Replace("[code]", instanceErrors.ToString() + (req == null ? string.Empty : ": " + req.GetType()));
            OpenCriticalWindow(LocalizationManager.GetLocalization("win_error"), message, btnText, callback, isClosable);
        }

        /// <summary>
        /// Tells the player a resource is short; pressing OK collapses the stack toward the Shop.
        /// </summary>
        public void OpenGoToStore(GUICanvasShop.UIPriceType ptype)
        {
            GUICanvasGenericWin gw = InstantiateWindow(PrefabWindow.WinGeneric) as GUICanvasGenericWin;
            ShowWindow(gw);
            gw.CloseAction = null;
            // The collapse animates both the closing windows and the Shop.
            gw.Action = () =>
            {
                CollapseWindowsAndShowShop(true, true);
            };

            // The resource name is lowercased before it fills [resource].
            string resource = LocalizationManager.GetResourceLocalization(ptype).ToLower();
            string message = LocalizationManager.GetLocalization("wg_nr_m");
            message = message.Replace("[resource]", resource);
            gw.SetHeader(LocalizationManager.GetLocalization("wg_nr_h"));
            gw.SetMessage(message);
            gw.SetButtonText(LocalizationManager.c_Ok);
        }

        public void OpenEmailAuth()
        {
            ShowWindow(m_WinEmailAuth);
        }

        public void OpenConflict(SimpleJSONExt.JSONClass connected, SimpleJSONExt.JSONClass current, SimpleJSONExt.JSONClass bindInfo)
        {
            // The window receives current before connected, the reverse of this method's parameter
            // order.
            ShowWindow(m_WinConflict);
            ((m_WinConflict as GUICanvasConflict)).SetData(current, connected, bindInfo);
        }

        /// <summary>
        /// Clears the stack, fills the results, hides the angels and shows the result window
        /// without animation; in arenas PreArena is queued to appear later.
        /// </summary>
        public void OpenArenaComplete(ArenaResult results, string name, int duration)
        {
            CloseAllWindows();
            (m_WinArenaAssaultOver as GUICanvasArenaAssaultOver).SetResults(results, name, duration);
            m_MyGameManager.SetAngelsVisible(false);
            ShowWindow(m_WinArenaAssaultOver, false);
            // The PreArena event is queued with now=false and waits behind older events.
            if (m_MyGameManager.IsArena())
            {
                OpenEventWindow(GUICanvasWindow.WindowType.PreArena, false);
            }

        }

        /// <summary>
        /// Same clear-and-show pattern for the planet attack result.
        /// </summary>
        public void OpenPlanetAttackComplete(int raiting, bool won, int stolenMagic, float progress, byte starsCount)
        {
            CloseAllWindows();
            m_WinPlanetAssaultOver.GiveData(raiting, won, stolenMagic, progress, starsCount);
            ShowWindow(m_WinPlanetAssaultOver, false);
        }

        /// <summary>
        /// The callback is added after the window opens and only if the window is a
        /// GUICanvasChangeName.
        /// </summary>
        public void OpenChangeName(UnityEngine.Events.UnityAction callback = null)
        {
            ShowWindow(m_WinChangeName);
            if (callback != null)
            {
                var changeName = m_WinChangeName as GUICanvasChangeName;
                if (changeName != null)
                {
                    changeName.AddChangeNameCallback(callback);
                }
            }
        }

        /// <summary>
        /// The window shows first; the data is set only when the cast gives a live
        /// GUICanvasReceiveChest.
        /// </summary>
        public void OpenReceiveChest(SimpleJSONExt.JSONClass json)
        {
            ShowWindow(m_WinReceiveChest);
            GUICanvasReceiveChest rchest = m_WinReceiveChest as GUICanvasReceiveChest;
            // Unity's bool conversion is false for null and for destroyed objects.
            if (rchest)
            {
                rchest.SetData(json);
            }
        }

        /// <summary>
        /// The current window is hidden (closed when closeCurr is true) without animation and the
        /// scroll chest window opens before the drop is played.
        /// </summary>
        public void ShowScrollChest(DropChests.DropInfo dropInfo, bool closeCurr = false)
        {
            CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.ReceiveScrollChest, false, closeCurr);
            GUICanvasReceiveScrollChest rschest = m_WinReceiveScrollChest as GUICanvasReceiveScrollChest;
            if (rschest)
            {
                rschest.DropChest(dropInfo);
            }
        }

        public void OpenLeaguesDrop(DorsaLor.League.League ltype)
        {
            ShowWindow(m_WinLeaguesDrop);
            GUICanvasLeaguesDrop lgDrop = m_WinLeaguesDrop as GUICanvasLeaguesDrop;
            if (lgDrop)
            {
                lgDrop.SetData(ltype);
            }
        }

        /// <summary>
        /// Hides the current window with animation, then passes the callback to the league update
        /// window.
        /// </summary>
        public void OpenLeagueUpdate(UnityEngine.Events.UnityAction callback)
        {
            CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.LeagueUpdate, true, false);
            GUICanvasLeagueUpdate lgUpd = m_WinLeagueUpdate as GUICanvasLeagueUpdate;
            if (lgUpd)
            {
                lgUpd.SetData(callback);
            }
        }

        /// <summary>
        /// Data is set before showing, unlike the chest windows above.
        /// </summary>
        public void OpenBonuses(bool showForGuild)
        {
            GUICanvasGuildBonuses winBonuses = m_WinGuildBonuses as GUICanvasGuildBonuses;
            if (winBonuses != null)
            {
                winBonuses.SetData(showForGuild);
            }
            ShowWindow(m_WinGuildBonuses);
        }

        /// <summary>
        /// Talent data goes in before the window is shown.
        /// </summary>
        public void OpenLearnTalent(HeroType ht, TalentBase talent)
        {
            GUICanvasLearnTalent winApply = m_WinLearnTalent as GUICanvasLearnTalent;
            if (winApply != null)
            {
                winApply.SetData(ht, talent);
            }
            ShowWindow(m_WinLearnTalent);
        }

        /// <summary>
        /// Hero data is given before showing.
        /// </summary>
        public void OpenLearnHero(HeroType ht)
        {
            m_WinLearnHero.GiveData(ht);
            ShowWindow(m_WinLearnHero);
        }

        /// <summary>
        /// The selected arena is given before showing.
        /// </summary>
        public void OpenAssembleTeam(string selectedArena)
        {
            m_WinAssembleTeam.GiveData(selectedArena);
            ShowWindow(m_WinAssembleTeam);
        }

        #region Event Windows

        // outside callers
        public void OpenEventWindow(GUICanvasWindow.WindowType eventWinToShow, bool now, bool animateCurr = true, bool animateNext = true, bool allowInTutorial = false)
        {
            // Types without a window are ignored. During the tutorial the window is neither shown
            // nor queued unless allowInTutorial is set. Otherwise it is queued when it cannot show
            // now, or shown by switching away from the current window.
            GUICanvasWindow eventWin = GetWindowByType(eventWinToShow);
            if (eventWin != null)
            {
                // now only asks; CanInvokeEventWindow decides whether showing is possible right
                // now.
                bool reallyNow = now && CanInvokeEventWindow();

                // Every part of the chain must exist for the tutorial check; if any is missing the
                // tutorial rule does not apply.
                if (!allowInTutorial && m_MyGameManager != null && m_MyGameManager.m_LandLord != null
                    && m_MyGameManager.m_LandLord.PlayerStatistics != null && m_MyGameManager.m_LandLord.PlayerStatistics.IsTutorial())
                {
                    return;
                }

                // Queued at the front, so it is shown after anything queued earlier.
                if (!reallyNow)
                {
                    // Not queued again if it is already queued or already showing as a blocker.
                    if (!m_EventWindows.Contains(eventWinToShow) && !m_EventBlockers.Contains(eventWinToShow))
                    {
                        m_EventWindows.Insert(0, eventWinToShow);
                    }
                }
                else
                {
                    // With an empty stack nothing happens, and the window is not queued either.
                    GUICanvasWindow currWin = GetCurrWindow();
                    if (currWin != null)
                    {
                        // From here the type is no longer queued and blocks further event windows
                        // until it closes.
                        RemoveFromEventWindows(eventWinToShow);
                        AddEventBlocker(eventWinToShow);

                        GUICanvasWindow.WindowType currWb = GUICanvasWindow.GetBaseWType(currWin.m_WType);
                        GUICanvasWindow.WindowType eventWb = GUICanvasWindow.GetBaseWType(eventWinToShow);

                        // When the event window has the same base type as the current window, no
                        // switch happens, though it was dequeued and blocked.
                        if (eventWb != currWb)
                        {
                            // Scene window on top: the blur goes up first and the switch runs
                            // inside the action passed with it.
                            if (isSceneWindow(currWb))
                            {
                                if (isSceneWindow(eventWb))
                                {
                                    // Scene to scene uses the old scene path with the blur already
                                    // on and no animation.
                                    UnityEngine.Events.UnityAction sceneCancel = () =>
                                    {
                                        m_Instance.SwitchCurrWinAndOpenWithScene(false, eventWb, false, false, true);
                                    };
                                    m_Instance.m_WinWait.SwitchBlur(true, sceneCancel);
                                }
                                else
                                {
                                    // Scene to plain window hides the scene window without
                                    // animation, then clears the blur.
                                    UnityEngine.Events.UnityAction simpleCancel = () =>
                                    {
                                        CloseOrHideCurrWinAndOpen(eventWb, false, false);
                                        m_Instance.m_WinWait.SwitchBlur(false);
                                    };
                                    m_Instance.m_WinWait.SwitchBlur(true, simpleCancel);
                                }
                            }
                            else
                            {
                                // Plain to scene window takes the new scene path with
                                // alreadyBlured true, so the scene action runs at once without
                                // turning the blur on first.
                                if (isSceneWindow(eventWb))
                                {
                                    // The current window is hidden, not closed, so it stays on the
                                    // stack under the event window.
                                    m_Instance.SwitchCurrWinAndOpenWithScene_New(false, eventWb, animateCurr, animateNext, true, false);
                                }
                                else
                                {
                                    // RankUp and GuildUp open without animation; others use the
                                    // caller's animation flags.
                                    if (eventWinToShow == GUICanvasWindow.WindowType.RankUp || eventWinToShow == GUICanvasWindow.WindowType.GuildUp) {
                                        CloseOrHideCurrWinAndOpen(eventWinToShow, false, false);
                                    } else {
                                        CloseOrHideCurrWinAndOpen(eventWinToShow, animateCurr, animateNext, false);
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when an event window can interrupt now: scene ready, no blocking event open,
        /// request queue accepting, no window pending, and a top window that allows it.
        /// </summary>
        private bool CanInvokeEventWindow()
        {
            // Away from the own planet, or before AfterPlayerInit has run, events wait in the
            // queue.
            if (m_MyGameManager == null || m_MyGameManager.m_LandLord == null || m_MyGameManager.m_MyPlayer == null
                || !m_MyGameManager.IsOnMyPlanet() || m_SceneWasReloaded)
            {
                return false;
            }

            // One event window at a time: any open event blocks the next.
            if (m_EventBlockers.Count > 0)
            {
                return false;
            }

            // When the request manager cannot take more requests, events wait.
            if (m_MyGameManager != null && m_MyGameManager.m_RequestManager != null && !m_MyGameManager.m_RequestManager.CanAddToQueue())
            {
                return false;
            }

            // A pending window transition also makes events wait.
            if (m_NextWindowToOpen != null)
            {
                return false;
            }

            // Some top windows must not be interrupted; a Planet top allows it only while visible.
            GUICanvasWindow currWin = GetCurrWindow();
            if (currWin != null)
            {
                switch (GUICanvasWindow.GetBaseWType(currWin.m_WType))
                {
                    case GUICanvasWindow.WindowType.Achievements:
                    case GUICanvasWindow.WindowType.Settings:
                    case GUICanvasWindow.WindowType.Attack:
                    case GUICanvasWindow.WindowType.Menu:
                    case GUICanvasWindow.WindowType.Shop:
                    case GUICanvasWindow.WindowType.Talents:
                    case GUICanvasWindow.WindowType.Hero:
                    case GUICanvasWindow.WindowType.PreArena:
                    case GUICanvasWindow.WindowType.ArmyManager:
                    case GUICanvasWindow.WindowType.Generic:
                    case GUICanvasWindow.WindowType.DoubleGeneric:
                    case GUICanvasWindow.WindowType.UseCrystals:
                    case GUICanvasWindow.WindowType.BuyChest:
                    case GUICanvasWindow.WindowType.ReceiveChest:
                    case GUICanvasWindow.WindowType.ReceivePurchase:
                    case GUICanvasWindow.WindowType.DiscountPacks:
                    case GUICanvasWindow.WindowType.PackBought:
                    case GUICanvasWindow.WindowType.Building:
                    case GUICanvasWindow.WindowType.BuildShop:
                        return false;
                    // Planet allows events only while its window is visible.
                    case GUICanvasWindow.WindowType.Planet:
                        return m_WinPlanet.Visible;
                    default:
                        break;
                }
                // Any other top window allows the event.
                return true;
            }

            // An empty stack never allows an immediate event window.
            return false;
        }

        /// <summary>
        /// Stores the base type, once, so variants of one event window block as a single entry.
        /// </summary>
        public void AddEventBlocker(GUICanvasWindow.WindowType wt)
        {
            GUICanvasWindow.WindowType basewt = GUICanvasWindow.GetBaseWType(wt);

            if (!m_EventBlockers.Contains(basewt))
            {
                m_EventBlockers.Add(basewt);
            }
        }

        #endregion Event Windows

        #region Tut and buff

        /// <summary>
        /// Attaches the tutorial overlay to a visible window and lets the window decide how to
        /// present it. Hidden or inactive windows, a missing manager, event windows and the four
        /// listed dialogs get nothing.
        /// </summary>
        private void AddTutToWindow(GUICanvasWindow window, bool windowRequested = false)
        {
            if (window == null || window.isInActiveAnyway() || window.Hidden)
            {
                return;
            }
            if (m_MyGameManager == null)
            {
                return;
            }
            // Event windows never carry the tutorial overlay.
            if (isEventWindow(window.m_WType))
            {
                return;
            }
            // These four dialog types are skipped so the tutorial stays on the window below them.
            switch (window.m_WType)
            {
                case GUICanvasWindow.WindowType.Generic:
                case GUICanvasWindow.WindowType.UseCrystals:
                case GUICanvasWindow.WindowType.BuyChest:
                case GUICanvasWindow.WindowType.Settings:
                    break;
                default:
                    m_Tut.SetParent(window);
                    window.ResolveTutorial(m_Tut, windowRequested);
                    break;
            }
        }

        /// <summary>
        /// Uses whatever is on top; GetCurrWindow's null is handled by the overload.
        /// </summary>
        private void AddTutToWindow()
        {
            GUICanvasWindow window = GetCurrWindow();
            AddTutToWindow(window);
        }

        /// <summary>
        /// Every Start... method below follows the same order: lift the UI block, set the tutorial
        /// step, then attach the tutorial to the top window.
        /// </summary>
        public void StartBattleRoyalFlyTutorial()
        {
            BlockAllUI(false);
            m_Tut.SetBattleRoyalFly();
            AddTutToWindow();
        }

        public void StartJoystickTutorial()
        {
            BlockAllUI(false);
            m_Tut.SetJoystickTutorial();
            AddTutToWindow();
        }

        public void StartBeforeLearnSpellsTutorial()
        {
            BlockAllUI(false);
            m_Tut.SetBeforeLearnSpellsTutorial();
            AddTutToWindow();
        }

        public void StartAttackTutorial(Transform tobject, HeroType htype, SpellType stype)
        {
            BlockAllUI(false);
            m_Tut.SetFollowTutorial(tobject, htype, stype);
            AddTutToWindow();
        }

        public void StartGestureTutorial(GameGestures.GestureType gtype, BaseObject bobject, HeroType htype, SpellType stype)
        {
            BlockAllUI(false);
            m_Tut.SetGestureTutorial(gtype, bobject, htype, stype);
            AddTutToWindow();
        }

        public void StartWayTutorial(BaseObject bobject, Vector3 point)
        {
            BlockAllUI(false);
            m_Tut.SetWayTutorial(bobject, point);
            AddTutToWindow();
        }

        public void StartWayTutorial(BaseObject bobject, Transform tgoal)
        {
            BlockAllUI(false);
            m_Tut.SetWayTutorial(bobject, tgoal);
            AddTutToWindow();
        }

        public void StartPointToArenaBaseTutorial()
        {
            BlockAllUI(false);
            m_Tut.SetPointToArenaBaseTutorial();
            AddTutToWindow();
        }

        public void StartDestroyMainHouseTutorial()
        {
            BlockAllUI(false);
            m_Tut.SetMainHouseDestroyTutorial();
            AddTutToWindow();
        }

        /// <summary>
        /// Opens the ChangeName window before attaching, so the tutorial lands on that window.
        /// </summary>
        public void StartNameChangeTutorial(UnityEngine.Events.UnityAction callback)
        {
            BlockAllUI(false);
            m_Tut.SetChangeNameTutorial();
            // The callback goes to the ChangeName window, not to the tutorial.
            m_Instance.OpenChangeName(callback);
            AddTutToWindow();
        }

        /// <summary>
        /// The callback is given to the tutorial step itself.
        /// </summary>
        public void StartWorldTutorial(UnityEngine.Events.UnityAction callback)
        {
            BlockAllUI(false);
            m_Tut.SetWorldTutorial(callback);
            AddTutToWindow();
        }

        public void StartBuildingTutorial(BuildingType btype, int amount = 1)
        {
            BlockAllUI(false);
            m_Tut.SetBuildingTutorial(btype, amount);
            AddTutToWindow();
        }

        public void StartHireArmyTutorial(bool attack, int waveNum, int waveSlot, MobType mtype)
        {
            BlockAllUI(false);
            m_Tut.SetHireArmyTutorial(attack, waveNum, waveSlot, mtype);
            AddTutToWindow();
        }

        public void StartArenaTutorial()
        {
            BlockAllUI(false);
            m_Tut.SetArenaTutorial();
            AddTutToWindow();
        }

        public void StartLearnTalentTutorial(int talentId, HeroType ht)
        {
            BlockAllUI(false);
            m_Tut.SetLearnTalentTutorial(talentId, ht);
            AddTutToWindow();
        }

        public void StartWalkingPathTutorial(BaseObject bobj, Vector3 point, float distance)
        {
            BlockAllUI(false);
            m_Tut.SetWalkingPathTutorial(bobj, point, distance);
            AddTutToWindow();
        }

        public void StartUnlockHeroTalentTutorial(int talentId, HeroType ht)
        {
            BlockAllUI(false);
            m_Tut.SetUnlockHeroTalentTutorial(talentId, ht);
            AddTutToWindow();
        }

        public void StartCollectTaskRewardTut(DorsaLor.Quests.Info.ScrollTask.ScrollTaskGroup group)
        {
            BlockAllUI(false);
            m_Tut.SetCollectTaskRewardTut(group);
            AddTutToWindow();
        }

        public void StartUpgradeSpellTut(HeroType ht, int talId, int spellLvl)
        {
            BlockAllUI(false);
            m_Tut.SetUpgradeSpellTut(ht, talId, spellLvl);
            AddTutToWindow();
        }

        /// <summary>
        /// The completion callback is handed to the tutorial step.
        /// </summary>
        public void StartCheckTaskTut(UnityEngine.Events.UnityAction tutComplete)
        {
            BlockAllUI(false);
            m_Tut.SetCheckTastTut(tutComplete);
            AddTutToWindow();
        }

        public void StartLetsFightTut(UnityEngine.Events.UnityAction tutComplete)
        {
            BlockAllUI(false);
            m_Tut.SetLetsFightTut(tutComplete);
            AddTutToWindow();
        }

        public void StartPointToQuestTut(int questId)
        {
            BlockAllUI(false);
            m_Tut.SetPointToQuestTut(questId);
            AddTutToWindow();
        }

        public void StartRememberAboutChestTut(UnityEngine.Events.UnityAction tutComplete)
        {
            BlockAllUI(false);
            m_Tut.SetRememberAboutChestTut(tutComplete);
            AddTutToWindow();
        }

        public void StartBeforeBuildTut(UnityEngine.Events.UnityAction tutComplete)
        {
            BlockAllUI(false);
            m_Tut.SetBeforeBuildTut(tutComplete);
            AddTutToWindow();
        }

        public void StartBeforeEnvadeTut(UnityEngine.Events.UnityAction tutComplete)
        {
            BlockAllUI(false);
            m_Tut.SetBeforeEnvadeTut(tutComplete);
            AddTutToWindow();
        }

        public void StartEnvadeTut()
        {
            BlockAllUI(false);
            m_Tut.SetEnvadeTut();
            AddTutToWindow();
        }

        public void StartGoodluckTut(UnityEngine.Events.UnityAction tutComplete)
        {
            BlockAllUI(false);
            m_Tut.SetGoodluckTut(tutComplete);
            AddTutToWindow();
        }

        public void StartBlockingTutorial()
        {
            BlockAllUI(false);
            m_Tut.SetBlockingTutorial();
            AddTutToWindow();
        }

        /// <summary>
        /// Stopping the tutorial blocks the UI for ALLUI_BLOCK_TIME; CalcAllUIBlock lifts the block
        /// after 2.5 seconds of UpdateObject time.
        /// </summary>
        public void StopTutorial()
        {
            // A lasting block, so m_BlockAllUI becomes true until the timed unblock clears it.
            BlockAllUI(true);
            m_Tut.Stop();
            AddTutToWindow();
        }

        /// <summary>
        /// Stores the permission and passes it to the top window only when that window is not
        /// hidden.
        /// </summary>
        public void TutorialSkip(bool allow)
        {
            AllowTutorialSkip = allow;
            GUICanvasWindow currWin = GetCurrWindow();
            if (currWin != null && !currWin.Hidden)
            {
                currWin.SkipTutorial(AllowTutorialSkip);
            }
        }
        
        /// <summary>
        /// Chooses the tutorial for quest 73718, the same id checked in QuestAdd and
        /// QuestClaimReward: the arena tutorial while the quest is still open, else the pointer to
        /// the quest.
        /// </summary>
        private void TaskWinInArena(QuestBase quest)
        {
            if (!quest.IsComplete() && !quest.IsProgressCompleted())
            {
                StartArenaTutorial();
            }
            else
            {
                // Points at the same quest id that QuestClaimReward later uses to stop the
                // tutorial.
                StartPointToQuestTut(73718);
            }
        }

        #endregion TaskTut and buff

        #region Talk
        /// <summary>
        /// Hides the common canvas groups (kept visible but not clickable when showWindow is true),
        /// lifts a lasting UI block for the talk, and shows the talk window.
        /// </summary>
        public void ShowTalk(PrefabPlanetCharacters type, Vector2 CharPos, string message, float charSize = 1, UnityEngine.Events.UnityAction next = null, bool left = false, bool showShadow = true, bool showWindow = false, bool showBtn = true)
        {
            // showWindow maps to leaveVisible, so the windows stay visible behind the talk.
            HideCommCanGroups(true, showWindow);
            // temp=true removes the blocker while leaving m_BlockAllUI set, so HideTalk can put
            // the block back.
            if (m_BlockAllUI)
            {
                BlockAllUI(false, true);
            }
            m_WinTalk.Show(type, CharPos, message, next, charSize, left, showShadow, showBtn);
        }

        /// <summary>
        /// Same as ShowTalk but updates an already shown talk.
        /// </summary>
        public void ChangeTalk(PrefabPlanetCharacters type, Vector2 CharPos, string message, float charSize = 1, UnityEngine.Events.UnityAction next = null, bool left = false, bool showShadow = true, bool showWindow = false)
        {
            HideCommCanGroups(true, showWindow);
            if (m_BlockAllUI)
            {
                BlockAllUI(false, true);
            }
            m_WinTalk.Change(type, CharPos, message, next, charSize, left, showShadow);
        }

        /// <summary>
        /// Restores the canvas groups and reinstates a lasting block before hiding the talk.
        /// </summary>
        public void HideTalk()
        {
            HideCommCanGroups(false);
            if (m_BlockAllUI)
            {
                // Reinstating the block also restarts its 2.5-second timer.
                BlockAllUI(true, true);
            }
            m_WinTalk.Hide();
        }

        /// <summary>
        /// Alpha is 1 if leaveVisible, else 0 when hiding and 1 otherwise; input follows hide
        /// alone. So hide=true with leaveVisible=true gives visible groups that take no input.
        /// </summary>
        private void HideCommCanGroups(bool hide, bool leaveVisible = false)
        {
            // The same formula applies to all five groups.
            m_CanGrpScrCom1.alpha = leaveVisible ? 1 : hide ? 0 : 1;
            m_CanGrpScrCom2.alpha = leaveVisible ? 1 : hide ? 0 : 1;
            m_CanGrpScrCom3.alpha = leaveVisible ? 1 : hide ? 0 : 1;
            m_CanGrpCamCom1.alpha = leaveVisible ? 1 : hide ? 0 : 1;
            m_CanGrpCamCom2.alpha = leaveVisible ? 1 : hide ? 0 : 1;

            // Both flags follow hide only, so hidden groups neither react nor catch raycasts.
            m_CanGrpScrCom1.interactable = !hide;
            m_CanGrpScrCom1.blocksRaycasts = !hide;
            m_CanGrpScrCom2.interactable = !hide;
            m_CanGrpScrCom2.blocksRaycasts = !hide;
            m_CanGrpScrCom3.interactable = !hide;
            m_CanGrpScrCom3.blocksRaycasts = !hide;
            m_CanGrpCamCom1.interactable = !hide;
            m_CanGrpCamCom1.blocksRaycasts = !hide;
            m_CanGrpCamCom2.interactable = !hide;
            m_CanGrpCamCom2.blocksRaycasts = !hide;
        }

        /// <summary>
        /// Switches the blocker and its timer; temp=true changes only the current state and leaves
        /// m_BlockAllUI as it was.
        /// </summary>
        private void BlockAllUI(bool blockOn, bool temp = false)
        {
            // Non-temporary calls also set the lasting state that talk handling restores.
            if (!temp)
            {
                m_BlockAllUI = blockOn;
            }
            m_WinBlocker.SetActive(blockOn);
            m_AllUIBlocked = blockOn;
            // A block always starts the 2.5-second countdown; an unblock zeroes it.
            m_AllUIBlockTime = blockOn ? ALLUI_BLOCK_TIME : 0f;
        }

        #endregion Talk

        #endregion Windows

        #region Button Animation

        /// <summary>
        /// One entry per button transform; PlayPressedAnimation reuses or adds entries and
        /// CalcBtnAnimations removes finished ones.
        /// </summary>
        private List<ButtonAnimation> m_BtnAnimations = new List<ButtonAnimation>();

        #endregion Button Animation

        #region Public
        /// <summary>
        /// Shows a speech bubble only while the Explore window is visible and is a GUICanvasHome.
        /// </summary>
        public void ShowBubble(Transform trs, string mess)
        {
            if (m_WinExplore != null && m_WinExplore.Visible)
            {
                GUICanvasHome explore = m_WinExplore as GUICanvasHome;
                if (explore != null)
                {
                    explore.ShowDialog(trs, mess);
                }
            }
        }

        /// <summary>
        /// Hides the bubble under the same conditions; otherwise nothing happens.
        /// </summary>
        public void HideBubble()
        {
            if (m_WinExplore != null && m_WinExplore.Visible)
            {
                GUICanvasHome explore = m_WinExplore as GUICanvasHome;
                if (explore != null)
                {
                    explore.m_PnlDialog.HideDialog();
                }
            }
        }

        public DialogueBubble ShowDialogBubble(BaseObject obj, string message)
        {
            DialogueBubble db = null;
            return db;
        }

        public void RemoveDialogBubble(DialogueBubble bubble)
        {
        }

        /// <summary>
        /// ArmyAttack and ArmyDefense are checked as given instead of through their base type; the
        /// types that count as scene windows are Hero, PreArena, ArmyManager, ArmyAttack,
        /// ArmyDefense and PackBought.
        /// </summary>
        public static bool isSceneWindow(GUICanvasWindow.WindowType wt)
        {
            GUICanvasWindow.WindowType baseType = GUICanvasWindow.WindowType.Count;

            // Keeping these two types as given lets each map to its own scene in
            // GetSceneByWindowType.
            if (wt == GUICanvasWindow.WindowType.ArmyAttack || wt == GUICanvasWindow.WindowType.ArmyDefense)
            {
                baseType = wt;
            }
            else
            {
                baseType = GUICanvasWindow.GetBaseWType(wt);
            }

            // The check is done on the base type, so variants of these windows also count.
            switch (baseType)
            {
                case GUICanvasWindow.WindowType.Hero:
                case GUICanvasWindow.WindowType.PreArena:
                case GUICanvasWindow.WindowType.ArmyManager:
                case GUICanvasWindow.WindowType.ArmyAttack:
                case GUICanvasWindow.WindowType.ArmyDefense:
                case GUICanvasWindow.WindowType.PackBought:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// True when the mapped window implements IEventable, or for DiscountPacks and PackBought
        /// whichever window they map to.
        /// </summary>
        public bool isEventWindow(GUICanvasWindow.WindowType wt)
        {
            GUICanvasWindow win = GetWindowByType(wt);

            if (win != null)
            {
                // A type with no window can still be an event type through the fixed list below.
                if (win is IEventable)
                {
                    return true;
                }
            }

            // These two count as events regardless of the window class.
            switch (wt)
            {
                case GUICanvasWindow.WindowType.DiscountPacks:
                case GUICanvasWindow.WindowType.PackBought:
                    return true;
                default:
                    break;
            }


            return false;
        }

        /// <summary>
        /// Maps a window type to its 3D scene, returning None for any type that is not a scene
        /// window.
        /// </summary>
        public static GUI3DWorld.SceneType GetSceneByWindowType(GUICanvasWindow.WindowType wt)
        {
            GUICanvasWindow.WindowType baseType = GUICanvasWindow.WindowType.Count;

            if (wt == GUICanvasWindow.WindowType.ArmyAttack || wt == GUICanvasWindow.WindowType.ArmyDefense)
            {
                baseType = wt;
            }
            else
            {
                baseType = GUICanvasWindow.GetBaseWType(wt);
            }

            // Non-scene types fall through to None before the switch.
            if (isSceneWindow(baseType))
            {
                switch (baseType)
                {
                    case GUICanvasWindow.WindowType.Hero:
                        return GUI3DWorld.SceneType.CharacterScreen;
                    case GUICanvasWindow.WindowType.Achievements:
                        return GUI3DWorld.SceneType.AchievementScreen;
                    case GUICanvasWindow.WindowType.Talents:
                    case GUICanvasWindow.WindowType.ScrollTree:
                        return GUI3DWorld.SceneType.OnduScreen;
                    case GUICanvasWindow.WindowType.PreArena:
                        return GUI3DWorld.SceneType.ArenaScreen;
                    case GUICanvasWindow.WindowType.ArmyManager:
                    case GUICanvasWindow.WindowType.ArmyAttack:
                        return GUI3DWorld.SceneType.AttackMobs;
                    case GUICanvasWindow.WindowType.ArmyDefense:
                        return GUI3DWorld.SceneType.DefenceMobs;
                    case GUICanvasWindow.WindowType.PackBought:
                        return GUI3DWorld.SceneType.VictoryScreen;
                    default:
                        break;
                }
            }
            return GUI3DWorld.SceneType.None;
        }

        /// <summary>
        /// Maps a window type to its instance; several types share one window, such as the four
        /// PreArena types or Mail, Inbox and News. Unknown and unlisted types return null.
        /// </summary>
        public GUICanvasWindow GetWindowByType(GUICanvasWindow.WindowType type)
        {
            switch (type)
            {
                case GUICanvasWindow.WindowType.Unknown:
                    return null;

                case GUICanvasWindow.WindowType.Achievements:
                    return m_WinAchievements;

                case GUICanvasWindow.WindowType.Authorization:
                    return m_WinAuthorize;

                // Three history types share the battle manager window.
                case GUICanvasWindow.WindowType.BattleManager:
                case GUICanvasWindow.WindowType.BattlePlanetHistory:
                case GUICanvasWindow.WindowType.BattleArenaHistory:
                    return m_WinBattleManager;

                case GUICanvasWindow.WindowType.Building:
                    return m_WinBuilding;

                case GUICanvasWindow.WindowType.Conflict:
                    return m_WinConflict;

                case GUICanvasWindow.WindowType.GuildManager:
                    return m_WinGuildManager;

                case GUICanvasWindow.WindowType.Statistics:
                    return m_WinStatistics;

                case GUICanvasWindow.WindowType.UseCrystals:
                    return m_WinUseCrystals;

                case GUICanvasWindow.WindowType.BuyChest:
                    return m_WinBuyChest;


                case GUICanvasWindow.WindowType.Settings:
                    return m_WinSettings;

                // new

                case GUICanvasWindow.WindowType.Attack:
                    return m_WinAttack;

                case GUICanvasWindow.WindowType.Menu:
                    return m_WinMenu;

                case GUICanvasWindow.WindowType.Planet:
                    return m_WinPlanet;

                // All three army types share one army window.
                case GUICanvasWindow.WindowType.ArmyManager:
                case GUICanvasWindow.WindowType.ArmyAttack:
                case GUICanvasWindow.WindowType.ArmyDefense:
                    return m_WinArmy;
                    
                case GUICanvasWindow.WindowType.Forum:
                    return m_WinForum;

                case GUICanvasWindow.WindowType.Explore:
                    return m_WinExplore;

                case GUICanvasWindow.WindowType.Shop:
                    return m_WinShop;

                case GUICanvasWindow.WindowType.ChangeName:
                    return m_WinChangeName;

                // Talents and ScrollTree both resolve to the scroll tree window.
                case GUICanvasWindow.WindowType.Talents:
                    return m_WinScrollTree;

                case GUICanvasWindow.WindowType.BuildShop:
                    return m_WinBuildShop;
                // These four types all open the same PreArena window.
                case GUICanvasWindow.WindowType.PreArena:
                case GUICanvasWindow.WindowType.PreRevenge:
                case GUICanvasWindow.WindowType.PrePlanetAttack:
                case GUICanvasWindow.WindowType.PreBattleRoyal:
                    return m_WinPreArena;
                case GUICanvasWindow.WindowType.SelectArena:
                    return m_WinSelectArena;
                case GUICanvasWindow.WindowType.AssembleTeam:
                    return m_WinAssembleTeam;

                case GUICanvasWindow.WindowType.Servers:
                    return m_WinServers;
                case GUICanvasWindow.WindowType.PromoCode:
                    return m_WinPromoCode;
                case GUICanvasWindow.WindowType.ReceiveChest:
                    return m_WinReceiveChest;
                // Five rating and activity types share one window.
                case GUICanvasWindow.WindowType.BattleActivities:
                case GUICanvasWindow.WindowType.League:
                case GUICanvasWindow.WindowType.StatisticForAll:
                case GUICanvasWindow.WindowType.GuildRating:
                case GUICanvasWindow.WindowType.PVERating:
                    return m_WinBattleActivities;

                case GUICanvasWindow.WindowType.LeaguesInfo:
                    return m_WinLeaguesInfo;

                case GUICanvasWindow.WindowType.LeaguesDrop:
                    return m_WinLeaguesDrop;

                case GUICanvasWindow.WindowType.LeagueUpdate:
                    return m_WinLeagueUpdate;
                case GUICanvasWindow.WindowType.LeagueChange:
                    return m_WinLeagueChange;

                case GUICanvasWindow.WindowType.DiscountPacks:
                    return m_WinDiscountPacks;

                case GUICanvasWindow.WindowType.PackBought:
                    return m_WinPackBought;
                case GUICanvasWindow.WindowType.GuildBonuses:
                    return m_WinGuildBonuses;
                case GUICanvasWindow.WindowType.Welcome:
                    return m_WinWelcome;
                case GUICanvasWindow.WindowType.ReceiveScrollChest:
                    return m_WinReceiveScrollChest;
                case GUICanvasWindow.WindowType.LanguageSelect:
                    return m_WinLanguageSelect;
                case GUICanvasWindow.WindowType.LinkDevice:
                    return m_WinLinkDevice;
                case GUICanvasWindow.WindowType.Rate:
                    return m_WinRate;
                case GUICanvasWindow.WindowType.RatingExplain:
                    return m_WinRatingExplain;
                case GUICanvasWindow.WindowType.GuildUp:
                    return m_WinGuildUp;
                case GUICanvasWindow.WindowType.RankUp:
                    return m_WinRankUp;
                case GUICanvasWindow.WindowType.AccTransfer:
                    return m_WinAccTransfer;
                case GUICanvasWindow.WindowType.ScrollTree:
                    return m_WinScrollTree;
                case GUICanvasWindow.WindowType.LearnTalent:
                    return m_WinLearnTalent;
                case GUICanvasWindow.WindowType.LearnHero:
                    return m_WinLearnHero;
                case GUICanvasWindow.WindowType.DailyTasks:
                    return m_WinDailyTask;
                case GUICanvasWindow.WindowType.EmailAuth:
                    return m_WinEmailAuth;
                case GUICanvasWindow.WindowType.ReceivePurchase:
                    return m_WinRecivePurchase;
                case GUICanvasWindow.WindowType.GiveCrystals:
                    return m_WinGiveCrystals;
                case GUICanvasWindow.WindowType.AccountsManager:
                    return m_WinAccountsManager;
                case GUICanvasWindow.WindowType.TournamentRegistration:
                    return m_WinTournamentRegistration;
                case GUICanvasWindow.WindowType.ChatRoomSelect:
                    return m_WinChatRoomSelect;
                // Mail, Inbox and News are one mail window.
                case GUICanvasWindow.WindowType.Mail:
                case GUICanvasWindow.WindowType.Inbox:
                case GUICanvasWindow.WindowType.News:
                    return m_WinMail;
                case GUICanvasWindow.WindowType.ResolutionSelect:
                    return m_WinResolution;
                case GUICanvasWindow.WindowType.Badges:
                    return m_WinBadges;
                case GUICanvasWindow.WindowType.Information:
                    return m_WinInformation;
                case GUICanvasWindow.WindowType.Experience:
                    return m_WinExperience;
                case GUICanvasWindow.WindowType.BattleHistory:
                    return m_WinBattleHistory;
                case GUICanvasWindow.WindowType.SpendResources:
                    return m_WinSpendResources;
                case GUICanvasWindow.WindowType.StartGame:
                    return m_WinStartGame;
                case GUICanvasWindow.WindowType.GuildChange:
                    return m_WinGuildChange;
                case GUICanvasWindow.WindowType.SeasonOver:
                    return m_WinSeasonOver;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Opens the window mapped to type on top of the stack; a type with no window does nothing.
        /// Unlike ShowWindow, it passes the requested type to Show, which matters when several
        /// types share one window instance.
        /// </summary>
        public void OpenWindow(GUICanvasWindow.WindowType type, bool animate = true)
        {
            GUICanvasWindow window = GetWindowByType(type);
            if (window != null)
            {
                // Drawn above sibling windows under the same parent.
                window.transform.SetAsLastSibling();
                // Removing an existing entry keeps one instance in the stack only once.
                if (m_Windows.Contains(window))
                {
                    m_Windows.Remove(window);
                }

                GUICanvasWindow currWin = GetCurrWindow();
                AddWindowToStack(window);
                // The previous top is read before the push and handed to Show.
                window.Show(currWin, animate, type);
                // Windows not flagged as new get their panels and tutorial here; new ones use
                // AddAttachables.
                if (!GUICanvasWindow.isNewWindow(window.GetWinType()))
                {
                    AddJoystickToWindow(window);
                    AddGUIPingToWindow(window);
                    AddRequestToWindow(window);
                    AddActionPnlToWindow(window);
                    AddForumBtnToWindow(window);
                    AddPreArenaBtnToWindow(window);
                    AddPnlInviteToWindow(window);
                    AddPnlTalents(window);

                    AddTutToWindow(window);

                }
            }
        }

        /// <summary>
        /// Gets current window and opens it.  Returns true if window was opened succesfully. False otherwise.
        /// </summary>
        /// <param name="animate"></param>
        /// <returns></returns>
        public bool TryOpenCurrWindow(bool animate = true)
        {
            // Both early returns leave everything unchanged.
            if (m_Windows.Count == 0)
            {
                return false;
            }
            GUICanvasWindow currWin = GetCurrWindow();
            if (currWin == null)
            {
                return false;
            }
            // Re-shows the top window where it already is in the stack, only bringing it to the
            // front among its siblings.
            currWin.m_RTransform.SetAsLastSibling();
            // This Show overload gets no previous window, unlike OpenWindow's.
            currWin.Show(animate);
            if (!GUICanvasWindow.isNewWindow(currWin.GetWinType()))
            {
                AddJoystickToWindow(currWin);
                AddGUIPingToWindow(currWin);
                AddRequestToWindow(currWin);
                AddActionPnlToWindow(currWin);
                AddForumBtnToWindow(currWin);
                AddPreArenaBtnToWindow(currWin);
                AddPnlInviteToWindow(currWin);
                AddPnlTalents(currWin);

                AddTutToWindow(currWin);
            }
            return true;
        }

        /// <summary>
        /// Shows or hides the shared background; with no background assigned nothing happens.
        /// </summary>
        public void ResolveBackground(bool open, bool animate)
        {
            if (m_WinBack != null)
            {
                if (open)
                {
                    m_WinBack.Show(null, animate);
                }
                else
                {
                    m_WinBack.Hide(animate);
                }
            }
        }

        /// <summary>
        /// Closes the top window with animation, listens for building selection changes, and puts
        /// the building into construction state; the listener chain below later reopens the UI.
        /// </summary>
        public void BuildingConstructionInint(BuildingBase building)
        {
            GUICanvasWindow curr = GetCurrWindow();
            if (curr != null)
            {
                curr.Close(true);
            }
            // The handler stays subscribed until BuildingSelect or BuildingStateChange removes it.
            GUIEventManager.m_OnSelectedBuildingChgClbck += BuildingSelect;
            building.SetBuildingState(BaseObject.BuildingState.Construction);
        }

        /// <summary>
        /// On a new selection it starts following that building's state; on deselection it stops
        /// listening, reopens a hidden top window and pops the message stack.
        /// </summary>
        private void BuildingSelect()
        {
            if (m_MyGameManager.m_BuildingManager.m_SelectedBuilding != null)
            {
                // Every selection adds another handler to the selected building.
                m_MyGameManager.m_BuildingManager.m_SelectedBuilding.OnStateChange += BuildingStateChange;
            }
            else
            {
                // Deselection ends the construction flow.
                GUIEventManager.m_OnSelectedBuildingChgClbck -= BuildingSelect;
                GUICanvasWindow curr = GetCurrWindow();
                if (curr != null && curr.Hidden)
                {
                    m_Instance.TryOpenCurrWindow();
                }
                m_Instance.MessageStack.Pop();
            }
        }

        /// <summary>
        /// When the selected building reaches Selected state, both handlers are removed, the
        /// message stack is popped and a hidden top window is shown again.
        /// </summary>
        private void BuildingStateChange()
        {
            BuildingBase build = m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
            if (build == null)
            {
                return;
            }
            switch (build.m_BuildingState)
            {
                // Other states are ignored and the handlers stay attached.
                case BaseObject.BuildingState.Selected:
                    build.OnStateChange -= BuildingStateChange;
                    GUIEventManager.m_OnSelectedBuildingChgClbck -= BuildingSelect;
                    m_Instance.MessageStack.Pop();
                    GUICanvasWindow curr = GetCurrWindow();
                    if (curr != null && curr.Hidden)
                    {
                        m_Instance.TryOpenCurrWindow();
                    }
                    break;
            }
        }

        #region Resources
        /// <summary>
        /// Stone is excluded. Resources are granted locally before the crystal charge is attempted,
        /// and the server request and analytics are sent whatever the charge result.
        /// </summary>
        public void BuyResources(PriceType type, int amount, int crystalPrice, AnalyticsEvents.ResPurchasePlace place)
        {
            // A Stone request does nothing here.
            if (type != PriceType.Stone)
            {
                // The local grant comes first, so the UI shows the new amount before the server
                // answers.
                m_MyGameManager.m_BuildingManager.GiveResources(type, amount);
                InstanceErrors res = m_MyGameManager.m_LandLord.TryToTakeCrystals(crystalPrice);

                // The store purchase event fires only when the crystals were actually taken and
                // the purchase came from the store.
                if (res == InstanceErrors.NoError)
                {
                    if (place == AnalyticsEvents.ResPurchasePlace.Store)
                    {
                        GUIEventManager.OnResourcePurchase(type);
                    }
                }

                // The server request goes out for the current character whatever the local charge
                // result.
                m_MyGameManager.m_RequestManager.BuyResources(m_MyGameManager.GetPlayerInfo().CurChar, type, amount);
                AnalyticsEvents.ResourcesWereBought(type.ToString(), amount, m_MyGameManager.m_BuildingManager.m_MainHouse.m_Level, place, crystalPrice, m_MyGameManager.m_LandLord.Crystals);
            }
        }
        #endregion Resources

        #region CharactersInfo
        /// <summary>
        /// On success the wait overlay stays until LearnHeroResponse; on failure the error is shown
        /// as a screen message.
        /// </summary>
        public void TryUnlockHero(HeroType ht, bool unlockInstantly = false)
        {
            InstanceErrors res = m_MyGameManager.CreateCharacter(ht, unlockInstantly);
            if (res == InstanceErrors.NoError)
            {
                m_Instance.SwitchWait(true);
            }
            else
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(res), GUICanvasMessage.Kind.Normal);
            }
        }

        /// <summary>
        /// Any create-character answer, success or not, ends the wait.
        /// </summary>
        private void LearnHeroResponse(BaseRequest request)
        {
            m_Instance.SwitchWait(false);
        }
        #endregion CharactersInfo

        #region TalentsInfo
        /// <summary>
        /// Tries to upgrade the talent's scroll and reacts to the error: speed up the current
        /// research, buy the missing magic, send to the store, or show the message. On success the
        /// wait overlay shows until the research-start answer.
        /// </summary>
        public void TryLearn(TalentBase talent)
        {
            if (talent == null)
            {
                return;
            }

            // The upgrade is attempted for the local player's current character.
            InstanceErrors error = m_MyGameManager.m_MyPlayer.TryUpgradeScroll(m_MyGameManager.m_MyPlayer.m_CharacterId, talent);
            switch (error)
            {
                // With another talent still researching, the current one is offered for speed-up
                // instead.
                case InstanceErrors.LearnCurrentTalentFirst:
                    TrySpeedUp(null);
                    break;
                // Finds out which resource is short from the price of the scroll's next level.
                case InstanceErrors.NotEnoughResources:
                    {
                        // Reads the scroll's current level to look up the next-level price.
                        DorsaLor.Info.CharacterInfo charInfo = m_MyGameManager.m_LandLord.GetCharacter(m_MyGameManager.m_MyPlayer.m_CharacterId);
                        ScrollsInfo charScrollsInfo = charInfo.GetPublicInfo().GetScrollsInfo();
                        Scroll scroll = charScrollsInfo.GetScroll(talent.m_TalentIntIdStr);
                        CommonParameters.UpgradeScrollInfo nextLevel = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(talent.m_Rarity, scroll.GetLevel());

                        Price price = nextLevel.GetPrice();
                        InstanceErrors reason = m_MyGameManager.m_LandLord.IsResourcesEnoughWithError(price);
                        switch (reason)
                        {
                            // The shortfall is bought with crystals and the callback retries the
                            // same learn; with price 500 and 320 magic, 180 is requested.
                            case InstanceErrors.NotEnoughMagic:
                                UnityEngine.Events.UnityAction callback = () => { TryLearn(talent); };
                                // needed is the next-level price minus the magic the landlord
                                // holds.
                                int needed = nextLevel.GetPrice().m_Value - m_MyGameManager.m_LandLord.Magic;

                                m_Instance.OpenUseCrystalsForTalentResearch(callback, needed);
                                break;
                            // Missing unics send the player to the store for that resource.
                            case InstanceErrors.NotEnoughUnics:
                                OpenGoToStore(GUICanvasShop.PriceToUI(PriceType.Unics));
                                break;
                            default:
                                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
                                break;
                        }
                    }
                    break;
                // Missing scrolls open the store for scrolls.
                case InstanceErrors.NotEnoughScrolls:
                    OpenGoToStore(GUICanvasShop.UIPriceType.Scrolls);
                    break;
                // Success shows the wait overlay until TalentResearchStart or TalentResearchEnd
                // hides it.
                case InstanceErrors.NoError:
                    m_Instance.SwitchWait(true);
                    break;
                default:
                    GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
                    break;
            }
        }

        /// <summary>
        /// Finds the talent being learned, either the given one or the one in Learning state when
        /// null, and asks to buy a speed-up for it. Nothing happens if no research is found or its
        /// finish time is not positive.
        /// </summary>
        public void TrySpeedUp(TalentBase talent)
        {
            TalentBase talentToSpeed = talent;
            LearningTalent lTal = null;

            // With a talent given, its own learning record is looked up.
            if (talentToSpeed != null)
            {
                lTal = m_MyGameManager.m_LandLord.GetLearningTalent(talentToSpeed.m_TalentIntId);
            }
            else
            {
                // Without one, whatever talent is currently being learned is used.
                lTal = m_MyGameManager.m_LandLord.GetTalentByState(LearningTalentState.Learning);
            }

            if (lTal != null)
            {
                if (talentToSpeed == null)
                {
                    talentToSpeed = TalentsManager.GetTalentByShortId(lTal.GetTalentId());
                }

                // The talent must resolve from its short id when it was not given.
                if (talentToSpeed != null)
                {
                    long finishTime = lTal.GetFinishTime();
                    // A finish time of 0 or less means there is nothing to speed up.
                    if (finishTime > 0)
                    {
                        // The owner is the arena player of the talent's hero type, falling back to
                        // the local player.
                        GamePlayer ownner = m_MyGameManager.m_ArenaManager.GetPlayer(talentToSpeed.m_HeroType);
                        if (ownner == null)
                        {
                            ownner = m_MyGameManager.m_MyPlayer;
                        }
                        AskToBuyCrystalsAndSpeedUp(ownner, talentToSpeed, finishTime);
                    }
                }
            }
        }

        /// <summary>
        /// Prices the remaining time in crystals and opens the crystal window; the speed-up request
        /// is sent only when the player confirms there.
        /// </summary>
        public void AskToBuyCrystalsAndSpeedUp(GamePlayer ownner, TalentBase talent, long timeLeft)
        {
            if (ownner == null || talent == null)
            {
                return;
            }
            // On confirm, success shows the wait overlay; failure shows the error as a screen
            // message.
            UnityEngine.Events.UnityAction sendRequestCallback = () =>
            {
                InstanceErrors res = ownner.TrySpeedUpScroll(ownner.m_CharacterId, talent);
                if (res == InstanceErrors.NoError)
                {
                    m_Instance.SwitchWait(true);
                }
                else
                {
                    GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(res), GUICanvasMessage.Kind.Normal);
                }
            };
            // Remaining time is the finish time minus the server time, cast to int: finish 10600
            // and now 10000 give GetPriceForTime(600).
            int needCrystals = CommonParameters.GetPriceForTime((int)(timeLeft - ServerTime.GetServerTime()));
            m_Instance.OpenUseCrystalsForTalentSpeedUp(needCrystals, sendRequestCallback);
        }

        /// <summary>
        /// Research start ends the wait regardless of status.
        /// </summary>
        private void TalentResearchStart(RequestStatus status)
        {
            m_Instance.SwitchWait(false);
        }

        /// <summary>
        /// Only a failed speed-up ends the wait here; after success the wait lasts until
        /// TalentResearchEnd.
        /// </summary>
        private void TalentSpeedUpResponse(RequestStatus status)
        {
            if (status != RequestStatus.Success)
            {
                m_Instance.SwitchWait(false);
            }
        }

        /// <summary>
        /// The end of research always ends the wait.
        /// </summary>
        private void TalentResearchEnd(string charId, TalentBase talent)
        {
            m_Instance.SwitchWait(false);
        }

        /// <summary>
        /// Custom match start and failure both just end the wait.
        /// </summary>
        private void OnCustomMatchStarted()
        {
            m_Instance.SwitchWait(false);
        }

        private void OnCustomMatchFailedToStart(InstanceErrors instanceErrors)
        {
            m_Instance.SwitchWait(false);
        }
        #endregion TalentsInfo

        #endregion Public

        #endregion Wins

        #region WindowEvents

        /// <summary>
        /// chestNumber is not used; the drop is shown over the current window, which is hidden.
        /// </summary>
        private void OnBuyChest(int chestNumber, DropChests.DropInfo drop)
        {
            ShowScrollChest(drop, false);
        }

        // for daily chest
        private void OnScrollTaskClaimChest(DorsaLor.Quests.QuestBase questBase, DropChests.DropInfo drop)
        {
            // Daily chest claims show their drop the same way.
            ShowScrollChest(drop, false);
        }

        /// <summary>
        /// Any speed-up answer ends the wait.
        /// </summary>
        private void OnSpeedUpScrollTask(RequestStatus status)
        {
            m_Instance.SwitchWait(false);
        }

        /// <summary>
        /// Null quests are ignored; scroll task claims end the wait, and claiming quest 73718 stops
        /// the tutorial.
        /// </summary>
        private void QuestClaimReward(QuestBase quest, RequestStatus status)
        {
            if (quest == null)
            {
                return;
            }

            // Only scroll task quests had started a wait.
            if (quest.QuestInfo.QuestType == DorsaLor.Quests.Info.QuestType.ScrollTask)
            {
                SwitchWait(false);
            }

            // The same quest id that QuestAdd watches for.
            if (quest.QuestInfo.QuestId == 73718)
            {
                StopTutorial();
            }
        }

        /// <summary>
        /// Starts the arena or quest-pointer tutorial for quest 73718 unless the player chose to
        /// skip tutorials.
        /// </summary>
        private void QuestAdd(QuestBase quest)
        {
            if (!PlayerPrefsHelper.GetSkipTutorial() && quest.QuestInfo.QuestId == 73718)
            {
                TaskWinInArena(quest);
            }
        }

        /// <summary>
        /// Opens the Welcome window with animation on top of the stack.
        /// </summary>
        public void ShowNewPlayerWelcome()
        {
            OpenWindow(GUICanvasWindow.WindowType.Welcome, true);
        }
        #endregion WindowEvents

        #region TransferAcc
        /// <summary>
        /// The transfer window gets its callback and conflict flag before it opens.
        /// </summary>
        public void ShowAccTransfer(UnityEngine.Events.UnityAction<string> callback, bool conflict)
        {
            GUICanvasAccTransfer acctr = m_WinAccTransfer as GUICanvasAccTransfer;
            acctr.SendData(callback, conflict);
            OpenWindow(GUICanvasWindow.WindowType.AccTransfer, true);
        }
        #endregion TransferAcc

        #region Servers
        /// <summary>
        /// Region data is given before the servers window opens.
        /// </summary>
        public void ShowRegionsWindow(bool isTransfer, string regionFromTranfer)
        {
            m_WinServers.GiveData(isTransfer, regionFromTranfer);
            OpenWindow(GUICanvasWindow.WindowType.Servers, true);
        }
        #endregion Servers

        #region Gui mode switching

        /// <summary>
        /// Moves the camera to the landing zone, hides the world-building canvas, clears the stack
        /// and loader, then opens Attack.
        /// </summary>
        public void ChangeGUIToPlanetAttack()
        {
            // Camera first, so the attack view starts from the landing zone.
            InputControllerBuildings.m_Instance.SetCameraToLandingZone(false);
            m_WinWorldBld.Switch(false);
            CloseAllWindows();
            HideLoader();
            OpenWindow(GUICanvasWindow.WindowType.Attack, true);
        }

        /// <summary>
        /// Brings Explore to the top: opened directly on an empty stack, reached by closing down to
        /// Planet and hiding it when another window is on top, or re-shown when it is already on
        /// top but hidden.
        /// </summary>
        public void ChangeGUIToWalkMode(bool animate)
        {
            GUICanvasWindow gui = GetCurrWindow();
            // With nothing stacked Explore opens directly with animation.
            if (gui == null)
            {
                OpenWindow(GUICanvasWindow.WindowType.Explore, true);
                return;
            }
            
            // Windows above Planet close; the Planet window, or whatever is then on top, is hidden
            // under Explore.
            if (gui.m_WType != GUICanvasWindow.WindowType.Explore)
            {
                CloseAllWindowsButPlanetView();
                CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.Explore, animate, false);
            }
            else
            {
                // An Explore top that is already visible is left alone.
                if (gui.Hidden)
                {
                    OpenWindow(GUICanvasWindow.WindowType.Explore, true);
                }
            }
        }

        /// <summary>
        /// In building mode the stack collapses to the Planet base type and Planet opens; in
        /// walking or tutorial defence mode the same happens with Explore. Any other mode does
        /// nothing.
        /// </summary>
        public void ChangeGUIToPlanetOrWalk(bool animate)
        {
            // Building mode is checked first.
            if(m_MyGameManager.IsPlanetBuilding())
            {
                GUICanvasWindow win = GetCurrWindow();
                if (win != null && win.m_WType != GUICanvasWindow.WindowType.Planet)
                {
                    CloseAllWindowsBut(GUICanvasWindow.WindowType.Planet, animate);
                }
                OpenWindow(GUICanvasWindow.WindowType.Planet, animate);
            }
            else if(m_MyGameManager.IsPlanetWalking() || m_MyGameManager.IsPlanetTutorialDefence())
            {
                // Walking and tutorial defence both use Explore.
                GUICanvasWindow win = GetCurrWindow();
                if (win != null && win.m_WType != GUICanvasWindow.WindowType.Explore)
                {
                    CloseAllWindowsBut(GUICanvasWindow.WindowType.Explore, animate);
                }
                OpenWindow(GUICanvasWindow.WindowType.Explore, animate);
            }
        }

        /// <summary>
        /// The game switches to building mode before the GUI follows.
        /// </summary>
        public void SwitchToPlanetViewMode()
        {
            m_MyGameManager.SwitchToBuildingPlanet();
            ChangeGUIToPlanetViewMode(true);
        }

        /// <summary>
        /// Closes down to the Planet window when another window is on top, then opens Planet, which
        /// moves it to the top if it is already stacked.
        /// </summary>
        public void ChangeGUIToPlanetViewMode(bool animate)
        {
            GUICanvasWindow curr = GetCurrWindow();

            if (curr != null && curr.m_WType != GUICanvasWindow.WindowType.Planet)
            {
                CloseAllWindowsButPlanetView(animate);
            }
            OpenWindow(GUICanvasWindow.WindowType.Planet, animate);
        }

        /// <summary>
        /// Closes the top window and opens Explore with animation; with an empty stack Explore
        /// opens directly.
        /// </summary>
        public void ChangeGUIToPlanetAttackWalkMode(bool animate)
        {
            GUICanvasWindow curr = m_Instance.GetCurrWindow();
            if (curr != null)
            {
                curr.CloseAndOpen(GUICanvasWindow.WindowType.Explore, true);
            }
            else
            {
                m_Instance.OpenWindow(GUICanvasWindow.WindowType.Explore, true);
            }
        }

        /// <summary>
        /// Closes the chat first, then leaves for the lobby.
        /// </summary>
        public void GoToLobby()
        {
            // Close(true) is the chat's own call; its argument is passed through unchanged.
            DorsaLor.Network.Chat.Chat.GetInstance().Close(true);
            GoToLobbyWithoutChat();
        }

        /// <summary>
        /// Clears the stack, shows the splash loader, then tells the network layer to go to the
        /// lobby.
        /// </summary>
        public void GoToLobbyWithoutChat()
        {
            CloseAllWindows();
            ShowLoader(PrefabUnsorted.LoaderSplash2, false);
            BaseNetwork.m_Instance.OnGoToLobby();
        }

        /// <summary>
        /// Sends the leave request that fits the current mode; servers and other modes do nothing
        /// here.
        /// </summary>
        public void GoToPlanet()
        {
            // Only clients leave arenas and dungeons this way.
            if (m_MyGameManager.IsArenaOrDungeon() && !GameManager.IsServer())
            {
                if (m_MyGameManager.IsArena())
                {
                    m_MyGameManager.LeaveSceneRequest();
                }
                else
                {
                    m_MyGameManager.m_RequestManager.LeaveScene(null);
                }
            }
            else if (m_MyGameManager.IsPlanetAttack())
            {
                // A planet attack uses its own leave request.
                m_MyGameManager.LeavePlanetRequest();
            }
        }

        /// <summary>
        /// Gives the revenge target to the PreArena window, then jumps there as PreRevenge; off the
        /// own planet the jump does nothing, though the data was already given.
        /// </summary>
        private void TryRevenge(string targetId, string historyId)
        {
            Debug.Log(" TryRevenge " + targetId + " / " + historyId);
            m_WinPreArena.GiveData(targetId, historyId);
            JumpToPreArenaFromAnyWhere(GUICanvasWindow.WindowType.PreRevenge);
        }

        #endregion Gui mode switching

        #region Other UI events

        /// <summary>
        /// Spend data is given before the window opens.
        /// </summary>
        public void OpenSpendResources(string header, string message, Price price, UnityEngine.Events.UnityAction callback)
        {
            m_WinSpendResources.GiveData(header, message, price, callback);
            OpenWindow(GUICanvasWindow.WindowType.SpendResources, true);
        }

        /// <summary>
        /// The top window is made non-interactive while the joystick drags, and the joystick is
        /// created if needed.
        /// </summary>
        private void JoyStarted(Vector2 pos)
        {
            // Remembered so JoyEnded unlocks exactly this window.
            m_WinToLock = GetCurrWindow();
            if (m_WinToLock != null)
            {
                m_WinToLock.SwitchInteractable(false);
            }
            m_Joystick.JoyStarted(pos);
        }

        /// <summary>
        /// Unlocks the window locked at drag start, whatever is on top now.
        /// </summary>
        private void JoyEnded(Vector2 pos)
        {
            // With nothing locked only the joystick is told.
            if (m_WinToLock != null)
            {
                m_WinToLock.SwitchInteractable(true);
            }
            m_Joystick.JoyEnded(pos);
        }

        /// <summary>
        /// Every move is passed on to the joystick.
        /// </summary>
        private void JoyMoved(Vector2 dir)
        {
            m_Joystick.JoyMoved(dir);
        }

        /// <summary>
        /// With no message window assigned, messages are dropped.
        /// </summary>
        private void ShowScreenMessage(string text, GUICanvasMessage.Kind type)
        {
            if (m_WinMessage != null)
            {
                m_WinMessage.ShowMessage(text, type);
            }
        }

        // Guild
        private void GuildRankChange(CommonParameters.GuildsInfo.GuildRankInfo.Rank rank)
        {
            // Rank and level changes are shown at once when allowed, otherwise queued.
            OpenEventWindow(GUICanvasWindow.WindowType.RankUp, true);
        }

        /// <summary>
        /// Same immediate-or-queued rule for guild level changes.
        /// </summary>
        private void GuildLevelChange(int guildLevel)
        {
            OpenEventWindow(GUICanvasWindow.WindowType.GuildUp, true);
        }

        /// <summary>
        /// The amount is given before the event window is requested.
        /// </summary>
        private void StoneTransfer(int crystals)
        {
            m_WinGiveCrystals.GiveData(crystals);
            OpenEventWindow(GUICanvasWindow.WindowType.GiveCrystals, true);
        }
        // League
        private void SeasonOver(string messageId)
        {
            // The season message id goes in before the event is requested.
            m_WinSeasonOver.GiveData(messageId);
            OpenEventWindow(GUICanvasWindow.WindowType.SeasonOver, true);
        }

        /// <summary>
        /// The league reward drop goes in before the event is requested.
        /// </summary>
        private void ClaimLeagueReward(DropChests.DropInfo drop)
        {
            m_WinLeagueChange.GiveData(drop);
            OpenEventWindow(GUICanvasWindow.WindowType.LeagueChange, true);
        }

        /// <summary>
        /// Acts only when both the guild manager and guild bonuses windows are not hidden; the top
        /// window then decides how to return to the guild manager.
        /// </summary>
        private void GuildDelete()
        {
            GUICanvasWindow window = GetWindowByType(GUICanvasWindow.WindowType.GuildManager);
            // Hidden windows on the stack do not count.
            if (window != null && !window.Hidden)
            {
                // Guild bonuses must also be showing.
                window = GetWindowByType(GUICanvasWindow.WindowType.GuildBonuses);
                if (window != null && !window.Hidden)
                {
                    window = GetCurrWindow();
                    // Bonuses or GuildChange on top return directly to the guild manager.
                    if (window.m_WType == GUICanvasWindow.WindowType.GuildBonuses)
                    {
                        CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.GuildManager, true, true);
                    }
                    else if (window.m_WType == GUICanvasWindow.WindowType.GuildChange)
                    {
                        CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.GuildManager, true, true);
                    }
                    else if (window.m_WType == GUICanvasWindow.WindowType.UseCrystals)
                    {
                        // The crystal window instead collapses to the start window and reopens the
                        // guild manager.
                        CloseAndOpenInitialOrSpecified(GUICanvasWindow.WindowType.GuildManager, true);
                    }
                }
            }
        }

        /// <summary>
        /// The event args are not shown; the player sees a fixed localized warning.
        /// </summary>
        private void PartyJoinError(DorsaLor.Info.OnPartyJoinErrorEventArgs args)
        {
            GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_ch_np"), GUICanvasMessage.Kind.Warning);
        }

        #endregion Other UI events
        /// <summary>
        /// Runs through a coroutine so the screenshot waits for the frame to finish rendering.
        /// </summary>
        public void PostScreenShotOnFacebook()
        {
            StartCoroutine(DelaedPostImage());
        }

        /// <summary>
        /// Posts a screenshot through the shared IxvotraFB instance when logged in; when not logged
        /// in nothing happens.
        /// </summary>
        IEnumerator DelaedPostImage()
        {
            // Waiting for the end of the frame means the captured image includes the rendered UI.
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
            // Logged-out users get no post and no message.
            if (IxvotraFB.GetSharedFB().IsLoggedIn())
            {
                // A temporary object hosts the screenshot component and is destroyed after the
                // post or when capture fails.
                GameObject gobj = new GameObject("FBScreenshot");
                ScreenshootTaker sst = gobj.AddComponent<ScreenshootTaker>();
                Texture2D screenshot = sst.TakeScreenshot();

                // A null screenshot only destroys the helper object.
                if (screenshot != null)
                {
                    m_Instance.SwitchWait(true);
                    // The wait overlay covers the upload; the callback ends it, destroys the
                    // texture and helper, and reports success or failure.
                    IxvotraFB.GetSharedFB().PostImage(screenshot, LocalizationManager.c_FbShareMessage, (result, texture) =>
                    {
                        m_Instance.SwitchWait(false);
                        // The texture passed to the callback is the one destroyed.
                        screenshot = null;
                        UnityEngine.Object.Destroy(texture);
                        UnityEngine.Object.Destroy(gobj);
                        m_Instance.ShowWinStarter(LocalizationManager.c_FbShare, result ? LocalizationManager.c_FbShareSuccess : LocalizationManager.c_FbShareFail, LocalizationManager.c_Ok, null);
                    });
                }
                else
                {
                    // No upload happened, so only the helper is removed.
                    Destroy(gobj);
                }
            }
        }

        #region Events Actions

        /// <summary>
        /// Debounces clicks and tells the callback whether this click counts. With window clicks at
        /// 10.0, 10.3 and 10.6, the first is accepted, the second fails the 0.5 gap, and the third
        /// is accepted since 0.6 is measured from the last accepted click.
        /// </summary>
        public void ButtonClick(UnityEngine.Events.UnityAction<bool> callback, bool isWindow = false)
        {
            if (callback != null)
            {
                float nowTime = Time.realtimeSinceStartup;
                // The long gap applies only when both the previous and this click are window
                // clicks; every other pair uses 0.1.
                float interval = m_LastWindow && isWindow ? m_WinClickInterval : m_ClickInterval;
                // Updated even for rejected clicks, so a rejected window click still makes the
                // next window click need the long gap.
                m_LastWindow = isWindow;
                // Only accepted clicks move the reference time.
                if (nowTime - m_LastClickTime > interval)
                {
                    m_LastClickTime = nowTime;
                    callback(true);
                }
                else
                {
                    // The callback is still called, with false, so the caller can react to a
                    // rejected click.
                    callback(false);
                }
            }
        }

        #endregion Events Actions

        #region Button Animation

        /// <summary>
        /// Restarts the press or release animation of one button, adding an entry on the first
        /// press of a transform.
        /// </summary>
        public void PlayPressedAnimation(Transform trs, bool isPressed)
        {
            if (trs == null || m_BtnAnimations == null)
            {
                return;
            }
            ButtonAnimation animation = null;
            for (int i = 0; i < m_BtnAnimations.Count; i++)
            {
                // Matched by transform reference.
                if (m_BtnAnimations[i].m_Transform == trs)
                {
                    animation = m_BtnAnimations[i];
                    break;
                }
            }

            // A new entry is added once and removed when CalcBtnAnimations finds it finished.
            if (animation == null)
            {
                animation = new ButtonAnimation(trs);
                m_BtnAnimations.Add(animation);
            }
            // Resetting the time restarts the animation from the start.
            animation.m_Time = 0f;
            animation.m_Pressed = isPressed;
        }

        #endregion Button Animation

        #region Update, DIALOGS, TUTORIAL, LateUpdate

        /// <summary>
        /// Per-step update driven by the caller's time value: chat, wait overlay, UI block timer,
        /// Escape key, stacked windows, the panels that exist, then Enter.
        /// </summary>
        public void UpdateObject(float time)
        {
            // Chat history is updated first on every step.
            ChatHistory_New.GetInstance().UpdateObject(time);

            m_WinWait.UpdateObject(time);

            // The block timer runs before the key handling.
            CalcAllUIBlock(time);
            CalcEscape();

            // Windows update in stack order from the bottom, each only if it allows updates.
            for (int i = 0; i < m_Windows.Count; i++)
			{
                if(m_Windows[i].isUpdateAllowed())
                {
				    m_Windows[i].UpdateObject(time);
                }
            }
            
            // Backing fields are read so the update never creates a panel.
            if (_GUIPing != null && _GUIPing.isUpdateAllowed())
            {
                _GUIPing.UpdateObject(time);
            }
            if (_Tut != null && _Tut.isUpdateAllowed())
            {
                _Tut.UpdateObject(time);
            }

            if (m_PnlTalents != null && m_PnlTalents.isUpdateAllowed())
            {
                m_PnlTalents.UpdateObject(time);
            }

            if (m_RequestManager != null && m_RequestManager.isUpdateAllowed())
            {
                m_RequestManager.UpdateObject(time);
            }

            if (m_PnlForumMessage != null && m_PnlForumMessage.isUpdateAllowed())
            {
                m_PnlForumMessage.UpdateObject(time);
            }

            if (m_PnlPartyIsReady != null && m_PnlPartyIsReady.isUpdateAllowed())
            {
                m_PnlPartyIsReady.UpdateObject(time);
            }

            // Enter is handled last, after windows have updated.
            CalcEnter();
        }

        /// <summary>
        /// Unity-driven: updates the world canvases and allowed windows with Time.deltaTime, then
        /// button animations and the Facebook helper, and the team service once a landlord exists.
        /// </summary>
        private void LateUpdate()
        {
            if (m_WinWorld != null && m_WinWorld.isUpdateAllowed())
            {
                m_WinWorld.LateUpdateObject(Time.deltaTime);
            }
            if (m_WinWorldBld != null && m_WinWorldBld.isUpdateAllowed())
            {
                m_WinWorldBld.LateUpdateObject(Time.deltaTime);
            }
            for (int i = 0; i < m_Windows.Count; i++)
            {
                if (m_Windows[i].isLateUpdateAllowed())
                {
                    m_Windows[i].LateUpdateObject(Time.deltaTime);
                }
            }

            // Button animations advance after all windows.
            CalcBtnAnimations(Time.deltaTime);
            // Called every frame through the shared instance.
            IxvotraFB.GetSharedFB().Handle();
            // The team service runs only once a landlord exists.
            if (m_MyGameManager != null && m_MyGameManager.m_LandLord != null)
            {
                AssembleTeamService.Instance.Handle();
            }
        }

        /// <summary>
        /// Counts the block down by the given time: with a 2.5 block and 0.5 steps the fifth step
        /// reaches 0 and unblocks.
        /// </summary>
        private void CalcAllUIBlock(float time)
        {
            if (m_AllUIBlocked)
            {
                m_AllUIBlockTime -= time;
                // The unblock is not temporary, so m_BlockAllUI is cleared too.
                if (m_AllUIBlockTime <= 0f)
                {
                    BlockAllUI(false);
                }
            }
        }

        /// <summary>
        /// Advances every animation and removes the finished ones.
        /// </summary>
        private void CalcBtnAnimations(float time)
        {
            if (m_BtnAnimations == null)
            {
                return;
            }
            // Going backward lets RemoveAt run inside the loop without skipping entries.
            for (int i = (m_BtnAnimations.Count - 1); i >= 0; i--)
            {
                if (m_BtnAnimations[i].UpdateObject(time))
                {
                    m_BtnAnimations.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Escape is handled only when no tutorial step runs and the splash loader is not showing:
        /// Explore and Planet open Settings, other windows use their own escape action.
        /// </summary>
        private void CalcEscape()
        {
            // A tutorial that was never created counts as no tutorial.
            if (_Tut == null || _Tut.TType == GUITut.Tut.None)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Escape is ignored while the splash loader is up.
                    if (!IsSplashLoaderShown())
                    {
                        GUICanvasWindow currWin = GetCurrWindow();
                        if (currWin != null && currWin.Visible)
                        {
                            // Only a visible top window reacts.
                            switch (currWin.m_WType)
                            {
                                case GUICanvasWindow.WindowType.Explore:
                                case GUICanvasWindow.WindowType.Planet:
                                    currWin.HideAndOpen(GUICanvasWindow.WindowType.Settings, true);
                                    break;
                                default:
                                    // Each window decides what Escape means for it.
                                    currWin.OnBtnEscape();
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Main Return and the keypad "enter" key both pass Enter to a visible top window.
        /// </summary>
        private void CalcEnter()
        {
            // "enter" is Unity's name for the keypad Enter key.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown("enter"))
            {
                GUICanvasWindow gw = GetCurrWindow();
                if (gw != null && gw.Visible)
                {
                    gw.HandleEnter();
                }
            }
        }

        #endregion Update, DIALOGS, TUTORIAL, LateUpdate

        #region Debug

        /// <summary>
        /// Clearing the instance on quit keeps later callers from using a dying manager.
        /// </summary>
        private void OnApplicationQuit()
        {
            m_Instance = null;
        }

        #endregion Debug

        #region Destroy

        /// <summary>
        /// Notifies every registered object; the list is kept for the next game.
        /// </summary>
        private void HandleDestroyable()
        {
            for (int i = 0; i < m_Destroyable.Count; i++)
            {
                m_Destroyable[i].GameDestroyed();
            }
        }

        /// <summary>
        /// Resets the UI when the game manager is destroyed. The queue of pending event windows and
        /// the static manager reference are left as they are.
        /// </summary>
        private void GameManagerDestroy()
        {
            if (m_Instance != null)
            {
                Debug.Log("GUIMan: GameManagerDestroy");

                // Stops all coroutines, including resolution polling and a pending WaitForQuests,
                // so AfterPlayerInit cannot run for a destroyed game.
                StopAllCoroutines();
                // Shields go back to hidden for the next scene.
                HideShield(true);
                m_EventBlockers.Clear();
                m_NextWindowToOpen = null;
                // Destroyables are notified before any window closes.
                HandleDestroyable();
                // Windows close without animation.
                CloseAllWindows();
                m_WinTalk.Hide();
                m_Tut.Stop();
                SwitchWait(false);
                TutorialSkip(false);
                HideCommCanGroups(false);
                BlockAllUI(false);
                m_WinWorld.Switch(false);
                // Both world canvases end hidden until Init switches them on again.
                m_WinWorldBld.Switch(false);
            }
        }


        /// <summary>
        /// Only the game-manager-destroy listener is removed here.
        /// </summary>
        private void OnDestroy()
        {
            // Without this, a later destroy event would reach this destroyed object.
            GUIEventManager.RemoveGameManagerDestroyListener(GameManagerDestroy);
        }

        #endregion Destroy

        /// <summary>
        /// Forwards focus changes to GUIEventManager listeners.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            GUIEventManager.OnApplicationFocus(focus);
        }
    }
}
