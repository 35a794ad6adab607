/*
 * Drives the talents window: resource counters at the top, a pooled strip of hero toggles, pooled
 * rows of talent scrolls for the displayed hero, and that hero's 3D model. The displayed hero is
 * held in m_FakeHero, m_FakeCharId and m_FakeHeroSkin. These may describe a hero the player does
 * not own, in which case the id is empty. Owned heroes are selected through
 * GUIManager.m_MyGameManager.SwitchCharacter and are shown once the switch event reaches
 * CharSwitched; unowned ones are shown at once through CharSwitchedByUser. Both pooled lists call
 * back on init and per element, and GuideTutorial reruns after each refresh so tutorial arrows and
 * blockers follow the current layout.
 */
namespace FENNOVO
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class GUICanvasScrollTree : GUICanvasFloat
    {
        public CommonButton m_BtnEscape;
        public ResourceButton m_BtnMagic;
        public ResourceButton m_BtnUnics;
        public ResourceButton m_BtnCrystals;
        public TalentScrollList m_TalScrollList;
        public HeroScroll m_Heroes;
        public TextButton m_BtnUnlock;
        public ToggleGroup m_TglGroup;
        public Text m_LblSpells;
        public CharFrameInfo m_CharFrameInfo;

        /// <summary>
        /// Hero type currently displayed, owned or not. It starts at HeroType.Count rather than a
        /// selectable hero, so the first comparison in SwitchChar sees a change.
        /// </summary>
        private HeroType m_FakeHero = HeroType.Count;
        public HeroType m_ToTest = HeroType.Count;
        /// <summary>
        /// Localized labels for m_BtnUnlock, filled by Localize and picked in SetCharBuyButton
        /// depending on whether the displayed hero is owned.
        /// </summary>
        private static string c_Unlock;
        private static string c_Show;

        /// <summary>
        /// Character id of the displayed hero; null or empty when the player does not own that
        /// hero, which makes ShowCurrCharModel load assets before showing the model.
        /// </summary>
        private string m_FakeCharId;
        private string m_FakeHeroSkin;
        /// <summary>
        /// Current 3D model instance; created in ShowModel and removed in ClearHeroModel, so at
        /// most one exists at a time.
        /// </summary>
        private GameObject m_Hero;
        /// <summary>
        /// Heroes in toggle order, refreshed on every OnEnable; toggle index i always reads entry i
        /// in SetInfoForToggle.
        /// </summary>
        private List<HeroType> m_HeroesToShow;
        /// <summary>
        /// Character id that OnEnable asks the game manager to switch to instead of showing the
        /// current character directly.
        /// </summary>
        private string m_SwitchToChar;
        private Vector2 m_VTemp;
        /// <summary>
        /// Model position as fractions of the window size, computed in SetCharBuyButton and read by
        /// ShowModel, so the button layout must run before the model is created.
        /// </summary>
        private Vector2 m_CharNormPos;

        public override void ScaleChange()
        {
            base.ScaleChange();
        }

        protected override void Awake()
        {
            // The window type is assigned before base.Awake runs.
            m_WType = GUICanvasWindow.WindowType.Talents;
            base.Awake();
            
            GUIEventManager.m_OnResourceChgClbck += ResourceChange;
            GUIEventManager.m_OnSwitchCharacterClbck += CharSwitched;
            GUIEventManager.m_OnTalentResearchStartClbck += TalentResearchStart;
            GUIEventManager.m_OnTalentResearchEndClbck += TalentResearchEnd;
            GUIEventManager.m_OnTalentSpeedUpResponseClbck += TalentSpeedUpResponse;
            // The pooled lists report when they are ready and hand over each element for wiring
            // through these callbacks.
            m_TalScrollList.m_OnInitClbck += StartTalentScroll;
            m_TalScrollList.m_OnSubscribeClbck += SubscribeToTalentScroll;
            m_Heroes.m_OnInitClbck += HeroesStart;
            m_Heroes.m_OnSubscribeClbck += SubscribeToCharToggle;
            m_BtnBack.onClick.AddListener(Back);
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_BtnUnlock.Init();
            m_BtnUnlock.m_OnBtnClickClbck += UnlockHero;
            GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;
            // Called directly as well as subscribed, so the LandLord resource callbacks get
            // attached even if the player was already loaded before this window woke.
            FirstScenePlayerInit();
        }

        public override void Localize()
        {
            // Stored in static fields because SetCharBuyButton reads them each time the displayed
            // hero changes.
            c_Unlock = LocalizationManager.GetLocalization("win_ulock");
            c_Show = LocalizationManager.GetLocalization("w_info");
            m_LblSpells.text = LocalizationManager.GetLocalization("w_st_s");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Clears any building selection left from the base scene while this window is open.
            if (InputControllerBuildings.m_Instance != null)
            {
                InputControllerBuildings.m_Instance.SelectObject(null);
            }

            m_HeroesToShow = GUIManager.m_Instance.GetSortedHeroesToShow();
            m_SwitchToChar = null;
            // if we show this window when not in the base - auto change resources amounts
            ChangeMagicAmount(false);
            ChangeCrystalAmount(false);
            ChangeUnicsAmount(false);

            // In the UpgradeSpell tutorial, the window jumps to the tutorial's hero, but only if
            // the player owns it; otherwise the current character is shown.
            if (m_Tutorial.TType == GUITut.Tut.UpgradeSpell)
            {
                DorsaLor.Info.CharacterInfo ch = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_Tutorial.m_HeroType);
                if (ch != null)
                {
                    m_SwitchToChar = ch.GetCharacterId();
                }
            }

            GUIManager.m_Instance.TalentGrid.SortAllHeroRows();
            // With no switch pending, the current character is shown right away. SetHero runs
            // first because the scroll setup and tutorial read m_FakeHero.
            if (string.IsNullOrEmpty(m_SwitchToChar))
            {
                HeroType ht = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
                string charId = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetCharacterId();
                string skin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;

                SetHero(ht, charId, skin);
                SetupTalentScroll();
                SetupHeroesScroll();
                GuideTutorial();
            }
            else
            {
                // The display is refreshed later, when the switch event arrives at CharSwitched.
                GUIManager.m_MyGameManager.SwitchCharacter(m_SwitchToChar);
            }
        }

        protected override void OnOpen()
        {
            GuideTutorial();
        }

        /// <summary>
        /// The crystal and unics callbacks are attached only when the base initialisation reports
        /// success.
        /// </summary>
        protected override bool FirstScenePlayerInit()
        {
            if (!base.FirstScenePlayerInit())
            {
                return false;
            }
            GUIManager.m_MyGameManager.m_LandLord.m_OnCrystalChgClbck += CrystalChange;
            GUIManager.m_MyGameManager.m_LandLord.m_OnUnicsChangeClbck += UnicsChange;
            
            return true;
        }

        /// <summary>
        /// Only magic storage changes are shown here, and they are animated; crystals and unics
        /// arrive through their own LandLord callbacks.
        /// </summary>
        private void ResourceChange(StorageType type, int currAmount, int maxAmount)
        {
            if (Hidden || type != StorageType.Magic)
            {
                return;
            }
            ChangeMagicAmount(true);
        }

        private void ChangeMagicAmount(bool animate)
        {
            // All counter updates are skipped while the window is hidden; OnEnable sets them again
            // on reopen.
            if (Hidden)
            {
                return;
            }
            // Without a LandLord the magic counter falls back to 0 out of 1.
            int cur = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Magic : 0;
            int max = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.MagicMax : 1;
            m_BtnMagic.SetAmount(cur, max, animate);
        }

        private void CrystalChange(int amount)
        {
            if (Hidden)
            {
                return;
            }
            ChangeCrystalAmount(amount, true);
        }

        private void UnicsChange(int amount)
        {
            if (Hidden)
            {
                return;
            }
            ChangeUnicsAmount(amount, true);
        }

        private void ChangeCrystalAmount(bool animate)
        {
            if (Hidden)
            {
                return;
            }
            int cur = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Crystals : 0;
            ChangeCrystalAmount(cur, animate);
        }

        private void ChangeUnicsAmount(bool animate)
        {
            if (Hidden)
            {
                return;
            }
            int cur = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Unics : 0;
            ChangeUnicsAmount(cur, animate);
        }

        private void ChangeCrystalAmount(int amount, bool animate)
        {
            if (Hidden)
            {
                return;
            }

            // Crystals and unics have no cap here, so the max argument is fixed at 1.
            m_BtnCrystals.SetAmount(amount, 1, animate);
        }

        private void ChangeUnicsAmount(int amount, bool animate)
        {
            if (Hidden)
            {
                return;
            }

            m_BtnUnics.SetAmount(amount, 1, animate);
        }

        /// <summary>
        /// Handles a hero toggle click. An empty id means the hero isn't owned, so it is shown
        /// locally with no switch request. An owned hero other than the player's current character
        /// triggers a game manager switch, with the result arriving in CharSwitched. Clicking the
        /// current character while another hero is displayed restores it by calling CharSwitched
        /// directly. Clicking the hero already shown does nothing.
        /// </summary>
        private void SwitchChar(ComplexToggle cmplx)
        {
            CharToggle cech = cmplx as CharToggle;
            if (string.IsNullOrEmpty(cech.m_CharId))
            {
                CharSwitchedByUser(cech.m_HType, null, string.Empty);
            }
            else
            {
                if (!string.Equals(cech.m_CharId, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId))
                {
                    GUIManager.m_MyGameManager.SwitchCharacter(cech.m_CharId);
                }
                else if (m_FakeHero != cech.m_HType)
                {
                    CharSwitched(true, false);
                }
            }
        }

        /// <summary>
        /// Reacts to the switch event by displaying the player's current character. With
        /// afterCreate false, the model and talent rows are rebuilt. With afterCreate true, the
        /// existing scrolls shine, fireworks play and the current model dances instead, with no
        /// rebuild. The heroes strip is rebuilt in both cases so the toggles reflect ownership, and
        /// nothing happens on failure or while hidden.
        /// </summary>
        private void CharSwitched(bool success, bool afterCreate)
        {
            if (Hidden)
            {
                return;
            }
            if (success)
            {
                HeroType ht = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
                string charId = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetCharacterId();
                string skin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;
                SetCharData(ht, charId, skin);
                SetCharBuyButton();
                if (!afterCreate)
                {
                    ShowCurrCharModel();
                    SetupTalentScroll();
                }
                else
                {
                    MakeScrollsShine();
                    PlaySalut();
                    MakeHeroDance();
                }
                SetupHeroesScroll();
                GuideTutorial();
            }
        }

        /// <summary>
        /// Displays a hero without a switch request. The heroes strip is not rebuilt because
        /// ownership has not changed.
        /// </summary>
        private void CharSwitchedByUser(HeroType ht, string charId, string skin)
        {
            SetHero(ht, charId, skin);
            SetupTalentScroll();
            GuideTutorial();
        }

        /// <summary>
        /// The order matters: the data goes first, then SetCharBuyButton computes m_CharNormPos,
        /// then the model is placed using both.
        /// </summary>
        private void SetHero(HeroType ht, string charId, string skin)
        {
            SetCharData(ht, charId, skin);
            SetCharBuyButton();
            ShowCurrCharModel();
        }

        private void SetCharData(HeroType ht, string charId, string skin)
        {
            m_FakeHero = ht;
            m_FakeCharId = charId;
            m_FakeHeroSkin = skin;
        }

        private void MakeScrollsShine()
        {
            // A null result is tolerated here; every scroll in every row gets JustGotHero.
            List<List<TalScrollInfo>> scrolls = m_TalScrollList.GetScrolls();
            if (scrolls != null)
            {
                for (int row = 0; row < scrolls.Count; row++)
                {
                    for (int index = 0; index < scrolls[row].Count; index++)
                    {
                        scrolls[row][index].JustGotHero();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the unlock button label and aligns the button and info frame. The label is the
        /// "win_ulock" text when the displayed hero is not owned, and the "w_info" text otherwise.
        /// </summary>
        private void SetCharBuyButton()
        {
            bool unlock = false;
            DorsaLor.Info.CharacterInfo ch = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_FakeHero);
            unlock = ch == null;

            // posX is half of the window width left over by the talent list. For example, a width
            // of 1920 and a list width of 1200 give 360.
            float posX = (GetWidth() - m_TalScrollList.m_RTransform.rect.width) / 2f;
            m_BtnUnlock.m_RTransform.anchoredPosition = new Vector2(posX, m_BtnUnlock.m_RTransform.anchoredPosition.y);
            m_CharFrameInfo.m_RTransform.anchoredPosition = new Vector2(posX, m_CharFrameInfo.m_RTransform.anchoredPosition.y);
            // The model position is normalised: x = 360 / 1920 = 0.1875, and y is the button's y
            // plus half its height, divided by the window height. For example, (200 + 50) / 1080 ≈
            // 0.23.
            m_CharNormPos = new Vector2(posX / GetWidth(), (m_BtnUnlock.m_RTransform.anchoredPosition.y + m_BtnUnlock.m_RTransform.sizeDelta.y / 2f) / GetHeight());
            m_BtnUnlock.SetText(unlock ? c_Unlock : c_Show);
        }

        /// <summary>
        /// An unowned hero has no character id, so its assets are prepared and a wait overlay is
        /// shown until the game-ready callback fires. An owned hero's model is shown immediately.
        /// </summary>
        private void ShowCurrCharModel()
        {
            if (string.IsNullOrEmpty(m_FakeCharId))
            {
                PrefabManager.m_Instance.PrepareHeroAssets(m_FakeHero, null, false);
                GUIManager.m_Instance.SwitchWait(true, false);
                // The hero is captured now, so the delayed callback asks for the hero that was
                // requested. ShowModel then ignores it if the user has moved to another hero
                // meanwhile.
                HeroType currHero = m_FakeHero;
                GameHelper.EventGameLoadingComplete call = delegate()
                {
                    GUIManager.m_Instance.SwitchWait(false, true);
                    ShowModel(currHero);
                };
                GameHelper.m_Instance.AddCallbackWhenGameIsReady(call);
            }
            else
            {
                ShowModel(m_FakeHero);
            }
        }

        private void ShowModel(HeroType ht)
        {
            // The model is built only if this hero is still the one displayed and the window is
            // visible. Any previous model is cleared first, and the info frame is bound to the new
            // model's transform.
            if (m_FakeHero == ht && !Hidden)
            {
                ClearHeroModel();
                m_Hero = GUI3DWorld.CreateCharacter(m_FakeHero, m_CharNormPos, m_FakeHeroSkin);
                GUI3DWorld_New.m_Instance.ChangeGUIModel(m_Hero);

                m_CharFrameInfo.SetInfo(m_FakeHero, m_Hero.transform);
            }
        }

        private void MakeHeroDance()
        {
            // This does nothing if there is no model or the model has no PlayerAnimation in its
            // children.
            if (m_Hero != null)
            {
                PlayerAnimation anim = m_Hero.GetComponentInChildren<PlayerAnimation>();
                if (anim != null)
                {
                    anim.PlayDanceAnimation();
                }
            }
        }

        private void PlaySalut()
        {
            if (m_Hero != null)
            {
                // The fireworks prefab is requested with the model's transform and does nothing
                // when no model exists.
                PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Fireworks_BuySkin, m_Hero.transform);
            }
        }

        private void ClearHeroModel()
        {
            // The info frame is cleared only together with an existing model.
            if (m_Hero != null)
            {
                GUI3DWorld.RemoveGameObject(m_Hero);
                m_Hero = null;
                m_CharFrameInfo.ClearInfo();
            }
        }

        /// <summary>
        /// The scroll whose info window was last opened through ShowScrollInfo. TalentResearchStart
        /// resets its state and forgets it.
        /// </summary>
        private TalScrollInfo m_TalScrollInfo = null;
        private void ForceSort()
        {
        }

        /// <summary>
        /// The remembered scroll is reset whatever the request status is. The toggles are then
        /// refreshed so their upgrade counts follow the new research.
        /// </summary>
        private void TalentResearchStart(RequestStatus status)
        {
            if (m_TalScrollInfo != null)
            {
                m_TalScrollInfo.UpdateInfo(TalScrollInfo.ScrollState.None);
                m_TalScrollInfo = null;
            }
            UpdateHeroButtons();
            GuideTutorial();
        }

        private void TalentSpeedUpResponse(RequestStatus status)
        {
        }

        /// <summary>
        /// The matching scroll is updated only when the finished research belongs to the displayed
        /// character, compared case-insensitively. The toggles and the tutorial are refreshed for
        /// any character.
        /// </summary>
        private void TalentResearchEnd(string charId, TalentBase talent)
        {
            if (Hidden || !m_TalScrollList.isInitialized())
            {
                return;
            }
            if (string.Equals(m_FakeCharId, charId, StringComparison.OrdinalIgnoreCase))
            {
                // A negative row means the grid has no row for this talent for the displayed hero,
                // so no scroll is touched.
                int row = GUIManager.m_Instance.TalentGrid.GetRowForTalent(m_FakeHero, talent);
                if (row >= 0)
                {
                    List<TalScrollInfo> list = m_TalScrollList.GetScrollList(row);
                    if (list != null)
                    {
                        TalScrollInfo scroll = list.Find(
                            delegate(TalScrollInfo t)
                            {
                                // Scrolls are matched by m_TalentIntId rather than by object
                                // identity.
                                return t.Talent.m_TalentIntId.Equals(talent.m_TalentIntId);
                            });
                        if (scroll != null)
                        {
                            scroll.UpdateInfo(TalScrollInfo.ScrollState.None);
                        }
                    }
                }
            }
            UpdateHeroButtons();
            GuideTutorial();
        }

        #region TALENT SCROLL
        /// <summary>
        /// Runs when the talent list finishes initialising, so a hero chosen earlier gets its rows
        /// at that point.
        /// </summary>
        private void StartTalentScroll()
        {
            SetupTalentScroll();
            GuideTutorial();
        }

        /// <summary>
        /// Does nothing until the list is initialised. Otherwise it sizes one list row per grid row
        /// for m_FakeHero; SubscribeToTalentScroll, registered as the list's subscribe callback,
        /// fills the elements.
        /// </summary>
        private void SetupTalentScroll()
        {
            if (!m_TalScrollList.isInitialized())
            {
                return;
            }
            List<List<TalentBase>> grid = GUIManager.m_Instance.TalentGrid.GetHeroRows(m_FakeHero);
            for (int row = 0; row < grid.Count; row++)
            {
                m_TalScrollList.InitRow(row, grid[row].Count);
            }
            m_TalScrollList.UpdateScrollPosition();
        }

        private void SubscribeToTalentScroll(int row, int index, TalScrollInfo tInfo)
        {
            List<List<TalentBase>> grid = GUIManager.m_Instance.TalentGrid.GetHeroRows(m_FakeHero);
            // Elements outside the displayed hero's grid, or missing ones, are left unwired.
            if (tInfo == null || row >= grid.Count || index >= grid[row].Count)
            {
                return;
            }
            tInfo.m_OnShowScrollInfoClbck += ShowScrollInfo;
            tInfo.m_OnTalentLearnSpeedUpClbck += SpeedUpScrollLearning;
            tInfo.SetInfo(m_FakeHero, grid[row][index]);
        }

        private void ShowScrollInfo(TalScrollInfo tInfo)
        {
            // The scroll is remembered so TalentResearchStart can reset it once research begins
            // from the opened window.
            m_TalScrollInfo = tInfo;
            GUIManager.m_Instance.OpenLearnTalent(m_FakeHero, tInfo.Talent);
        }

        private void SpeedUpScrollLearning(TalScrollInfo tInfo)
        {
            GUIManager.m_Instance.TrySpeedUp(tInfo.Talent);
        }
        #endregion

        #region HEROES SCROLL
        private void HeroesStart()
        {
            SetupHeroesScroll();
            GuideTutorial();
        }

        /// <summary>
        /// Requests one toggle per entry in m_HeroesToShow.
        /// </summary>
        private void SetupHeroesScroll()
        {
            m_Heroes.Setup_New(this, m_HeroesToShow.Count, PrfUIUnsortBuffered.TglCharCountTimeScroll);
        }

        private void SubscribeToCharToggle(PrefabBufferAdvanced.PrefabInfoRUI gobj, int index)
        {
            // The group keeps only one hero toggle on at a time, and Init(index) ties the toggle
            // to m_HeroesToShow[index].
            PrefabBufferAdvanced.PrefabInfoToggle prefab = gobj as PrefabBufferAdvanced.PrefabInfoToggle;
            
            prefab.m_CharToggle.group = m_TglGroup;
            prefab.m_CharToggle.Init(index);
            prefab.m_CharToggle.m_OnClickClbck_New = SwitchChar;

            SetInfoForToggle(prefab.m_CharToggle, index);
        }

        /// <summary>
        /// Refreshes data on every existing toggle by index. It is skipped until the strip is
        /// initialised.
        /// </summary>
        private void UpdateHeroButtons()
        {
            if (!m_Heroes.isInitialized())
            {
                return;
            }
            List<PrefabBufferAdvanced.PrefabInfoRUI> prefabs = m_Heroes.GetToggles();
            PrefabBufferAdvanced.PrefabInfoToggle prefab = null;
            for (int index = 0; index < prefabs.Count; index++)
            {
                prefab = prefabs[index] as PrefabBufferAdvanced.PrefabInfoToggle;
                SetInfoForToggle(prefab.m_CharToggle, index);
            }
        }

        /// <summary>
        /// Passes the toggle an array read by position: the character info (null when the hero is
        /// not owned), the hero type, the player's current character id, and the number of
        /// upgradable talents reported through the out parameter.
        /// </summary>
        private void SetInfoForToggle(CharToggle tgl, int index)
        {
            HeroType type = m_HeroesToShow[index];
            DorsaLor.Info.CharacterInfo chInfo = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(type);
            int any = 0;
            GUIManager.m_Instance.TalentGrid.GetUpgradeTalentsCount(type, out any, false, false);
            if (chInfo != null)
            {
                tgl.GiveData(new object[] { chInfo, type, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId, any });
            }
            else
            {
                tgl.GiveData(new object[] { chInfo, type, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId, any });
            }
        }
        #endregion

        /// <summary>
        /// Forwards the frame time to the heroes strip, the talent list and the info frame.
        /// </summary>
        public override void UpdateObject(float time)
        {
            m_Heroes.UpdateObject(time);
            m_TalScrollList.UpdateObject(time);
            m_CharFrameInfo.UpdateObject(time);
        }

        /// <summary>
        /// After the ButtonClick gate allows it, opens the learn-hero window for the displayed
        /// hero, whichever label the button shows.
        /// </summary>
        private void UnlockHero(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick(delegate(bool allow)
            {
                if (allow)
                {
                    GUIManager.m_Instance.OpenLearnHero(m_FakeHero);
                }
            });
        }

        /// <summary>
        /// Returns early until both pooled lists are initialised. Each init callback therefore
        /// calls this, and the later one applies the tutorial.
        /// </summary>
        protected override void GuideTutorial()
        {
            base.GuideTutorial();
            if (!m_Heroes.isInitialized())
            {
                return;
            }

            if (!m_TalScrollList.isInitialized())
            {
                return;
            }
            switch (m_Tutorial.TType)
            {
                // Only the scroll for the tutorial talent gets an arrow, and only while its level
                // is below m_SpellLevel. For example, with a required level of 2 and a current
                // level of 1, the arrow points to speed-up if research has a finish time above 0,
                // and to the scroll button otherwise. At level 2 that scroll is blocked like the
                // others.
                case GUITut.Tut.UpgradeSpell:
                    List<List<TalScrollInfo>> scrolls = m_TalScrollList.GetScrolls();
                    bool scrollUpgrade = false;
                    for (int row = 0; row < scrolls.Count; row++)
                    {
                        for (int index = 0; index < scrolls[row].Count; index++)
                        {
                            if (scrolls[row][index].Talent.m_TalentIntId == m_Tutorial.m_TalentId)
                            {
                                DorsaLor.Info.CharacterInfo ch = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_Tutorial.m_HeroType);
                                DorsaLor.Info.Scroll sc = null;
                                int level = 0;
                                DorsaLor.Info.ScrollsInfo scrlsInfo = null;
                                // An owned hero's scroll levels come from its character info; for
                                // an unowned hero they come from the LandLord by hero type. The
                                // level stays 0 when no scroll info exists.
                                if (ch != null)
                                {
                                    scrlsInfo = ch.GetPublicInfo().GetScrollsInfo();
                                }
                                else
                                {
                                    scrlsInfo = GUIManager.m_MyGameManager.m_LandLord.GetScrollInfo(m_Tutorial.m_HeroType);
                                }
                                if (scrlsInfo != null)
                                {
                                    sc = scrlsInfo.GetScroll(m_Tutorial.m_TalentId.ToString());
                                    if (sc != null)
                                    {
                                        level = sc.GetLevel();
                                    }
                                }
                                if (level < m_Tutorial.m_SpellLevel)
                                {
                                    DorsaLor.Info.LearningTalent res = GUIManager.m_MyGameManager.m_LandLord.GetLearningTalent(m_Tutorial.m_TalentId);
                                    bool isLearning = res != null && res.GetFinishTime() > 0;
                                    if (isLearning)
                                    {
                                        m_Tutorial.m_Arrow.StartAnimation(this, scrolls[row][index].m_BtnSpeedUp.m_RTransform, GUIArrow.AnimationType.Up, true);
                                    }
                                    else
                                    {
                                        m_Tutorial.m_Arrow.StartAnimation(this, scrolls[row][index].m_BtnScroll.m_RTransform, GUIArrow.AnimationType.Up, true);
                                    }
                                    scrollUpgrade = true;
                                }
                                else
                                {
                                    m_Tutorial.m_TutUIBlocker.AddElement(this, scrolls[row][index].m_BtnScroll);
                                    m_Tutorial.m_TutUIBlocker.AddElement(this, scrolls[row][index].m_BtnSpeedUp);
                                }
                            }
                            else
                            {
                                m_Tutorial.m_TutUIBlocker.AddElement(this, scrolls[row][index].m_BtnScroll);
                                m_Tutorial.m_TutUIBlocker.AddElement(this, scrolls[row][index].m_BtnSpeedUp);
                            }
                        }
                    }
                    // When no scroll still needs upgrading, including when the talent is not in
                    // this hero's list, the arrow points to the escape button. Otherwise escape is
                    // blocked.
                    if (!scrollUpgrade)
                    {
                        m_Tutorial.m_Arrow.StartAnimation(this, m_BtnEscape.m_RTransform, GUIArrow.AnimationType.Right);
                    }
                    else
                    {
                        m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnEscape);
                    }
                    // Hero toggles without a blocker are skipped. Back and unlock are blocked in
                    // every UpgradeSpell case.
                    List<PrefabBufferAdvanced.PrefabInfoRUI> toggles = m_Heroes.GetToggles();
                    for (int index = 0; index < toggles.Count; index++)
                    {
                        if (toggles[index].m_ITutBlocker == null)
                        {
                            continue;
                        }
                        m_Tutorial.m_TutUIBlocker.AddElement(this, toggles[index].m_ITutBlocker);
                    }
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBack);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnlock);
                    break;
                // Blocks every scroll, hero toggle, back and unlock, leaving only escape, which
                // the arrow points at.
                case GUITut.Tut.CheckTask:
                    List<List<TalScrollInfo>> scrolls_checkTask = m_TalScrollList.GetScrolls();
                    for (int row = 0; row < scrolls_checkTask.Count; row++)
                    {
                        for (int index = 0; index < scrolls_checkTask[row].Count; index++)
                        {
                            m_Tutorial.m_TutUIBlocker.AddElement(this, scrolls_checkTask[row][index].m_BtnScroll);
                            m_Tutorial.m_TutUIBlocker.AddElement(this, scrolls_checkTask[row][index].m_BtnSpeedUp);
                        }
                    }
                    List<PrefabBufferAdvanced.PrefabInfoRUI> toggles_heroes_checkTask = m_Heroes.GetToggles();
                    for (int index = 0; index < toggles_heroes_checkTask.Count; index++)
                    {
                        if (toggles_heroes_checkTask[index].m_ITutBlocker == null)
                        {
                            continue;
                        }
                        m_Tutorial.m_TutUIBlocker.AddElement(this, toggles_heroes_checkTask[index].m_ITutBlocker);
                    }
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBack);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnlock);
                    m_Tutorial.m_Arrow.StartAnimation(this, m_BtnEscape.m_RTransform, GUIArrow.AnimationType.Right);
                    break;
            }
        }

        protected override void OnBeforeAnyCloseOrHide()
        {
            // Tutorial blockers are released first. Then toggles are turned off, the lists are
            // emptied, the remembered scroll is forgotten and the 3D model is removed, so OnEnable
            // starts from scratch.
            m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);
            base.OnBeforeAnyCloseOrHide();
            m_TglGroup.SetAllTogglesOff();
            m_Heroes.ForceHide();
            m_TalScrollList.ClearElements();
            m_TalScrollInfo = null;
            ClearHeroModel();
        }

        protected override void Back()
        {
            GUIManager.m_Instance.ButtonClick(delegate(bool allow)
            {
                if (allow)
                {
                    // If the parent is a scene window, the screen blurs and then switches back to
                    // it along with its scene. Otherwise the blur's callback removes the blur and
                    // reopens the previous window.
                    GUICanvasWindow win = m_Parent as GUICanvasWindow;
                    if (win != null && GUIManager.isSceneWindow(win.m_WType))
                    {
                        UnityAction close = delegate()
                        {
                            GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(true, win.m_WType);
                        };
                        GUIManager.m_Instance.m_WinWait.SwitchBlur(true, close);
                    }
                    else
                    {
                        UnityAction back = delegate()
                        {
                            GUIManager.m_Instance.m_WinWait.SwitchBlur(false, null);
                            CloseAndOpenPrev();
                        };
                        GUIManager.m_Instance.m_WinWait.SwitchBlur(true, back);
                    }
                }
            });
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(delegate(bool allow)
            {
                if (allow)
                {
                    // Exit skips the back history and goes to the Planet window.
                    GUIManager.m_Instance.CloseAndOpenInitialOrSpecified(GUICanvasWindow.WindowType.Planet);
                }
            });
        }
    }
}
