/*
 * Drives the main in-game canvas for both planet and arena play. Awake hooks button clicks and
 * static game events (object creation, HP, kills, flags, building damage), and the handlers pass
 * them to the map, timer and panels only while GUIManager.CanUpdateArenaGUI allows it. Arena
 * widgets are built only after two flags are both set: the first player init and the arena info
 * load (spectators need only the latter). GameDestroyed clears those flags. Each frame,
 * UpdateObject refreshes the planet-attack timer, the walking-path tutorial and the arena panels.
 * GuideTutorial hides or blocks parts of the UI per tutorial step, and OnBeforeAnyCloseOrHide
 * restores them before the canvas goes away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    public class GUICanvasHome : GUICanvasExplore
    {
        public ComplexButton m_BtnSwitch;
        public ToggleGroup m_TglGroup;

        public GUIArenaMap m_Map;
        public GUIArenaTimer m_Timer;
        public PnlDialog m_PnlDialog;

        public CommonButton m_BtnTeleport;
        public CommonButton m_BtnFlag;
        public ComplexButton m_BtnFood;
        public PnlEmoji m_PnlEmoji;
        public PnlEmojiEvents m_PnlEmojiEvents;
        public CooldownButton m_BarrierButton;

        public HeroScroll m_SpecHeroes;

        public PingCircleInfo m_PingCircleInfo;

        public PnlDeathBar m_PnlDeathBar;

        public IcoTextButton_New m_BtnSkipQuest;

        public PnlInventory m_PnlInventory;
        public PnlResurrection m_PnlResurrection;

        [Header("Planet attack")]
        public GameObject m_GrPlanetAttack;
        /// <summary>
        /// SetStars activates the first N of these objects, where N is the star count; with 2 stars
        /// and 3 objects, indices 0 and 1 are shown and index 2 is hidden.
        /// </summary>
        public GameObject[] m_AttackStars;
        public Text m_PlanetAttackTime;
        public Text m_PlanetAttackProgress;

        public GameObject m_GrHint;
        public Text m_Hint;

        /// <summary>
        /// Last sampled local position of the tutorial object; UpdateTutorial adds the distance
        /// from it to the current position, then moves this sample forward.
        /// </summary>
        private Vector3 m_IniWayPathPosition;
        /// <summary>
        /// Walking distance accumulated in the WalkingPath tutorial, compared against
        /// m_Tutorial.m_PathDistance to decide when the fairy hint is stopped.
        /// </summary>
        private float m_PathDistance;
        /// <summary>
        /// Stays false until the opening fairy talk calls AllowMoveControls; no distance is
        /// accumulated before that.
        /// </summary>
        private bool m_AllowMoveControls;

        /// <summary>
        /// Tracks whether the second fairy talk and the joystick arrow are showing, so Show and
        /// Stop run once per change instead of every frame.
        /// </summary>
        private bool m_FairyShow;
        private bool m_WSADShow;

        /// <summary>
        /// Together with m_ArenaInfoLoad, this gates InitArenaUI, because the player init and the
        /// arena info load can arrive in either order.
        /// </summary>
        private bool m_FirstPlayerInit;
        private bool m_ArenaInfoLoad;

        /// <summary>
        /// Static, so all instances share it; Localize fills it and SkipQuest shows it as the
        /// confirmation message.
        /// </summary>
        private static string c_SureToSkip;

        /// <summary>
        /// Starting at -1 makes the first planet-attack update always write the time text;
        /// m_TempTime only holds the value read this frame.
        /// </summary>
        private int m_LastScoreTime = -1, m_TempTime;

        /// <summary>
        /// Set by the skip-quest confirmation callback and consumed in OnOpen, which performs the
        /// actual skip.
        /// </summary>
        private bool m_SkipQuest;

        /// <summary>
        /// Current Battle Royale hide state; HideElementsForBattleRoyal compares against it so
        /// repeated calls with the same value do nothing.
        /// </summary>
        private bool m_isUIHiddenForRoyal = false;

        public GUICanvasHome() { }

        protected override void Awake()
        {
            // The base setup runs before any handler is attached.
            base.Awake();
            m_BtnSwitch.m_OnBtnClickClbck += Switch;
            m_BtnTeleport.m_OnBtnClickClbck += Teleport;
            m_BtnFlag.m_OnBtnClickClbck += DropFlag;
            m_BtnSkipQuest.m_OnBtnClickClbck += SkipQuest;
            // These static event subscriptions are the only way map, timer and death-panel updates
            // reach this canvas; every handler re-checks CanUpdateArenaGUI itself.
            GUIEventManager.m_OnObjCreateClbck += ObjCreate;
            GUIEventManager.m_OnObjTagVsbChangeClbck += ObjTagVsbChange;
            GUIEventManager.m_OnObjHPChangeClbck += ObjHPChange;
            GUIEventManager.m_OnObjKilledClbck += ObjKill;
            GUIEventManager.m_OnObjRessurectClbck += ObjResurrect;
            GUIEventManager.m_OnObjectDestroyClbck += ObjectDestroy;
            GUIEventManager.m_OnArenaMapObjectChgClbck += ChangeArenaMapObject;
            GUIEventManager.m_OnArenaInfoLoadClbck += ArenaInfoLoad;
            GUIEventManager.AddBuildingDestroyListener(BuildingDestroy);
            GUIEventManager.AddBuildingDamageListener(BuildingDamage);
            m_SpecHeroes.m_OnInitClbck += SpecHeroesStart;
            m_SpecHeroes.m_OnSubscribeClbck += SubscribeToSpecCharToggle;
            EventManager.m_PlayerCapturedTheFlag += PlayerCapturedTheFlag;
            EventManager.m_PlayerTookTheFlag += PlayerTookTheFlag;
            EventManager.m_PlayerDropTheFlag += PlayerDropTheFlag;
            EventManager.m_ReturnedTheFlag += ReturnTheFlag;
            // The barrier click handler is attached before Init, so the button is wired when it is
            // initialized.
            m_BarrierButton.m_OnBtnClickClbck += OnBarrier;
            m_BarrierButton.Init();
        }

        /// <summary>
        /// Sends the immune request directly; whether the button can be pressed is controlled by
        /// the locking in UpdateBarrierButtonAviability.
        /// </summary>
        private void OnBarrier(ComplexButton arg0)
        {
            GameManager.GetGameManager().RequestToActivateImmune();
        }

        /// <summary>
        /// Outside an arena, every arena-only widget is hidden and the food button is shown. Inside
        /// an arena, these widgets are left for InitArenaUI. The switch button is visible only
        /// outside arenas.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            SetupPlanetAttackUI();
            bool isArena = GUIManager.m_MyGameManager.IsArena();
            m_BtnSwitch.Hide(isArena);
            if (!isArena)
            {
                m_Map.Hide(true);
                m_Timer.Hide(true);
                m_BtnTeleport.Hide(true);
                m_BtnFlag.Hide(true);
                m_BarrierButton.Hide(true);
                m_PnlEmoji.Hide(true);
                m_PnlEmojiEvents.Hide(true);
                m_BtnFood.Hide(false);
            }
            // If the player is already dead when the canvas is enabled, the death bar is shown
            // again at once.
            TryShowDeathPanel();
            GuideTutorial();
        }

        /// <summary>
        /// Shows the planet-attack group only in planet-attack mode, and fills its progress and
        /// stars immediately so they do not wait for the next building event.
        /// </summary>
        private void SetupPlanetAttackUI()
        {
            bool isPlanetAttack = GUIManager.m_MyGameManager.IsPlanetAttack();

            m_GrPlanetAttack.SetActive(isPlanetAttack);
            if (isPlanetAttack)
            {
                SetProgress();
                SetStars();
            }
        }

        /// <summary>
        /// A skip confirmed through SkipQuest is carried out here. The flag is cleared first, so
        /// each confirmation triggers at most one skip.
        /// </summary>
        protected override void OnOpen()
        {
            base.OnOpen();
            GuideTutorial();
            if (m_SkipQuest)
            {
                TurnOffQuestSkip();
                SkipTutorialLogic();
            }
        }

        private void SkipTutorialLogic()
        {
            PlanetDefendLogic2.SkipActiveQuest();
        }

        public override void Localize()
        {
            base.Localize();
            m_PingCircleInfo.Localize();
            m_PnlDeathBar.Localize();
            m_BtnSkipQuest.GiveData(LocalizationManager.GetLocalization("win_ex_st"));
            // Cached for SkipQuest, which passes it as the confirmation text.
            c_SureToSkip = LocalizationManager.GetLocalization("win_ex_stm");

            m_Hint.text = LocalizationManager.GetLocalization("br_tut");
            m_Timer.Localize();
        }

        /// <summary>
        /// Records the first player init only when the base init succeeds and arena GUI updates are
        /// allowed. It then tries InitArenaUI, which continues only if arena info has also arrived.
        /// </summary>
        protected override bool FirstScenePlayerInit()
        {
            if (!base.FirstScenePlayerInit() || !GUIManager.CanUpdateArenaGUI())
                return false;
            m_FirstPlayerInit = true;
            InitArenaUI();
            return true;
        }

        /// <summary>
        /// Adds nothing to the base result; it only passes through failure or success.
        /// </summary>
        protected override bool PlayerInit(GamePlayer player, bool afterCreation)
        {
            if (!base.PlayerInit(player, afterCreation))
                return false;

            return true;
        }

        /// <summary>
        /// The arena-info half of the two-flag gate; it also tries InitArenaUI, so whichever event
        /// arrives second completes the setup.
        /// </summary>
        private void ArenaInfoLoad()
        {
            if (!GUIManager.CanUpdateArenaGUI())
                return;

            m_ArenaInfoLoad = true;
            InitArenaUI();
        }

        /// <summary>
        /// Builds the arena widgets once loading is complete. For example, a non-spectator with
        /// arena info loaded but no first player init returns here, and waits for
        /// FirstScenePlayerInit to call again.
        /// </summary>
        private void InitArenaUI()
        {
            bool waitLoading = (GUIManager.m_Instance.isSpectator() && m_ArenaInfoLoad) || (m_FirstPlayerInit && m_ArenaInfoLoad);
            if (!waitLoading)
                return;

            // CaptureTheFlag, MOBA and Train get both the map and the timer; BattleRoyale gets the
            // timer only; any other mode hides both. Widgets are unhidden before Init is called on
            // them.
            switch (GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode)
            {
                case ArenaMode.CaptureTheFlag:
                case ArenaMode.MOBA:
                case ArenaMode.Train:
                    m_Timer.Hide(false);
                    m_Map.Hide(false);
                    m_Map.Init();
                    m_Timer.Init();
                    break;
                case ArenaMode.BattleRoyale:
                    m_Timer.Hide(false);
                    m_Map.Hide(true);
                    m_Timer.Init();
                    break;
                default:
                    m_Timer.Hide(true);
                    m_Map.Hide(true);
                    break;
            }

            m_PnlEmojiEvents.Hide(false);

            // Spectators get the hero picker and lose every control that acts on their own player;
            // players get emoji, barrier, teleport/flag and food.
            if (GUIManager.m_Instance.isSpectator())
            {
                InitSpectatorUI();
                m_PnlEmoji.Hide(true);
                m_BarrierButton.Hide(true);
                m_BtnTeleport.Hide(true);
                m_BtnFlag.Hide(true);
                m_BtnFood.Hide(true);
            }
            else
            {
                m_PnlEmoji.Hide(false);
                InitBarrierButton();
                InitTeleportWithFlag();
                m_BtnFood.Hide(false);
            }

            InitInvetoryAndResurrection(GUIManager.m_Instance.isSpectator());
        }

        /// <summary>
        /// Spectators always have both panels force-hidden. For a player, the inventory is shown
        /// only when GetItems returns a non-null array, and the resurrection panel only when
        /// GetResurrection returns non-null.
        /// </summary>
        private void InitInvetoryAndResurrection(bool spectator)
        {
            if (spectator)
            {
                m_PnlInventory.ForceHide();
                m_PnlResurrection.ForceHide();
            }
            else
            {
                ItemNewSlot[] items = GUIManager.m_MyGameManager.m_MyPlayer.GetItems();
                if (items != null)
                {
                    m_PnlInventory.Show(this);
                    m_PnlInventory.InitInventory(items);
                }
                else
                {
                    m_PnlInventory.ForceHide();
                }

                SpellResurrection resurrection = GUIManager.m_MyGameManager.m_MyPlayer.GetResurrection();
                if (resurrection != null)
                {
                    m_PnlResurrection.Show(this);
                }
                else
                {
                    m_PnlResurrection.ForceHide();
                }
            }
        }

        /// <summary>
        /// If the hero scroll is already initialized, it is filled here at once; otherwise its
        /// m_OnInitClbck calls SpecHeroesStart later. The spectator starts by following the first
        /// connected player, and keeps its target when the list is null or empty.
        /// </summary>
        private void InitSpectatorUI()
        {
            if (GUIManager.m_Instance.isSpectator())
            {
                m_SpecHeroes.Show();
                if (m_SpecHeroes.isInitialized())
                {
                    SpecHeroesStart();
                }
                List<PlayersInfo> connectedPlayers = GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;
                if (connectedPlayers != null && connectedPlayers.Count > 0)
                {
                    GUIManager.m_MyGameManager.m_Spectator.Player = connectedPlayers[0].avatar;
                }
            }
        }

        /// <summary>
        /// The barrier button is visible only when the arena manager reports a barrier for this
        /// player.
        /// </summary>
        private void InitBarrierButton()
        {
            m_BarrierButton.Hide(!GUIManager.m_MyGameManager.m_ArenaManager.DoIHaveBarrierInArena());
        }

        private void SpecHeroesStart()
        {
            SetupHeroesScroll();
        }

        /// <summary>
        /// A null connected-players list is treated as zero entries, so the scroll is set up empty
        /// instead of failing.
        /// </summary>
        private void SetupHeroesScroll()
        {
            List<PlayersInfo> connectedPlayers = GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;
            int connectPlayersCount = connectedPlayers?.Count ?? 0;
            m_SpecHeroes.Setup_New(this, connectPlayersCount, PrfUIUnsortBuffered.BtnChar);
        }

        /// <summary>
        /// Only button-type entries are wired. The index is used to read m_ConnectedPlayers again,
        /// so it must still be in range of that list when this callback runs.
        /// </summary>
        private void SubscribeToSpecCharToggle(PrefabBufferAdvanced.PrefabInfoRUI rInfo, int index)
        {
            PrefabBufferAdvanced.PrefabInfoButton rInfoBtn = rInfo as PrefabBufferAdvanced.PrefabInfoButton;
            if (rInfoBtn != null)
            {
                rInfoBtn.m_CharButton.m_OnBtnClickClbck += SwitchSpecPlayer;
                List<PlayersInfo> connectedPlayers = GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;
                // Each button carries the hero type and character id of its player;
                // SwitchSpecPlayer matches on that id later.
                rInfoBtn.m_CharButton.GiveData(connectedPlayers[index].avatar.m_HeroType, connectedPlayers[index].avatar.m_CharacterId);
            }
        }

        /// <summary>
        /// Finds the connected player whose character id equals the clicked button's id; with no
        /// match, the spectator keeps its current target.
        /// </summary>
        private void SwitchSpecPlayer(ComplexButton cmplx)
        {
            CharButton cbtn = cmplx as CharButton;
            List<PlayersInfo> connectedPlayers = GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;
            PlayersInfo playerInfo = connectedPlayers.Find(pl => pl.avatar.m_CharacterId.Equals(cbtn.m_CharId));
            if (playerInfo != null)
            {
                GUIManager.m_MyGameManager.m_Spectator.Player = playerInfo.avatar;
            }
        }

        /// <summary>
        /// Rewrites the text only when the integer time left changes; for example, frames that all
        /// read 59 cause one localization call, not one per frame.
        /// </summary>
        private void UpdatePlanetAttack()
        {
            if (GUIManager.m_MyGameManager.IsPlanetAttack())
            {
                m_TempTime = GUIManager.m_MyGameManager.m_ArenaManager.GetTimeLeft();
                if (m_TempTime != m_LastScoreTime)
                {
                    m_LastScoreTime = m_TempTime;
                    m_PlanetAttackTime.text = LocalizationManager.GetTimeLocalization(m_LastScoreTime);
                }
            }
        }

        /// <summary>
        /// Order per frame: base update, planet-attack timer, tutorial distance, dialog, then the
        /// arena widgets, each gated by its own update check.
        /// </summary>
        public override void UpdateObject(float time)
        {
            base.UpdateObject(time);
            UpdatePlanetAttack();
            UpdateTutorial();
            if (m_PnlDialog.isUpdateAllowed())
            {
                m_PnlDialog.UpdateObject(time);
            }
            UpdateArenaUI(time);
        }

        /// <summary>
        /// Active only in the WalkingPath step after movement is allowed. Each frame adds the
        /// distance moved since the last sample; for example, moving from (0,0,0) to (3,4,0) adds
        /// 5. While the total is below the target, the fairy hint and joystick arrow are shown
        /// once; after that they are stopped once.
        /// </summary>
        private void UpdateTutorial()
        {
            if (m_Tutorial != null && m_Tutorial.TType == GUITut.Tut.WalkingPath && m_AllowMoveControls)
            {
                if (m_PathDistance < m_Tutorial.m_PathDistance)
                {
                    m_PathDistance += Vector3.Magnitude(m_IniWayPathPosition - m_Tutorial.m_Object.GetLocalPosition());
                    m_IniWayPathPosition = m_Tutorial.m_Object.GetLocalPosition();
                    if (!m_FairyShow)
                    {
                        m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Fairy, LocalizationManager.GetLocalization("tut_joy2"), null, this, true);
                        m_Tutorial.m_Arrow.StartAnimation(GetCanParentScale(), GUIManager.m_Instance.m_Joystick.m_RTransform, GUIArrow.AnimationType.Left);
                        m_FairyShow = true;
                    }
                }
                else
                {
                    if (m_FairyShow)
                    {
                        m_Tutorial.m_Talk.Stop();
                        m_Tutorial.m_Arrow.StopAnimation();
                        m_FairyShow = false;
                    }
                }
            }
        }

        /// <summary>
        /// Map, timer and emoji events update for everyone. Spectators return before the
        /// player-only panels and the barrier button.
        /// </summary>
        private void UpdateArenaUI(float time)
        {
            if (!GUIManager.CanUpdateArenaGUI())
                return;

            if (m_Map.isUpdateAllowed())
            {
                m_Map.UpdateObject(time);
            }

            if (m_Timer.isUpdateAllowed())
            {
                m_Timer.UpdateObject(time);
            }

            if (m_PnlEmojiEvents.isUpdateAllowed())
            {
                m_PnlEmojiEvents.UpdateObject(time);
            }

            if (GUIManager.m_Instance.isSpectator())
                return;

            if (m_PnlInventory.isUpdateAllowed())
            {
                m_PnlInventory.UpdateObject(time);
            }

            if (m_PnlResurrection.isUpdateAllowed())
            {
                m_PnlResurrection.UpdateObject(time);
            }

            if (m_PnlEmoji.isUpdateAllowed())
            {
                m_PnlEmoji.UpdateObject(time);
            }

            // The death bar is updated every frame without an update-allowed check.
            m_PnlDeathBar.UpdateObject(time);

            UpdateBarrierButton();
        }

        /// <summary>
        /// Each object event below reaches a widget only while that widget is visible, so changes
        /// made while it is hidden are never forwarded.
        /// </summary>
        private void ChangeArenaMapObject(ArenaObject obj)
        {
            if (!GUIManager.CanUpdateArenaGUI()) return;
            if (m_Map.Visible)
            {
                m_Map.ChangeArenaObject(obj);
            }
        }

        private void ObjCreate(BaseObject obj)
        {
            if (!GUIManager.CanUpdateArenaGUI()) return;
            if (m_Map.Visible)
            {
                m_Map.AddObject(obj);
            }
            if (m_Timer.Visible)
            {
                m_Timer.AddObject(obj);
            }
        }

        private void ObjTagVsbChange(BaseObject obj)
        {
            if (!GUIManager.CanUpdateArenaGUI()) return;
            if (m_Map.Visible)
            {
                m_Map.ObjTagVisChange(obj);
            }
        }

        private void ObjHPChange(BaseObject obj)
        {
            if (!GUIManager.CanUpdateArenaGUI()) return;
            if (m_Map.Visible)
            {
                m_Map.ObjHPChange(obj);
            }
            if (m_Timer.Visible)
            {
                m_Timer.ObjHPChange(obj);
            }
        }

        /// <summary>
        /// Every kill goes to the map. The death panel reacts only when the killed object is the
        /// exact local player instance, and not while the assault-over window is current.
        /// </summary>
        private void ObjKill(BaseObject obj, bool delayedKill)
        {
            if (!GUIManager.CanUpdateArenaGUI()) return;
            if (m_Map.Visible)
            {
                m_Map.KillObject(obj, delayedKill);
            }

            if (!ReferenceEquals(obj, GUIManager.m_MyGameManager.m_MyPlayer))
                return;

            GUICanvasWindow win = GUIManager.m_Instance.GetCurrWindow();
            if (win != null && win.m_WType == GUICanvasWindow.WindowType.ArenaAssaultOver)
                return;

            TryShowDeathPanel();
        }

        /// <summary>
        /// Shows the death bar for the local player's hero type, but only when a player exists and
        /// is dead; OnEnable and ObjKill both use it.
        /// </summary>
        private void TryShowDeathPanel()
        {
            if (!GUIManager.CanUpdateArenaGUI()) return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return;

            if (!GUIManager.m_MyGameManager.m_MyPlayer.IsDead())
                return;

            m_PnlDeathBar.Show(GUIManager.m_MyGameManager.m_MyPlayer.m_HeroType);
        }

        private void ObjResurrect(BaseObject obj)
        {
            if (!GUIManager.CanUpdateArenaGUI()) return;
            if (m_Map.Visible)
            {
                m_Map.ResurrectObject(obj);
            }
        }

        private void ObjectDestroy(BaseObject obj)
        {
            if (!GUIManager.CanUpdateArenaGUI()) return;
            if (m_Map.Visible)
            {
                m_Map.DestroyObject(obj);
            }
        }

        /// <summary>
        /// A destroyed building can change both the win progress and the star count.
        /// </summary>
        private void BuildingDestroy(BaseObject building)
        {
            SetProgress();
            SetStars();
        }

        /// <summary>
        /// Damage only moves the progress percentage, so the stars are left alone.
        /// </summary>
        private void BuildingDamage(BaseObject building)
        {
            SetProgress();
        }

        /// <summary>
        /// Falls back to 0 when there is no building manager or attack info, so the label reads
        /// "0%" rather than staying stale.
        /// </summary>
        private void SetProgress()
        {
            float progress = 0.0f;

            if (GUIManager.m_MyGameManager.m_BuildingManager != null && GUIManager.m_MyGameManager.m_BuildingManager.m_AttackInfo != null)
            {
                progress = GUIManager.m_MyGameManager.m_BuildingManager.m_AttackInfo.GetWinProgress();
            }
            int percentage = ElementBase.RoundFloatPercentage(progress);
            m_PlanetAttackProgress.text = percentage.ToString() + "%";
        }

        /// <summary>
        /// With no attack info, stars stay 0 and every star object is deactivated.
        /// </summary>
        private void SetStars()
        {
            int stars = 0;

            if (GUIManager.m_MyGameManager.m_BuildingManager != null && GUIManager.m_MyGameManager.m_BuildingManager.m_AttackInfo != null)
            {
                stars = GUIManager.m_MyGameManager.m_BuildingManager.m_AttackInfo.GetStarsCount();
            }

            for (int i = 0; i < m_AttackStars.Length; i++)
            {
                m_AttackStars[i].SetActive(i < stars);
            }
        }

        /// <summary>
        /// The action runs only if ButtonClick calls back with allow true. In planet attack with
        /// game type PlanetAttack and a live player, it switches to planet view. In planet attack
        /// with any other game type, it switches back to the attack. Outside planet attack, it
        /// enters planet view mode.
        /// </summary>
        private void Switch(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    if (GUIManager.m_MyGameManager.IsPlanetAttack())
                    {
                        if (GUIManager.m_MyGameManager.m_GameType == GameManager.GameType.PlanetAttack)
                        {
                            if (GUIManager.m_MyGameManager.m_MyPlayer != null)
                            {
                                GUIManager.m_MyGameManager.SwitchToPlanetViewWhileAttack();
                            }
                        }
                        else
                        {
                            GUIManager.m_MyGameManager.SwitchToPlanetAttackFromView();
                        }
                    }
                    else
                    {
                        GUIManager.m_Instance.SwitchToPlanetViewMode();
                    }
                }
            }, true);
        }

        /// <summary>
        /// Ignored for spectators or when there is no local player; otherwise the player teleports
        /// to base once the click is allowed.
        /// </summary>
        private void Teleport(ComplexButton cbtn)
        {
            if (GUIManager.m_Instance.isSpectator())
                return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return;

            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    GUIManager.m_MyGameManager.m_MyPlayer.TeleportToBase();
                }
            });
        }

        /// <summary>
        /// Looks for a flag belonging to another tag that the local player is carrying, and drops
        /// only the first such flag found.
        /// </summary>
        private void DropFlag(ComplexButton cbtn)
        {
            if (GUIManager.m_Instance.isSpectator())
                return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return;
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    List<ArenaObject> objs = GUIManager.m_MyGameManager.m_ArenaManager.GetAllArenaObjects();
                    ArenaFlag flag = null;
                    foreach (ArenaObject obj in objs)
                    {
                        flag = obj as ArenaFlag;
                        if (flag != null)
                        {
                            if (flag.m_FlagTag != GUIManager.m_MyGameManager.m_MyPlayer.mobTag)
                            {
                                if (flag.m_FollowingPlayer == GUIManager.m_MyGameManager.m_MyPlayer)
                                {
                                    GUIManager.m_MyGameManager.m_MyPlayer.DropFlagFromClient();
                                    break;
                                }
                            }
                        }
                    }
                }
            });
        }


        private void TurnOffQuestSkip()
        {
            m_SkipQuest = false;
        }

        /// <summary>
        /// The OK callback only sets m_SkipQuest; the skip itself waits for OnOpen on this canvas.
        /// </summary>
        private void SkipQuest(ComplexButton cbtn)
        {
            UnityAction okClbck = () => { m_SkipQuest = true; } ;
            GUIManager.m_Instance.OpenSkipQuest(okClbck, null, LocalizationManager.c_Warn, c_SureToSkip, LocalizationManager.c_Yes, LocalizationManager.c_No);
        }

        public void ShowDialog(Transform trs, string mess)
        {
            m_PnlDialog.ShowDialog(this, trs, mess);
        }

        public void HideDialog()
        {
            m_PnlDialog.HideDialog();
        }

        /// <summary>
        /// The base guidance runs first, and m_Tutorial.TType is then read directly, so m_Tutorial
        /// must be set when this runs.
        /// </summary>
        protected override void GuideTutorial()
        {
            base.GuideTutorial();

            switch (m_Tutorial.TType)
            {
                // Points the way helper at the target object when there is one, otherwise at the
                // fixed point.
                case GUITut.Tut.Way:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    if (m_Tutorial.m_TObject != null)
                    {
                        m_Tutorial.m_WayHelper.StartAnimation(m_Tutorial.m_Object, m_Tutorial.m_TObject);
                    }
                    else
                    {
                        m_Tutorial.m_WayHelper.StartAnimation(m_Tutorial.m_Object, m_Tutorial.m_Point);
                    }
                    break;
                // Arrows to the player's own base, only when the building manager is the arena
                // type and has a base for the player's tag.
                case GUITut.Tut.PointToArenaBase:
                    BuildingManagerArena arena = GUIManager.m_MyGameManager.m_BuildingManager as BuildingManagerArena;
                    if (arena != null)
                    {
                        BaseObject.MobTag tag = GUIManager.m_MyGameManager.m_MyPlayer.mobTag;
                        BuildingBase b = arena.GetMyBase(tag);
                        if (b != null)
                        {
                            m_Tutorial.m_Arrow.StartAnimation(this, b.m_Transform, GUIArrow.AnimationType.Down, true);
                        }
                    }
                break;
                // Restores the UI hidden for the walking path, hides forum, switch and food while
                // keeping settings, blocks three buttons, and shows a tap-follow helper. The
                // message key combines hero type and spell type.
                case GUITut.Tut.Follow:
                    HideElementsForWalkingPath(false);
                    HideElementsForFollow(true, true);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_Helper.StartFollowAnimation(m_Tutorial.m_TObject, GUIHelper.AnimationType.Tap, GetCanParentScale());
                    string msg = LocalizationManager.GetLocalization("tut_spl_" + m_Tutorial.m_HeroType + "_" + m_Tutorial.m_SpellType.ToString());
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Gladiator, msg, null, this);
                    break;
                // Same hiding as Follow, except the settings button is hidden too (allowSettings
                // false), and no helper or talk is shown.
                case GUITut.Tut.BeforeLearnSpells:
                    HideElementsForWalkingPath(false);
                    HideElementsForFollow(true, false);
                    break;
                case GUITut.Tut.Gesture:
                    HideElementsForWalkingPath(false);
                    HideElementsForFollow(true, true);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    string str = string.Empty;
                    if (m_Tutorial.m_GestureType == GameGestures.GestureType.TapTwoFingers)
                    {
                        str = LocalizationManager.GetLocalization("tut_spl_" + m_Tutorial.m_HeroType + "_" + m_Tutorial.m_SpellType.ToString());
                    }
                    else
                    {
                        str = LocalizationManager.GetLocalization("tut_spl_" + m_Tutorial.m_HeroType + "_" + m_Tutorial.m_SpellType.ToString());
                    }
                    m_Tutorial.m_Helper.StartAnimation(m_Tutorial.m_GestureType, GetCanParentScale(), m_Tutorial.m_Object);
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Gladiator, str, null, this);
                    break;
                // These steps need no canvas-specific setup beyond the base guidance.
                case GUITut.Tut.Joystick:
                case GUITut.Tut.Building:
                case GUITut.Tut.DestroyMainHouse:
                    break;
                case GUITut.Tut.LearnTalent:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_Arrow.StartAnimation(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning.m_RTransform, GUIArrow.AnimationType.Right);
                    break;
                // Resets walking state, hides the whole window UI, and shows the device and fairy
                // intro. Distance counting starts only when that talk calls AllowMoveControls.
                case GUITut.Tut.WalkingPath:
                    HideElementsForWalkingPath(true);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_WayHelper.StartAnimation(m_Tutorial.m_Object, m_Tutorial.m_Point);
                    m_IniWayPathPosition = m_Tutorial.m_Object.GetLocalPosition();
                    m_AllowMoveControls = false;
                    m_WSADShow = false;
                    m_FairyShow = false;
                    m_Tutorial.m_Device.gameObject.SetActive(true);
                    m_Tutorial.m_Focus.StartZeroFocus(false);
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Fairy, LocalizationManager.GetLocalization("tut_joy"), AllowMoveControls, this, false, true);
                    break;
                case GUITut.Tut.Blocking:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    break;
                // During the fly step, the hint is shown and the rest of the UI is hidden; the
                // None step undoes this only if it was applied.
                case GUITut.Tut.BattleRoyal_Fly:
                    HideElementsForBattleRoyal(true);
                    break;
                case GUITut.Tut.None:
                    HideElementsForBattleRoyal(false);
                    break;
                default:
                    break;
            }

            // Runs after every step, so the skip button always matches AllowTutorialSkip.
            HideSkipQuestInTutorial();
        }

        /// <summary>
        /// The allow argument is not used; only the skip button visibility is refreshed.
        /// </summary>
        public override void SkipTutorial(bool allow)
        {
            HideSkipQuestInTutorial();
        }

        private void HideSkipQuestInTutorial()
        {
            HideSkipQuest(!GUIManager.m_Instance.AllowTutorialSkip);
        }

        private void HideSkipQuest(bool hide)
        {
            m_BtnSkipQuest.Hide(hide);
        }

        /// <summary>
        /// Returns early when the state is unchanged; for example, a None step on a canvas never
        /// hidden for Battle Royale does not re-show UI hidden by another tutorial step. The hint
        /// is visible exactly while the UI is hidden.
        /// </summary>
        private void HideElementsForBattleRoyal(bool hide)
        {
            if (m_isUIHiddenForRoyal == hide)
            {
                return;
            }

            m_isUIHiddenForRoyal = hide;
            HideHint(!hide);
            HideAllUI(hide);
        }
        private void HideHint(bool hide)
        {
            m_GrHint.SetActive(!hide);
        }

        private void HideElementsForWalkingPath(bool hide)
        {
            HideAllUI(hide);
        }
        /// <summary>
        /// m_GrWinParent may be null, in which case only the forum message panel is toggled.
        /// </summary>
        private void HideAllUI(bool hide)
        {
            if (m_GrWinParent != null)
            {
                m_GrWinParent.SetActive(!hide);
            }
            GUIManager.m_Instance.PnlForumMessage.Hide(hide);
        }

        /// <summary>
        /// Settings visibility is set only when hiding; when showing, the settings button keeps
        /// whatever state it already has.
        /// </summary>
        private void HideElementsForFollow(bool hide, bool allowSettings)
        {
            GUIManager.m_Instance.PnlForumMessage.Hide(hide);
            m_BtnSwitch.Hide(hide);
            if (hide)
            {
                m_BtnSettings.Hide(!allowSettings);
            }
            m_BtnFood.Hide(hide);
        }

        /// <summary>
        /// Callback from the WalkingPath intro talk: it ends the talk, hides the device and starts
        /// distance counting in UpdateTutorial.
        /// </summary>
        private void AllowMoveControls()
        {
            m_Tutorial.m_Talk.Stop();
            m_Tutorial.m_Device.gameObject.SetActive(false);
            m_AllowMoveControls = true;
        }

        /// <summary>
        /// Runs only for a non-spectator player, with a barrier, after arena info has loaded.
        /// Timers are refreshed before the lock state is decided.
        /// </summary>
        private void UpdateBarrierButton()
        {
            if (GUIManager.m_Instance.isSpectator())
                return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return;

            if (!GUIManager.m_MyGameManager.m_ArenaManager.DoIHaveBarrierInArena() || !m_ArenaInfoLoad)
                return;

            UpdateBarrierButtonTimers();
            UpdateBarrierButtonAviability();
        }

        /// <summary>
        /// Locks the button while it is on cooldown or while no enemy is near the player's towers.
        /// It only acts when the arena manager is an ArenaManagerHex, and calls SwitchButton only
        /// on a change so the button isn't re-switched every frame.
        /// </summary>
        private void UpdateBarrierButtonAviability()
        {
            if (GUIManager.m_Instance.isSpectator())
                return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return;

            ArenaManagerHex arena = GameManager.GetGameManager().m_ArenaManager as ArenaManagerHex;
            GamePlayer player = GameManager.GetGameManager().m_MyPlayer;
            if (arena != null && player != null)
            {
                bool lockForce = IsBarrierOnCooldown() || !arena.IsEnemyNearMyTowers(player.mobTag);
                if (m_BarrierButton.IsLocked != lockForce)
                {
                    m_BarrierButton.SwitchButton(lockForce);
                }
            }
        }

        /// <summary>
        /// Any cooldown remaining above zero counts as on cooldown; without a player or zero player
        /// it reports false, which leaves the lock to the enemy-near check.
        /// </summary>
        private bool IsBarrierOnCooldown()
        {
            if (GUIManager.m_Instance.isSpectator())
                return false;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return false;

            GamePlayer player = GameManager.GetGameManager().m_MyPlayer;
            ZeroPlayer zeroPlayer = GameManager.GetGameManager().m_ZeroPlayer;
            if (player != null && zeroPlayer != null)
            {
                float cooldown = zeroPlayer.GetCurrentImmuneCooldown(player);
                return cooldown > 0.0f ? true : false;
            }
            return false;
        }


        /// <summary>
        /// Passes the full cooldown and the time remaining so the button can show progress.
        /// </summary>
        private void UpdateBarrierButtonTimers()
        {
            if (GUIManager.m_Instance.isSpectator())
                return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return;

            GamePlayer player = GameManager.GetGameManager().m_MyPlayer;
            ZeroPlayer zeroPlayer = GameManager.GetGameManager().m_ZeroPlayer;
            if (player != null && zeroPlayer != null)
            {
                float cooldown = zeroPlayer.GetCurrentImmuneCooldown(player);
                float cooldown_max = zeroPlayer.GetImmuneCooldown(player);
                m_BarrierButton.SetTimers(cooldown_max, cooldown);
            }
        }

        /// <summary>
        /// All flag events route to SwapTeleportWithFlag, which decides from the flag's own state
        /// and carrier, not from the event's player argument.
        /// </summary>
        private void PlayerTookTheFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
        {
            ShowFlag(player, flag);
        }

        private void ShowFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
        {
            SwapTeleportWithFlag(flag);
        }

        private void PlayerCapturedTheFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
        {
            HideFlag(player, flag);
        }

        private void PlayerDropTheFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
        {
            HideFlag(player, flag);
        }

        private void ReturnTheFlag(ArenaFlag flag)
        {
            HideFlag(flag);
        }

        private void HideFlag(DorsaLor.Info.PlayerInfo player, ArenaFlag flag)
        {
            SwapTeleportWithFlag(flag);
        }

        private void HideFlag(ArenaFlag flag)
        {
            SwapTeleportWithFlag(flag);
        }

        /// <summary>
        /// In CaptureTheFlag, the buttons are set from the first flag belonging to another tag; if
        /// none exists, they are left unchanged. In any other mode, the flag button is hidden, and
        /// teleport is hidden only in BattleRoyale.
        /// </summary>
        private void InitTeleportWithFlag()
        {
            if (GUIManager.m_Instance.isSpectator())
                return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return;

            ArenaMode mode = GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode;
            switch (mode)
            {
                case ArenaMode.CaptureTheFlag:
                {
                    List<ArenaObject> objs = GUIManager.m_MyGameManager.m_ArenaManager.GetAllArenaObjects();
                    ArenaFlag flag = null;
                    foreach (ArenaObject obj in objs)
                    {
                        flag = obj as ArenaFlag;
                        if (flag != null)
                        {
                            if (flag.m_FlagTag != GUIManager.m_MyGameManager.m_MyPlayer.mobTag)
                            {
                                SwapTeleportWithFlag(flag);
                                break;
                            }
                        }
                    }
                }
                break;
                default:
                {
                    bool hideTp = mode == ArenaMode.BattleRoyale;
                    m_BtnTeleport.Hide(hideTp);
                    m_BtnFlag.Hide(true);
                }
                break;
            }
        }

        /// <summary>
        /// Only when the local player carries an enemy flag does the flag state matter: Taken shows
        /// drop-flag instead of teleport, and Dropped shows teleport. Any other carrier or tag
        /// shows teleport. For example, another player taking our team's flag leaves teleport
        /// visible.
        /// </summary>
        private void SwapTeleportWithFlag(ArenaFlag flag)
        {
            if (GUIManager.m_Instance.isSpectator())
                return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == null)
                return;

            if (flag == null)
                return;

            if (GUIManager.m_MyGameManager.m_MyPlayer == flag.m_FollowingPlayer && GUIManager.m_MyGameManager.m_MyPlayer.mobTag != flag.m_FlagTag)
            {
                if (flag.m_FlagState == ArenaFlag.FlagState.Dropped)
                {
                    m_BtnTeleport.Hide(false);
                    m_BtnFlag.Hide(true);
                }
                else if (flag.m_FlagState == ArenaFlag.FlagState.Taken)
                {
                    m_BtnTeleport.Hide(true);
                    m_BtnFlag.Hide(false);
                }
            }
            else
            {
                m_BtnTeleport.Hide(false);
                m_BtnFlag.Hide(true);
            }
        }

        /// <summary>
        /// Clearing both init flags means the next game must again see both the player init and the
        /// arena info before InitArenaUI proceeds.
        /// </summary>
        public override void GameDestroyed()
        {
            base.GameDestroyed();
            m_PnlInventory.ForceHide();
            m_PnlResurrection.ForceHide();
            m_FirstPlayerInit = false;
            m_ArenaInfoLoad = false;
            m_Map.GameManagerDestroy();
            m_Timer.GameManagerDestroy();
            m_SpecHeroes.ForceHide();
            m_LastScoreTime = 0;
        }

        /// <summary>
        /// Undoes every tutorial hide and hides the skip button, dialog and death bar, so the next
        /// canvas does not inherit a hidden UI.
        /// </summary>
        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();
            HideElementsForWalkingPath(false);
            HideElementsForFollow(false, false);
            HideElementsForBattleRoyal(false);
            HideSkipQuest(true);
            m_PnlDialog.Hide();
            m_PnlDeathBar.ForceHide();
        }
    }
}
