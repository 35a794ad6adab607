/*
 * Shows battle history in a recycled SmartScroll with three shortcut tabs: arenas, planet attack
 * and planet defense. On enable it asks the shared m_BattleHistory for planet history and opens a
 * tab. A tab switch moves m_CurrentPage into m_PrevPage, then rebuilds the scroll and the column
 * header. Answers from GUIEventManager rebuild the list only when their history type matches the
 * open tab. The scroll calls back to initialise, to bind each row to a story by index and to
 * subscribe row clicks. Revenge requests are refused while the player is in a party.
 */
using System.Collections.Generic;
using static DorsaLor.Guild.GuildApi;
using DorsaLor.Network;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasBattleHistory : GUICanvasFloat
    {
        public SmartScroll m_StoryScroll;

        public ShortcutMan m_Shortcuts;

        public ComplexButton m_BtnEscape;

        public GameObject m_GrZeroElements;
        public Text m_HdrSoon;
        public GameObject m_GrPlanetHeader;
        public Text m_HdrPlayers;
        public Text m_HdrPlanet;
        public Text m_HdrResults;

        /// <summary>
        /// Shortcut keys passed to m_Shortcuts.OpenShortcut and compared with m_Shortcuts.LastKey;
        /// GetHistoryForPage maps each one to a local history list.
        /// </summary>
        const int PAGE_ARENAS   = 0;
        const int PAGE_ATTACK   = 1;
        const int PAGE_DEFENSE  = 2;

        [System.NonSerialized]
        public BattleHistory.HisType m_HType;


        /// <summary>
        /// -1 means no page chosen yet (see isAnyPage); m_PrevPage is read only by
        /// InvokeInitForScroll to detect the first page selection.
        /// </summary>
        int m_PrevPage = -1;
        int m_CurrentPage = -1;

        List<BattleHistory.Story> m_Stories;

        /// <summary>
        /// Static localized texts set in Localize; being public static they are shared by every
        /// instance and readable without a window reference.
        /// </summary>
        public static string c_Ago;
        public static string c_Duration;
        public static string c_DefLost;
        public static string c_DefWon;
        public static string c_YouWon;
        public static string c_Victory;
        public static string c_Defeat;
        public static string c_YouLost;
        public static string c_YourLootGot;
        public static string c_YouLootLost;
        public static string c_Avenge;
        public static string c_AlreadyAvenged;



        public int m_IniScrollContentDisp = 54;


        /// <summary>
        /// The history-answer subscription is on a static event and is never removed here;
        /// HistoryAnswer ignores answers while the window is hidden.
        /// </summary>
        protected override void Awake()
        {
            m_WType = WindowType.BattleHistory;
            base.Awake();

            m_StoryScroll.m_OnInitClbck += ScrollStart;
            m_StoryScroll.m_OnElementChangeForceClbck += ScrollElementChange;
            m_StoryScroll.m_OnSetupSubscriptionClbck += Subscribe;
            m_StoryScroll.m_OnScrollMoveClbck += ScrollMove;

            m_Shortcuts.m_OnInitClbck += OnShortcutsInit;
            m_Shortcuts.m_OnShortcutSwitch += OnShortutsSwitch;

            m_BtnBack.onClick.AddListener(Back);
            m_BtnEscape.onClick.AddListener(OnBtnExit);

            GUIEventManager.m_OnBattleHistoryAnswerClbck += HistoryAnswer;
        }

        /// <summary>
        /// The request is asynchronous; the list is refreshed later in HistoryAnswer, so the tab
        /// opened below first shows whatever GiveHistory already holds.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            RequestHistory();
            OpenAppropriateShortcut();
        }

        void RequestHistory()
        {
            GUIManager.m_Instance.m_BattleHistory.SendRequest(BattleHistory.HisType.Planet);
        }


        public override void Localize()
        {
            // Expects m_Shortcuts.m_Shortcuts to hold at least three entries; an entry that is not
            // an IcoTextToggle_New is left without a label.
            IcoTextToggle_New toggleAv = m_Shortcuts.m_Shortcuts[0] as IcoTextToggle_New;
            if (toggleAv != null)
            {
                toggleAv.GiveData(LocalizationManager.GetLocalization("w_bh_a"));
            }


            IcoTextToggle_New togglePl = m_Shortcuts.m_Shortcuts[1] as IcoTextToggle_New;
            if (togglePl != null)
            {
                togglePl.GiveData(LocalizationManager.GetLocalization("w_bh_pa"));
            }

            IcoTextToggle_New togglePltr = m_Shortcuts.m_Shortcuts[2] as IcoTextToggle_New;
            if (togglePltr != null)
            {
                togglePltr.GiveData(LocalizationManager.GetLocalization("w_bh_pd"));
            }


            c_Ago = LocalizationManager.c_Ago;

            c_Duration = LocalizationManager.GetCharacteristicsPrmLocalization(CharacteristicInfo.ParamType.Duration);
            c_DefLost = LocalizationManager.GetLocalization("w_bh_ydl");
            c_DefWon = LocalizationManager.GetLocalization("w_bh_ydw");
            c_YouWon = LocalizationManager.GetLocalization("w_bh_yw");

            c_Victory = LocalizationManager.GetArenaResultLocalization(ArenaResult.Won);
            c_Defeat = LocalizationManager.GetArenaResultLocalization(ArenaResult.Lost);
            c_YouLost = LocalizationManager.GetLocalization("w_bh_yl");
            c_Avenge = LocalizationManager.GetLocalization("w_bh_av");
            c_AlreadyAvenged = LocalizationManager.GetLocalization("w_bh_alv");

            m_HdrSoon.text = LocalizationManager.c_ComSoon;
            m_HdrPlayers.text = LocalizationManager.GetLocalization("w_bh_ply");
            m_HdrPlanet.text = LocalizationManager.GetLocalization("w_bh_pln");
            m_HdrResults.text = LocalizationManager.GetLocalization("w_bh_res");
		}


        /// <summary>
        /// Example: a Planet answer fits pages 1 and 2, and an Arena answer fits page 0; page -1 or
        /// any other type gives false.
        /// </summary>
        bool HistoryFitPage(BattleHistory.HisType hisType)
        {
            return hisType == BattleHistory.HisType.Planet && isPlanetPage(m_CurrentPage)
                || hisType == BattleHistory.HisType.Arena && isArenaPage(m_CurrentPage);
        }

        /// <summary>
        /// Any key outside the three pages, including -1, falls back to the arena list.
        /// </summary>
        BattleHistory.LocalHisType GetHistoryForPage(int page)
        {
            switch(page)
            {
                case PAGE_ARENAS:
                    return BattleHistory.LocalHisType.Arenas;
                case PAGE_ATTACK:
                    return BattleHistory.LocalHisType.PlAttack;
                case PAGE_DEFENSE:
                    return BattleHistory.LocalHisType.PlDefense;
            }
            return BattleHistory.LocalHisType.Arenas;
        }

        /// <summary>
        /// A planet answer calls SaveTime even when a planet tab is not open. The rebuild passes
        /// isScrollStart false, so TryInit runs only if this is the first page selection.
        /// </summary>
        void HistoryAnswer(BattleHistory.HisType hisType)
        {
            if(Hidden)
            {
                return;
            }

            if(hisType == BattleHistory.HisType.Planet)
            {
                GUIManager.m_Instance.m_BattleHistory.SaveTime();
            }

            if(HistoryFitPage(hisType))
            {
                InitScrollForPage(isScrollStart: false);
            }
        }

        void OnShortcutsInit()
        {
            OpenAppropriateShortcut();
        }

        /// <summary>
        /// Must run before InitScrollForPage, which reads both fields to decide whether the scroll
        /// needs initialising.
        /// </summary>
        void SetPages(int lastKey)
        {
            m_PrevPage = m_CurrentPage;
            m_CurrentPage = lastKey;
        }

        // This presumes we don't have History even for capt place
        bool isPlanetPage(int key)  {   return key == PAGE_ATTACK || key == PAGE_DEFENSE;  }

        bool isArenaPage(int key)   {   return key == PAGE_ARENAS;  }

        bool isAnyPage(int key)     {   return key != -1;   }

        /// <summary>
        /// True only on the move from no page to a page: prev -1 and current 1 gives true, prev 1
        /// and current 2 gives false.
        /// </summary>
        bool InvokeInitForScroll()
        {
            return (!isAnyPage(m_PrevPage) && isAnyPage(m_CurrentPage));
        }

        /// <summary>
        /// Events for a shortcut turning off are ignored; only the newly selected key is applied.
        /// </summary>
        void OnShortutsSwitch(bool on)
        {
            if (!on)
            {
                return;
            }
            SetPages(m_Shortcuts.LastKey);

            InitScrollForPage(isScrollStart: false);
            InitTableHeaderForPage();
        }

        /// <summary>
        /// For page -1 or an unknown key the header is left as it was.
        /// </summary>
        void InitTableHeaderForPage()
        {
            switch(m_CurrentPage)
            {
                case PAGE_ARENAS:
                    m_GrPlanetHeader.SetActive(false);
                    break;
                case PAGE_ATTACK:
                case PAGE_DEFENSE:
                    m_GrPlanetHeader.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Leaves early until both a page and the scroll exist. TryInit runs on the first page
        /// selection or when called from the scroll's own init callback, and then the rows are
        /// rebuilt for the current page; all three pages use the PlanetHistoryInfo prefab.
        /// </summary>
        void InitScrollForPage(bool isScrollStart)
        {
            if (!isAnyPage(m_CurrentPage) || !m_StoryScroll.isInitialized())
            {
                return;
            }

            bool doInvokes = InvokeInitForScroll();

            if (doInvokes || isScrollStart)
            {
                m_StoryScroll.TryInit(this, m_IniScrollContentDisp);
            }

			switch (m_CurrentPage)
			{
				case PAGE_ARENAS:
					SetupScroll(PrfUIUnsortBuffered.PlanetHistoryInfo);
					break;
				case PAGE_ATTACK:
				case PAGE_DEFENSE:
					SetupScroll(PrfUIUnsortBuffered.PlanetHistoryInfo);
					break;
			}
        }

		int GetDefaultPage()
		{
			return PAGE_ATTACK;
		}

        /// <summary>
        /// Called from both OnEnable and the shortcuts' init callback because either may come
        /// first; it does nothing until the shortcuts are initialized. A pending show-history flag
        /// is consumed here: it is cleared, the time is saved and the defense tab opens. Otherwise
        /// the last tab reopens, or the attack tab on first use.
        /// </summary>
        void OpenAppropriateShortcut()
        {
            if (m_Shortcuts.isInitialized())
            {
                if(GUIManager.m_Instance.m_BattleHistory.ShowBattleHistory())
                {
                    GUIManager.m_Instance.m_BattleHistory.SetShowBattleHistory(false);
                    GUIManager.m_Instance.m_BattleHistory.SaveTime();
                    m_Shortcuts.OpenShortcut(PAGE_DEFENSE);
                }
                else if (!isAnyPage(m_CurrentPage))
                {
                    m_Shortcuts.OpenShortcut(GetDefaultPage());
                }
                else
                {
                    m_Shortcuts.OpenShortcut(m_CurrentPage);
                }
            }
        }

        /// <summary>
        /// Passing true makes TryInit run even when a page was chosen before the scroll was ready.
        /// </summary>
        void ScrollStart()
        {
            InitScrollForPage(isScrollStart: true);
        }

        /// <summary>
        /// Only rows with a PlanetHistoryInfo get player and revenge click handlers.
        /// </summary>
        void Subscribe(GameObject gobj)
        {
            PlanetHistoryInfo historyInfo = gobj.GetComponent<PlanetHistoryInfo>();
            if (historyInfo != null)
            {
                historyInfo.m_PlayerClckClbck += PlayerClick;
                historyInfo.m_RevengeClckClbck += RevengeClick;
            }
        }

        void PlayerClick(RectTransform parent, string playerId, string guildId, GuildType guildType, string playerName)
        {
            GUIManager.m_Instance.ActionPanel.ShowActions(parent, PnlActions.BubbleType.Everywhere, playerId, guildId, guildType, playerName, showExp: true);
        }

        /// <summary>
        /// HasParty(true) blocks revenge while in a party and shows a message; otherwise the player
        /// and history ids are forwarded through the revenge event.
        /// </summary>
        void RevengeClick(string playerToAvenge, string historyId)
        {
            bool partyExists = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().HasParty(true);
            if (partyExists)
            {
                GUIEventManager.OnMessageShow(LocalizationManager.c_CantInParty, GUICanvasMessage.Kind.Normal);
            }
            else
            {
                GUIEventManager.m_OnTryToRevengeClbck.Invoke(playerToAvenge, historyId);
            }
        }

        /// <summary>
        /// A null history list counts as zero rows, which also shows the empty-state group.
        /// </summary>
        void SetupScroll(PrfUIUnsortBuffered prefab)
        {
            if (!m_StoryScroll.isInitialized())
            {
                return;
            }

            BattleHistory.LocalHisType hisType = GetHistoryForPage(m_CurrentPage);
            var stories = GUIManager.m_Instance.m_BattleHistory.GiveHistory(hisType);
            int count = stories == null ? 0 : stories.Count;

            m_StoryScroll.Setup(count, prefab);
            ShowZeroElements(count, hisType);
        }

        /// <summary>
        /// If index is past the end of the list, the row keeps its previous content; binding tries
        /// PlanetHistoryInfo first, then ArenaHistoryInfo.
        /// </summary>
        void ScrollElementChange(GameObject gobj, int index, bool forceUpdate)
        {
            BattleHistory.LocalHisType hisType = GetHistoryForPage(m_CurrentPage);
            var stories = GUIManager.m_Instance.m_BattleHistory.GiveHistory(hisType);

            if (stories != null && stories.Count > index)
            {
                PlanetHistoryInfo historyInfo = gobj.GetComponent<PlanetHistoryInfo>();
                if (historyInfo != null)
                {
                    historyInfo.SetInfo(stories[index]);
                }
                else
                {
                    ArenaHistoryInfo arenaHistoryInfo = gobj.GetComponent<ArenaHistoryInfo>();
                    if(arenaHistoryInfo != null)
                    {
                        arenaHistoryInfo.SetInfo(stories[index]);
                    }
                }
            }
        }

        void ScrollMove(float offset)
        {

        }


        /// <summary>
        /// The empty-state group is shown exactly when count is 0 and hidden otherwise.
        /// </summary>
        void ShowZeroElements(int count, BattleHistory.LocalHisType hisType)
        {
            if(count == 0)
            {
                m_GrZeroElements.SetActive(true);
                switch(hisType)
                {
                    case BattleHistory.LocalHisType.Arenas:
                        break;
                    case BattleHistory.LocalHisType.PlAttack:
                        break;
                    case BattleHistory.LocalHisType.PlDefense:
                        break;
                }
            }
            else
            {
                m_GrZeroElements.SetActive(false);
            }

        }



        /// <summary>
        /// Every close or hide clears the shortcut selection after the base handling.
        /// </summary>
        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();
            m_Shortcuts.UnShortcut();
        }

        /// <summary>
        /// Back reopens the previous window, while OnBtnExit goes to the Planet window; both run
        /// only when ButtonClick allows.
        /// </summary>
        protected override void Back()
        {
            GUIManager.m_Instance.ButtonClick(allow => 
            {
                if (allow)
                {
                    CloseAndOpenPrev(true);
                }
            }, true);
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(allow => 
            { 
                if(allow)
                {
                    GUIManager.m_Instance.CloseAndOpenInitialOrSpecified(WindowType.Planet, 
                        true);
                }
            }, true);
        }
    }
}
