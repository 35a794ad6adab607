/*
 * Base MonoBehaviour for UI windows that sit on a set of canvases, driving their show, hide, close
 * and swap transitions. Show activates the object and, when animating, waits for the open
 * animation before OnShow reports to GUIManager and calls the subclass hooks. The close paths
 * detach the animation, deactivate the object, and can open the next or previous window through a
 * callback. A fake hide plays a hide animation while leaving the object active, and the flag it
 * sets makes the next Show revive the live object. Attachables registered with the window are
 * force-hidden and dropped before any close, hide or fake hide.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace FENNOVO
{
	/// <summary>
	/// Awake needs GUIManager.m_Instance to exist already, since it subscribes the window there for
	/// locale, scale and game-destroy notices without a null check.
	/// </summary>
	public class GUICanvasWindow : MonoBehaviour, ICanParentScale, IUpdateble, ILocalizable, ITutorialSkippable, IGameDestroyable
	{
        public GameObject m_GrWinParent;
        /// <summary>
        /// Optional; when assigned, a click on it runs OnBackground.
        /// </summary>
        public Button m_Background;
        /// <summary>
        /// Optional; when assigned, a click on it runs OnBtnExit.
        /// </summary>
        public Button m_BtnExit;
        /// <summary>
        /// Optional; used to start at zero alpha for an animated Show and to toggle input in
        /// SwitchInteractable.
        /// </summary>
        public CanvasGroup m_CanvasGroup;
        /// <summary>
        /// The base AttachAnimation, DetachAnimation and FakeHideAndOpen call Init on it without a
        /// null check, so it must be set whenever those run.
        /// </summary>
        public GUIAnimation m_GUIAnimation;

        /// <summary>
        /// Unity stores serialized enums by numeric value, so reordering or inserting entries in
        /// OpenType or CanvasType changes what existing scenes and prefabs select.
        /// </summary>
        public OpenType m_OType;
        /// <summary>
        /// Picks the canvas used for scale and camera setup; isInCamera and isNew1kCanvas classify
        /// it.
        /// </summary>
        public CanvasType m_CanType;
        /// <summary>
        /// Not serialized; stays Unknown until Show assigns a type, and Unknown never counts as a
        /// new window.
        /// </summary>
        [NonSerialized] public WindowType m_WType = WindowType.Unknown;

        /// <summary>
        /// Unity does not serialize interface-typed fields, so this is set only by the Show
        /// overload taking a parent; CloseOrHide reads it to decide whether a full-screen window
        /// releases the background.
        /// </summary>
        public ICanParentScale m_Parent = null;

        [NonSerialized] public RectTransform m_RTransform = null;
        protected BuildingBase m_CurrBuilding = null;

        /// <summary>
        /// Filled by AddAttachable without duplicates and emptied by ClearAttachables.
        /// </summary>
        protected List<IAttachable> m_Attachables = new List<IAttachable>();

        /// <summary>
        /// True between SetActive and SetInactive; gates isUpdateAllowed.
        /// </summary>
        protected bool m_Visible = false;
        /// <summary>
        /// Starts true; Show clears it, and any close, hide or fake hide sets it again.
        /// </summary>
        private bool m_Hidden = true;
        protected GUITut m_Tutorial;

        protected bool m_Awaken = false;    // признак, можно ли обращаться к чилдренам
        protected bool m_Started = false;

        protected float m_WinScale;
        protected float m_WinHeight;
        protected float m_WinWidth;

        /// <summary>
        /// Set by FakeHideAndOpen, then read and reset by the next Show or CloseOrHide.
        /// </summary>
        private bool m_FakeHide = false;
        /// <summary>
        /// Decides whether OnShow calls OnOpen and whether new-window attachables are registered on
        /// show; Show sets it false when it activates an inactive object, because OnEnable
        /// registers them in that case.
        /// </summary>
        private bool m_InvokeOnOpen = true;

        public enum OpenType
        {
            Unknown,
            Back,
            FullScreen,
            Float,
            DialogBox,
            Page
        }

        public enum CanvasType
        {
            Screen1,
            Screen2,
            Screen3,
            Screen4,
            Camera1,
            Camera11,
            Camera2,
            Camera3,
            Camera0,
            Camera01,
            Camera02,
            Camera21
        }

        /// <summary>
        /// Entries take implicit values in order, so Count equals the number of types before it,
        /// and inserting an entry shifts the value of every later one.
        /// </summary>
        public enum WindowType
        {
            Unknown,
            Main,
            Building,
            HeroTalents,
            SkinStore,
            MobManager,
            Mobs,
            MobHouse,
            Quests,
            GuildManager,
            MyGuild,
            CreateGuild,
            GuildInvites,
            SearchGuilds,
            FriendList,
            BattleManager,
            BattlePlanetHistory,
            BattleArenaHistory,
            News,
            Arena,
            CharHome,
            CharAttack,
            Authorization,
            Conflict,
            Generic,
            DoubleGeneric,
            UseCrystals,
            BuyChest,
            RatingManager,
            TopRating,
            RatingGlPVP,
            RatingGlPVE,
            RatingPlPVE,
            Bans,
            SettleDown,
            HeroSwitch,
            PlanetAssaultOver,
            ArenaAssaultOver,
            CreateChar,
            PickUpChar,
            Rocket,
            StuffManager,
            Inventory,
            ItemStore,
            Statistics,
            Achievements,
            Settings,
            Attack,
            ChangeName,
            Background,
            Menu,
            Planet,
            Explore,
            Shop,
            Begin,
            Adventures,
            Talents,
            Hero,
            PreArena,
            SelectArena,
            AssembleTeam,
            PreAttack,
            ArmyManager,
            ArmyAttack,
            ArmyDefense,
            Forum,
            ChatRoom,
            PlanetSkins,
            BuildShop,

            Death,
            Servers,
            NewChar,
            PromoCode,
            ReceiveChest,
            ReceivePurchase,
            EmailAuth,

            BattleActivities,
            League,
            LeaguesInfo,
            LeaguesDrop,

            LeagueUpdate,
            LeagueChange,
            DiscountPacks,
            PackBought,
            GuildOldManager,
            GuildBonuses,

            Welcome,

            ReceiveBoughtChest,
            ReceiveScrollChest,
            LanguageSelect,
            LinkDevice,
            Rate,
            RatingExplain,

            GuildUp,
            RankUp,

            AccTransfer,
            ScrollTree,
            LearnTalent,
            LearnHero,
            DailyTasks,

            GiveCrystals,

            AccountsManager,
            TournamentRegistration,
            PlayerProfile,

            ChatRoomSelect,
            Mail,
            Inbox,

            ResolutionSelect,
            Badges,
            InputBox,

            Information,
            InformationLinks,
            Experience,

            StatisticForAll,
            BattleHistory,
            PreRevenge,
            PrePlanetAttack,
            SpendResources,
            GuildRating,
            PVERating,
            PreBattleRoyal,

            StartGame,
            GuildChange,
            SeasonOver,

            Count
        }

        /// <summary>
        /// Folds a sub-page type onto the window type that hosts it, for example Inbox to Mail and
        /// PVERating to BattleActivities; any type not listed maps to itself.
        /// </summary>
        public static WindowType GetBaseWType(WindowType wt)
        {
            switch(wt)
            {
                case WindowType.StatisticForAll:
                case WindowType.GuildRating:
                case WindowType.PVERating:
                case WindowType.League:
                    return WindowType.BattleActivities;
                case WindowType.ArmyAttack:
                case WindowType.ArmyDefense:
                    return WindowType.ArmyManager;
                case WindowType.BattlePlanetHistory:
                case WindowType.BattleArenaHistory:
                    return WindowType.BattleManager;
                case WindowType.PreRevenge:
                case WindowType.PrePlanetAttack:
                case WindowType.PreBattleRoyal:
                    return WindowType.PreArena;
                case WindowType.News:
                case WindowType.Inbox:
                    return WindowType.Mail;
            }
            return wt;
        }

        /// <summary>
        /// Recognises PreArena, PrePlanetAttack and PreRevenge only; PreBattleRoyal returns false
        /// here even though GetBaseWType maps it to PreArena.
        /// </summary>
        public static bool isPreArenaWindowType(WindowType wType)
        {
            return wType == WindowType.PreArena || wType == WindowType.PrePlanetAttack || wType == WindowType.PreRevenge;
        }

        /// <summary>
        /// True only for Explore and CharHome.
        /// </summary>
        public static bool isRunningWindow(WindowType wt)
        {
            switch (wt)
            {
                case WindowType.Explore:
                case WindowType.CharHome:
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Tests the base type, so a sub-page counts when its host does: PreRevenge maps to
		/// PreArena and returns true, while Inbox maps to Mail and returns false.
		/// </summary>
		public static bool isNewWindow(WindowType type)
        {
            WindowType wtype = GetBaseWType(type);
            return (wtype == WindowType.DailyTasks || wtype == WindowType.ScrollTree || wtype == WindowType.Talents 
                || wtype == WindowType.Planet || wtype == WindowType.Explore || wtype == WindowType.LearnTalent 
                || wtype == WindowType.BuildShop || wtype == WindowType.PreArena || wtype == WindowType.Attack
                || wtype == WindowType.Forum
                || wtype == WindowType.AssembleTeam || wtype == WindowType.ArenaAssaultOver || wtype == WindowType.BattleHistory 
                || wtype == WindowType.BattleActivities || wtype == WindowType.GuildManager
                || wtype == WindowType.BuyChest);
        }

        public bool Visible
        {
            get { return m_Visible; }
            protected set { m_Visible = value; }
        }

        public bool Awaken
        {
            get { return m_Awaken; }
            protected set { m_Awaken = value; }
        }

        public bool Hidden
        {
            get { return m_Hidden; }
            private set { m_Hidden = value; }
        }

        /// <summary>
        /// The attachable list is reset first, Localize runs after the scale is computed, and
        /// m_Awaken is raised last, so children count as reachable only once all of this has
        /// finished.
        /// </summary>
        protected virtual void Awake()
        {
            InitAttachables();
            GUIManager.m_Instance.SubscribeToLocalChange(this);
            GUIManager.m_Instance.SubscribeToScaleChange(this);
            GUIManager.m_Instance.SubscribeToGameDestroy(this);

            m_RTransform = transform as RectTransform;

            if (m_Background != null)
            {
                m_Background.onClick.AddListener(OnBackground);
            }

            if (m_BtnExit != null)
            {
                m_BtnExit.onClick.AddListener(OnBtnExit);
            }

            CalcScaleFactor();
            Localize();
            
            m_Awaken = true;
        }

        protected virtual void InitAttachables()
        {
            m_Attachables = new List<IAttachable>();
        }

        protected virtual void Start()
        {
            m_Started = true;
        }

        public virtual void ScaleChange()
        {
            CalcScaleFactor();
        }

        private void CalcScaleFactor()
        {
            var rt = GUIManager.m_Instance.GetCanvasRTrsByType(m_CanType);
            // Without a canvas of this type the previous size and scale are kept, which are zero
            // until first computed.
            if (rt == null) return;

            // Algebraically equals Screen.height divided by the canvas height; a 1920x1080 screen
            // with a canvas 720 units tall gives 1920 / (720 * 1920 / 1080) = 1920 / 1280 = 1.5.
            m_WinScale = (float)Screen.width / (rt.sizeDelta.y * Screen.width / Screen.height);
            m_WinHeight = rt.sizeDelta.y;
            m_WinWidth = rt.sizeDelta.x;
        }

        public bool isInActiveAnyway()
        {
            // True when the object itself is switched off or any ancestor is, since
            // activeInHierarchy is false in both cases.
            return !gameObject.activeSelf || !gameObject.activeInHierarchy;
        }

        public virtual void Localize()
        { }     

        public virtual bool isInitialized()
        {
            return m_Started;
        }

        public virtual bool isUpdateAllowed()
        {
            // Updates run only after Start and while the window is visible.
            return isInitialized() && m_Visible;
        }

        public virtual bool isLateUpdateAllowed()
        {
            // Off by default; a subclass must override this to receive late updates.
            return false;
        }

        public virtual void UpdateObject(float time)
        {
        }

        public virtual void LateUpdateObject(float time)
        {
        }

        public void AddAttachable(IAttachable at)
        {
            // An attachable already in the list is ignored, so adding twice has no effect.
            if (m_Attachables.Contains(at)) return;

            m_Attachables.Add(at);
        }

        public void RemoveAttachable(IAttachable at)
        {
            if (!m_Attachables.Contains(at)) return;

            m_Attachables.Remove(at);
        }

        public virtual void HandleEnter()
        {
        }

        /// <summary>
        /// Returns true only when GUIManager has a game manager and a player is passed.
        /// </summary>
        protected virtual bool PlayerInit(GamePlayer player, bool afterCreation)
        {
            if (GUIManager.m_MyGameManager == null || player == null)
            {
                return false;
            }
            return true;
        }

        protected virtual bool OtherPlayerInit(GamePlayer player, bool afterCreation)
        {
            // Returns true only for a non-null player while GUIManager.CanUpdateMyPlanetGUI allows
            // it.
            if (player == null || !GUIManager.CanUpdateMyPlanetGUI()) return false;
            return true;
        }

        protected virtual bool FirstScenePlayerInit()
        {
            // Returns true only when the game manager and its own player both exist.
            if (GUIManager.m_MyGameManager == null || GUIManager.m_MyGameManager.m_MyPlayer == null)
            {
                return false; 
            }
            return true;
        }

        /// <summary>
        /// Runs each time the object becomes active, including from SetActive inside Show, which
        /// assigns m_WType first so this check sees the new type.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (isNewWindow(m_WType))
            {
                GUIManager.m_Instance.AddAttachables(this);
            }

            // Camera-space canvases are bound to the tracked camera on every enable, at the shared
            // plane distance.
            if (isInCamera())
            {
                Canvas cnv = GUIManager.m_Instance.GetCanvasByType(m_CanType);
                if (cnv != null)
                {
                    cnv.worldCamera = CameraTracker.m_Camera;
                    cnv.planeDistance = GUIManager.CamWin_Distance;
                }
            }
        }

        protected virtual void OnReEnable()
        { }

        public virtual void GiveData(object obj)
        {}

        public virtual void GiveData(params object[] obj)
        {}

        public void Show(GUICanvasWindow parent, bool animate)
        {
            // Reuses the current m_WType as the target type.
            Show(parent, animate, m_WType);
        }

        public void Show(GUICanvasWindow parent, bool animate, WindowType wtype)
        {
            // Only this path records the parent; the other overloads keep whatever parent was set
            // before.
            m_Parent = parent;
            Show(animate, wtype);
        }

        public void Show(bool animate)
        {
            Show(animate, m_WType);
        }

        /// <summary>
        /// Three cases: an inactive object is activated, a fake-hidden one is revived in place, and
        /// an already open one only repeats the open notification.
        /// </summary>
        public void Show(bool animate, WindowType wtype)
        {
            // Read before clearing, so a pending fake hide routes this call through the revive
            // branch.
            bool fakeHide = m_FakeHide;
            m_FakeHide = false;
            m_InvokeOnOpen = true;
            m_Hidden = false;

            if (!gameObject.activeSelf || fakeHide)
            {
                if (this is GUICanvasFullScreen)
                {
                    GUIManager.m_Instance.ResolveBackground(true, animate);
                }

                if (animate && m_CanvasGroup != null) 
                {
                    // Fully transparent so the open animation can bring it in.
                    m_CanvasGroup.alpha = 0;
                }

                // Only this branch records wtype; for a window that is already open the argument
                // is not applied.
                m_WType = wtype;
                // Captured before SetActive: false for an inactive object, so OnReEnable and
                // OnOpen are skipped and OnEnable registers attachables instead; true for a
                // fake-hidden object that never left the active state.
                m_InvokeOnOpen = gameObject.activeSelf;

                SetActive();

                if(m_InvokeOnOpen)
                {
                    OnReEnable();
                }

                AddAttachablesForNewWindows();

                // A fake-hidden window always replays the open animation, even when animate is
                // false, and OnShow waits for its completion callback.
                if (animate || fakeHide)
                {
                    GUIAnimation guiA = AttachAnimation();
                    guiA.m_OnOpenAnimationDoneClbck += OnShow;
                }
                else
                {
                    OnShow();
                }
            } else
            {
                // Already open and not fake-hidden: m_InvokeOnOpen stays true from the top of the
                // method, so OnOpen runs again.
                AddAttachablesForNewWindows();
                OnShow();
            }
        }

        private void AddAttachablesForNewWindows()
        {
            if(m_InvokeOnOpen && isNewWindow(m_WType))
            {
                GUIManager.m_Instance.AddAttachables(this);
            }
        }

        /// <summary>
        /// Plays the fake-hide animation without deactivating this object, then opens wtype; the
        /// m_FakeHide flag left behind makes a later Show or CloseOrHide skip the usual activation
        /// or close animation.
        /// </summary>
        public void FakeHideAndOpen(WindowType wtype, bool animate)
        {
            OnBeforeAnyFakeHide();
            m_FakeHide = true;
            m_Hidden = true;

            GUIManager.m_Instance.SetNextWindowToOpen(wtype);

            UnityAction callback = delegate
            {
                GUIManager.m_Instance.OpenWindow(wtype, animate);
            };

            // Only an active window animates the fake hide; an inactive one falls through and
            // opens the next window at once.
            if (gameObject.activeSelf)
            {
                if (this is GUICanvasFullScreen)
                {
                    // The background is released only when the window being opened is not
                    // full-screen too, so two full-screen windows in a row keep it.
                    GUICanvasWindow wc = GUIManager.m_Instance.GetWindowByType(wtype);
                    if (wc == null || !(wc is GUICanvasFullScreen))
                    {
                        GUIManager.m_Instance.ResolveBackground(false, animate);
                    }
                }
                m_GUIAnimation.Init(GUIAnimation.AnimationType.FakeHide);
                m_GUIAnimation.m_OnFakeHideAnimationDoneClbck += callback;
                return;
            }

            if(callback != null) callback();
        }

        public virtual void Hide(bool animate)
        {
            // Hide and Close differ only in whether GUIManager is told that the window was closed.
            CloseOrHide(animate, false);
        }

        public virtual void Close(bool animate = true)
        {
            CloseOrHide(animate, true);
        }

        public void CloseOrHide(bool animate, bool close)
        {
            OnBeforeAnyCloseOrHide();
            bool fakeHide = m_FakeHide;
            m_FakeHide = false;
            m_Hidden = true;

            if (close)
            {
                GUIManager.m_Instance.WindowWasClosed(this);
            }

            // A full-screen window whose parent is also full-screen leaves the background to that
            // parent.
            if(this is GUICanvasFullScreen)
            {
                if(m_Parent == null || !(m_Parent is GUICanvasFullScreen))
                {
                    GUIManager.m_Instance.ResolveBackground(false, animate);
                }   
            }

            if (gameObject.activeSelf)
            {
                // After a fake hide the window has already been animated out, so it is switched
                // off without a close animation.
                if (animate && !fakeHide)
                {
                    // DetachAnimation is virtual; a null result means no animation, so the object
                    // is switched off at once, and otherwise SetInactive runs when the close
                    // animation finishes.
                    GUIAnimation guiA = DetachAnimation();
                    if(guiA == null)
                    {
                        InactivateAndInvoke(null);
                    }
                }
                else
                {
                    InactivateAndInvoke(null);
                }
            } else
            {
                InactivateAndInvoke(null);
            }
        }

        /// <summary>
        /// Hides or closes this window, then opens wtype once this one is inactive; animateCurr and
        /// animateNext set the two transitions separately.
        /// </summary>
        public virtual void CloseOrHideWinAndOpen(WindowType wtype, bool animateCurr, bool animateNext, bool close)
        {
            OnBeforeAnyCloseOrHide();
            m_Hidden = true;

            if (close)
            {
                GUIManager.m_Instance.WindowWasClosed(this);
            }

            GUIManager.m_Instance.SetNextWindowToOpen(wtype);

            UnityAction callback = delegate
            {
                GUIManager.m_Instance.OpenWindow(wtype, animateNext);
            };


            if (gameObject.activeSelf)
            {
                if (this is GUICanvasFullScreen)
                {
                    GUICanvasWindow wc = GUIManager.m_Instance.GetWindowByType(wtype);
                    if (wc == null || !(wc is GUICanvasFullScreen))
                    {
                        GUIManager.m_Instance.ResolveBackground(false, animateCurr);
                    }
                }
                if (animateCurr)
                {
                    GUIAnimation guiA = DetachAnimation();
                    if (guiA == null)
                    {
                        InactivateAndInvoke(callback);
                    } else
                    {
                        // Added after the SetInactive handler that DetachAnimation attached, so
                        // the next window opens from the same completion callback.
                        guiA.m_OnCloseAnimationDoneClbck += callback;
                    }
                }
                else
                {
                    InactivateAndInvoke(callback);
                }
            }
            else
            {
                InactivateAndInvoke(callback);
            }
        }

        /// <summary>
        /// Closes this window and reopens the one GUIManager holds as previous; if
        /// TryOpenCurrWindow reports that nothing opened, an event window is tried instead.
        /// </summary>
        public virtual void CloseAndOpenPrev(bool animate = true)
        {
            OnBeforeAnyCloseOrHide();
            m_Hidden = true;

            GUIManager.m_Instance.WindowWasClosed(this);
            GUIManager.m_Instance.SetPrevWindowToOpenAsNext();


            UnityAction callback = delegate
            {
                bool opened = GUIManager.m_Instance.TryOpenCurrWindow(animate);
                if (!opened)
                {
                    GUIManager.m_Instance.TryShowEventWindow(true, true, false);
                }
            };

            if (gameObject.activeSelf)
            {
                if (this is GUICanvasFullScreen)
                {
                    // Queried after SetPrevWindowToOpenAsNext, so it reflects the window about to
                    // reopen.
                    GUICanvasWindow wc = GUIManager.m_Instance.GetCurrWindow();
                    if (wc == null || !(wc is GUICanvasFullScreen))
                    {
                        GUIManager.m_Instance.ResolveBackground(false, animate);
                    }
                }
                if (animate)
                {
                    GUIAnimation guiA = DetachAnimation();
                    if (guiA == null)
                    {
                        InactivateAndInvoke(callback);
                    }
                    else
                    {
                        guiA.m_OnCloseAnimationDoneClbck += callback;
                    }
                }
                else
                {
                    InactivateAndInvoke(callback);
                }
            }
            else
            {
                InactivateAndInvoke(callback);
            }
        }

        /// <summary>
        /// Deactivation comes before the callback, so the next window opens only after this one is
        /// off.
        /// </summary>
        private void InactivateAndInvoke(UnityAction callback)
        {
            SetInactive();

            if (callback != null)
            {
                callback();
            }
        }

        protected void SetActive()
        {
            gameObject.SetActive(true);
            Visible = true;
        }

        protected virtual void SetInactive()
        {
            // OnBeforeSetInActive runs while the object is still active.
            OnBeforeSetInActive();
            gameObject.SetActive(false);
            Visible = false;
        }

        /// <summary>
        /// Show adds OnShow to this animation's open-done callback, so the open hooks fire when it
        /// completes.
        /// </summary>
        protected virtual GUIAnimation AttachAnimation()
        {
            m_GUIAnimation.Init(GUIAnimation.AnimationType.Open);
            return m_GUIAnimation;
        }

        /// <summary>
        /// SetInactive is subscribed here, so every animated close relies on the animation
        /// finishing to deactivate the window.
        /// </summary>
        protected virtual GUIAnimation DetachAnimation()
        {
            m_GUIAnimation.Init(GUIAnimation.AnimationType.Close);
            m_GUIAnimation.m_OnCloseAnimationDoneClbck += SetInactive;

            return m_GUIAnimation;
        }

        /// <summary>
        /// Toggles input and raycast blocking together; does nothing without a CanvasGroup.
        /// </summary>
        public void SwitchInteractable(bool on)
        {
            if (m_CanvasGroup != null) 
            {
                m_CanvasGroup.interactable = on;
                m_CanvasGroup.blocksRaycasts = on;
            }
        }

        /// <summary>
        /// tut must not be null; its blocker releases this window's elements, and GuideTutorial
        /// runs unless windowRequested is true.
        /// </summary>
        public virtual void ResolveTutorial(GUITut tut, bool windowRequested = false)
        {
            m_Tutorial = tut;
            m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);

            if(!windowRequested)
            {
                GuideTutorial();
            }
        }


        protected virtual void GuideTutorial()
        {
            if(m_Tutorial != null && m_Tutorial.m_TutUIBlocker != null)
            {
                m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);
            }
        }

        /// <summary>
        /// GUIManager is notified first, then OnOpen runs only when m_InvokeOnOpen is set, then
        /// OnOldOpen runs on every show.
        /// </summary>
        void OnShow()
        {
            ShowNotify();

            if(m_InvokeOnOpen)
            {
                OnOpen();    
            }            

            OnOldOpen();
        }

        protected virtual void ShowNotify()
        {
            if (GUIManager.m_Instance != null)
            {
                GUIManager.m_Instance.WindowWasOpened(this);
            }
        }

        protected virtual void OnOpen()
        { }

        protected virtual void OnOldOpen()
        { }

        /// <summary>
        /// Escape is treated as the exit button unless a subclass overrides it.
        /// </summary>
        public virtual void OnBtnEscape()
        {
            OnBtnExit();
        }

        protected virtual void OnBtnExit()
        { }

        protected virtual void OnBeforeAnyCloseOrHide()
        {
            ClearAttachables();
        }

        protected virtual void OnBeforeSetInActive()
        { }

        protected virtual void OnBeforeAnyFakeHide()
        {
            ClearAttachables();
        }

        /// <summary>
        /// Each attachable is force-hidden with this window as the argument before the list is
        /// emptied.
        /// </summary>
        private void ClearAttachables()
        {
            if (m_Attachables == null || m_Attachables.Count == 0) return;

            for(int i = 0; i < m_Attachables.Count; ++i)
            {
                m_Attachables[i].ForceHide(this);
            }
            m_Attachables.Clear();
        }

        protected virtual void OnDisable()
        { }

        public virtual void GameDestroyed()
        {
        }

        public virtual float GetWidth()
        {
            return m_WinWidth;
        }

        public virtual float GetHeight()
        {
            return m_WinHeight;
        }

        public virtual float GetScale()
        {
            return m_WinScale;
        }

        public ICanParentScale GetCanParentScale()
        {
            return this;
        }

        public virtual CanvasType GetCanvasType()
        {
            return m_CanType;
        }

        public virtual WindowType GetWinType()
        {
            return m_WType;
        }

        /// <summary>
        /// Camera01, Camera21 and every Screen type fall to false, so only the six listed camera
        /// canvases get a world camera in OnEnable.
        /// </summary>
        public bool isInCamera()
        {
            switch(m_CanType)
            {
                case CanvasType.Screen1:
                case CanvasType.Screen2:
                case CanvasType.Screen3:
                    return false;
                case CanvasType.Camera1:
                case CanvasType.Camera11:
                case CanvasType.Camera2:
                case CanvasType.Camera3:
                case CanvasType.Camera0:
                case CanvasType.Camera02:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for Screen2, Camera1, Camera2, Camera3 and Camera02.
        /// </summary>
        public bool isNew1kCanvas()
        {
            switch (m_CanType)
            {
                case CanvasType.Screen2:
                case CanvasType.Camera1:
                case CanvasType.Camera2:
                case CanvasType.Camera3:
                case CanvasType.Camera02:
                    return true;
                default:
                    return false;
            }
        }

        public virtual RectTransform GetRTransform()
        {
            return m_RTransform;
        }

        /// <summary>
        /// Unlike CloseAndOpen, this does not call WindowWasClosed, and it uses one animate flag
        /// for both transitions.
        /// </summary>
        public void HideAndOpen(WindowType wtype, bool animate = true)
        {
            CloseOrHideWinAndOpen(wtype, animate, animate, false);
        }

        public virtual void CloseAndOpen(WindowType wtype, bool animate = true)
        {
            CloseOrHideWinAndOpen(wtype, animate, animate, true);
        }

        public virtual void SkipTutorial(bool skip)
        {
        }

        /// <summary>
        /// A background tap goes back to the previous window only when there is no tutorial or the
        /// tutorial has no step running.
        /// </summary>
        protected virtual void OnBackground()
        {
            if (m_Tutorial == null || m_Tutorial.TType == GUITut.Tut.None)
            {
                CloseAndOpenPrev(true);
            }
        }
    }
}
