/*
 * Runs the pre-battle screen. It places our hero model and party members on mob positions in the
 * 3D scene and projects those positions into UI slot coordinates. It keeps the Play/Cancel button,
 * the labels and the UI locks in step with asset versions, arena penalty, queue state and party
 * membership. Opening starts a camera flight, and page content, slot placement and tutorial
 * guidance wait until CameraLanded runs; bookmark keys map one-to-one onto BattleType. Most
 * refreshes go through CheckGoToArena, which sets BtnState and LState, and CheckMembers, which
 * fills slots and queues model loads. Party events from GUIEventManager and callbacks from
 * AssembleTeamService feed these same paths, while the selected arena and custom-match mode live
 * in static members shared with other windows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSONExt;
using DorsaLor;
using DorsaLor.Network.Chat;
using DorsaLor.Info;
using DorsaLor.Network;

namespace FENNOVO
{
    /// <summary>
    /// Pre-battle window. It shows our hero and party slots in the 3D scene, drives the Play/Cancel
    /// button from queue, penalty and asset state, and handles planet attack and revenge, skin
    /// buying and custom-match setup. It also receives team assembly callbacks.
    /// </summary>
    public class GUICanvasPreArena : GUICanvasFloat, IAssembleTeamClient
    {
        /// <summary>
        /// States of the main action button. Assign through BtnState so locks and the button
        /// refresh together.
        /// </summary>
        public enum ArenaState : int
        {
            /// <summary>
            /// Starting value of m_BtnState. SetArenaButton has no case for it, so the action
            /// button keeps no click handler and no new text until CheckGoToArena picks a real
            /// state.
            /// </summary>
            None,
            /// <summary>
            /// Chosen by CheckGoToArena when PrefabManager says the arena asset versions are not
            /// current. The button then runs LoadArenaAssets, and the label is hidden.
            /// </summary>
            LoadAssets,
            /// <summary>
            /// Chosen when the request manager still accepts a queue entry and no penalty runs.
            /// Clicking calls RequestArena, which checks assets and party rules again before
            /// joining.
            /// </summary>
            GoToArena,
            /// <summary>
            /// Chosen when the request manager no longer accepts a queue entry, which
            /// CheckGoToArena reads as being queued. While in this state LockAllUI locks bookmarks,
            /// shortcuts, slots, hero toggles and exit buttons unless a caller forces release.
            /// </summary>
            CancelArena,
            /// <summary>
            /// Chosen while the arena portal reports a positive penalty. UpdatePenalty rewrites the
            /// button text with the time left on every frame and recomputes the state when it
            /// reaches 0.
            /// </summary>
            Penalty,
            /// <summary>
            /// Chosen when the portal returns no available arenas or a null list. The action button
            /// is locked and shows the no-arenas text.
            /// </summary>
            NoArenas,
            Count
        }

        /// <summary>
        /// The order of these values is fixed. Bookmark keys are cast to it, and
        /// PAGE_ARENAS/PAGE_PLANET and the tutorial's bookmark lookup rely on Arenas being 0 and
        /// Planet being 2.
        /// </summary>
        public enum BattleType : int
        {
            /// <summary>
            /// Bookmark key 0. This is the only page where the custom match button and the
            /// assemble-team panel can show, and the only one where GetCoinsCount returns the
            /// first-win bonus for hero toggles.
            /// </summary>
            Arenas,
            /// <summary>
            /// Queues for a fixed scene through GetArenaForPage. CanGoToArena refuses it inside a
            /// custom match party and for a party larger than c_MaxPartyNumBattleRoyal.
            /// </summary>
            BattleRoyal,
            /// <summary>
            /// Shows the attack group, test attack and energy block instead of the arena action
            /// group. GetRoomType maps it to PlanetInvasion, and the Envade tutorial guides the
            /// player to this bookmark.
            /// </summary>
            Planet,
            /// <summary>
            /// Used here to fetch the test attack button's label. GetRoomType has no case for it,
            /// so it maps to Room.RoomType.None.
            /// </summary>
            TestAttack,
        }

        /// <summary>
        /// Text shown in the upper label. BattleSearch also starts the wait timer display.
        /// </summary>
        public enum LabelState : int
        {
            /// <summary>
            /// No label. The LState setter hides the label background for this value.
            /// </summary>
            None,
            /// <summary>
            /// Shows its localized text without the timer or the expected-wait line.
            /// </summary>
            WaitParty,
            BattleSearch,
        }

        /// <summary>
        /// Relative size passed with the screen position when the arena countdown is created.
        /// </summary>
        private static float m_CountdownSize = 0.2f;
        /// <summary>
        /// Its LastKey is cast to BattleType in PageChange to pick the page. Its rect also caps how
        /// high a slot may sit in CalcPosRelativeToCam, and its bookmarks are locked while queued.
        /// </summary>
        public PreBattleBookMan m_BookMan;
        [Header("Arena gr")]
        public GameObject m_GrArenaAction;
        /// <summary>
        /// One button for several jobs: Play, Cancel, load assets, penalty timer or no arenas.
        /// SetArenaButton swaps its single click handler and its text to match BtnState.
        /// </summary>
        public IcoTextButton_New m_BtnAction;
        [Header("Attack gr")]
        public GameObject m_GrAttackAction;
        /// <summary>
        /// Its click handler is replaced rather than added to by SwapRevengeAndAttack, so it runs
        /// either AttackPlanet or AvengePlanet.
        /// </summary>
        public IcoTextButton_New m_BtnAttack;
        public IcoTextButton_New m_BtnTestAttack;
        /// <summary>
        /// Takes the attack button's place when energy is 0. It is priced from the seconds left
        /// until energy recharges.
        /// </summary>
        public CashButton m_BtnBuyEnergy;
        /// <summary>
        /// Background of the text that explains why attack is unavailable: main house level too
        /// low, or no energy.
        /// </summary>
        public GameObject m_BgLabelAttack;
        public Text m_LbAttack;
        [Header("Buy skin")]
        public Image m_BgBuySkin;
        public Text m_LbBuySkin;
        public GameObject m_GrBuySkinAction;
        /// <summary>
        /// Carries the discounted skin price computed in SwitchActionButtonGroupsForBuySkin, and
        /// opens the skin purchase through BuySkin.
        /// </summary>
        public CashButton m_BtnBuySkin;
        [Header("Discount")]
        public GameObject m_GrDiscount;
        public RectTransform m_RtrsDiscount;
        public Text m_DiscountAmount;
        public Text m_HdrDiscount;
        /// <summary>
        /// CalcPosRelativeToCam sets each group's anchored x to our slot's offset from the window
        /// centre. CreateArenaCountDown reads element 0 for the countdown x, so the array needs at
        /// least one entry once a match is found.
        /// </summary>
        public RectTransform[] m_RtrsActionGrpsToAdjustToPlatform;
        /// <summary>
        /// Every hero toggle built by SetupHeroesSubscription joins this group, so only one hero
        /// toggle is on at a time. All toggles are switched off when the window closes or hides.
        /// </summary>
        public ToggleGroup m_TglGroup;
        /// <summary>
        /// Scroll of hero toggles in the order of m_HeroesToShow. It is locked with the rest of the
        /// UI while queued and force-hidden on close.
        /// </summary>
        public HeroScroll m_Heroes;
        /// <summary>
        /// Opens the learn-hero window for the hero type on display, which can differ from the
        /// current character while previewing.
        /// </summary>
        public IcoTextButton_New m_BtnShowHero;
        /// <summary>
        /// Shown in place of the action groups when the hero on display is not owned.
        /// </summary>
        public GameObject m_GrShowHero;
        public Text m_LbShowHero;
        /// <summary>
        /// Team numbers for our side and the other side in a custom match. They default to 1 and 2
        /// and are swapped by UpdateSides when we sit in team 2.
        /// </summary>
        private int m_PlayerPartyNumber = 1;
        private int m_EnemyPartyNumber = 2;
        /// <summary>
        /// Starts at float.MinValue, so the first invite can be sent at once. Elapsed time is about
        /// 3.4e38, well over the 10 s gap.
        /// </summary>
        private float m_LastGlobalChatMessageTimestamp = float.MinValue;
        /// <summary>
        /// Same float.MinValue start as the global timestamp. It is kept separately, so each chat
        /// room has its own 10 s gap.
        /// </summary>
        private float m_LastGuildChatMessageTimestamp = float.MinValue;
        /// <summary>
        /// The same slots as m_CharData, seen through IPreArenaCharacterSlot. The group invite
        /// panel receives this list.
        /// </summary>
        private readonly List<IPreArenaCharacterSlot> m_CharDataSlots = new List<IPreArenaCharacterSlot>();
        /// <summary>
        /// Filled from party join events, keeping the first name seen for each id.
        /// AssignFullInfoToSlot looks names up here when a member update arrives without one.
        /// </summary>
        private Dictionary<string, string> m_PlayerIdToNameForParty = new Dictionary<string, string>();
        /// <summary>
        /// Starts true: page content is not built until CameraLanded clears it at the end of the
        /// opening camera flight.
        /// </summary>
        private bool m_WaitForCamCallback = true;
        /// <summary>
        /// Parent of every slot. It is hidden for spectators and shown again when the custom match
        /// mode ends.
        /// </summary>
        public GameObject m_GrCharData;
        /// <summary>
        /// Slot 0 is our own. The other slots hold party members or match opponents, and slot i
        /// sits on mob position i + 1.
        /// </summary>
        public List<PreArenaCharData> m_CharData;
        /// <summary>
        /// Closes to the planet window through OnBtnExit, and is locked while queued.
        /// </summary>
        public CommonButton m_BtnEscape;
        /// <summary>
        /// Set by SwitchToTest to the last zoom request.
        /// </summary>
        public bool m_Zoomed = true;
        /// <summary>
        /// Bookmark key of the arena page, equal to BattleType.Arenas.
        /// </summary>
        private const int PAGE_ARENAS = 0;
        /// <summary>
        /// Bookmark key of the planet page. SwitchRevengeLogic drops revenge on any other key.
        /// </summary>
        private const int PAGE_PLANET = 2;
        /// <summary>
        /// Team numbers used when no party membership says otherwise. OnExitCustomMatchMode
        /// restores m_PlayerPartyNumber and m_EnemyPartyNumber to them.
        /// </summary>
        public const int DEFAULT_PLAYER_TEAM = 1;
        public const int DEFAULT_ENEMY_TEAM = 2;
        /// <summary>
        /// Minimum seconds between two invites to the same chat room.
        /// </summary>
        public const float TIMEOUT_BETWEEN_CHAT_MESSAGES_SEC = 10f;
        /// <summary>
        /// Largest party that may queue for battle royale. It also fills the rejection message.
        /// </summary>
        private const int c_MaxPartyNumBattleRoyal = 2;
        /// <summary>
        /// Last seen shortcut key. -1 means no spells or skins panel is open.
        /// </summary>
        private int m_CurrShortcut = -1;
        /// <summary>
        /// Current page, set from the bookmark key in PageChange. It decides which groups show,
        /// which room type the party checks use, and which scene is queued.
        /// </summary>
        private BattleType m_BType;
        /// <summary>
        /// Set only when the arena assets are current. RequestArena refuses to queue without it.
        /// </summary>
        private bool m_LastAssets = false;

        /// <summary>
        /// Button texts for each state. Localize fills them before the window is used, and
        /// c_LoadAssets stays null.
        /// </summary>
        private string c_Play;
        private string c_Cancel;
        private string c_LoadAssets;
        private string c_NoArenas;
        /// <summary>
        /// These static texts are public so other classes can show the same messages. In this class
        /// they are filled only when Localize runs.
        /// </summary>
        public static string c_MaxInvitesSent;
        public static string c_Offline;
        public static string c_WaitForPlayer;
        public static string c_Kick;
        public static string c_Leave;
        public static string c_NoParty;
        public static string c_Loot;
        private string c_LearnTalent;
        /// <summary>
        /// Shown in the attack label when energy is 0.
        /// </summary>
        private static string c_LowEnergy;
        /// <summary>
        /// Format string that takes the main house level needed to attack.
        /// </summary>
        private static string c_MainHouseLevel;
        public static string c_NoRoyalInCustomMatch;
        public static string c_WrongPartyQueue;
        public static string c_NoRoyalForBigParty;
        /// <summary>
        /// Prefix for the expected queue wait line under the main label.
        /// </summary>
        private static string c_QueueWaitTime;
        /// <summary>
        /// Background of the upper label. Several methods toggle it during one refresh, and the
        /// last call wins.
        /// </summary>
        public GameObject m_BgLabel;
        public Text m_Label;
        public Text m_LabelTime;
        /// <summary>
        /// Holds the expected queue wait. It is shown only while searching on a PvP page with a
        /// positive estimate.
        /// </summary>
        public GameObject m_GrLabelDown;
        public Text m_LabelDown;
        /// <summary>
        /// Shown only on the planet page by UpdateEnergyBlock, and updated each frame when it
        /// allows updates.
        /// </summary>
        public PreAttackEnergyBlock m_PreAttackEnergyBlock;
        /// <summary>
        /// The book's right edge divided by the window width sets the arena panel size for the 3D
        /// camera.
        /// </summary>
        public RectTransform m_RTrsNewBook;
        /// <summary>
        /// Spells panel, opened by shortcut key 0 and parented to this window.
        /// </summary>
        public PnlLearntSpells m_PnlLearntSpells;
        /// <summary>
        /// Skins panel, opened by shortcut key 1. Choosing a skin calls PutOnSelectedSkin, and its
        /// skins area narrows the arena panel when zoomed.
        /// </summary>
        public PnlSkins m_PnlSkins;
        /// <summary>
        /// LastKey is -1 on the main view, 0 on the spells panel and 1 on the skins panel.
        /// Shortcuts are locked while queued.
        /// </summary>
        public ShortcutMan m_HeroShortcuts;
        public IcoTextToggle_New m_TglSpells;
        public IcoTextToggle_New m_TglSkins;
        /// <summary>
        /// Hidden in custom match mode and locked while queued.
        /// </summary>
        public ArenaDailyTasksButton m_DailyTasksButton;
        /// <summary>
        /// Opens arena selection after the tutorial check. It is hidden, not just locked, while
        /// queued.
        /// </summary>
        public IcoTextButton m_ArenaSelectButton;
        [Header("Custom match")]
        public TextButton m_BtnCustomMatch;
        public GameObject m_CustomMatchBlocked;
        /// <summary>
        /// Localize fills this with the minimum main house level that custom matches need.
        /// </summary>
        public UnityEngine.UI.Text m_CustomMatchBlockedText;
        /// <summary>
        /// Team panel for custom matches. It is visible only on the arena page in custom match
        /// mode, and its accepted-member count gates Play.
        /// </summary>
        public AssembleTeamInfo m_AssembleTeam;
        /// <summary>
        /// Opens the assemble-team window for the selected arena. It is locked while the request
        /// manager reports a queue.
        /// </summary>
        public ComplexButton m_AssembleTeamButton;
        [Header("Hacks")]
        public GameObject m_GrBlockRaycast;
        /// <summary>
        /// Hero shown in our slot. It can differ from the current character while previewing, and
        /// Count means none chosen.
        /// </summary>
        private HeroType m_FakeHeroType = HeroType.Count;
        /// <summary>
        /// Backing field for BtnState. Some checks read it directly, which skips the refresh that
        /// the property setter performs.
        /// </summary>
        private GUICanvasPreArena.ArenaState m_BtnState;
        private GUICanvasPreArena.LabelState m_LState;
        /// <summary>
        /// Talent ids last reported. CheckDataChange compares freshly read ids against them and
        /// copies the new set over when they differ.
        /// </summary>
        private List<int> m_CurrTalIds;
        /// <summary>
        /// Baseline hero type, name, player id and penalty from GetDataChange in Awake.
        /// CheckDataChange keeps them current.
        /// </summary>
        private HeroType m_CurrHeroType;
        private string m_PlayerName;
        private string m_CurrPlayerId;
        private long m_CurrPenalty;
        /// <summary>
        /// Our own slot. Slot i stands on scene mob position i + 1.
        /// </summary>
        private int m_MyCharIndex = 0;
        /// <summary>
        /// Last whole second written to the wait timer label.
        /// </summary>
        private long m_PrevBattleWaitTimer;
        /// <summary>
        /// Seconds spent searching, summed from frame times by UpdateBattleSearch and reset on
        /// every LState assignment.
        /// </summary>
        private float m_BattleWaitTimer;
        /// <summary>
        /// Last penalty value read by UpdatePenalty. Being static, it is shared by every instance.
        /// </summary>
        private static long m_PenaltyTimeLeft;
        /// <summary>
        /// A hero and skin whose assets must be prepared before a slot model can be created.
        /// </summary>
        private struct HeroesToLoad
        {
            public HeroType m_Hero;
            public string m_Skin;
            /// <summary>
            /// Captures the hero and skin when a reload is needed. The load callback in
            /// LoadHeroAsset later builds models from the slot data instead.
            /// </summary>
            public HeroesToLoad(HeroType ht, string skin)
            {
                m_Hero = ht;
                m_Skin = skin;            
            }
        }
        /// <summary>
        /// Cleared in CheckMembers and ArenaIsReady before it is refilled. LoadHeroAsset prepares
        /// assets for each entry before queuing one shared callback.
        /// </summary>
        private List<HeroesToLoad> m_HeroesToLoad;
        /// <summary>
        /// Energy seen in the previous frame. UpdateEnergy compares it with m_CurrEnergy and
        /// reprices only on a difference, for example 1 going to 0.
        /// </summary>
        private int m_PrevEnergy;
        private int m_CurrEnergy;
        /// <summary>
        /// Price object reused for every energy quote. Its value is overwritten before each
        /// SetInfo.
        /// </summary>
        private Price m_EnergyPrice;
        /// <summary>
        /// Static, so the choice survives closing the window. It is read and written only through
        /// SelectedArena, which replaces an empty value with the default arena.
        /// </summary>
        private static string m_SelectedArena;
        /// <summary>
        /// Heroes in the order their toggles appear. Toggle index i always refers to entry i here.
        /// </summary>
        private List<HeroType> m_HeroesToShow;
        /// <summary>
        /// Static mode flag. EnterCustomMatchMode and ExitCustomMatchMode flip it and refresh the
        /// UI, while EnterCustomMatchModeIfMemberFromAnotherParty sets it directly.
        /// </summary>
        private static bool m_CustomMatchMode = false;
        /// <summary>
        /// True when the main house level is below the custom-match minimum. Outside the mode this
        /// hides the custom match button.
        /// </summary>
        private bool m_CustomMatchButtonDisabled = false;
        /// <summary>
        /// Set after an invite is posted to a chat room. Party joins and leaves post it again, and
        /// entering or leaving the mode clears both flags.
        /// </summary>
        private bool m_ShouldResendInviteToGlobalChat;
        private bool m_ShouldResendInviteToGuildChat;
        /// <summary>
        /// Window type captured in OnEnable, before BookManStart overwrites m_WType.
        /// </summary>
        private GUICanvasWindow.WindowType m_TempWType;
        private string m_CurrentSkin;
        private string m_SelectedSkin;
        /// <summary>
        /// Price object reused for the skin on display. It holds the price after any discount.
        /// </summary>
        private Price m_SkinPrice;
        /// <summary>
        /// While true, UpdateCamera re-projects the slots on every frame that the 3D world
        /// animates. It clears itself once the animation stops.
        /// </summary>
        private bool m_CameraLanded;
        /// <summary>
        /// Target player and history id for revenge. Both are null while the attack button is in
        /// plain attack mode.
        /// </summary>
        private string m_AvengeToPlayer;
        private string m_RevengeHistoryId;

        /// <summary>
        /// Party size reported by OnPartyChangeSize. A custom match needs exactly 6 before Play is
        /// allowed.
        /// </summary>
        private int m_PlayersInGroup;
        /// <summary>
        /// Set by OnPreareToForceQueue and cleared when a queue is cancelled. While it is true,
        /// ApplyForceQueueTimer writes the countdown into the label.
        /// </summary>
        private bool m_QueueWillBeForced;
        /// <summary>
        /// Seconds left before the custom match queue is forced. Below 0 the label is hidden.
        /// </summary>
        private int m_ForceQueueTimeout;

        /// <summary>
        /// Getter. An empty stored name falls back to the default arena. A party member who does
        /// not pick the arena gets the stored name back unchecked, because the arena comes from the
        /// party. That picker is the creator in a custom match and the in-charge player otherwise.
        /// Anyone who does pick gets the default back whenever the stored arena is not selectable.
        /// </summary>
        public static string SelectedArena
        {
            get
            {
                // An empty store is filled on read, so callers never get an empty name back.
                if (string.IsNullOrEmpty(m_SelectedArena))
                {
                    m_SelectedArena = ArenasInfo.GetDefaultInfo().m_Name;
                }
                if (GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().HasParty())
                {
                    if (m_CustomMatchMode)
                    {
                        if (!IsBoss())
                        {
                            return m_SelectedArena;
                        }
                    }
                    else
                    {
                        if (!IsImInCharge())
                        {
                            return m_SelectedArena;
                        }
                    }
                }
                // Validation writes the default back into the store, so later reads agree with
                // what this call returns.
                if (!ArenasInfo.CanSelectArena(m_SelectedArena))
                {
                    m_SelectedArena = ArenasInfo.GetDefaultInfo().m_Name;
                }
                return m_SelectedArena;
            }
            set
            {
                // An empty value is ignored and the previous name kept. The name is stored before
                // the party check, so a non-picker's value is kept but never validated.
                m_SelectedArena = string.IsNullOrEmpty(value) ? m_SelectedArena : value;
                if (GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().HasParty())
                {
                    if (m_CustomMatchMode)
                    {
                        if (!IsBoss())
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!IsImInCharge())
                        {
                            return;
                        }
                    }
                }
                // Validation runs only for whoever picks the arena, matching the getter's rules.
                if (!ArenasInfo.CanSelectArena(m_SelectedArena))
                {
                    m_SelectedArena = ArenasInfo.GetDefaultInfo().m_Name;
                }

            }
        }

        /// <summary>
        /// Scratch vector reused by CalcPosRelativeToCam for each slot projection and each action
        /// group position.
        /// </summary>
        private Vector3 m_VTemp = Vector3.zero;
        /// <summary>
        /// Skin of the model in our slot. SetMyCharModel sets it, the load callback reads it, and a
        /// value we do not own brings up the buy group.
        /// </summary>
        private string m_PutOnSkin;
        public string m_AttackPlayer;
        /// <summary>
        /// Battle royale always queues for one fixed scene. Every other page uses the selected
        /// arena.
        /// </summary>
        private static string GetArenaForPage(BattleType bType)
        {
            // Planet and TestAttack fall through to the selected arena after the switch.
            switch (bType)
            {
                case BattleType.Arenas:
                    return SelectedArena;
                case BattleType.BattleRoyal:
                    return "Planet_BattleRoyale";
            }
            return SelectedArena;
        }

        /// <summary>
        /// Setting the state also re-applies UI locks and rebuilds the action button.
        /// </summary>
        private ArenaState BtnState
        {
            get
            {
                return m_BtnState;
            }
            set
            {
                m_BtnState = value;
                // Locks are applied first, so SetArenaButton can then adjust the action and custom
                // match buttons for the new state.
                LockButtonsWhenInQueue();
                SetArenaButton();
            }
        }

        private LabelState LState
        {
            get
            {
                return m_LState;
            }
            set
            {
                m_LState = value;
                // Background visibility is set here, before the custom match overrides below.
                m_BgLabel.SetActive(LState != LabelState.None);

                if (LState == LabelState.BattleSearch)
                {
                    m_Label.text = StringBuffer.GetConcatString(LocalizationManager.GetArenaLabelLocalization(LState), "...");
                    m_LabelTime.gameObject.SetActive(true);
                    // The timer label starts at zero seconds. UpdateBattleSearch advances it once
                    // a whole second has passed.
                    m_LabelTime.text = LocalizationManager.GetTimeLocalization(0L);
                    // ShowDownLabel also checks the page, so the expected wait shows only on PvP
                    // pages.
                    ShowDownLabel(true);
                }
                else
                {
                    m_Label.text = LocalizationManager.GetArenaLabelLocalization(LState);
                    m_LabelTime.gameObject.SetActive(false);
                    ShowDownLabel(false);
                }

                // This runs after the label text is set, so in a custom match the party-count and
                // forced-queue texts replace the search text.
                if (m_CustomMatchMode)
                {
                    BlockPlayButtonIfPartyIsnFull();
                    ApplyForceQueueTimer();
                }

                // Every assignment restarts the displayed wait time at zero, including
                // re-assigning BattleSearch while already searching.
                m_PrevBattleWaitTimer = 0;
                m_BattleWaitTimer = 0;
            }
        }

        /// <summary>
        /// Read-only static view of the mode for other windows.
        /// </summary>
        public static bool CustomMatchMode
        {
            get
            {
                return m_CustomMatchMode;
            }
        }

        /// <summary>
        /// Slot positions depend on the window scale, so they are recomputed only while the window
        /// is shown.
        /// </summary>
        public override void ScaleChange()
        {
            base.ScaleChange();
            if (gameObject.activeSelf)
            {
                CalcPosRelativeToCam();
            }
        }

        /// <summary>
        /// Awake wires every callback once and takes the baseline snapshot that CheckDataChange
        /// later compares against.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // These buttons are initialised before their handlers are attached further down.
            m_BtnBuyEnergy.Init();
            m_BtnCustomMatch.Init();
            m_DailyTasksButton.Init();

            SubscribeToGUIEvents();

            // Choosing a skin in the panel previews it on our model and may bring up the buy
            // group.
            m_PnlSkins.m_OnPutOnSelectedSkinClbck += PutOnSelectedSkin;

            // If the manager finishes initialising later, BookManStart runs then. OnEnable calls
            // it directly when the manager is already initialised.
            m_BookMan.m_OnManagerInit += BookManStart;
            m_BookMan.m_OnBookmarkOpenClbck += PageChange;
            // Both the shortcut manager's init and its switches end up in
            // SwitchCurrPageForShortcut.
            m_HeroShortcuts.m_OnInitClbck += HeroShortcutStart;
            m_HeroShortcuts.m_OnShortcutSwitch += HeroShortcutSwitch;

            // Back only closes shortcut panels. It starts hidden because the main view has no
            // panel open.
            m_BtnBack.onClick.AddListener(Back);
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_BtnBack.Hide(true);

            // The hero scroll builds its toggles after init, and each one is wired through
            // SetupHeroesSubscription.
            m_Heroes.m_OnInitClbck += HeroesStart;
            m_Heroes.m_OnSubscribeClbck += SetupHeroesSubscription;

            m_BtnShowHero.m_OnBtnClickClbck += ShowHero;
            // Slots are initialised and hooked up before any page content is built.
            PrepareCharData();

            // Starts at 0 crystals. UpdateEnergyPrice sets the real value when energy is empty.
            m_EnergyPrice = new Price(PriceType.Crystals, 0);
            // Plain attack is the first handler. SwapRevengeAndAttack later replaces it outright.
            m_BtnAttack.m_OnBtnClickClbck += AttackPlanet;
            m_BtnTestAttack.m_OnBtnClickClbck += TestAttack;
            m_BtnBuyEnergy.m_OnBtnClickClbck += BuyEnergy;

            // Must exist before GetDataChange, which fills talents only into a non-null list.
            m_CurrTalIds = new List<int>();
            m_HeroesToLoad = new List<HeroesToLoad>();
            m_HeroesToShow = new List<HeroType>();
            m_SkinPrice = new Price(PriceType.Crystals, 0);

            m_BtnBuySkin.m_OnBtnClickClbck += BuySkin;

            // Baseline of hero, name, id, talents and penalty. Later changes cause a party info
            // update.
            GetDataChange(ref m_CurrTalIds, out m_CurrHeroType, out m_PlayerName, out m_CurrPlayerId, out m_CurrPenalty);
            // Custom match click handling, text and colour are set after the baseline snapshot.
            InitCustomMatchElements();

            m_AssembleTeamButton.m_OnBtnClickClbck += OnAssembleTeam;

            m_ArenaSelectButton.m_OnBtnClickClbck += OnArenaSelectClbck;

            // Paired with the Unsubscribe in OnDestroy.
            AssembleTeamService.Instance.Subscribe(this);
        }

        private void SubscribeToGUIEvents()
        {
            GUIEventManager.m_OnSwitchCharacterClbck += CharSwitch;
            // Queue entry, cancel and confirm failure change our hero's battle animation and
            // recompute the button state.
            GUIEventManager.m_OnArenaRequestClbck += ArenaRequested;
            GUIEventManager.m_OnArenaCancelClbck += ArenaCanceled;
            GUIEventManager.m_OnArenaConfirmFailed += ArenaConfirmFail;
            // A ready arena fills the other slots, starts the teleport and creates the countdown.
            // A creation failure stops our dance.
            GUIEventManager.m_OnArenaSceneIsReadyClbck += ArenaIsReady;
            GUIEventManager.m_OnArenaSceneCreateFailClbck += ArenaCreateFail;
            // Party join, leave, offline, update, reject and team switch events all end in
            // CheckMembers, and most also run CheckGoToArena.
            GUIEventManager.AddPartyJoinListener(PartyJoin);
            GUIEventManager.AddPartyLeaveListener(PartyLeave);
            GUIEventManager.AddPartyOfflineListener(PartyOffline);
            GUIEventManager.AddUpdateCharPartyInfoListener(PartyUpdate);
            GUIEventManager.AddPartyRejectListener(PartyReject);
            GUIEventManager.AddPartyNumberSwitchListener(PartyChangeTeams);
            // Skin purchase and skin change replies close the wait overlay and rebuild our model
            // or groups.
            GUIEventManager.m_OnSkinBuyClbck += BuySkinResponse;
            GUIEventManager.m_OnSkinChangeClbck += ChangeSkinResponse;
            GUIEventManager.m_OnTalentActivateClbck += TalentActivate;
            // The custom match creation result arrives here after OnCustomMatchClick. Failure
            // leaves the mode and shows the error.
            GUIEventManager.m_OnCustomMatchStarted += EnterCustomMatchMode;
            GUIEventManager.m_OnCustomMatchFailedToStart += OnCustomMatchError;
            GUIEventManager.m_OnBecomeASpectator += OnBecameASpectrator;
        }

        private void PrepareCharData()
        {
            for (int i = 0; i < m_CharData.Count; i++)
            {
                // Each slot starts with everything switched off and learns its index, which fixes
                // its mob position.
                m_CharData[i].SwitchAllOff();
                m_CharData[i].Init(this, i);
                // Remove and invite clicks from every slot route back to this window.
                m_CharData[i].m_OnRemoveClickClbck += RemovePlayer;
                m_CharData[i].m_OnInviteClickClbck += ShowOurInvitePopup;
                m_CharDataSlots.Add(m_CharData[i]);
            }
        }

        public override void Localize()
        {
            c_Play = LocalizationManager.GetLocalization("win_play");
            c_Cancel = LocalizationManager.GetLocalization("win_cancel");
            c_MaxInvitesSent = LocalizationManager.GetLocalization("scm_pa_mis");
            // No text for the load-assets state, so that button shows no label.
            c_LoadAssets = null;
            c_NoArenas = LocalizationManager.GetLocalization("win_pa_na");
            c_Offline = LocalizationManager.GetLocalization("win_pa_o");
            c_WaitForPlayer = LocalizationManager.GetLocalization("w_pa_wfp");
            c_Kick = LocalizationManager.GetLocalization("win_pa_k");
            c_Leave = LocalizationManager.GetLocalization("win_pa_l");
            c_NoParty = LocalizationManager.GetLocalization("win_pa_np");
            c_Loot = LocalizationManager.GetLocalization("win_pa_lt");
            c_LearnTalent = LocalizationManager.GetLocalization("w_pa_ltal");

            // The test attack label comes from the battle type localization.
            m_BtnTestAttack.GiveData(LocalizationManager.GetBattleTypeLocalization(BattleType.TestAttack));
            m_BtnShowHero.GiveData(LocalizationManager.GetLocalization("win_ulock"));

            m_TglSpells.GiveData(LocalizationManager.GetLocalization("win_pa_sp"));
            m_TglSkins.GiveData(LocalizationManager.GetLocalization("win_pa_sk"));

            c_LowEnergy = LocalizationManager.GetLocalization("win_a_es");
            c_MainHouseLevel = LocalizationManager.GetLocalization("win_pa_cmb");
            m_HdrDiscount.text = LocalizationManager.GetLocalization("win_hr_dsc");

            m_BtnCustomMatch.SetText(LocalizationManager.GetLocalization("win_pa_cm"));
            // The blocked message takes the minimum main house level for custom matches.
            m_CustomMatchBlockedText.text = string.Format(LocalizationManager.GetLocalization("win_pa_cmb"), CommonParameters.GetCustomMatchInfo().GetMinMainHouse());
            m_PreAttackEnergyBlock.Localize();
            m_DailyTasksButton.Localize();

            m_ArenaSelectButton.SetText(LocalizationManager.GetLocalization("win_pa_a"));
            c_NoRoyalInCustomMatch = LocalizationManager.GetLocalization("win_pa_nrcm");
            // The party limit is put into the message, e.g. a limit of 2.
            c_NoRoyalForBigParty = string.Format(LocalizationManager.GetLocalization("win_pa_nrbp"), c_MaxPartyNumBattleRoyal.ToString());
            c_WrongPartyQueue = LocalizationManager.GetLocalization("win_pa_wpq");
            c_QueueWaitTime = LocalizationManager.GetLocalization("w_pa_qwt");
        }

        void OnArenaSelectClbck(ComplexButton arg0)
        {
            // ButtonClick gates the action. The callback receives whether the click is allowed,
            // and nothing happens when it is not.
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // An incomplete arena tutorial shows a message and stops here.
                    if (MustCompleteTutorialFirst())
                    {
                        return;
                    }
                    ((GUICanvasSelectArena)GUIManager.m_Instance.m_WinSelectArena).SelectArena(m_CustomMatchMode, IsCanSelectArena());
                }
            });
        }

        private void OnBecameASpectrator()
        {
            // Becoming a spectator hides our slot group at once.
            Hack_OnPlayerSpectrator(true);
        }

        /// <summary>
        /// A spectator has no slot of their own, so the character data group is hidden for them.
        /// </summary>
        private void Hack_OnPlayerSpectrator(bool spectator)
        {
            m_GrCharData.SetActive(spectator == false);
            for (int i = 0; i < m_CharData.Count; i++)
            {
                m_CharData[i].Hack_UpdateVisibilityForSpectrator(spectator);
            }
        }

        private void BlockPlayButtonIfPartyIsnFull()
        {
            // In a custom match with fewer or more than 6 players and no shortcut panel open, an
            // active queue is left and the label shows the count, e.g. 4 of 6.
            if (ShouldShowNotEnoughPlayersMessage())
            {
                // Leaves the queue without the click gate, since the button argument is null.
                if (m_BtnState == ArenaState.CancelArena)
                {
                    CancelArena(null);
                }

                // The label stays hidden while the camera is still flying in.
                m_BgLabel.SetActive(!isCameraFlying());
                m_Label.text = string.Format(LocalizationManager.GetLocalization("win_pa_nem"), m_PlayersInGroup, 6);

                // Play stays disabled until the count reaches 6.
                m_BtnAction.SwitchElement(true, true);
                m_CustomMatchBlocked.SetActive(false);
            }
            else
            {
                m_BgLabel.SetActive(false);
                // With 6 players, an open shortcut or outside a custom match, the lock falls back
                // to the accepted-member rule in ShouldBlockActionButtonForCustomMatch.
                m_BtnAction.SwitchElement(ShouldBlockActionButtonForCustomMatch(), true);
                m_CustomMatchBlocked.SetActive(false);
            }
        }

        /// <summary>
        /// The expected wait is shown only on the arena and battle royale pages. It uses the queued
        /// scene's estimate or else the random-arena estimate, and a value of 0 or less hides it.
        /// </summary>
        private void ShowDownLabel(bool show)
        {
            // Only arena and battle royale pages count as the main page here.
            bool onMainPage = PvPMode();
            bool downLabelVisible = show && onMainPage;

            if (downLabelVisible)
            {
                string sceneName = GUIManager.m_MyGameManager.m_RequestManager.GetQueueSceneName();
                int unrankedWaitTime = 0;
                if (!string.IsNullOrEmpty(sceneName))
                {
                    unrankedWaitTime = ArenasInfo.GetQueueWaitTime(sceneName);
                }
                else
                {
                    unrankedWaitTime = ArenasInfo.GetRandomArenaQueueWaitTime();
                }

                // An estimate of 0, or a negative one, hides the wait line.
                if (unrankedWaitTime > 0)
                {
                    m_GrLabelDown.SetActive(true);
                    string timerString = LocalizationManager.GetTimeLocalization(unrankedWaitTime);
                    m_LabelDown.text = StringBuffer.GetConcatString(c_QueueWaitTime, " ", timerString);
                }
                else
                {
                    m_GrLabelDown.SetActive(false);
                }
            }
            else
            {
                m_GrLabelDown.SetActive(false);
            }
        }

        private bool ShouldShowNotEnoughPlayersMessage()
        {
            PartyInfo party = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
            // LastKey of -1 means the main view, not the spells or skins panel.
            return m_CustomMatchMode && party != null && m_HeroShortcuts.LastKey == -1 && m_PlayersInGroup != 6;
        }

        private void OnAssembleTeam(ComplexButton arg0)
        {
            // The inline team panel is hidden while the full assemble-team window is open for the
            // selected arena.
            m_AssembleTeam.gameObject.SetActive(false);
            GUIManager.m_Instance.OpenAssembleTeam(SelectedArena);
        }

        private void InitCustomMatchElements()
        {
            m_BtnCustomMatch.m_OnBtnClickClbck += OnCustomMatchClick;
            // The initial text and colour follow the current static mode, which may still be set
            // from an earlier opening.
            UpdateCustomMatchButton();
        }

        /// <summary>
        /// In custom match mode this asks before leaving the mode and the party. Otherwise it picks
        /// an arena and creates a match, and the wait overlay stays until the result arrives.
        /// </summary>
        private void OnCustomMatchClick(ComplexButton arg0)
        {
            // An incomplete arena tutorial blocks both entering and leaving the mode.
            if (MustCompleteTutorialFirst())
            {
                return;
            }

            if (m_CustomMatchMode)
            {
                // Confirming leaves the mode locally first, then leaves the team service party
                // only if we have one. Declining does nothing.
                GUIManager.m_Instance.OpenYesNo(delegate
                {
                    ExitCustomMatchMode();
                    if (DoIHaveParty())
                    {
                        AssembleTeamService.Instance.Leave();
                    }
                }, delegate
                {

                }, LocalizationManager.GetLocalization("win_pa_cm_ec"), LocalizationManager.GetLocalization("win_pa_cm_ecd"));
            }
            else
            {
                ((GUICanvasSelectArena)GUIManager.m_Instance.m_WinSelectArena).SelectArena(delegate(GUICanvasSelectArena.ArenaConfig config)
                {
                    // With no arena name the callback does nothing, and no match is created.
                    if (!string.IsNullOrEmpty(config.m_ArenaName))
                    {
                        // Stored first and read back through the getter, which may replace it with
                        // the default arena.
                        SelectedArena = config.m_ArenaName;
                        InstanceErrors err;
                        // Players with the premium privilege also set win and lose rewards;
                        // everyone else sets only the entry fee.
                        if (GameManager.GetGameManager().m_LandLord.GetPlayerPrivileges().CanCreatePremiumCustomMatch())
                        {
                            err = AssembleTeamService.Instance.CreateCustomMatch(SelectedArena,
                                new Price(config.m_PriceType, config.m_EntryFee),
                                new Price(config.m_PriceType, config.m_AdminOnlyWinReward),
                                new Price(config.m_PriceType, config.m_AdminOnlyLoseReward));
                        }
                        else
                        {
                            err = AssembleTeamService.Instance.CreateCustomMatch(SelectedArena, new Price(config.m_PriceType, config.m_EntryFee));
                        }

                        // An error reported at once skips the wait overlay. Success waits for the
                        // started or failed event to arrive.
                        if (err != InstanceErrors.ErrorNone)
                        {
                            OnCustomMatchError(err);
                        }
                        else
                        {
                            // The overlay stays until EnterCustomMatchMode or OnCustomMatchError
                            // reacts to the service.
                            GUIManager.m_Instance.SwitchWait(true);
                        }
                    }
                });
            }
        }

        private void OnCustomMatchError(InstanceErrors instanceErrors)
        {
            // Leaves custom mode first so the UI returns to normal play before the error is shown.
            ExitCustomMatchMode();
            // The error enum's name is shown as the message text.
            GUIManager.m_Instance.ShowOKErrorMessage("Can't create match", delegate
            {
            }, instanceErrors.ToString());
        }

        /// <summary>
        /// Subscribes to the camera animation end only while flying. CameraLanded clears it again.
        /// </summary>
        private void SetCameraFlying(bool flying)
        {
            // The same flag that isCameraFlying reads, so flying blocks page builds, tutorial
            // steps and the custom match button.
            m_WaitForCamCallback = flying;
            if (flying)
            {
                GUI3DWorld_New.m_AnimationDoneCallback += CameraLanded;
            }
            else
            {
                GUI3DWorld_New.m_AnimationDoneCallback -= CameraLanded;
            }
        }

        /// <summary>
        /// True from OnEnable until CameraLanded, and cleared on close.
        /// </summary>
        private bool isCameraFlying()
        {
            return m_WaitForCamCallback;
        }

        /// <summary>
        /// Expects the target player id and history id at indexes 0 and 1 and switches the attack
        /// button to revenge. Null data leaves the plain attack.
        /// </summary>
        public override void GiveData(params object[] obj)
        {
            if (obj == null)
            {
                return;
            }

            // Callers must pass at least two entries, each a string or null. A shorter array makes
            // the indexing throw.
            string playerId = (string)obj[0];
            string historyId = (string)obj[1];

            SwapRevengeAndAttack(true, playerId, historyId);
        }

        /// <summary>
        /// The camera flight starts before anything else, so page content waits for CameraLanded.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            // The panel size is set before the flight starts, from the current zoom state.
            AdjustCameraForWindow();
            SetCameraFlying(true);

            // The hero order is read fresh on each opening, and the toggles index into this list.
            m_HeroesToShow = GUIManager.m_Instance.GetSortedHeroesToShow();
            // Our model and slot data come from the current character, before the hero scroll is
            // set up.
            SetupMyChar();
            SetupHeroesScroll();

            // Both energy fields start equal, so UpdateEnergy reprices only after a later change.
            m_PrevEnergy = m_CurrEnergy = GUIManager.m_MyGameManager.m_LandLord.Energy;

            // Remembers the window type that opened this one so BookManStart can open the matching
            // bookmark. PreArena itself maps to Count.
            m_TempWType = m_WType != GUICanvasWindow.WindowType.PreArena ? m_WType : GUICanvasWindow.WindowType.Count;
            // If the bookmark manager is still initialising, m_OnManagerInit calls BookManStart
            // later.
            if (m_BookMan.Initialized)
            {
                BookManStart();
            }

            // A custom match party with an arena name puts the window into custom match mode, and
            // any other party takes it out. With no party the mode is left as it was.
            CheckImInParty();
            m_DailyTasksButton.SetupButton();
            // Recomputes the custom match lock from the current main house level.
            BlockCustomMatchIfMainHouseLevelIsTooLow();

            // Clears any input blocker left from an earlier attack attempt.
            WaitForPlanetAttack(false);
        }


        /// <summary>
        /// Arena panel width as a fraction of the window. With the book at x 100 and 500 wide on
        /// 1920, that is 600/1920 ≈ 0.31. Zoomed, the skins area is subtracted.
        /// </summary>
        private void AdjustCameraForWindow()
        {
            if (!GUIManager.m_PreArenaZoomed)
            {
                float xPosition = (m_RTrsNewBook.anchoredPosition.x + m_RTrsNewBook.sizeDelta.x) / m_WinWidth;
                GUI3DWorld_New.SetArenaPanelSize(xPosition);
            }
            else
            {
                // Zoomed, a skins area of 200 in the same example gives (100 + 500 − 200) / 1920 =
                // 400/1920 ≈ 0.21.
                float xPosition = (m_RTrsNewBook.anchoredPosition.x + m_RTrsNewBook.sizeDelta.x - m_PnlSkins.GetSkinsArea()) / m_WinWidth;
                GUI3DWorld_New.SetArenaPanelSize(xPosition);
            }
        }

        protected override void OnOpen()
        {
            // Team panel visibility follows the page and the mode. Tutorial guidance is attempted
            // here but waits for heroes, bookmarks and a landed camera.
            m_AssembleTeam.gameObject.SetActive(IsAssembleTeamVisible());
            GuideTutorial();
        }

        private bool DoIHaveParty()
        {
            return GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().HasParty();
        }

        private void CheckImInParty()
        {
            if (DoIHaveParty())
            {
                if (GameManager.GetGameManager().m_LandLord.GetPartyInfo().GetPartyType() == PartyInfo.PartyType.CustomMatch)
                {
                    // The party's arena is stored first and read back through the getter before
                    // deciding to enter the mode.
                    SelectedArena = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().GetArenaName();
                    if (!string.IsNullOrEmpty(SelectedArena))
                    {
                        EnterCustomMatchMode();
                    }
                }
                else
                {
                    // A normal party always leaves custom match mode.
                    ExitCustomMatchMode();
                }
            }
        }

        /// <summary>
        /// Order matters: stop waiting, show shortcuts, place slots over the landed camera, then
        /// build the page.
        /// </summary>
        private void CameraLanded()
        {
            // Lets UpdateCamera follow any animation still running after the flight.
            m_CameraLanded = true;
            // Unsubscribes from the animation callback, so a later animation end does not run this
            // again.
            SetCameraFlying(false);

            m_HeroShortcuts.Hide(false);

            CalcPosRelativeToCam();
            ChangePageContent();
        }

        private void HeroShortcutStart()
        {
            // First sync once the shortcut manager is ready.
            HeroShortcutSwitch(true);
        }

        private void HeroShortcutSwitch(bool on)
        {
            // The flag is not read. The current LastKey decides everything.
            SwitchCurrPageForShortcut();
        }

        /// <summary>
        /// Uses the window type captured in OnEnable before m_WType is overwritten here.
        /// </summary>
        private void BookManStart()
        {
            m_WType = GUICanvasWindow.WindowType.PreArena;
            m_BookMan.Enable(m_TempWType);
        }

        private void UpdateEnergyBlock()
        {
            // The energy block shows only on the planet page.
            bool show = m_BType == BattleType.Planet;
            m_PreAttackEnergyBlock.Hide(!show);
        }

        /// <summary>
        /// Revenge is dropped when leaving the planet page, and locks are force-released while
        /// switching.
        /// </summary>
        private void PageChange()
        {
            // Revenge is cleared before the new page value is taken.
            SwitchRevengeLogic(m_BookMan.LastKey);
            // The bookmark key is cast straight to BattleType, so bookmark keys must equal the
            // enum values: 0 arenas, 1 battle royale, 2 planet.
            m_BType = (BattleType)m_BookMan.LastKey;
            // Hero toggles are refreshed because the first-win coins appear only on the arena
            // page.
            UpdateHeroesData();
            // Force-release unlocks bookmarks and buttons even in CancelArena. The next BtnState
            // assignment applies locks again.
            LockButtonsWhenInQueue(true);
            UpdateEnergyBlock();
            ChangePageContent();
        }

        private void SwitchRevengeLogic(int currPage)
        {
            if (currPage != PAGE_PLANET)
            {
                SwapRevengeAndAttack(false);
            }
        }

        /// <summary>
        /// Revenge needs a target player and history id; clearing it restores plain attack.
        /// </summary>
        private void SwapRevengeAndAttack(bool revengeOn, string playerId = null, string historyId = null)
        {
            if (revengeOn)
            {
                // Stored for AvengePlanet, which sends them together with our current character
                // id.
                m_AvengeToPlayer = playerId;
                m_RevengeHistoryId = historyId;
                m_BtnAttack.GiveData(LocalizationManager.GetLocalization("w_bh_av"));
                // Assigned with = rather than +=, so the attack button only ever has the revenge
                // or the plain attack handler, never both.
                m_BtnAttack.m_OnBtnClickClbck = AvengePlanet;
            }
            else
            {
                m_AvengeToPlayer = null;
                m_RevengeHistoryId = null;
                m_BtnAttack.GiveData(LocalizationManager.GetLocalization("win_pa_at"));
                m_BtnAttack.m_OnBtnClickClbck = AttackPlanet;
            }
        }

        /// <summary>
        /// Skipped while the camera flies; CameraLanded calls it again.
        /// </summary>
        private void ChangePageContent()
        {
            if (isCameraFlying())
            {
                return;
            }
            // Order: page groups first, then shortcut overrides, then data-driven state, then
            // tutorial arrows and blockers.
            SwitchPageRelatedContent();
            SwitchCurrPageForShortcut();
            UpdateContent();
            GuideTutorial();
        }

        /// <summary>
        /// Records the new key as a side effect, so it reports a change once per switch.
        /// </summary>
        private bool isShortcutChangeOccured(int lastKey)
        {
            if (m_CurrShortcut != lastKey)
            {
                m_CurrShortcut = lastKey;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles the spells and skins shortcuts: skin reload, slot visibility and zoom.
        /// </summary>
        private void SwitchCurrPageForShortcut()
        {
            // Returns until the shortcut manager reports that it is initialised. HeroShortcutStart
            // calls again once it is.
            if (!m_HeroShortcuts.isInitialized())
            {
                return;
            }

            // Null when the hero on display is not owned.
            CharacterInfo hero = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_FakeHeroType);
            bool heroExists = hero != null;


            bool shortcutChanged = isShortcutChangeOccured(m_HeroShortcuts.LastKey);

            if (shortcutChanged)
            {
                // Reads the current character's active skin, even while another hero type is on
                // display.
                string LL_Skin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;
                // A hero we do not own is shown without a skin.
                LL_Skin = heroExists ? LL_Skin : string.Empty;
                // The model is rebuilt only when the skin on display differs from this one. For
                // example, after trying a skin in the panel and returning to the main view, our
                // active skin is put back.
                bool switchedToMySkin = !string.Equals(m_PutOnSkin, LL_Skin);
                if (switchedToMySkin)
                {
                    SetMyCharModel(m_FakeHeroType, LL_Skin);
                }
            }

            if (!isCameraFlying())
            {
                bool onShortcut = m_CurrShortcut != -1;
                // Any page other than arenas hides the custom match button and team panel.
                bool atCustomMatchScreen = m_BType != BattleType.Arenas;
                bool onMainPage = PvPMode();
                HideCustomMatch(atCustomMatchScreen);
                for (int i = 0; i < m_CharData.Count; ++i)
                {
                    if (i == m_MyCharIndex)
                    {
                        // Our slot keeps its model but hides its name and spells while a shortcut
                        // is open or the hero is not owned.
                        m_CharData[i].HideNameAndSpellsGroup(onShortcut || !heroExists);
                    }
                    else
                    {
                        // Other slots hide while a shortcut is open or when the page is not a PvP
                        // page.
                        m_CharData[i].Hide(onShortcut || (!onMainPage && !(i == m_MyCharIndex)));
                    }
                }
            }

            // Runs on every call, so the action groups follow the current hero and skin even when
            // no shortcut changed.
            SwitchActionButtonGroupsForBuySkin();

            if (shortcutChanged)
            {
                // Keeps UpdateCamera repositioning slots while the zoom animation runs.
                m_CameraLanded = true;
                switch (m_HeroShortcuts.LastKey)
                {
                    // -1 is the main view, 0 the spells panel, 1 the skins panel.
                    case -1:
                        // Main view: the custom match button follows the main-house lock, the zoom
                        // is released and both panels close.
                        m_BtnCustomMatch.Hide(m_CustomMatchButtonDisabled);
                        SwitchToTest(false);
                        m_PnlLearntSpells.Hide(true, false);
                        m_PnlSkins.Hide(true, false);

                        m_BtnBack.Hide(true);
                        GUIManager.m_PreArenaZoomed = false;
                        break;
                    // Spells panel: it opens as a child of this window, with the camera zoomed in
                    // and Back shown.
                    case 0:
                        m_BtnCustomMatch.Hide(true);
                        SwitchToTest(true);
                        m_PnlLearntSpells.SetParent(this);
                        m_PnlSkins.Hide(true, false);

                        m_BtnBack.Hide(false);
                        GUIManager.m_PreArenaZoomed = true;
                        break;
                    // Skins panel: the custom match elements are hidden outright, then the skins
                    // panel opens zoomed in.
                    case 1:
                        m_BtnCustomMatch.Hide(true);
                        HideCustomMatch(true);
                        SwitchToTest(true);
                        m_PnlLearntSpells.Hide(true, false);
                        m_PnlSkins.SetParent(this);

                        m_BtnBack.Hide(false);
                        GUIManager.m_PreArenaZoomed = true;
                        break;
                }

            }
        }

        private bool PvPMode()
        {
            // Arena and battle royale pages count as PvP.
            return m_BType == BattleType.Arenas || m_BType == BattleType.BattleRoyal;
        }

        private bool ArenaMode()
        {
            return m_BType == BattleType.Arenas;
        }

        private bool PlanetMode()
        {
            return m_BType == BattleType.Planet;
        }

        /// <summary>
        /// Three cases: hero not owned shows Learn; no skin or an owned skin shows the page's
        /// normal actions; an unowned skin shows the buy group.
        /// </summary>
        private void SwitchActionButtonGroupsForBuySkin()
        {
            // Returns while flying. CameraLanded rebuilds the page and reaches this method through
            // shortcut handling.
            if (isCameraFlying())
            {
                return;
            }
            CharacterInfo hero = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_FakeHeroType);
            if (hero == null)
            {
                m_GrShowHero.SetActive(true);
                m_CustomMatchBlocked.SetActive(false);
                m_BgLabel.SetActive(false);
                // Prompts the player to learn the hero on display.
                m_LbShowHero.text = c_LearnTalent;

                m_GrArenaAction.SetActive(false);
                m_GrAttackAction.SetActive(false);
                m_BtnTestAttack.Hide(true);
                m_GrDiscount.SetActive(false);
                m_BtnBuySkin.Hide(true);
                RectTransformExtension.ShowElement(m_BgBuySkin, false);
            }
            else
            {
                m_GrShowHero.SetActive(false);
                m_CustomMatchBlocked.SetActive(false);
                // Rebuilds the action button before choosing which group holds it.
                SetArenaButton();

                // An empty skin needs no purchase. Ownership is checked on the current character,
                // not on the hero on display.
                bool showActionsGroup = string.IsNullOrEmpty(m_PutOnSkin) || GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().DoIHaveSkin(m_PutOnSkin);
                if (showActionsGroup)
                {
                    bool pvpMode = PvPMode();
                    bool planetMode = PlanetMode();
                    m_GrArenaAction.SetActive(pvpMode);
                    m_GrAttackAction.SetActive(planetMode);
                    m_BtnTestAttack.Hide(!planetMode);
                    m_GrDiscount.SetActive(false);
                    m_BtnBuySkin.Hide(true);
                    RectTransformExtension.ShowElement(m_BgBuySkin, false);
                }
                else
                {
                    m_CustomMatchBlocked.SetActive(false);
                    m_GrArenaAction.SetActive(false);
                    m_GrAttackAction.SetActive(false);
                    m_BtnTestAttack.Hide(true);

                    // The skin list is read for the current character's hero type.
                    HeroType type = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
                    // Skins are keyed by name, and each entry carries Crystals and may carry
                    // discount and event_name.
                    JSONClass skins = ShopParameters.GetAllSkins(StringBuffer.GetStringFromEnum(type));
                    if (skins != null)
                    {
                        foreach (KeyValuePair<string, JSONNode> kvp in skins)
                        {
                            if (string.Equals(kvp.Key, m_PutOnSkin))
                            {
                                // Base price before any discount.
                                m_SkinPrice.m_Value = kvp.Value["Crystals"].AsInt;
                                if (kvp.Value.AsObject.ContainsKey("discount") && kvp.Value["discount"].AsInt > 0)
                                {
                                    // Clamped to 0..100 so a bad discount value can never make the
                                    // price negative or raise it.
                                    int percentDiscount = Mathf.Clamp(kvp.Value["discount"].AsInt, 0, 100);
                                    // The discount is rounded half up. 150 crystals at 15% gives
                                    // 150 − 22.5 + 0.5 = 128.0, so 128. 99 at 10% gives 89.6, so
                                    // 89.
                                    m_SkinPrice.m_Value = (int)(m_SkinPrice.m_Value - (m_SkinPrice.m_Value / 100f * percentDiscount) + 0.5f);
                                }

                                // The button shows the price after discount.
                                m_BtnBuySkin.SetInfo(m_SkinPrice);
                                // A skin tied to an event can be bought only while that event is
                                // active. An unknown event hides the buy button.
                                string eventName = (string)kvp.Value["event_name"];
                                if (string.IsNullOrEmpty(eventName))
                                {
                                    RectTransformExtension.ShowElement(m_BgBuySkin, true);
                                    m_BtnBuySkin.Hide(false);
                                }
                                else
                                {
                                    var evnt = DorsaLor.Shop.Events.EventsManager.GetEvent(eventName);
                                    if (evnt == null)
                                    {
                                        RectTransformExtension.ShowElement(m_BgBuySkin, false);
                                        m_BtnBuySkin.Hide(true);
                                    }
                                    else
                                    {
                                        RectTransformExtension.ShowElement(m_BgBuySkin, true);
                                        m_BtnBuySkin.Hide(!evnt.IsActive());
                                    }
                                }

                                // The label is set in every case, even when the button is hidden.
                                m_LbBuySkin.text = GetTextForBuyLabel(eventName);

                                // Only the first entry whose name matches is used.
                                break;

                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Text under the buy button. No event or an active event shows the unlock text. An unknown
        /// event shows "available only" with the event key. An event not yet started shows the time
        /// until it starts. An ended event shows "available only" with the event's name.
        /// </summary>
        private string GetTextForBuyLabel(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return LocalizationManager.GetLocalization("win_hr_unl_sk");
            }

            var evnt = DorsaLor.Shop.Events.EventsManager.GetEvent(eventName);
            if (evnt == null)
            {
                return LocalizationManager.GetLocalization("e_available_only") + " " + LocalizationManager.GetLocalization(eventName);
            }

            if (evnt.IsActive())
            {
                return LocalizationManager.GetLocalization("win_hr_unl_sk");
            }

            // ServerTime supplies the current date for both the start check and the wait below.
            if (ServerTime.GetUTCDate() < evnt.From)
            {
                var timeToFrom = evnt.From - ServerTime.GetUTCDate();
                // Seconds until the start are truncated to a whole number before they are
                // shortened and localized.
                return LocalizationManager.GetLocalization("e_days_for_activation") + " " + LocalizationManager.GetTimeLocalization(SunnyFunctions.ConvertTimeToShortForm((int)timeToFrom.TotalSeconds));
            }

            // Reached by an event that is inactive and not before its start date.
            return LocalizationManager.GetLocalization("e_available_only") + " " + LocalizationManager.GetLocalization(evnt.GetLocalizacionName());
        }

        /// <summary>
        /// Hides everything placed relative to the 3D scene while the window closes.
        /// </summary>
        private void HideCamDepContent()
        {
            for (int i = 0; i < m_CharData.Count; ++i)
            {
                m_CharData[i].Hide(true);
            }
            m_GrArenaAction.SetActive(false);
            m_GrAttackAction.SetActive(false);
            m_CustomMatchBlocked.SetActive(false);
            m_GrShowHero.SetActive(false);
            m_BtnAction.Hide(true);
            m_BtnCustomMatch.Hide(true);
            m_BtnAttack.Hide(true);
            m_BtnBuyEnergy.Hide(true);
            m_BtnTestAttack.Hide(true);

            // The attack text is hidden too, so nothing stays over the closing scene.
            HideAttackLabel();

            m_GrDiscount.SetActive(false);
            m_BtnBuySkin.Hide(true);
            RectTransformExtension.ShowElement(m_BgBuySkin, false);
        }

        private void SwitchPageRelatedContent()
        {
            if (isCameraFlying())
            {
                return;
            }

            bool atCustomMatchScreen = m_BType != BattleType.Arenas;
            bool onMainPage = PvPMode();
            HideCustomMatch(atCustomMatchScreen);
            // Our own slot stays visible on every page. Other slots show only on PvP pages.
            m_CharData[0].Hide(false);
            for (int i = 1; i < m_CharData.Count; ++i)
            {
                m_CharData[i].Hide(!onMainPage);
            }

            // The label background shows on PvP pages. Later steps may hide it again.
            m_BgLabel.SetActive(onMainPage);

            m_GrArenaAction.SetActive(onMainPage);
            // The planet page shows the attack group and test attack.
            m_GrAttackAction.SetActive(m_BType == BattleType.Planet);
            m_BtnTestAttack.Hide(m_BType != BattleType.Planet);

            switch (m_BType)
            {
                case BattleType.Arenas:
                    // The arenas page shows the action button, and custom match visibility follows
                    // IsCustomMatchButtonHidden.
                    m_BtnAction.Hide(false);
                    m_BtnCustomMatch.Hide(IsCustomMatchButtonHidden());
                    break;
                case BattleType.Planet:
                    m_BtnCustomMatch.Hide(true);
                    // The planet page reprices energy and refreshes the attack buttons each time
                    // it is shown.
                    UpdateEnergyPrice();
                    break;
                case BattleType.BattleRoyal:
                    // Battle royale shows the action button, and leaves custom match hidden as
                    // HideCustomMatch set it above.
                    m_BtnAction.Hide(false);
                    break;
            }                              
        }

        /// <summary>
        /// With 0 energy, Buy Energy replaces Attack, priced from the time left until energy
        /// recharges.
        /// </summary>
        private void UpdateEnergyPrice()
        {
            // Any energy above 0 shows Attack.
            if (m_CurrEnergy > 0)
            {
                SwitchBuyEnergyAndAttack(true);
            }
            else
            {
                SwitchBuyEnergyAndAttack(false);

                // Recomputed each time energy changes. BuyEnergy computes the price again when
                // clicked.
                m_EnergyPrice.m_Value = CommonParameters.GetEnergySpeedUpPrice(GUIManager.m_MyGameManager.m_LandLord.GetTimeToChargeEnergy());
                m_BtnBuyEnergy.SetInfo(m_EnergyPrice);
            }
            // Test attack stays visible whether or not energy is left.
            m_BtnTestAttack.Hide(false);
            // Party locks are applied last, after visibility.
            SwitchAttackButtons();
        }

        /// <summary>
        /// No main house means attack is not allowed.
        /// </summary>
        private bool CanAttackOtherPlanet()
        {
            BuildingMainHouse mainHouse = GameManager.GetGameManager().m_BuildingManager.m_MainHouse;
            if (mainHouse != null)
            {
                int mainHouseLevel = GUIManager.m_MyGameManager.m_BuildingManager.m_MainHouse.GetWorkingLevel();
                int mainHouseLevelToAttack = CommonParameters.GetPlanetAttackInfo().GetMainHouseLvlToAttack();
                // For example, level 5 against a requirement of 5 allows the attack, and 4 does
                // not.
                return mainHouseLevel >= mainHouseLevelToAttack;
            }
            return false;
        }

        /// <summary>
        /// Planet attack is locked while in a party; buy energy and test attack are locked too.
        /// </summary>
        private void SwitchAttackButtons()
        {
            bool party = DoIHaveParty();
            bool attackEnabled = !party && CanAttackOtherPlanet();   
            // The first argument is the lock flag, so a true value disables attack.
            m_BtnAttack.SwitchElement(!attackEnabled, true);
            m_BtnBuyEnergy.SwitchElement(party, true);
            m_BtnTestAttack.SwitchElement(party, true);
        }

        private void SwitchBuyEnergyAndAttack(bool showAttack)
        {
            // Attack and buy energy never show together.
            m_BtnBuyEnergy.Hide(showAttack);
            m_BtnAttack.Hide(!showAttack);
            if (showAttack)
            {
                // Attack shows even when not allowed, with the required main house level explained
                // in the label.
                bool attackEnabled = CanAttackOtherPlanet();
                if (!attackEnabled)
                {
                    m_BgLabelAttack.SetActive(true);
                    // The required level fills the format, for example level 5.
                    m_LbAttack.text = string.Format(c_MainHouseLevel, CommonParameters.GetPlanetAttackInfo().GetMainHouseLvlToAttack());
                }
                else
                {
                    HideAttackLabel();
                }
            }
            else
            {
                m_BgLabelAttack.SetActive(true);
                m_LbAttack.text = c_LowEnergy;
            }
        }

        private void HideAttackLabel()
        {
            m_BgLabelAttack.SetActive(false);
        }

        /// <summary>
        /// Projects each mob position to the screen and divides by the window scale. The y is
        /// capped so a slot never rises above the book area.
        /// </summary>
        private void CalcPosRelativeToCam()
        {
            // Visible height is the window height minus the book's y and half its height, for
            // example 1080 − 100 − 300/2 = 830.
            float newVisibleWinHeight = m_WinHeight - m_BookMan.m_RTransform.anchoredPosition.y - m_BookMan.m_RTransform.sizeDelta.y / 2f;
            for (int i = 0; i < m_CharData.Count; ++i)
            {
                // Mob position 0 is not used for slots; slot i takes position i + 1.
                m_VTemp = GUI3DWorld.GetMobPosition(i + 1);
                m_VTemp = CameraTracker.m_Camera.WorldToScreenPoint(m_VTemp);
                m_VTemp.x = m_VTemp.x / m_WinScale;
                // For example, a projected y of 1000 at scale 1, with slot height 150 and visible
                // height 830, becomes min(1000, 680) = 680.
                m_VTemp.y = Mathf.Min(m_VTemp.y / m_WinScale, newVisibleWinHeight - m_CharData[i].m_RTransform.sizeDelta.y);
                // The Vector3 converts to a Vector2, so the depth from the projection is dropped.
                m_CharData[i].m_RTransform.anchoredPosition = m_VTemp;
            }

            // The countdown sits midway between slot 0's top and the window top. With height 1080
            // and slot top at 800, the gap is 140, so y = 940/1080 ≈ 0.87.
            float countdownHeight = (m_WinHeight - (m_CharData[0].m_RTransform.anchoredPosition.y + m_CharData[0].m_RTransform.sizeDelta.y)) / 2f;
            m_CountdownScreenPos.y = (m_CharData[0].m_RTransform.anchoredPosition.y + m_CharData[0].m_RTransform.sizeDelta.y + countdownHeight) / m_WinHeight;

            // Action groups follow our slot horizontally. A slot at x 700 on width 1920 gives an
            // offset of −260.
            float deltaX = m_CharData[m_MyCharIndex].m_RTransform.anchoredPosition.x - m_WinWidth / 2f;
            for (int i = 0; i < m_RtrsActionGrpsToAdjustToPlatform.Length; ++i)
            {
                m_VTemp = m_RtrsActionGrpsToAdjustToPlatform[i].anchoredPosition;
                m_VTemp.x = deltaX;
                m_RtrsActionGrpsToAdjustToPlatform[i].anchoredPosition = m_VTemp;
            }
        }

        /// <summary>
        /// Order: pick up local data changes, then queue state, then party slots, then the other
        /// pages' buttons.
        /// </summary>
        private void UpdateContent()
        {
            CheckDataChange();

            CheckGoToArena();
            CheckMembers();
            CheckOtherPagesActionButtons();
        }

        private void SetupMyChar()
        {
            string mySkin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;
            HeroType myHero = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;

            // The model and slot data use the current character, which drops any previewed hero.
            SetMyCharModel(myHero, mySkin);
            SetMyCharData();          
        }

        /// <summary>
        /// Drops the old model, then creates the new one once the assets for this hero and skin are
        /// ready.
        /// </summary>
        private void SetMyCharModel(HeroType ht, string skin)
        {
            // Recorded before loading, so the callback and the skin checks see the newest choice.
            m_PutOnSkin = skin;
            m_FakeHeroType = ht;
            // The old model is removed from the 3D world and from the slot before the new one is
            // requested.
            if (m_CharData[m_MyCharIndex].m_Model != null)
            {
                GUI3DWorld.RemoveGameObject(m_CharData[m_MyCharIndex].m_Model);
                m_CharData[m_MyCharIndex].RemoveModel();
            }
            // Asset preparation starts now. The callback runs when GameHelper reports the game
            // ready.
            PrefabManager.m_Instance.PrepareHeroAssets(ht, skin);
            GameHelper.EventGameLoadingComplete clbck = delegate()
            {
                // Reads m_PutOnSkin when the load finishes rather than the captured skin, so if
                // several loads are pending the most recently chosen skin is the one instantiated.
                GameObject heroAsset = PrefabManager.GetInstantiatedCharacter(ht, m_PutOnSkin);
                // Slot 0 stands on mob position 1.
                GUI3DWorld.PutGameObjectToMobPosition(heroAsset, m_MyCharIndex + 1);
                PlayerAnimation anim = heroAsset.GetComponentInChildren<PlayerAnimation>();
                m_CharData[m_MyCharIndex].SetModel(heroAsset, anim);
                // The new model takes the battle pose if we are already queued.
                m_CharData[m_MyCharIndex].SwitchBattleAnimation(GUIManager.m_MyGameManager.m_RequestManager.IsInQueue());
            };
            GameHelper.m_Instance.AddCallbackWhenGameIsReady(clbck);
        }

        private void SetMyCharData()
        {
            PlayerInfo pInfo = GUIManager.m_MyGameManager.m_LandLord;
            CharacterInfo charInfo = pInfo.GetCurrentCharacter();
            string mySkin = pInfo.GetCurrentCharacter().GetPublicInfo().ActiveSkin;
            HeroType myHero = charInfo.GetPublicInfo().HeroType;
            List<ScrollTalent> talents = GUIManager.m_MyGameManager.m_MyPlayer.m_ActiveTalents;
            Room.RoomType roomType = GetMyPlayerPartyRoomType();
            // The slot is filled from our player info, with the party room type, or None without a
            // party.
            m_CharData[m_MyCharIndex].SetPlayer(pInfo, myHero, roomType, talents, mySkin, true);

            // Called with our real hero, so name and spells hide only if a shortcut is open.
            SetMyCharHeroType(myHero);
        }

        /// <summary>
        /// Name and spells are hidden when previewing another hero or when a shortcut panel is
        /// open.
        /// </summary>
        private void SetMyCharHeroType(HeroType ht)
        {
            bool isShortcut = m_CurrShortcut != -1;
            bool heroWasSwitched = ht != GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
            heroWasSwitched |= isShortcut;
            m_CharData[m_MyCharIndex].HideNameAndSpellsGroup(heroWasSwitched);

            // The slot's hero type follows the hero on display, which may be a preview.
            m_CharData[m_MyCharIndex].SetHeroType(ht);
        }


        /// <summary>
        /// Zooming in narrows the arena panel by the skins area so the panel does not cover the
        /// hero.
        /// </summary>
        private void SwitchToTest(bool zoomIn)
        {
            m_Zoomed = zoomIn;
            float xPosition = 0;
            if (zoomIn)
            {
                xPosition = (m_RTrsNewBook.anchoredPosition.x + m_RTrsNewBook.sizeDelta.x - m_PnlSkins.GetSkinsArea()) / m_WinWidth;
            }
            else
            {
                xPosition = (m_RTrsNewBook.anchoredPosition.x + m_RTrsNewBook.sizeDelta.x) / m_WinWidth;
            }
            // The same panel-size rule as AdjustCameraForWindow, applied with the requested zoom.
            GUI3DWorld_New.SetArenaPanelSize(xPosition);
            // The close view is switched to match the zoom.
            GUI3DWorld_New.ChangeCloseView(zoomIn);
        }

        void ShowHero(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Opens the learn screen for the hero on display, not the current character.
                    GUIManager.m_Instance.OpenLearnHero(m_FakeHeroType);
                }
            });
        }

        /// <summary>
        /// The blur runs first, and its callback closes this window and starts the test attack.
        /// </summary>
        void TestAttack(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    var callback = new UnityEngine.Events.UnityAction(() =>
                    {
                        GUIManager.m_Instance.m_WinWait.SwitchBlur(false);
                        Close();
                        GUIManager.m_MyGameManager.TestAttackOnMyPlanet(0, 0, true);
                    });

                    // The blur window runs the callback once it is set up.
                    GUIManager.m_Instance.m_WinWait.SwitchBlur(true, callback);
                }
            }, false);
        }

        /// <summary>
        /// Checks resources locally before asking for a target. Success blocks input for up to 5 s
        /// while the attack loads.
        /// </summary>
        void AttackPlanet(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {                   
                    // Resources are checked locally before any request is sent.
                    InstanceErrors err = GUIManager.m_MyGameManager.HasEnoughResourcesForAttack();
                    if (err == InstanceErrors.ErrorNone)
                    {
                        // The wait overlay stays until PlanetAttackAnswer closes it.
                        GUIManager.m_Instance.SwitchWait(true);
                        // The click counter is reset to 1 before asking.
                        PAttackInfo.m_ClicksCount = 1;
                        string currPlayerId = GUIManager.m_MyGameManager.m_LandLord.CurChar;
                        // The request is made for our current character, and the answer arrives in
                        // PlanetAttackAnswer.
                        GUIManager.m_MyGameManager.m_RequestManager.AskForPlanetToAttack(currPlayerId, PlanetAttackAnswer);
                    }
                    else
                    {
                        GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(err), GUICanvasMessage.Kind.Normal);
                    }
                }
            });
        }

        void PlanetAttackAnswer(BaseRequest request)
        {
            // The overlay closes on any answer. Only success starts the 5 s input block.
            GUIManager.m_Instance.SwitchWait(false);
            if (request.m_Status == RequestStatus.Success)
            {
                WaitForPlanetAttack(true);
            }
        }

        void BuyEnergy(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // The price is read again at click time from the seconds left.
                    int timeLeft = GUIManager.m_MyGameManager.m_LandLord.GetTimeToChargeEnergy();
                    int price = CommonParameters.GetEnergySpeedUpPrice(timeLeft);
                    // Confirming calls PurchaseApproved.
                    GUIManager.m_Instance.OpenChargeShipForCrystals(price, PurchaseApproved);
                }
            });
        }

        void PurchaseApproved()
        {
            // This callback only closes the overlay. UpdateEnergy picks up the new energy on a
            // later frame and reprices or shows Attack.
            BaseRequest.EventCallback clbck = delegate(BaseRequest request)
            {
                GUIManager.m_Instance.SwitchWait(false);
            };
            // An error returned here is shown at once, and no overlay opens.
            InstanceErrors err = GUIManager.m_MyGameManager.m_LandLord.SpeedUpChargingEnergy(clbck);
            if (err != InstanceErrors.ErrorNone)
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(err), GUICanvasMessage.Kind.Normal);
            }
            else
            {
                GUIManager.m_Instance.SwitchWait(true);
            }
        }

        void AvengePlanet(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    string currPlayerId = GUIManager.m_MyGameManager.m_LandLord.CurChar;
                    // Uses the target and history id stored by SwapRevengeAndAttack. RevengeAnswer
                    // handles the reply.
                    InstanceErrors err = GUIManager.m_MyGameManager.AskForRevenge(currPlayerId, m_AvengeToPlayer, m_RevengeHistoryId, RevengeAnswer);
                    if (err == InstanceErrors.ErrorNone)
                    {
                        GUIManager.m_Instance.SwitchWait(true);
                    }
                    else
                    {
                        GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(err), GUICanvasMessage.Kind.Normal);
                    }
                }
            });
        }

        void RevengeAnswer(BaseRequest request)
        {
            // Same handling as PlanetAttackAnswer.
            GUIManager.m_Instance.SwitchWait(false);
            if (request.m_Status == RequestStatus.Success)
            {
                WaitForPlanetAttack(true);
            }
        }

        private Room.RoomType GetRoomType(BattleType bType)
        {
            switch (bType)
            {
                case BattleType.Arenas:
                    return Room.RoomType.Arena;

                case BattleType.Planet:
                    return Room.RoomType.PlanetInvasion;

                case BattleType.BattleRoyal:
                    return Room.RoomType.BattleRoyale;
            }
            // TestAttack and any unlisted value map to None.
            return Room.RoomType.None;
        }

        /// <summary>
        /// A party may queue only if no other member is already queued for a different room type.
        /// Members not in a queue and our own entry are ignored.
        /// </summary>
        private bool isQueueFitPartyMembers(BattleType bType)
        {
            DorsaLor.Info.PartyInfo party = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();

            if (party != null && party.HasParty())
            {
                List<DorsaLor.Info.PartyMember> members = party.GetMembers();

                if (members != null)
                {
                    // For example, if we pick Arena while another member is queued for
                    // BattleRoyale, the check fails.
                    Room.RoomType roomType = GetRoomType(bType);

                    bool inQueue = false;

                    for (int i = 0; i < members.Count; i++)
                    {
                        if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(members[i].GetPlayerId()))
                        {
                            continue;
                        }

                        // Members not in a queue are skipped, and the first queued member with
                        // another room type ends the check.
                        inQueue = RequestManager.IsInQueue(members[i].GetQueueState());

                        if (inQueue && members[i].GetRoomType() != roomType)
                        {
                            return false;
                        }
                    }
                }
            }

            // No party, or no member list, always fits.
            return true;
        }

        /// <summary>
        /// Battle royale is refused in a custom match and for parties over the limit, e.g. 3
        /// members against a limit of 2.
        /// </summary>
        private bool CanGoToArena(BattleType bType)
        {
            // Each failure shows its message before returning false.
            bool fitForQueue = isQueueFitPartyMembers(bType);

            if (!fitForQueue)
            {
                GUIEventManager.OnMessageShow(c_WrongPartyQueue, GUICanvasMessage.Kind.Normal);
                return false;
            }

            if (bType == BattleType.BattleRoyal)
            {
                var party = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();

                if (party != null && party.HasParty())
                {
                    if (party.GetPartyType() == DorsaLor.Info.PartyInfo.PartyType.CustomMatch)
                    {
                        GUIEventManager.OnMessageShow(c_NoRoyalInCustomMatch, GUICanvasMessage.Kind.Normal);
                        return false;
                    }
                    else if (party.GetPartyMembersCount() > c_MaxPartyNumBattleRoyal)
                    {
                        // More than 2 members, for example 3, is refused. A party of 2 passes.
                        GUIEventManager.OnMessageShow(c_NoRoyalForBigParty, GUICanvasMessage.Kind.Normal);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Queues only when assets are current and the party checks pass.
        /// </summary>
        void RequestArena(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                // m_LastAssets is checked before the party rules, so with outdated assets no
                // message is shown at all.
                if (allow && m_LastAssets && CanGoToArena(m_BType))
                {
                    string sceneName = GetArenaForPage(m_BType);
                    // Joining goes through the team service. ArenaRequested reacts when the queue
                    // event fires.
                    AssembleTeamService.Instance.JoinQueue(sceneName);
                }
            });
        }

        /// <summary>
        /// Closes any shortcut panel so the queue is shown on the main view.
        /// </summary>
        private void ArenaRequested()
        {
            UnShortCut();

            // Even unlocked, the assemble-team button stays locked if the request manager reports
            // a queue.
            LockJoin(false);
            // Our hero takes the battle pose, the button state is recomputed and the tutorial
            // arrow moves.
            PrepareForArena(true);
            m_AssembleTeam.PlayerInQueue = true;
        }

        private void LockJoin(bool lc)
        {
            // The custom-match rule can keep Play locked even when lc is false.
            m_BtnAction.SwitchElement(lc || ShouldBlockActionButtonForCustomMatch(), true);
            m_BtnCustomMatch.SwitchElement(lc, true);
            // Visibility is recomputed after the lock, so hidden rules still apply.
            m_BtnCustomMatch.Hide(IsCustomMatchButtonHidden());

            bool inQueue = GUIManager.m_MyGameManager.m_RequestManager.IsInQueue();
            m_AssembleTeamButton.SwitchElement(lc || inQueue, true);
        }

        /// <summary>
        /// A null button means a programmatic cancel, which skips the click gate.
        /// </summary>
        void CancelArena(ComplexButton cbtn)
        {
            if (cbtn == null)
            {
                AssembleTeamService.Instance.LeaveQueue();
            }
            else
            {
                GUIManager.m_Instance.ButtonClick((allow) =>
                {
                    if (allow)
                    {
                        AssembleTeamService.Instance.LeaveQueue();
                    }
                });
            }
            
        }

        private void ArenaCanceled()
        {
            PrepareForArena(false);
            m_AssembleTeam.PlayerInQueue = false;
            // A cancelled queue also ends any pending forced queue.
            m_QueueWillBeForced = false;
            WaitForPlanetAttack(false);
        }

        private void ArenaConfirmFail(bool excluded)
        {
            // Handled like a cancel, except the forced-queue flag is not cleared. The excluded
            // argument is not read.
            PrepareForArena(false);
            m_AssembleTeam.PlayerInQueue = false;
            WaitForPlanetAttack(false);
        }

        private void PrepareForArena(bool makeYourHeroDance)
        {
            // Only our own slot's animation changes here.
            m_CharData[m_MyCharIndex].SwitchBattleAnimation(makeYourHeroDance);
            CheckGoToArena();
            GuideTutorial();
        }

        /// <summary>
        /// Fills the other slots from the match data, reloads models only when the hero type
        /// changed or a model is missing, then starts the teleport and countdown.
        /// </summary>
        void ArenaIsReady(JSONClass json)
        {
            // Play and custom match buttons hide once a match is found.
            m_BtnAction.Hide(true);
            m_BtnCustomMatch.Hide(true);

            if (json.ContainsKey("chars"))
            {
                JSONArray chars = json["chars"].AsArray;
                int enemyCount = 0;
                m_HeroesToLoad.Clear();
                for (int i = 0; i < chars.Count; ++i)
                {
                    // Ids are normalised through GetPlayerId before the comparison with our own
                    // player id.
                    string charId = DorsaLor.Network.Utils.GetPlayerId(chars[i]["id"]);
                    if (string.Equals(charId, GUIManager.m_MyGameManager.m_LandLord.PlayerId))
                    {
                        continue;
                    }

                    // Each character entry supplies herotype, name, a_skin, activespells and
                    // badgeId.
                    HeroType type              = EnumHelper.ParseEnum<HeroType>(chars[i]["herotype"]);
                    string playerName          = chars[i]["name"];
                    string skin                = chars[i]["a_skin"];
                    JSONArray spellJson        = chars[i]["activespells"].AsArray;
                    // Only the first three other characters in the list are placed. The counter
                    // advances for each one processed, whether or not a free slot was found.
                    if (enemyCount < 3)
                    {                      
                        // A slot already holding this player is reused before an empty slot is
                        // taken.
                        PreArenaCharData playerTeamCharData = m_CharData.Find(x => string.Equals(x.m_PlayerId, charId));
                        if (playerTeamCharData == null)
                        {
                            // Falls back to the first slot whose id is null. A slot holding an
                            // empty-string id does not match here.
                            playerTeamCharData = m_CharData.Find(x => string.Equals(x.m_PlayerId, null));
                        }
                        if (playerTeamCharData != null)
                        {
                            bool getAsset = false;
                            // A changed hero type removes the old model. The same type keeps it
                            // unless the slot has none.
                            if (playerTeamCharData.m_Info.m_HType != type)
                            {
                                if (playerTeamCharData.m_Model != null)
                                {
                                    GUI3DWorld.RemoveGameObject(playerTeamCharData.m_Model);
                                    playerTeamCharData.RemoveModel();
                                }
                                getAsset = true;
                            }
                            else
                            {
                                if (playerTeamCharData.m_Model == null)
                                {
                                    getAsset = true;
                                }
                            }
                            Room.RoomType roomType = GetMyPlayerPartyRoomType();
                            int badgeId = chars[i]["badgeId"].AsInt;
                            // Slot data is filled whether or not a model reload is needed.
                            playerTeamCharData.SetAcceptedExplicit(charId, playerName, type, roomType, spellJson, skin, true, true, badgeId);
                            if (getAsset)
                            {
                                // Reloads are collected here and started together by LoadHeroAsset
                                // below.
                                m_HeroesToLoad.Add(new HeroesToLoad(type, skin));
                            }
                        }
                        enemyCount++;
                    }
                }
                // Keeps the appear sound quiet for 5 s while the new models pop in.
                GUICharacterAnimation.DontPlayAppearSound(5f);
                LoadHeroAsset();
            }
            // The search label and its timer are hidden.
            LState = LabelState.None;
            // Once set, PartyUpdate ignores member updates, so the slots filled from the arena
            // data stay as they are until the window closes.
            m_ArenaWasReady = true;
            GuideTutorial();
            // The teleport runs as a coroutine on this behaviour, timed from this moment.
            StartCoroutine(StartTeleportation());
            // The countdown x comes from the action groups, and its y from the last slot
            // placement.
            CreateArenaCountDown();
        }

        private Room.RoomType GetMyPlayerPartyRoomType()
        {
            PartyInfo party = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();
            if (party != null)
            {
                return party.GetMyPartyMemberRoomType();
            }
            // Without party info the slot gets room type None.
            return Room.RoomType.None;
        }

        /// <summary>
        /// Normalised screen position kept in static storage. CalcPosRelativeToCam sets its y and
        /// CreateArenaCountDown sets its x.
        /// </summary>
        static Vector2 m_CountdownScreenPos = new Vector2(0.5f, 0.5f);
        private void CreateArenaCountDown()
        {
            // Countdown x follows the action groups. An offset of −260 on 1920 gives −260/1920 +
            // 0.5 ≈ 0.36.
            m_CountdownScreenPos.x = m_RtrsActionGrpsToAdjustToPlatform[0].anchoredPosition.x / m_WinWidth + 0.5f;
            GUI3DWorld.CreateArenaCountDown(m_CountdownScreenPos, m_CountdownSize);
        }

        /// <summary>
        /// At 3.4 s the effects play on occupied slots; 3.1 s later, at 6.5 s in total, the models
        /// are hidden.
        /// </summary>
        private IEnumerator<WaitForSeconds> StartTeleportation()
        {
            yield return new WaitForSeconds(3.4f);
            for (int i = 0; i < m_CharData.Count; ++i)
            {
                // Only slots with a player id get an effect. Our slot counts when it holds our id.
                if (!string.IsNullOrEmpty(m_CharData[i].m_PlayerId))
                {
                    GameObject teleport = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Teleport_Effect_UI, m_CharData[i].m_Info.m_ActiveSkin);
                    Transform trsf = teleport.transform;
                    trsf.localPosition = GUI3DWorld.GetMobPosition(m_CharData[i].m_Index + 1);
                    // The effect's up axis points from the world origin through its position; for
                    // example, (0, 5, 0) gives straight up.
                    trsf.up = trsf.localPosition.normalized;
                }
            }
            // One sound plays for all the effects.
            PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Teleport_Effect_Sound);
            yield return new WaitForSeconds(3.1f);
            for (int i = 0; i < m_CharData.Count; ++i)
            {
                if (m_CharData[i].m_Model != null)
                {
                    // Models are hidden, not destroyed. OnBeforeAnyCloseOrHide removes them later.
                    m_CharData[i].m_Model.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Slot 0 is skipped because our own model is loaded by SetMyCharModel. The callback does
        /// nothing once the window is hidden.
        /// </summary>
        private void LoadHeroAsset()
        {
            if (m_HeroesToLoad == null || m_HeroesToLoad.Count == 0)
            {
                return;
            }

            for (int i = 0; i < m_HeroesToLoad.Count; ++i)
            {
                // All assets are requested before one shared callback is queued.
                PrefabManager.m_Instance.PrepareHeroAssets(m_HeroesToLoad[i].m_Hero, m_HeroesToLoad[i].m_Skin);
            }
            GameHelper.EventGameLoadingComplete clbck = delegate()
            {
                if (!GUIManager.CanUpdateMyPlanetGUI() || !gameObject.activeSelf)
                {
                    return;
                }
                for (int i = 1; i < m_CharData.Count; ++i)
                {
                    // Only fully accepted slots get models, and slots still waiting stay empty.
                    if (m_CharData[i].m_CState == PreArenaCharData.CharState.AcceptedFull)
                    {
                        PlayerAnimation anim = null;
                        // Slots that kept their model only get their animation refreshed.
                        if (m_CharData[i].m_Model == null)
                        {
                            GameObject heroMobPrefab = PrefabManager.GetInstantiatedCharacter(m_CharData[i].m_Info.m_HType, m_CharData[i].m_Info.m_ActiveSkin);
                            GUI3DWorld.PutGameObjectToMobPosition(heroMobPrefab, m_CharData[i].m_Index + 1);
                            anim = heroMobPrefab.GetComponentInChildren<PlayerAnimation>();
                            m_CharData[i].SetModel(heroMobPrefab, anim);
                        }

                        PartyInfo party = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();

                        if (party.HasParty())
                        {
                            PartyMember member = party.GetMember(m_CharData[i].m_PlayerId);
                            // A member missing from the party, or not queued, stays in the idle
                            // pose.
                            m_CharData[i].SwitchBattleAnimation(member != null && RequestManager.IsInQueue(member.GetQueueState()));
                        }
                        else
                        {
                            // Without a party the slots come from a found match, so they always
                            // animate for battle.
                            m_CharData[i].SwitchBattleAnimation(true);
                        }
                    }
                }
            };
            GameHelper.m_Instance.AddCallbackWhenGameIsReady(clbck);
        }

        void ArenaCreateFail(string reason)
        {
            // Our hero stops the battle pose and the button state is recomputed. The reason is not
            // shown.
            m_CharData[m_MyCharIndex].m_Animation.StopBattleAnimation();
            CheckGoToArena();
            WaitForPlanetAttack(false);
        }

        private void LockButtonsWhenInQueue(bool forceRelease = false)
        {
            // With forceRelease, everything is unlocked whatever the state.
            LockAllUI(forceRelease);
        }

        /// <summary>
        /// Everything is locked while in the queue unless forceRelease is set.
        /// </summary>
        private void LockAllUI(bool forceRelease = false)
        {
            // For example, CancelArena with forceRelease false locks; any other state, or
            // forceRelease true, unlocks.
            bool lockBtns = (m_BtnState == ArenaState.CancelArena && !forceRelease);

            m_BtnEscape.SwitchElement(lockBtns, true);
            m_BtnBack.SwitchElement(lockBtns, true);
            m_DailyTasksButton.SwitchElement(lockBtns, true);

            // Arena selection is hidden, not just disabled, while locked.
            m_ArenaSelectButton.ShowElement(!lockBtns);

            m_BtnCustomMatch.SwitchElement(lockBtns, true);
            m_BtnCustomMatch.Hide(IsCustomMatchButtonHidden());

            for (int i = 0; i < m_CharData.Count; ++i)
            {
                m_CharData[i].BlockInput(lockBtns);
            }
            TryToLockHeroes(forceRelease);

            // Panels are switched only while they are visible.
            if (m_PnlSkins.Visible)
            {
                m_PnlSkins.Switch(lockBtns, true);
            }
            if (m_PnlLearntSpells.Visible)
            {
                m_PnlLearntSpells.Switch(lockBtns, true);
            }
            m_HeroShortcuts.SwitchShortcuts(lockBtns, true);
            m_BookMan.SwitchBookmarks(lockBtns, true);
        }

        private void TryToLockHeroes(bool forceRelease = false)
        {
            if (m_Heroes.isInitialized())
            {
                // Skipped until the hero scroll initialises. SetupHeroesScroll calls this again at
                // that point.
                bool lockHeroes = (m_BtnState == ArenaState.CancelArena && !forceRelease);

                m_Heroes.SwitchElement(lockHeroes, true);
            }
        }

        private long GetPenaltyTime()
        {
            BuildingArenaPortal arenaPortal = GUIManager.m_MyGameManager.m_BuildingManager.m_ArenaPortal;
            if (arenaPortal != null)
            {
                return arenaPortal.GetPenaltyTimeLeft();
            }
            // Without an arena portal building the penalty is 0.
            return 0;
        }

        private void SetArenaButton()
        {
            // The click handler is cleared before the state's handler is added, so repeated calls
            // never stack several handlers on the button.
            m_BtnAction.m_OnBtnClickClbck = null;

            // This first pass applies the custom-match lock. The NoArenas and Penalty cases then
            // lock the button outright.
            m_BtnAction.SwitchElement(ShouldBlockActionButtonForCustomMatch(), true);

            m_BtnCustomMatch.Hide(IsCustomMatchButtonHidden());

            switch (m_BtnState)
            {
                case ArenaState.NoArenas:
                    m_BtnAction.SwitchElement(true, true);
                    m_BtnCustomMatch.SwitchButton(true, true);
                    m_BtnAction.GiveData(c_NoArenas);
                    m_CustomMatchBlocked.SetActive(false);
                    break;
                case ArenaState.Penalty:
                    m_BtnAction.SwitchElement(true, true);
                    m_BtnCustomMatch.SwitchButton(true, true);
                    long penTime = GetPenaltyTime();
                    // The initial penalty text. UpdatePenalty refreshes it each frame.
                    m_BtnAction.GiveData(LocalizationManager.GetTimeLocalization(penTime));
                    m_CustomMatchBlocked.SetActive(false);
                    break;
                case ArenaState.LoadAssets:
                    m_BtnAction.m_OnBtnClickClbck += LoadArenaAssets;
                    // c_LoadAssets is null, so the button carries no text here.
                    m_BtnAction.GiveData(c_LoadAssets);
                    m_CustomMatchBlocked.SetActive(false);
                    break;
                case ArenaState.GoToArena:
                    m_BtnAction.m_OnBtnClickClbck += RequestArena;
                    m_BtnAction.GiveData(c_Play);
                    m_AssembleTeamButton.SwitchButton(false, false);
                    // In a custom match, the party-count rule may lock Play again and rewrite the
                    // label.
                    BlockPlayButtonIfPartyIsnFull();
                    ApplyForceQueueTimer();
                    break;
                case ArenaState.CancelArena:
                    m_BtnAction.m_OnBtnClickClbck += CancelArena;
                    m_BtnAction.GiveData(c_Cancel);
                    m_BtnCustomMatch.SwitchButton(true, true);
                    m_CustomMatchBlocked.SetActive(false);
                    m_AssembleTeamButton.SwitchButton(true, false);
                    break;
            }
        }

        /// <summary>
        /// Solo players always choose. In a normal party only the in-charge player chooses, and in
        /// a custom match only the creator.
        /// </summary>
        private bool IsCanSelectArena()
        {
            if (!m_CustomMatchMode)
            {
                return !DoIHaveParty() || (!m_CustomMatchMode && IsImInCharge());
            }
            else
            {
                return DoIHaveParty() && (m_CustomMatchMode && IsBoss());
            }
        }

        private void ApplyForceQueueTimer()
        {
            if (m_QueueWillBeForced)
            {
                // A negative timeout hides the label.
                m_BgLabel.SetActive(m_ForceQueueTimeout >= 0);
                // For example, 12 seconds left puts 12 into the format.
                m_Label.text = string.Format(LocalizationManager.GetLocalization("win_pa_fqt"), m_ForceQueueTimeout);
            }
        }

        /// <summary>
        /// Asset loading window. It becomes null once closed, which also stops progress messages.
        /// </summary>
        GUICanvasGenericWin m_WinLoadAssets;
        void LoadArenaAssets(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // The window opens before the version check, so progress can be shown in it.
                    m_WinLoadAssets = GUIManager.m_Instance.OpenArenaAssetLoad();
                    // The portal's arena list, fetched with the arguments shown, decides which
                    // assets are checked.
                    PrefabManager.CheckArenasAssetsVersions(GUIManager.m_MyGameManager.m_BuildingManager.m_ArenaPortal.GetAvailableArenas(null, 0));
                    // If the game already reports ready, completion runs at once. Otherwise
                    // progress and completion callbacks are registered.
                    if (GameHelper.m_Instance.IsGameReady())
                    {
                        AssetsWereLoaded();
                    }
                    else
                    {
                        GameHelper.m_Instance.AddProgressListener(CheckForUpdateMessage);
                        GameHelper.m_Instance.AddCallbackWhenGameIsReady(AssetsWereLoaded);
                    }
                }
            });
        }

        void AssetsWereLoaded()
        {
            CloseLoadAssetsWindow();
            // CheckGoToArena then reads the versions again and overwrites this flag.
            m_LastAssets = true;
            CheckGoToArena();
        }

        void CloseLoadAssetsWindow()
        {
            if(m_WinLoadAssets != null)
            {
                m_WinLoadAssets.CloseAndOpenPrev();
                m_WinLoadAssets = null;
            }
        }

        void CheckForUpdateMessage(int percent)
        {
            if (m_WinLoadAssets == null)
            {
                return;
            }
            // The key is the percent with a sign, e.g. "45%".
            m_WinLoadAssets.SetMessage(LocalizationManager.GetLocalization(percent.ToString() + "%"));
        }

        private void GetDataChange(ref List<int> talents, out HeroType htype, out string playerName, out string playerId, out long penalty)
        {
            PlayerInfo info = GUIManager.m_MyGameManager.m_LandLord;
            // A null list skips talents but the other values are still returned.
            if (talents != null)
            {
                talents.Clear();
                foreach (ScrollTalent talent in GUIManager.m_MyGameManager.m_MyPlayer.m_ActiveTalents)
                {
                    talents.Add(talent.GetBaseTalent().m_TalentIntId);
                }
            }
            htype = info.GetCurrentCharacter().GetPublicInfo().HeroType;
            playerName = info.m_PlayerName;
            playerId = info.PlayerId;

            penalty = 0;

            penalty = GUIManager.m_MyGameManager.m_BuildingManager.m_ArenaPortal.GetPenaltyTimeLeft();
        }

        /// <summary>
        /// Scratch list reused by every CheckDataChange call.
        /// </summary>
        List<int> m_TempTalents;
        /// <summary>
        /// Only the first differing item triggers a party info update, checked in order: hero type,
        /// name, talents, penalty. A changed player id is only recorded and returns without an
        /// update.
        /// </summary>
        private void CheckDataChange()
        {
            if (m_TempTalents == null)
            {
                m_TempTalents = new List<int>();
            }
            else
            {
                m_TempTalents.Clear();
            }
            HeroType htype;
            string playerName;
            string playerId;
            long penalty;
            GetDataChange(ref m_TempTalents, out htype, out playerName, out playerId, out penalty);

            if (!string.Equals(m_CurrPlayerId, playerId))
            {
                m_CurrPlayerId = playerId;
                return;
            }
            // Hero type wins over other changes in the same call. The remaining changes are seen
            // on a later call.
            if (m_CurrHeroType != htype)
            {
                m_CurrHeroType = htype;
                TryUpdatePartyInfo();
            }
            else if (!string.Equals(m_PlayerName, playerName))
            {
                m_PlayerName = playerName;
                TryUpdatePartyInfo();
            }
            else
            {
                // A different talent count copies the new list and updates at once. With equal
                // counts, the first id missing from the new list triggers the copy.
                if (m_CurrTalIds.Count != m_TempTalents.Count)
                {
                    m_CurrTalIds.Clear();
                    foreach (int x in m_TempTalents)
                    {
                        m_CurrTalIds.Add(x);
                    }
                    TryUpdatePartyInfo();
                    return;
                }

                // For example, stored [3,5] and new [3,7]: 5 is missing, so the stored list
                // becomes [3,7] and an update follows.
                int index = -1;
                bool ok = false;
                for (int i = 0; i < m_CurrTalIds.Count; ++i)
                {
                    // Each stored id is searched in the new list, so the same ids in a different
                    // order trigger nothing.
                    index = m_TempTalents.FindIndex(x => x.Equals(m_CurrTalIds[i]));
                    if (index < 0)
                    {
                        m_CurrTalIds.Clear();
                        foreach (int x in m_TempTalents)
                        {
                            m_CurrTalIds.Add(x);
                        }
                        ok = true;
                    }
                    if (ok)
                    {
                        break;
                    }
                }

                // The penalty counts only when it is positive and differs from the last seen
                // value. A penalty running out to 0 does not trigger an update by itself.
                if (penalty > 0 && m_CurrPenalty != penalty)
                {
                    m_CurrPenalty = penalty;
                    ok = true;
                }
                if (ok)
                {
                    TryUpdatePartyInfo();
                }
            }
        }

        private void TryUpdatePartyInfo()
        {
            // Asks the game manager to send our updated party info.
            GUIManager.m_MyGameManager.UpdatePlayerPartyInfo();
        }

        /// <summary>
        /// Decides the button state. No arenas, then outdated assets, then penalty, then whether we
        /// can still queue; otherwise we are queued.
        /// </summary>
        private void CheckGoToArena()
        {
            // Does nothing while hidden. After opening, the page build reaches this through
            // CameraLanded and UpdateContent.
            if (Hidden)
            {
                return;
            }

            List<string> availableArenas = GUIManager.m_MyGameManager.m_BuildingManager.m_ArenaPortal.GetAvailableArenas();
            if (availableArenas == null || availableArenas.Count == 0)
            {
                BtnState = ArenaState.NoArenas;
                LState = LabelState.None;
                // Each branch also sets the team panel's queue flag to match the chosen state.
                m_AssembleTeam.PlayerInQueue = false;
            }
            else
            {
                // Asset versions are checked again on every call.
                m_LastAssets = PrefabManager.isLastVersion(availableArenas);
                if (!m_LastAssets)
                {
                    BtnState = ArenaState.LoadAssets;
                    m_AssembleTeam.PlayerInQueue = false;
                    LState = LabelState.None;
                }
                else
                {
                    if (!DoIHaveParty())
                    {
                        long penalty = GUIManager.m_MyGameManager.m_BuildingManager.m_ArenaPortal.GetPenaltyTimeLeft();
                        if (penalty > 0)
                        {
                            BtnState = ArenaState.Penalty;
                            m_AssembleTeam.PlayerInQueue = false;
                            LState = LabelState.None;
                        }
                        else if (GUIManager.m_MyGameManager.m_RequestManager.CanAddToQueue())
                        {
                            BtnState = ArenaState.GoToArena;
                            m_AssembleTeam.PlayerInQueue = false;
                            LState = LabelState.None;
                        }
                        else
                        {
                            BtnState = ArenaState.CancelArena;
                            m_AssembleTeam.PlayerInQueue = true;
                            m_AssembleTeamButton.SwitchButton(true, false);
                            LState = LabelState.BattleSearch;
                        }

                        // The solo path ends here.
                        return;
                    }
                    else
                    {
                        PartyInfo party = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();
                        bool allInQueue = true;
                        PartyMember currMember = null;
                        List<PartyMember> members = party.GetMembers();
                        // Stops at the first other member who is not queued.
                        for (int i = 0; i < members.Count; ++i)
                        {
                            if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(members[i].GetPlayerId()))
                            {
                                continue;
                            }
                            currMember = members[i];
                            if (!RequestManager.IsInQueue(currMember.GetQueueState()))
                            {
                                allInQueue = false;
                                break;
                            }
                        }
                        // The penalty check runs before the queue check, as in the solo path.
                        long penalty = GUIManager.m_MyGameManager.m_BuildingManager.m_ArenaPortal.GetPenaltyTimeLeft();
                        if (penalty > 0)
                        {
                            BtnState = ArenaState.Penalty;
                            m_AssembleTeam.PlayerInQueue = false;
                            LState = LabelState.None;
                        }
                        else if (GUIManager.m_MyGameManager.m_RequestManager.CanAddToQueue())
                        {
                            BtnState = ArenaState.GoToArena;
                            m_AssembleTeam.PlayerInQueue = false;
                            LState = LabelState.None;
                        }
                        else
                        {
                            BtnState = ArenaState.CancelArena;
                            m_AssembleTeam.PlayerInQueue = true;
                            m_AssembleTeamButton.SwitchButton(true, false);
                            // In a party the search label shows only when every other member is
                            // queued too.
                            LState = allInQueue ? LabelState.BattleSearch : LabelState.None;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sides are updated before teams are rearranged. The load list is cleared before slots
        /// refill it.
        /// </summary>
        private void CheckMembers()
        {
            CheckIfWeStillInParty();
            if (UpdateSides())
            {
                RearrangeTeams();
            }

            // The load list is emptied even while inactive. The slot filling below refills it.
            m_HeroesToLoad.Clear();

            // Sides and teams update while inactive; slot filling does not.
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (!DoIHaveParty())
            {
                ClearPartyMembers();
            }
            else
            {
                UpdatePartyMembers();
            }

            // The button is rebuilt after the slots change.
            SetArenaButton();
        }

        private void CheckIfWeStillInParty()
        {
            var party = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
            // Custom match mode ends once party info reports no party. Null party info keeps the
            // mode.
            if (m_CustomMatchMode && party != null && !party.HasParty())
            {
                ExitCustomMatchMode();
            }
        }

        private void BlockCustomMatchIfMainHouseLevelIsTooLow()
        {
            var building = GameManager.GetGameManager().m_BuildingManager;
            // Without a building manager or a main house, the previous value stays.
            if (building != null)
            {
                var mainHouse = GameManager.GetGameManager().m_BuildingManager.m_MainHouse;
                if (mainHouse != null)
                {
                    // For example, level 3 below a minimum of 5 disables the button, and 5 allows
                    // it.
                    m_CustomMatchButtonDisabled = mainHouse.m_Level < CommonParameters.GetCustomMatchInfo().GetMinMainHouse();
                }
            }
        }

        /// <summary>
        /// A custom match needs exactly 6 accepted members before Play is allowed. In the Cancel
        /// state the button stays usable so the player can still leave the queue.
        /// </summary>
        private bool ShouldBlockActionButtonForCustomMatch()
        {
            return m_CustomMatchMode && GetAcceptedPartyMembersCount() != 6 && !(BtnState == ArenaState.CancelArena);
        }

        private int GetAcceptedPartyMembersCount()
        {
            return m_AssembleTeam.GetAcceptedPartyMembersCount();
        }

        /// <summary>
        /// Spectators are removed from view and never take a slot. Members who left are cleared
        /// last.
        /// </summary>
        private void UpdatePartyMembers()
        {
            var members = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().GetMembers();
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].IsSpectator())
                {
                    RemoveSpectratorFromPartyView(members[i]);
                }

                if (members[i].IsSpectator() || GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(members[i].GetPlayerId()))
                {
                    continue;
                }

                // Each member is placed in a slot on its own team. A full team leaves the member
                // unshown.
                AssignPartyMemberToSlot(members[i]);
            }

            // All reloads collected above are prepared together.
            LoadHeroAsset();

            RemoveMembersWhoArentInParty(members);
        }

        void RemoveSpectratorFromPartyView(PartyMember member)
        {
            // The slot is found by ordinal id match, then its model is removed and the slot is
            // reopened for invites.
            PreArenaCharData spectator = m_CharData.Find(x => string.CompareOrdinal(member.GetPlayerId(), x.m_PlayerId) == 0);
            if (spectator != null)
            {
                GUI3DWorld.RemoveGameObject(spectator.m_Model);
                spectator.RemoveModel();
                spectator.SetCanInvite();
            }
        }

        void RemoveMembersWhoArentInParty(List<PartyMember> members)
        {
            // Slot 0 is ours and is never cleared here.
            for (int i = 1; i < m_CharData.Count; ++i)
            {
                // A slot whose id matches no member is cleared. Empty slots match nothing, so they
                // are reset again each time.
                PartyMember member = members.Find(x => x.GetPlayerId().Equals(m_CharData[i].GetPlayerId()));

                if (member == null)
                {
                    GameObject gobj = m_CharData[i].m_Model;
                    if (gobj != null)
                    {
                        GUI3DWorld.RemoveGameObject(gobj);
                        m_CharData[i].RemoveModel();
                    }
                    m_CharData[i].SetCanInvite();
                }
            }
        }

        private void AssignPartyMemberToSlot(PartyMember member)
        {
            // A member on the enemy team switches the window into custom match mode before the
            // slot search.
            EnterCustomMatchModeIfMemberFromAnotherParty(member);

            IPreArenaCharacterSlot slot = FindSlotForMember(member);
            // A null slot means that team has no free place.
            if (slot != null)
            {
                AssignPartyMemberToSlot(member, slot);
            }
        }

        private void AssignPartyMemberToSlot(PartyMember partyMember, IPreArenaCharacterSlot characterSlotData)
        {
            // A member with an instance id has full data; otherwise the slot shows a waiting state
            // without a model.
            if (partyMember.HasInstanceId())
            {
                AssignFullInfoToSlot(partyMember, characterSlotData);
            }
            else
            {
                AssignWaitInfoToSlot(partyMember, characterSlotData);
            }
        }

        private static void AssignWaitInfoToSlot(PartyMember partyMember, IPreArenaCharacterSlot characterSlotData)
        {
            // The cast gives null for other slot kinds, which then only get the wait state.
            PreArenaCharData playerTeamCharData = characterSlotData as PreArenaCharData;
            if (playerTeamCharData != null && playerTeamCharData.m_Model != null)
            {
                GUI3DWorld.RemoveGameObject(playerTeamCharData.m_Model);
                playerTeamCharData.RemoveModel();
            }
            characterSlotData.SetAcceptedWait(partyMember);
        }

        private void AssignFullInfoToSlot(PartyMember partyMember, IPreArenaCharacterSlot characterSlotData)
        {
            PreArenaCharData playerTeamCharData = characterSlotData as PreArenaCharData;
            // Models are removed here when a reload is needed. The assets load later in
            // LoadHeroAsset.
            bool needLoadAsset = UpdateSkinInSlot(partyMember, playerTeamCharData);
            bool inQueue = RequestManager.IsInQueue(partyMember.GetQueueState());

            string playerName = partyMember.GetPlayerName();
            if (string.IsNullOrEmpty(playerName))
            {
                // A missing name is looked up in the join cache.
                m_PlayerIdToNameForParty.TryGetValue(partyMember.GetPlayerId(), out playerName);
            }

            // The slot receives the member data and whether that member is queued.
            characterSlotData.SetAcceptedFull(partyMember, inQueue);
            if (needLoadAsset)
            {
                m_HeroesToLoad.Add(new HeroesToLoad(partyMember.GetHeroType(), partyMember.GetActiveSkin()));
            }
            else if (playerTeamCharData != null)
            {
                // Battle animation only while the member is queued and online.
                bool battleAnimation = inQueue && partyMember.IsOnline();
                playerTeamCharData.SwitchBattleAnimation(battleAnimation);
            }
        }

        private static bool UpdateSkinInSlot(PartyMember partyMember, PreArenaCharData playerTeamCharData)
        {
            if (playerTeamCharData != null)
            {
                // Reload when there is no model or the hero type or skin changed.
                bool needLoadAsset = playerTeamCharData.m_Model == null || playerTeamCharData.m_Info.m_HType != partyMember.GetHeroType() || !string.Equals(partyMember.GetActiveSkin(), playerTeamCharData.m_Info.m_ActiveSkin);
                if (needLoadAsset)
                {
                    if (playerTeamCharData.m_Model != null)
                    {
                        GUI3DWorld.RemoveGameObject(playerTeamCharData.m_Model);
                        playerTeamCharData.RemoveModel();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prefers the member's own slot on the right team, then the first empty slot there.
        /// Returns null when the team is full.
        /// </summary>
        private IPreArenaCharacterSlot FindSlotForMember(PartyMember member)
        {
            // The team side comes from comparing the member's party number with ours.
            bool isMemberInPlayerTeam = member.GetPartyNumber() == m_PlayerPartyNumber;
            // A player shown on the other team does not match, so after a team switch they move to
            // a free slot on the new side.
            IPreArenaCharacterSlot slot = m_CharData.Find(x => string.Equals(x.GetPlayerId(), member.GetPlayerId()) && x.IsPlayerTeam() == isMemberInPlayerTeam);
            if (slot == null)
            {
                // An empty slot has a null or empty player id.
                slot = m_CharData.Find(x => string.IsNullOrEmpty(x.GetPlayerId()) && x.IsPlayerTeam() == isMemberInPlayerTeam);
            }

            return slot;
        }

        private void EnterCustomMatchModeIfMemberFromAnotherParty(PartyMember partyMember)
        {
            // A member in the other team means a custom match. This switches the mode without the
            // team init and chat reset that EnterCustomMatchMode does.
            if (partyMember.GetPartyNumber() == m_EnemyPartyNumber && !m_CustomMatchMode)
            {
                //enter custom match mode
                m_CustomMatchMode = true;
                OnEnterCustomMatchMode();
            }
        }

        private void ClearPartyMembers()
        {
            for (int i = 0; i < m_CharData.Count; ++i)
            {
                // Every slot except ours is emptied and reopened for invites.
                if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(m_CharData[i].GetPlayerId()))
                {
                    continue;
                }
                GameObject gobj = m_CharData[i].m_Model;
                if (gobj != null)
                {
                    GUI3DWorld.RemoveGameObject(gobj);
                    m_CharData[i].RemoveModel();
                }
                m_CharData[i].SetCanInvite();
            }
        }

        private void RearrangeTeams()
        {
            // If a shown member sits on the wrong team, all other slots are reset for refilling.
            if (!IsPlayerInRightTeam())
            {
                for (int i = 0; i < m_CharData.Count; i++)
                {
                    if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(m_CharData[i].GetPlayerId()))
                    {
                        continue;
                    }
                    // Reset slots are refilled by the member pass in CheckMembers.
                    m_CharData[i].SetCanInvite();
                }
            }
        }

        private bool IsPlayerInRightTeam()
        {
            var party = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
            if (party == null)
            {
                return true;
            }

            foreach (var player in m_CharData)
            {
                var member = party.GetMember(player.GetPlayerId());
                
                if (member != null)
                {
                    // Only slots on our side are checked. A member shown there with a different
                    // party number fails the check.
                    if (player.IsPlayerTeam() && member.GetPartyNumber() != m_PlayerPartyNumber)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool UpdateSides()
        {
            var party = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
            if (party != null)
            {
                // Looks us up by the game manager's player id.
                var playerMember = party.GetMember(GameManager.GetGameManager().m_MyPlayerId);
                if (playerMember != null)
                {
                    if (playerMember.IsSpectator())
                    {
                        return false;
                    }

                    int playerTeam = playerMember.GetPartyNumber();

                    m_PlayerPartyNumber = playerMember.GetPartyNumber();
                    // For example, team 2 gives enemy 1, and team 1 or any other number gives
                    // enemy 2.
                    m_EnemyPartyNumber = m_PlayerPartyNumber == DEFAULT_PLAYER_TEAM ? DEFAULT_ENEMY_TEAM : DEFAULT_PLAYER_TEAM;

                    // Party numbers come from our own membership. The enemy side is whichever of 1
                    // and 2 we are not on. A spectator keeps the previous numbering.
                    return playerTeam != m_PlayerPartyNumber;
                }
            }

            return false;
        }

        private void CheckOtherPagesActionButtons()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            // Outside the early return, custom match mode and the planet buttons follow the party
            // state.
            CheckImInParty();

            SwitchAttackButtons();
        }

        public override void UpdateObject(float time)
        {
            // Per-frame order: timers first, then energy, slots, camera, heroes and the input
            // blocker.
            UpdateBattleSearch(time);
            UpdatePenalty();
            if (m_DailyTasksButton.isUpdateAllowed())
            {
                m_DailyTasksButton.UpdateObject(time);
            }
            UpdateEnergy(time);
            UpdateCharData(time);
            UpdateCamera();
            UpdateHeroes(time);
            UpdateRaycastBlocker(time);
        }

        private void UpdateHeroes(float time)
        {
            m_Heroes.UpdateObject(time);
        }

        /// <summary>
        /// The label changes only on whole seconds, e.g. 2.7 s shows 2.
        /// </summary>
        private void UpdateBattleSearch(float time)
        { 
            if (LState == LabelState.BattleSearch)
            {
                if (m_PrevBattleWaitTimer < (long)m_BattleWaitTimer)
                {
                    m_PrevBattleWaitTimer = (long)m_BattleWaitTimer;
                    m_LabelTime.text = LocalizationManager.GetTimeLocalization(m_PrevBattleWaitTimer);
                }

                // Time is added after the check, so a new second appears on the following frame.
                m_BattleWaitTimer += time;
            }
        }

        /// <summary>
        /// Refreshed every frame; at 0 the button state is re-evaluated.
        /// </summary>
        private void UpdatePenalty()
        {
            if (BtnState == ArenaState.Penalty)
            {
                m_PenaltyTimeLeft = GUIManager.m_MyGameManager.m_BuildingManager.m_ArenaPortal.GetPenaltyTimeLeft();
                m_BtnAction.GiveData(LocalizationManager.GetTimeLocalization(m_PenaltyTimeLeft));
                // A finished penalty recomputes the button state and the tutorial.
                if (m_PenaltyTimeLeft <= 0)
                {
                    CheckGoToArena();
                    GuideTutorial();
                }
            }   
        }

        private void UpdateEnergy(float time)
        {
            // Energy is polled on every frame rather than taken from an event.
            m_CurrEnergy = GUIManager.m_MyGameManager.m_LandLord.Energy;
            if (m_PrevEnergy != m_CurrEnergy)
            {
                m_PrevEnergy = m_CurrEnergy;
                UpdateEnergyPrice();
            }

            if (m_PreAttackEnergyBlock.isUpdateAllowed())
            {
                m_PreAttackEnergyBlock.UpdateObject(time);
            }
        }

        private void UpdateCharData(float time)
        {
            for (int i = 0; i < m_CharData.Count; ++i)
            {
                // Each slot updates only when it allows updates.
                if (m_CharData[i].isUpdateAllowed())
                {
                    m_CharData[i].UpdateObject(time);
                }
            }
        }

        private void UpdateCamera()
        {
            if (m_CameraLanded)
            {
                // Slots follow the camera while it animates, and the flag clears once the
                // animation stops.
                if (GUI3DWorld_New.IsAnimating())
                {
                    CalcPosRelativeToCam();
                }
                else
                {
                    m_CameraLanded = false;
                }
            }
        }

        /// <summary>
        /// True while input is blocked for a planet attack. It also makes OnBtnEscape ignore
        /// Escape.
        /// </summary>
        bool m_WaitForPlanetAttack = false;

        /// <summary>
        /// Maximum seconds of input blocking after a successful attack or revenge request.
        /// </summary>
        private float c_RaycasrBlockMaxTime = 5f;
        private float m_RaycastBlockCurrTime;
        /// <summary>
        /// Input blocking ends after 5 s even if no attack scene arrives.
        /// </summary>
        void UpdateRaycastBlocker(float time)
        {
            if (m_WaitForPlanetAttack)
            {
                // Counts down frame time, for example 5 − 0.016 on each frame at 60 fps.
                m_RaycastBlockCurrTime -= time;
                if (m_RaycastBlockCurrTime <= 0)
                {
                    WaitForPlanetAttack(false);
                }
            }
        }


        void HeroesStart()
        {
            // Builds the toggles once the scroll is ready and tries tutorial guidance again.
            SetupHeroesScroll();
            GuideTutorial();
        }

        void SetupHeroesScroll()
        {
            // Skipped while hidden or before init. Each caller runs this again later.
            if (m_Heroes.isInitialized() && !Hidden)
            {                
                // The toggle count equals the number of heroes to show.
                m_Heroes.Setup_New(this, m_HeroesToShow.Count, PrfUIUnsortBuffered.TglCharCountTimePre);
                TryToLockHeroes();
            }
        }

        void UpdateHeroesData()
        {
            if (!m_Heroes.isInitialized())
            {
                return;
            }
            var toggles = m_Heroes.GetToggles();
            CharacterInfo info = null;
            int amount = 0;
            // Toggle i is matched with m_HeroesToShow[i], so both lists must keep the same length
            // and order.
            for (int i = 0; i < toggles.Count; ++i)
            {
                info = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_HeroesToShow[i]);
                // The coin amount depends on the current page.
                amount = GetCoinsCount(info);
                toggles[i].m_IDatable.GiveData(info, m_HeroesToShow[i], GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId, amount);
            }
        }

        void SetupHeroesSubscription(PrefabBufferAdvanced.PrefabInfoRUI gobj, int index)
        {
            CharacterInfo info = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_HeroesToShow[index]);
            var infoToggl = gobj as PrefabBufferAdvanced.PrefabInfoToggle;            
            CharToggle tgl = infoToggl.m_CharToggle;
            // Group membership makes the toggles mutually exclusive.
            tgl.group = m_TglGroup;
            // Assigned rather than added, so each recycled toggle has one handler.
            tgl.m_OnClickClbck_New = SwitchChar;
            int amount = GetCoinsCount(info);
            tgl.GiveData(info, m_HeroesToShow[index], GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId, amount);
        }

        /// <summary>
        /// The first-win bonus shows only on the arena page and only if it is still available
        /// today.
        /// </summary>
        private int GetCoinsCount(CharacterInfo charInfo)
        {
            int amount = 0;
            // Null character info, for a hero not owned, gives 0.
            if (ArenaMode() && charInfo != null)
            {
                var player = GUIManager.m_MyGameManager.m_LandLord;
                if (player.BonusesInfo.GetDailyBonusesInfo().GetFirstHeroesWinBonusInfo().CanGetBonusToday(charInfo.GetPublicInfo().HeroType))
                {
                    amount = CommonParameters.GetBonusesInfo().GetDailyBonusesInfo().GetFirstHerosWinBonusInfo().GetReward().m_Value;
                }
            }
            return amount;
        }

        private void PartyChangeTeams(PartyMember member1, PartyMember member2)
        {
            // A team switch rebuilds every other slot from scratch.
            ClearPartyMembers();
            CheckMembers();
        }

        /// <summary>
        /// Caches the name for later updates that lack one, and reposts chat invites that were sent
        /// before.
        /// </summary>
        private void PartyJoin(DorsaLor.Info.OnPartyJoinedEventArgs args)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            CheckOtherPagesActionButtons();

            // Our own join only rebuilds the button.
            if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(args.PlayerId))
            {
                SetArenaButton();
                return;
            }
            // The first name seen for an id is kept.
            if (!m_PlayerIdToNameForParty.ContainsKey(args.PlayerId))
            {
                m_PlayerIdToNameForParty.Add(args.PlayerId, args.PlayerName);
            }

            CheckGoToArena();
            CheckMembers();

            // Invites are posted again after the slots are refreshed.
            ResentInviteIfNeeded();
        }

        private void PartyLeave(OnLeavePartyArgs args)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
   
            CheckOtherPagesActionButtons();

            // Slot data is reset before the state and slot checks run.
            TryRemoveFromData(args.PlayerId);
            CheckGoToArena();
            CheckMembers();

            // Our own leave does not post invites again.
            if (!GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(args.PlayerId))
            {
                ResentInviteIfNeeded();
            }
        }

        private void ResentInviteIfNeeded()
        {
            // Posts again to each room already invited to, without the 10 s gap check.
            if (m_ShouldResendInviteToGlobalChat)
            {
                DoSendInviteToChat(ChatRoom.ChatType.Global);
            }

            if (m_ShouldResendInviteToGuildChat)
            {
                DoSendInviteToChat(ChatRoom.ChatType.Guild);
            }
        }

        /// <summary>
        /// Our own slot returns to our own data; other slots are emptied for invites.
        /// </summary>
        private void TryRemoveFromData(string playerId)
        {
            // Finds the first slot holding the id. If none holds it, there is nothing to do.
            PreArenaCharData playerTeamCharData = m_CharData.Find(x => string.Equals(x.m_PlayerId, playerId));
            if (playerTeamCharData != null)
            {
                if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(playerId))
                {
                    PlayerInfo pInfo = GUIManager.m_MyGameManager.m_LandLord;
                    CharacterInfo charInfo = pInfo.GetCurrentCharacter();
                    // Talents come from the current game player.
                    List<ScrollTalent> talents = pInfo.GetCurrentGamePlayer().m_ActiveTalents;
                    Room.RoomType roomType = GetMyPlayerPartyRoomType();
                    playerTeamCharData.SetPlayer(pInfo, charInfo.GetPublicInfo().HeroType, roomType, talents, charInfo.GetPublicInfo().ActiveSkin, true);
                }
                else
                {
                    if (playerTeamCharData.m_Model != null)
                    {
                        GUI3DWorld.RemoveGameObject(playerTeamCharData.m_Model);
                        playerTeamCharData.RemoveModel();
                    }
                    playerTeamCharData.SetCanInvite();
                }
            }
        }

        private void PartyOffline(OnOfflinePartyArgs args)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            CheckOtherPagesActionButtons();

            // Our own offline event changes nothing else. Other members refresh state and slots.
            if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(args.PlayerId))
            {
                return;
            }

            CheckGoToArena();
            CheckMembers();
        }

        private void PartyUpdate(OnUpdatePartyMemberInfoArgs args)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (m_ArenaWasReady)
            {
                return;
            }

            // Planet buttons update even for our own changes. Slots refresh only for other
            // members.
            CheckOtherPagesActionButtons();

            if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(args.Member.GetPlayerId()))
            {
                return;
            }

            CheckGoToArena();
            CheckMembers();
        }

        private void PartyReject(OnDeclineInviteArgs args)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            CheckOtherPagesActionButtons();

            if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(args.PlayerId))
            {
                return;
            }

            // Declines refresh slots only, and the button state is left as it is.
            CheckMembers();
        }

        private bool MustCompleteTutorialFirst()
        {
            if (!GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.IsArenaTutorialComplete())
            {
                // Shows a fixed English message and blocks the action.
                GUIEventManager.OnMessageShow("Complete the arena tutorial first", GUICanvasMessage.Kind.Normal);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists guild members who are in guild chat, without us, party members or slot occupants.
        /// More than 1 member is needed because one entry is us.
        /// </summary>
        private void ShowInvitePanel(IPreArenaCharacterSlot characterSlotData)
        {
            if (MustCompleteTutorialFirst())
            {
                return;
            }
            List<Mate> guildMembers = null;
            PartyInfo partyMembers = null;

            // Without chat login or a guild room, the lists stay null when the panel opens.
            if (Chat.GetInstance().IsLogin())
            {
                ChatRoom guildRoom = Chat.GetInstance().GetRoom(ChatRoom.ChatType.Guild);
                if (guildRoom != null)
                {
                    var allGuildMembers = GUIManager.m_MyGameManager.m_LandLord.Guild.GetMembers();
                    var chatMates = guildRoom.GetMembers();
                    partyMembers = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();

                    guildMembers = new List<Mate>();

                    if (allGuildMembers.Count > 1)
                    {
                        for (int i = 0; i < allGuildMembers.Count; ++i)
                        {
                            if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(allGuildMembers[i].GetId()))
                            {
                                continue;
                            }

                            for (int j = 0; j < chatMates.Count; ++j)
                            {
                                if (string.Equals(chatMates[j].GetPlayerId(), allGuildMembers[i].GetId()))
                                {
                                    string guildId = GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildId();
                                    DorsaLor.Guild.GuildApi.GuildType guildType = GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildType();
                                    guildMembers.Add(new Mate(chatMates[j].GetPlayerId(), allGuildMembers[i].GetName(), guildId, guildType));
                                    break;
                                }
                            }
                        }

                        if (partyMembers != null)
                        {
                            List<PartyMember> partyRoomMates = partyMembers.GetMembers();
                            for (int i = 0; i < partyRoomMates.Count; ++i)
                            {
                                // Party members are removed by id.
                                int idx = guildMembers.FindIndex(x => string.Equals(x.m_Id, partyRoomMates[i].GetPlayerId()));
                                if (idx >= 0)
                                {
                                    guildMembers.RemoveAt(idx);
                                }
                            }
                        }

                        // Slot occupants are removed too, skipping our own slot.
                        for (int i = 1; i < m_CharData.Count; ++i)
                        {
                            int idx = guildMembers.FindIndex(x => string.Equals(x.m_Id, m_CharData[i].m_PlayerId));
                            if (idx >= 0)
                            {
                                guildMembers.RemoveAt(idx);
                            }
                        }

                    }
                }
            }

            // InviteClick receives the chosen player and the clicked slot.
            GUIManager.m_Instance.PnlGroupInvite.Show(this, characterSlotData, guildMembers, partyMembers, m_CharDataSlots, InviteClick);
        }

        private void RemovePlayer(PreArenaCharData characterSlotData)
        {            
            if (DoIHaveParty())
            {
                var member = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().GetMember(characterSlotData.m_PlayerId);
                if (member != null)
                {
                    // Removing ourselves leaves the party, and anyone else is kicked.
                    if (GUIManager.m_MyGameManager.m_LandLord.isMyPlayer(characterSlotData.m_PlayerId))
                    {
                        GUIManager.m_MyGameManager.LeaveParty();
                    }
                    else
                    {
                        GUIManager.m_MyGameManager.KickFromParty(characterSlotData.m_PlayerId);
                    }
                }
                else
                {
                    // A slot not backed by a party member is just reset locally.
                    TryRemoveFromData(characterSlotData.m_PlayerId);
                }
            }
            else
            {
                TryRemoveFromData(characterSlotData.m_PlayerId);
            }
        }

        /// <summary>
        /// A custom match allows up to 6 members and a normal party 3; a full party gets the limit
        /// message.
        /// </summary>
        private void InviteClick(IPreArenaCharacterSlot characterSlotData, string playerId)
        {
            // An empty id does nothing.
            if (!string.IsNullOrEmpty(playerId))
            {
                var party = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();
                // For example, a normal party of 2 may invite a third member, while at 3 the limit
                // message shows.
                if (!party.HasParty() || (m_CustomMatchMode && party.GetMembers().Count < 6) || (!m_CustomMatchMode && party.GetMembers().Count < 3))
                {
                    if (!m_CustomMatchMode)
                    {
                        GUIManager.m_MyGameManager.InviteToParty(playerId);
                    }
                    else
                    {
                        // In a custom match the invite carries the team of the slot that was
                        // clicked.
                        GUIManager.m_MyGameManager.InviteToParty(playerId, characterSlotData.IsPlayerTeam() ? m_PlayerPartyNumber : m_EnemyPartyNumber);
                    }

                    // The slot waits for the answer with the invited id.
                    characterSlotData.SetConfirmWait(playerId);
                }
                else
                {
                    GUIEventManager.OnMessageShow(c_MaxInvitesSent, GUICanvasMessage.Kind.Normal);
                }
                // The panel closes after any choice with a non-empty id.
                GUIManager.m_Instance.PnlGroupInvite.Hide(true, false);
            }
        }

        /// <summary>
        /// No character id means the hero is not owned, so it is only previewed. Another owned
        /// character is switched on the server. Our current character only refreshes the preview.
        /// </summary>
        private void SwitchChar(ComplexToggle tgl)
        {
            CharToggle slot = tgl.GetComponent<CharToggle>();
            if (string.IsNullOrEmpty(slot.m_CharId))
            {
                // Previewing skips any server switch. Assets load first under a wait overlay.
                m_FakeHeroType = slot.m_HType;
                PrefabManager.m_Instance.PrepareHeroAssets(m_FakeHeroType, null);
                GUIManager.m_Instance.SwitchWait(true, false);
                GameHelper.EventGameLoadingComplete clbck = delegate ()
                {
                    GUIManager.m_Instance.SwitchWait(false, false);
                    SetMyCharModel(m_FakeHeroType, string.Empty);
                    SetMyCharHeroType(m_FakeHeroType);
                    m_PnlSkins.FakeSkinData(m_FakeHeroType, string.Empty, false);
                    m_PnlLearntSpells.FakeTalentData(m_FakeHeroType, false);
                    SwitchActionButtonGroupsForBuySkin();
                };
                if (GameHelper.m_Instance.IsGameReady())
                {
                    // Runs at once when the game is ready, otherwise when GameHelper reports
                    // ready.
                    clbck();
                }
                else
                {
                    GameHelper.m_Instance.AddCallbackWhenGameIsReady(clbck);
                }
            }
            else
            {
                // For another owned character, the panels show its data now and the model updates
                // when CharSwitch arrives.
                if (!string.Equals(slot.m_CharId, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId))
                {
                    CharacterInfo selectedHero = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(slot.m_CharId);
                    if (selectedHero != null)
                    {
                        m_PnlSkins.FakeSkinData(selectedHero.GetPublicInfo().HeroType, selectedHero.GetPublicInfo().ActiveSkin, true);
                        m_PnlLearntSpells.FakeTalentData(selectedHero.GetPublicInfo().HeroType, true);
                    }
                    GUIManager.m_MyGameManager.SwitchCharacter(slot.m_CharId);
                }
                else
                {
                    // Same character but a different hero shown: the preview returns to our hero
                    // and active skin.
                    if (m_FakeHeroType != slot.m_HType)
                    {
                        string skin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;
                        m_FakeHeroType = slot.m_HType;
                        SetMyCharModel(m_FakeHeroType, skin);
                        SetMyCharHeroType(m_FakeHeroType);
                        m_PnlSkins.FakeSkinData(m_FakeHeroType, skin, false);
                        m_PnlLearntSpells.FakeTalentData(m_FakeHeroType, false);
                        SwitchActionButtonGroupsForBuySkin();
                    }
                }
            }
        }

        /// <summary>
        /// afterCreate means a new hero was just bought, so it plays the salute and rebuilds the
        /// hero list.
        /// </summary>
        private void CharSwitch(bool success, bool afterCreate)
        {
            if (Hidden)
            {
                return;
            }

            if (success)
            {
                if (!afterCreate)
                {
                    SetupMyChar();
                    SwitchActionButtonGroupsForBuySkin();
                    // During the camera flight, CameraLanded runs the update later.
                    if (isCameraFlying())
                    {
                        return;
                    }
                    UpdateContent();
                }
                else
                {
                    // A new hero plays the salute, rebuilds the toggles, refreshes the groups and
                    // reports data changes.
                    PlaySalut();
                    SetupHeroesScroll();
                    SwitchActionButtonGroupsForBuySkin();
                    CheckDataChange();
                    CheckOtherPagesActionButtons();
                }
            }
        }

        void BuySkin(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    PublicInfo myCharInfo = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo();
                    JSONClass skins = ShopParameters.GetAllSkins(StringBuffer.GetStringFromEnum(myCharInfo.HeroType));
                    if (skins != null)
                    {
                        foreach (KeyValuePair<string, JSONNode> kvp in skins)
                        {
                            if (string.Equals(kvp.Key, m_PutOnSkin))
                            {
                                // Opens the purchase confirmation for the skin on display.
                                // Approval calls SkinPurchaseApproved.
                                GUIManager.m_Instance.OpenBuyHeroSkinForCrystals(kvp.Value as JSONClass, kvp.Key, SkinPurchaseApproved);
                                break;
                            }
                        }

                    }
                }
            });
        }

        void SkinPurchaseApproved()
        {         
            string charId = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetCharacterId();
            // Buys the skin on display for our current character. BuySkinResponse handles the
            // reply.
            InstanceErrors err = GUIManager.m_MyGameManager.m_MyPlayer.BuySkin(charId, m_PutOnSkin, null);
            if (err == InstanceErrors.ErrorNone)
            {
                GUIManager.m_Instance.SwitchWait(true);
            }
            else
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(err), GUICanvasMessage.Kind.Normal);
            }
        }

        void BuySkinResponse(RequestStatus status)
        {
            GUIManager.m_Instance.SwitchWait(false);
            if (status == RequestStatus.Success)
            {
                PlaySalut();
                SwitchActionButtonGroupsForBuySkin();
                // Rechecks our data, so any change reaches the party info.
                CheckDataChange();
            }
        }       

        void PlaySalut()
        {
            m_CharData[m_MyCharIndex].SwitchDancingAnimation(true);
            // Needs our slot's model loaded, since the fireworks attach to its transform.
            PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Fireworks_BuySkin, m_CharData[m_MyCharIndex].m_Model.transform);       
        }

        void ChangeSkinResponse(RequestStatus status)
        {
            GUIManager.m_Instance.SwitchWait(false);
            if (status == RequestStatus.Success)
            {
                string skin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;
                // Rebuilds our model with the new active skin on the hero shown.
                SetMyCharModel(m_FakeHeroType, skin);
                SwitchActionButtonGroupsForBuySkin();
                CheckDataChange();
            }
        }

        void PutOnSelectedSkin(string skin)
        {
            // Previews the chosen skin, and shows the buy group if we do not own it.
            SetMyCharModel(m_FakeHeroType, skin);
            SwitchActionButtonGroupsForBuySkin();
        }

        private void TalentActivate(string charId, TalentBase talent)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            // A talent change refreshes our slot and reports the change.
            SetMyCharData();
            CheckDataChange();
        }

        protected override void GuideTutorial()
        {
            base.GuideTutorial();
            if (m_Tutorial.TType != GUITut.Tut.None)
            {
                // Bookmarks are blocked during any tutorial.
                m_Tutorial.m_TutUIBlocker.AddElement(this, m_BookMan);
            }
            // Further steps wait for heroes, bookmarks and a landed camera. Each of those paths
            // calls this method again.
            if (!m_Heroes.isInitialized())
            {
                return;
            }
            if (!m_BookMan.Initialized)
            {
                return;
            }
            if (isCameraFlying())
            {
                return;
            }
            switch(m_Tutorial.TType)
            {
                // Arena tutorial: everything except Play is blocked, and the arrow points at Play
                // while we can still queue.
                case GUITut.Tut.GoToArena:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBack);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnEscape);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    LockHeroSwitchForTutorial(true);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BookMan);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlLearntSpells);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlSkins);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_HeroShortcuts);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_DailyTasksButton);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_ArenaSelectButton);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCustomMatch);
                    for (int i = 1; i < m_CharData.Count; ++i)
                    {
                        m_Tutorial.m_TutUIBlocker.AddElement(this, m_CharData[i].m_BtnInvite);
                    }
                    if (!GUIManager.m_MyGameManager.m_RequestManager.CanAddToQueue() || m_ArenaWasReady)
                    {
                        m_Tutorial.m_Arrow.StopAnimation();
                    }
                    else
                    {
                        m_Tutorial.m_Arrow.StartAnimation(this, m_BtnAction.m_RTransform, GUIArrow.AnimationType.Left);
                    }
                    break;
                // Planet tutorial: the player is guided to the planet bookmark, then to attack or
                // to buy energy depending on energy left.
                case GUITut.Tut.Envade:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBack);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnEscape);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    LockHeroSwitchForTutorial(false);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnAction);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlLearntSpells);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlSkins);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_HeroShortcuts);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_DailyTasksButton);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_ArenaSelectButton);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCustomMatch);
                    for (int i = 1; i < m_CharData.Count; ++i)
                    {
                        m_Tutorial.m_TutUIBlocker.AddElement(this, m_CharData[i].m_BtnInvite);
                    }
                    // Bookmark index equals the Planet value.
                    int attackIndex = (int)BattleType.Planet;
                    for (int i = 0; i < m_BookMan.m_Bookmarks.Count; ++i)
                    {
                        if (m_BookMan.m_Bookmarks[i].m_Index == attackIndex)
                        {
                            if (m_BookMan.LastKey == attackIndex)
                            {
                                m_Tutorial.m_TutUIBlocker.AddElement(this, m_BookMan.m_Bookmarks[i]);
                                if (GUIManager.m_MyGameManager.m_LandLord.Energy > 0)
                                {
                                    m_Tutorial.m_Arrow.StartAnimation(this, m_BtnAttack.m_RTransform, GUIArrow.AnimationType.Left);
                                }
                                else
                                {
                                    m_Tutorial.m_Arrow.StartAnimation(this, m_BtnBuyEnergy.m_RTransform, GUIArrow.AnimationType.Left);
                                }
                            }
                            else
                            {
                                m_Tutorial.m_Arrow.StartAnimation(this, m_BookMan.m_Bookmarks[i].m_RTransform, GUIArrow.AnimationType.Up);
                            }
                        }
                        else
                        {
                            // Every other bookmark is blocked.
                            m_Tutorial.m_TutUIBlocker.AddElement(this, m_BookMan.m_Bookmarks[i]);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// All=true blocks every hero toggle; otherwise only heroes not owned are blocked.
        /// </summary>
        private void LockHeroSwitchForTutorial(bool all)
        {
            var toggles = m_Heroes.GetToggles();
            PrefabBufferAdvanced.PrefabInfoToggle casted = null;
            for(int i = 0; i<toggles.Count; ++i)
            {
                casted = toggles[i] as PrefabBufferAdvanced.PrefabInfoToggle;
                if (casted == null)
                {
                    // Entries that are not hero toggles are skipped.
                    continue;
                }
                if (toggles[i].m_ITutBlocker != null)
                {
                    if (all)
                    {
                        m_Tutorial.m_TutUIBlocker.AddElement(this, toggles[i].m_ITutBlocker);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(casted.m_CharToggle.m_CharId))
                        {
                            m_Tutorial.m_TutUIBlocker.AddElement(this, toggles[i].m_ITutBlocker);
                        }
                    }
                }
            }
        }

        private void SetColorForCustomMatchButton(bool customMatchEnabled)
        {
            // Red in custom match mode, blue otherwise, with the text colour reset to default.
            m_BtnCustomMatch.SetBackColor(customMatchEnabled ? GUIColors.RED_COLOR : GUIColors.BTN_BLUE);
            m_BtnCustomMatch.m_Text.color = GUIColors.DEFAULT;
        }

        private void OnExitCustomMatchMode()
        {
            m_DailyTasksButton.Hide(false);

            m_AssembleTeam.gameObject.SetActive(false);

            // Team numbers return to 1 and 2.
            m_PlayerPartyNumber = DEFAULT_PLAYER_TEAM;
            m_EnemyPartyNumber = DEFAULT_ENEMY_TEAM;
            SetColorForCustomMatchButton(m_CustomMatchMode);
            UpdateCustomMatchButton();
            // The spectator view is undone.
            Hack_OnPlayerSpectrator(false);
            SetArenaButton();
        }

        private void OnEnterCustomMatchMode()
        {
            m_DailyTasksButton.Hide(true);
            m_AssembleTeam.gameObject.SetActive(IsAssembleTeamVisible());

            // A spectator in the team gets the spectator view.
            if (AssembleTeamService.Instance.IsPlayerSpectrator())
            {
                Hack_OnPlayerSpectrator(true);
            }

            UpdateCustomMatchButton();
            SetArenaButton();
        }

        private bool IsAssembleTeamVisible()
        {
            return m_BType == BattleType.Arenas && m_CustomMatchMode;
        }

        private void UpdateCustomMatchButton()
        {
            // The text key depends on the mode.
            m_BtnCustomMatch.SetText(LocalizationManager.GetLocalization(m_CustomMatchMode ? "win_pa_cm_e" : "win_pa_cm"));
            SetColorForCustomMatchButton(m_CustomMatchMode);
        }

        private void HideCustomMatch(bool hide)
        {
            // A hide request always wins. Otherwise the normal hidden rule applies.
            m_BtnCustomMatch.Hide(hide || IsCustomMatchButtonHidden());
            m_AssembleTeam.gameObject.SetActive(!hide && IsAssembleTeamVisible());
        }

        private void ShowOurInvitePopup(RectTransform parent, IPreArenaCharacterSlot slot)
        {
            // A custom match shows a popup of invite options, and a normal party opens the guild
            // invite panel directly.
            if (m_CustomMatchMode)
            {
                ShowInvitePopup(parent, slot);
            }
            else
            {
                ShowInvitePanel(slot);
            }
        }

        private void ShowInvitePopup(RectTransform parent, IPreArenaCharacterSlot slot)
        {
            // Each action is enabled by its own rule: only the boss may invite directly, and each
            // chat room needs its 10 s gap to have passed.
            GUIManager.m_Instance.PopupPanel.Show(this, parent,
                                                  new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_pa_is"), () => ShowInvitePanel(slot), IsBoss(), true),
                                                  new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_pa_ia"), SendInviteToGlobalChat, CanSendMessageToGlobalChat(), true),
                                                  new PnlPopup.ActionData(LocalizationManager.GetLocalization("win_pa_ig"), SendInviteToGuildChat, CanSendMessageToGuildChat(), true));
        }

        /// <summary>
        /// The boss is the party creator, compared by player id. Any missing manager, player or
        /// party info means not the boss.
        /// </summary>
        private static bool IsBoss()
        {
            var gm = GameManager.GetGameManager();
            if (gm == null)
            {
                return false;
            }
            var li = gm.m_LandLord;
            if (li == null)
            {
                return false;
            }
            var pi = li.GetPartyInfo();
            if (pi == null)
            {
                return false;
            }
            return string.Equals(li.PlayerId, pi.GetCreator());
        }

        /// <summary>
        /// The in-charge player is the one with the ordinal-smallest player id among members with
        /// the Player role, starting from our own id. For ids "b2" and "a9", "a9" is in charge.
        /// Ordinal order puts uppercase before lowercase.
        /// </summary>
        public static bool IsImInCharge()
        {
            var gm = GameManager.GetGameManager();
            if (gm == null)
            {
                return false;
            }
            var li = gm.m_LandLord;
            if (li == null)
            {
                return false;
            }
            var pi = li.GetPartyInfo();
            if (pi == null)
            {
                return false;
            }
            var members = pi.GetMembers();
            // Starts from our own id, so we are in charge when no Player member has a smaller id.
            string minId = li.PlayerId;
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].GetRole() == PartyMember.PartyRole.Player)
                {
                    if (string.Compare(members[i].GetPlayerId(), minId, System.StringComparison.Ordinal) < 0)
                    {
                        minId = members[i].GetPlayerId();
                    }
                }
            }
            return string.Equals(minId, li.PlayerId);
        }

        /// <summary>
        /// Unlike IsImInCharge, this compares character ids, not player ids, across all members
        /// whatever their role. It returns our own name when our current character id is the
        /// smallest.
        /// </summary>
        public static string GetInChargePlayerName()
        {
            var result = string.Empty;
            var gm = GameManager.GetGameManager();
            if (gm == null)
            {
                return result;
            }
            var li = gm.m_LandLord;
            if (li == null)
            {
                return result;
            }
            var pi = li.GetPartyInfo();
            if (pi != null)
            {
                var members = pi.GetMembers();
                if (members == null)
                {
                    return result;
                }
                string minId = li.CurChar;
                for (int i = 0; i < members.Count; i++)
                {
                    if (string.Compare(members[i].GetCharacterId(), minId, System.StringComparison.Ordinal) < 0)
                    {
                        minId = members[i].GetCharacterId();
                        // The name follows the smallest id found so far.
                        result = members[i].GetPlayerName();
                    }
                }

                if (string.Equals(minId, li.CurChar))
                {
                    return li.m_PlayerName;
                }
                else
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Marks the invite for reposting when the party changes, and starts the 10 s gap.
        /// </summary>
        private void SendInviteToGlobalChat()
        {
            // Sending is refused within 10 s of the last post to the same room.
            if (CanSendMessageToGlobalChat())
            {
                m_ShouldResendInviteToGlobalChat = true;
                DoSendInviteToChat(ChatRoom.ChatType.Global);
                m_LastGlobalChatMessageTimestamp = Time.realtimeSinceStartup;
            }
        }

        private void SendInviteToGuildChat()
        {
            if (CanSendMessageToGuildChat())
            {
                m_ShouldResendInviteToGuildChat = true;
                DoSendInviteToChat(ChatRoom.ChatType.Guild);
                m_LastGuildChatMessageTimestamp = Time.realtimeSinceStartup;
            }
        }

        private void DoSendInviteToChat(ChatRoom.ChatType chatType)
        {
            // The invite names our player and the selected arena.
            Chat.GetInstance().SendCustomMatchMessage(GameManager.GetGameManager().m_LandLord, SelectedArena, chatType);
        }

        private bool CanSendMessageToGlobalChat()
        {
            // For example, last post at 100 s and now 108 s: 8 < 10, refused. At 110 s it is
            // allowed.
            return Time.realtimeSinceStartup - m_LastGlobalChatMessageTimestamp >= TIMEOUT_BETWEEN_CHAT_MESSAGES_SEC;
        }

        private bool CanSendMessageToGuildChat()
        {
            // No guild object means no guild chat.
            var isInGuild = GameManager.GetGameManager().m_LandLord.Guild != null;
            return isInGuild && Time.realtimeSinceStartup - m_LastGuildChatMessageTimestamp >= TIMEOUT_BETWEEN_CHAT_MESSAGES_SEC;
        }

        private bool CanUpdateInviteMessageInChat()
        {
            var pi = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
            if (pi != null)
            {
                // True when we created the party.
                return pi.GetMe().GetPlayerId() == pi.GetCreator();
            }
            return false;
        }

        /// <summary>
        /// Slot changes are not handled here; only size, queue and forced-queue events matter.
        /// </summary>
        public void OnClearMemberSlot(AssembleTeamSlot slot) { }

        public void OnMemberWait(AssembleTeamSlot slot, string playerId) { }

        public void OnMemberAccepted(AssembleTeamSlot slot, string playerId, TeamMemberData data) { }

        public void OnPartyDisbanded() { }

        public void OnPartyChangeSize(int count)
        {
            // Each size change checks the 6-player rule again.
            m_PlayersInGroup = count;
            BlockPlayButtonIfPartyIsnFull();
        }

        public void OnSpectratorCountChange(int count) { }

        public void OnEnterQueue()
        {
            // A queue entry from the team service locks the join buttons.
            LockJoin(true);
        }

        public void OnPreareToForceQueue(bool value)
        {
            // Only stores the flag. The label updates with the next countdown tick.
            m_QueueWillBeForced = value;
        }

        public void OnForceQueueCountdown(int seconds)
        {
            // Each tick rebuilds the button, which writes the seconds into the label.
            m_ForceQueueTimeout = seconds;
            SetArenaButton();
        }

        /// <summary>
        /// Reset when the window closes or hides.
        /// </summary>
        bool m_ArenaWasReady = false;

        /// <summary>
        /// Does nothing if already in the mode, so the team view is set up only once.
        /// </summary>
        private void EnterCustomMatchMode()
        {
            if (!m_CustomMatchMode)
            {
                // The team panel is set up with the selected arena before the mode flag flips.
                m_AssembleTeam.Init(this, SelectedArena);
                // Invite reposting starts off for the new match.
                m_ShouldResendInviteToGlobalChat = false;
                m_ShouldResendInviteToGuildChat = false;
                m_CustomMatchMode = true;
                OnEnterCustomMatchMode();
            }
        }

        private void ExitCustomMatchMode()
        {
            if (m_CustomMatchMode)
            {
                // Reposting stops with the mode.
                m_ShouldResendInviteToGlobalChat = false;
                m_ShouldResendInviteToGuildChat = false;
                m_CustomMatchMode = false;
                OnExitCustomMatchMode();
            }
        }

        private bool isInsideShortcut()
        {
            // True while the spells or skins panel is open.
            return m_HeroShortcuts.LastKey != -1;
        }

        /// <summary>
        /// Hidden while a shortcut is open, during the camera flight, off the arena page, when
        /// blocked by main house level, or in a normal party.
        /// </summary>
        private bool IsCustomMatchButtonHidden()
        {
            return IsCustomMatchButtonBlocked()  ||
                   m_HeroShortcuts.LastKey != -1 ||
                   m_WaitForCamCallback          ||
                   m_BType != BattleType.Arenas  ||
                   (!m_CustomMatchMode && DoIHaveParty());
        }

        private bool IsCustomMatchButtonBlocked()
        {
            // The main-house lock applies only outside the mode. Inside it the button stays
            // available for leaving.
            return m_CustomMatchButtonDisabled && !m_CustomMatchMode;
        }

        void WaitForPlanetAttack(bool wait)
        {
            m_WaitForPlanetAttack = wait;
            // Blocking starts a fresh 5 s countdown, and unblocking removes the blocker at once.
            if (wait)
            {
                m_RaycastBlockCurrTime = c_RaycasrBlockMaxTime;
            }
            m_GrBlockRaycast.SetActive(wait);
        }

        protected override void Back()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Closes any open shortcut panel.
                    UnShortCut();
                }
            }, true);          
        }

        private void UnShortCut()
        {
            m_HeroShortcuts.UnShortcut();
        }

        /// <summary>
        /// Resets revenge, models, panels and shortcuts so the next opening starts fresh.
        /// </summary>
        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();

            // Revenge is cleared, so the next opening starts with plain attack.
            SwapRevengeAndAttack(false);
            m_TglGroup.SetAllTogglesOff();
            SetCameraFlying(false);
            // Models are dropped from every slot before the scene closes.
            for (int i = 0; i < m_CharData.Count; ++i)
            {
                m_CharData[i].RemoveModel();
            }

            m_PnlLearntSpells.Hide(true, false);
            m_PnlSkins.Hide(true, false);
            m_PnlSkins.FakeSkinData(HeroType.Count, string.Empty, false);
            m_PnlLearntSpells.FakeTalentData(HeroType.Count, false);
            m_HeroShortcuts.Hide(true);
            // Shortcut tracking resets, so the first switch next time counts as a change.
            m_CurrShortcut = -1;
            m_CameraLanded = false;
            GUI3DWorld.CloseLastScene();
            HideCamDepContent();
            if (m_Tutorial == null)
            {
                Fabric.Crashlytics.Crashlytics.RecordCustomException("prearena tut null", "#16", System.Environment.StackTrace);
            }
            // Releases every tutorial blocker that this window added.
            m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);
            m_Heroes.ForceHide();

            // Party updates are handled again on the next opening.
            m_ArenaWasReady = false;
            WaitForPlanetAttack(false);
        }

        /// <summary>
        /// Escape is ignored while queued or waiting for a planet attack.
        /// </summary>
        public override void OnBtnEscape()
        {
            if (!GUIManager.m_MyGameManager.m_RequestManager.IsInQueue() && !m_WaitForPlanetAttack)
            {
                base.OnBtnEscape();
            }
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Exit goes to the planet window.
                    GUIManager.m_Instance.CloseAndOpenInitialOrSpecified(GUICanvasWindow.WindowType.Planet, true);
                }
            });
        }

        /// <summary>
        /// Only the team service subscription is removed here.
        /// </summary>
        private void OnDestroy()
        {
            AssembleTeamService.Instance.Unsubscribe(this);
        }
    }
}
