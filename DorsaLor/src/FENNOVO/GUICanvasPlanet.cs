/*
 * Runs the planet screen's heads-up window: it keeps the magic, unics, crystal and builder
 * counters current, counts building types that can still be bought, shows or hides the event,
 * tournament and mail buttons, and walks the player through tutorial steps. Awake wires button
 * clicks and global GUIEventManager callbacks, and FirstScenePlayerInit adds LandLord crystal and
 * unics callbacks once the player is ready. OnEnable re-reads every counter, because most event
 * handlers return early while the window is Hidden and so miss changes. Per-frame work goes to
 * child buttons and keeps the mail button over the main house in screen space. GuideTutorial reads
 * the current tutorial step and sets up UI blocking, dialogs, focus and arrows for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DorsaLor.Quests;

namespace FENNOVO
{
    /// <summary>
    /// Planet window built on GUICanvasFloat; its WindowType is set to Planet in Awake, and other
    /// windows are reached from it through HideAndOpen.
    /// </summary>
    public class GUICanvasPlanet : GUICanvasFloat
    {
        public ResourceButton m_BtnMagic = null;
        public ResourceButton m_BtnUnics = null;
        public ResourceButton m_BtnCrystals = null;
        public ResourceButton m_BtnBuilders = null;
        public ComplexButton m_BtnSwitch = null;
        public ComplexButton m_BtnFight = null;
        public ComCtrButton  m_BtnBldStore = null;
        public ComCtrButton  m_BtnMenu = null;
        /// <summary>
        /// Scale passed to GUI3DWorld.CreateResourceAnimation each time ShowResAnimation spawns a
        /// flying resource effect.
        /// </summary>
        public float         m_ResAnimScale = 0.45f;
        public PnlBuildButtons m_PnlBuildButtons = null;
        public PnlQuests       m_PnlQuests = null;
        public ComplexButton  m_BtnSettings = null;
        public EventButton m_BtnDiscountPacks;
        public EventButton m_BtnTournament;
        /// <summary>
        /// Name of the active event that goes to the tournament button; any other active event name
        /// goes to the discount packs button instead.
        /// </summary>
        private const string c_Tournament = "Tournament";
        public ArenaDailyTasksButton m_BtnDailyTasks;
        public CommonButton m_BtnMail;
        public CommonButton m_BtnStatistics;

        /// <summary>
        /// Localized texts filled by Localize from their keys; they stay null until Localize has
        /// run, and being static they are shared by every instance.
        /// </summary>
        public static string c_FixHeader = null;
        public static string c_FixTrapMessage = null;
        public static string c_FixAllTrapsMessage = null;

        /// <summary>
        /// Crystal amount waiting to be animated: -1 means nothing is pending. It is set while the
        /// window is Hidden, replayed by OnEnable when greater than 0 (so a stored 0 is never
        /// replayed), and reset to -1 in OnDisable.
        /// </summary>
        private int m_FakeAnimateCrystal = -1;
        
        /// <summary>
        /// Scratch position that ShowResAnimation fills and passes to the resource animation; it is
        /// reused across calls.
        /// </summary>
        private Vector3  m_TempPos = new Vector3();
        /// <summary>
        /// Normalized screen position of the crystal counter, filled by CalcResAnimPos; it stays at
        /// the centre (0.5, 0.5) until that runs, and being static it is shared by all instances.
        /// </summary>
        private static Vector2  m_CrystalAnimScrPos = new Vector2(.5f, .5f);
        /// <summary>
        /// Normalized screen position of the magic counter, filled by CalcResAnimPos in the same
        /// way as the crystal one.
        /// </summary>
        private static Vector2  m_MagicAnimScrPos = new Vector2(.5f, .5f);
        private Price    m_Price = new Price();
        /// <summary>
        /// Scratch vectors and the dot product used by UpdateMailBtnPosition every frame, kept as
        /// fields and reused on each call.
        /// </summary>
        private Vector3  m_VTemp = new Vector3();
        private Vector3  m_CamPos = new Vector3();
        private float    m_Value = 0;
        /// <summary>
        /// Threshold for the dot product of the unit camera and house directions: it is the cosine
        /// of the angle between them, so a value below -0.7 means the angle exceeds about 134
        /// degrees and the house lies on the far side from the camera.
        /// </summary>
        private static float m_ScalarTolerance = -0.7f;

        /// <summary>
        /// Screen positions for the resource animations depend on window size, so they are
        /// recomputed on a scale change, but only while this object is active.
        /// </summary>
        public override void ScaleChange()
        {
            base.ScaleChange();
            if(gameObject.activeSelf) CalcResAnimPos();
        }

        protected override void Awake()
        {
            // The window type is assigned before base.Awake runs.
            m_WType = WindowType.Planet;
            base.Awake();
            // Opening quest details or finishing a quest check only re-runs the tutorial guide.
            m_PnlQuests.m_OnQuestDetailsShowClbck += QuestDetailsShow;
            m_PnlQuests.m_QuestCheckDoneClbck += QuestCheckDone;

            m_BtnSwitch.onClick.AddListener(Switch);
            m_BtnFight.onClick.AddListener(Fight);
            m_BtnBldStore.onClick.AddListener(BldStore);
            m_BtnSettings.onClick.AddListener(Settings);
            // Clear is called on the store and menu buttons after their listeners are added;
            // GetBuildings later sets the store counter.
            m_BtnBldStore.Clear();
            m_BtnMenu.onClick.AddListener(Menu);
            m_BtnMenu.Clear();

            // All four resource counters open the same shop; the clicked button is not used.
            m_BtnMagic.m_OnBtnClickClbck += OpenShop;
            m_BtnCrystals.m_OnBtnClickClbck += OpenShop;
            m_BtnUnics.m_OnBtnClickClbck += OpenShop;
            m_BtnBuilders.m_OnBtnClickClbck += OpenShop;
            m_BtnDiscountPacks.m_OnBtnClickClbck += OpenPacks;
            m_BtnTournament.m_OnBtnClickClbck += OpenTournament;
            m_BtnMail.m_OnBtnClickClbck += OpenMail;
            m_BtnStatistics.m_OnBtnClickClbck += OnAllStatistics;
            
            // These global callbacks keep the counters, selection and mail button in step with
            // game state for the lifetime of the window.
            GUIEventManager.m_OnSelectedBuildingChgClbck += SelBldChange;
            GUIEventManager.m_OnResourceChgClbck += ResourceChange;
            GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;
            GUIEventManager.m_OnQuestClaimRewardClbck += QuestClaimReward;
            GUIEventManager.m_OnResourceCollectClbck += MagicCollected;
            GUIEventManager.OnFakeAnimateCrystalChangeClbck += FakeAnimateCrystalChnage;
            // Both a builder change and a change in busy builders lead to the same recount of free
            // builders.
            GUIEventManager.m_BuildeChangeClbck += BuilderCountChange;
            GUIEventManager.m_BusyBuilderCountChangClbck += BuilderCountChange;
            GUIEventManager.m_OnGetMailClbck += GetNewMail;

            // Called directly as well as subscribed above, so the window sets itself up now if its
            // checks already pass, and again whenever the scene-load event fires.
            FirstScenePlayerInit();
            
            EventManager.m_ConstructionCallback += BuildingConstruct;
            // Position of the resource animations is computed once here and again on each scale
            // change.
            CalcResAnimPos();
        }

        /// <summary>
        /// Every button handler in this class goes through GUIManager.ButtonClick and acts only
        /// when the callback reports allow as true.
        /// </summary>
        private void OnAllStatistics(ComplexButton arg0)
        {
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    HideAndOpen(WindowType.StatisticForAll);
                }
            });
        }

        protected override void OnEnable()
        {
            // Refresh order on enable: parent the build panel, cancel a pending placement, re-read
            // all counters without animation, then event and mail buttons, any stored crystal
            // animation, quests, and finally the selection state, which also re-runs the tutorial
            // guide.
            base.OnEnable();
            m_PnlBuildButtons.SetParent(this);
            RejectConstruction();
            ChangeMagicAmount(false);
            ChangeUnicsAmount(false);
            ChangeCrystalAmount(false);
            BuilderChange();
            CheckEventButtons();
            CheckMailButton();
            // A crystal animation that arrived while Hidden is replayed now; the field is not
            // cleared here but in OnDisable.
            if (m_FakeAnimateCrystal > 0)
            {
                FakeAnimateCrystalChnage(m_FakeAnimateCrystal);
            }
            m_PnlQuests.Show(this);
            SelBldChange();
        }

        /// <summary>
        /// If the selected building is still in its Construction state, that placement is denied,
        /// so showing this window drops any half-placed building.
        /// </summary>
        private void RejectConstruction()
        {
            BuildingBase selBuilding = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
            if (selBuilding != null && selBuilding.m_BuildingState == BaseObject.BuildingState.Construction)
            {
                selBuilding.DenyConstruction();
            }
        }

        /// <summary>
        /// Opening the window starts the tutorial guide for the current step.
        /// </summary>
        protected override void OnOpen()
        {
            GuideTutorial();
        }

        public override void Localize()
        {
            // Localizes the daily tasks button, then fills the three shared fix texts from their
            // keys.
            m_BtnDailyTasks.Localize();
            
            c_FixHeader = LocalizationManager.GetLocalization("w_pl_fth");
            c_FixTrapMessage = LocalizationManager.GetLocalization("w_pl_ftm");
            c_FixAllTrapsMessage = LocalizationManager.GetLocalization("w_pl_fatsm");
        }

        /// <summary>
        /// Returns false and does nothing more when the base setup fails or
        /// GUIManager.CanUpdateMyPlanetGUI says the planet GUI cannot be updated yet; otherwise
        /// subscribes to the LandLord crystal and unics changes and refreshes all counters and
        /// buttons.
        /// </summary>
        protected override bool FirstScenePlayerInit()
        {
            if (!base.FirstScenePlayerInit())
            {
                return false;
            }

            if (!GUIManager.CanUpdateMyPlanetGUI()) { return false; }

            GUIManager.m_MyGameManager.m_LandLord.m_OnCrystalChgClbck += CrystalChange;
            GUIManager.m_MyGameManager.m_LandLord.m_OnUnicsChangeClbck += UnicsChange;
            
            ChangeMagicAmount(false);
            ChangeCrystalAmount(false);
            ChangeUnicsAmount(false);
            CheckEventButtons();
            CheckMailButton();
            
            // The store counter is recounted last, after the resource counters and buttons.
            GetBuildings();
            
            return true;
        }

        /// <summary>
        /// Shows at most one of the two event buttons: discount packs need an active event that is
        /// not the tournament and that the player has not already bought on, while the tournament
        /// button needs the active event to be the tournament. With no LandLord or no active event
        /// both are hidden.
        /// </summary>
        private void CheckEventButtons()
        {
            if (GUIManager.m_MyGameManager.m_LandLord == null)
            {
                m_BtnDiscountPacks.Hide(true);
                m_BtnTournament.Hide(true);
                return;
            }
            
            ShopParameters.EventBundlesInfo activeInfo = ShopParameters.GetActiveEvent();
            if (activeInfo != null && !GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.AlreadyBoughtOnEvent(activeInfo.GetName()) && activeInfo.GetName() != c_Tournament)
            {
                m_BtnDiscountPacks.Hide(false);
                m_BtnDiscountPacks.SetEvent(activeInfo);
            }
            else
            {
                m_BtnDiscountPacks.Hide(true);   
            }
            
            if (activeInfo != null && activeInfo.GetName() == c_Tournament)
            {
                m_BtnTournament.Hide(false);
                m_BtnTournament.SetEvent(activeInfo);
            }
            else
            {
                m_BtnTournament.Hide(true);
            }
        }

        /// <summary>
        /// Counts how many building types in the shop list still have room for one more, and puts
        /// that number on the store button. Nothing is done while inactive or when the planet GUI
        /// cannot be updated, and the counter is cleared when the player or building manager is
        /// missing.
        /// </summary>
        private void GetBuildings()
        {
            if (!gameObject.activeSelf || !GUIManager.CanUpdateMyPlanetGUI()) { return; }
            
            if (GUIManager.m_MyGameManager.m_MyPlayer == null || GUIManager.m_MyGameManager.m_BuildingManager == null)
            {
                m_BtnBldStore.Clear();
                return;
            }

            // Works on a copy so the removals below do not change
            // BuildingsInfo.m_ShopListBuildings.
            List<BuildingsInfo.BuildingInfoCommon> newBldInfo = new List<BuildingsInfo.BuildingInfoCommon>(BuildingsInfo.m_ShopListBuildings);
            
            // An empty shop list clears the counter instead of showing zero.
            if (newBldInfo == null || newBldInfo.Count == 0) { m_BtnBldStore.Clear(); return; }
            BuildingManager bldMng = GUIManager.m_MyGameManager.m_BuildingManager;

            // Walks backwards so RemoveAt only shifts entries already visited. Removed are
            // single-house types already built, and achievement or event buildings the manager
            // does not allow.
            for(int i = newBldInfo.Count - 1; i >= 0; --i)
            {
                BuildingBase building = null;
                if (BuildingManager.isSingleHouse(newBldInfo[i].m_Type))
                {
                    building = bldMng.GetBuilding(newBldInfo[i].m_Type);
                    if (building != null)
                    {
                        newBldInfo.RemoveAt(i);
                        continue;
                    }
                }

                if (!bldMng.AllowAddAchievementBuilding(newBldInfo[i]))
                {
                    newBldInfo.RemoveAt(i);
                    continue;
                }

                if (!bldMng.AllowAddEventBuilding(newBldInfo[i]))
                {
                    newBldInfo.RemoveAt(i);
                    continue;
                }
            }

            // The manager refreshes its building info before the current counts are read in the
            // loop below.
            bldMng.UpdateBuildingsInfo();

            // With building level 0 or lower the loop is skipped and the counter is set to 0.
            int available = 0;
            
            //-- Count available buildings only when building level > 0
            if (bldMng.GetMyLevel() > 0)
            {
                BuildingsInfo.BuildingsRequirements reqs;
                //-- Go through all buildings
                BuildingHeroAltar altar = bldMng.m_HeroAltar;
                // Declared outside the loop: for a hero house with no altar it keeps the level
                // from the previous entry, or 0 for the first entry.
                int levelForCalc = 0;
                    
                for(int i = 0; i < newBldInfo.Count; ++i)
                {
                    if (BuildingManager.IsHeroHouse(newBldInfo[i].m_Type))
                    {
                        if (altar != null)
                        {
                            // Hero houses take their requirements from one below the altar's
                            // working level, clamped at 0: altar level 3 gives level 2, and level
                            // 0 stays 0.
                            levelForCalc = Mathf.Max(altar.GetWorkingLevel() - 1,0);
                        }
                    } else {
                        levelForCalc = bldMng.GetMyLevel();
                    }
                    
                    // Requirements for the chosen level hold, per building type index, the maximum
                    // number of that type allowed.
                    reqs = BuildingsInfo.GetBuildingsRequirements(levelForCalc);
                        
                    BuildingsInfo.AmmountAndLevelParameters ammntXMaxAmnt= reqs.m_AmmountOfBuildingsAvailable[(int)newBldInfo[i].m_Type];
                    // Adds 1 per type that has room, not the number of free slots: max 3 with 1
                    // built adds 1, and max 2 with 2 built adds 0.
                    available += (ammntXMaxAmnt.m_MaxAmmount - bldMng.m_CurrentBuildingsCount[(int)newBldInfo[i].m_Type]) > 0 ? 1 : 0;
                }
            }
            //-- Set amount count of available buildings
            m_BtnBldStore.SetCounter(available);
        }

        /// <summary>
        /// The three resource counters are updated each frame; the event, tournament, daily tasks
        /// and quest panel only when they allow it. The builders counter is not updated here. The
        /// mail button is repositioned every frame.
        /// </summary>
        public override void UpdateObject(float time)
        {
            m_BtnMagic.UpdateObject(time);
            m_BtnUnics.UpdateObject(time);
            m_BtnCrystals.UpdateObject(time);
            if(m_BtnDiscountPacks.isUpdateAllowed()) m_BtnDiscountPacks.UpdateObject(time);
            if(m_BtnTournament.isUpdateAllowed()) m_BtnTournament.UpdateObject(time);
            if (m_BtnDailyTasks.isUpdateAllowed()) m_BtnDailyTasks.UpdateObject(time);
            if(m_PnlQuests.isUpdateAllowed()) m_PnlQuests.UpdateObject(time);
            UpdateMailBtnPosition();
        }

        /// <summary>
        /// Late updates run only while the window is initialized and visible.
        /// </summary>
        public override bool isLateUpdateAllowed() { return isInitialized() && m_Visible; }

        /// <summary>
        /// The build-button panel is updated in the late-update pass, not in UpdateObject.
        /// </summary>
        public override void LateUpdateObject(float time)
        {
            if(m_PnlBuildButtons.isUpdateAllowed()) m_PnlBuildButtons.UpdateObject(time);
        }

        /// <summary>
        /// Keeps the mail button over the main house while the button is shown and a main house
        /// exists.
        /// </summary>
        private void UpdateMailBtnPosition()
        {
            if (!m_BtnMail.m_Hidden  && GUIManager.m_MyGameManager.m_BuildingManager.m_MainHouse != null)
            {
                BuildingMainHouse house = GUIManager.m_MyGameManager.m_BuildingManager.m_MainHouse;
                
                // Both directions are taken from the world origin and made unit length, so their
                // dot product is the cosine of the angle between camera and house.
                m_CamPos = CameraTracker.m_Camera.transform.position.normalized;
                m_VTemp = house.GetPosition().normalized;
                
                m_Value = Vector3.Dot(m_CamPos, m_VTemp);
                // Example: a dot of -0.8 is below -0.7, so the house is treated as hidden on the
                // far side and the anchor moves onto the bisector of the two directions at the
                // house's distance; a dot of 0.2 puts the anchor above the house along its up axis
                // by its bar height.
                if (m_Value < m_ScalarTolerance)
                {
                    m_VTemp = (m_VTemp + m_CamPos).normalized * house.GetPosition().magnitude;
                }
                else
                {
                    m_VTemp = house.GetPosition() + house.m_Transform.up.normalized * house.GetBarHeight();
                }

                // World point to screen pixels, then divided by the canvas scale so it can be used
                // as an anchored position in canvas units; z is dropped when it is assigned to the
                // 2D anchored position.
                m_VTemp = CameraTracker.m_Camera.WorldToScreenPoint(m_VTemp);
                
                m_VTemp.x /= GetScale();
                m_VTemp.y /= GetScale();
                
                m_BtnMail.m_RTransform.anchoredPosition = m_VTemp;
            }
        }
        
        /// <summary>
        /// Global builder callbacks both lead here.
        /// </summary>
        private void BuilderCountChange()
        {
            BuilderChange();
        }

        /// <summary>
        /// Shows free builders out of all builders with no animation: 5 builders with 2 busy shows
        /// 3 of 5. Skipped while Hidden or when not on the player's own planet.
        /// </summary>
        private void BuilderChange()
        {
            if (Hidden) { return; }
            if (!GUIManager.m_MyGameManager.IsOnMyPlanet()) { return; }
            
            BuildingManager bMng = GUIManager.m_MyGameManager.m_BuildingManager;
            
            int availBuilders = bMng.m_BuildersCount - bMng.BusyBuildersCount;

            m_BtnBuilders.SetAmount(availBuilders, bMng.m_BuildersCount, false);
        }

        /// <summary>
        /// Only magic storage changes update a counter here, and those animate.
        /// </summary>
        private void ResourceChange(StorageType type, int currAmount, int maxAmount)
        {
            if(Hidden) return;
            if(type != StorageType.Magic) return;

            ChangeMagicAmount(true);
        }

        /// <summary>
        /// Crystal and unics callbacks pass the new amount directly and animate the counter.
        /// </summary>
        private void CrystalChange(int amount)
        {
            if (Hidden) { return; }
            ChangeCrystalAmount(amount, true);
        }

        private void UnicsChange(int amount)
        {
            if(Hidden) return;
            ChangeUnicsAmount(amount, true);
        }

        private void MagicCollected()
        {
            if(Hidden) return;
        }

        /// <summary>
        /// While Hidden the amount is stored for OnEnable to replay; otherwise the crystal effect
        /// flies and the counter is given the added value.
        /// </summary>
        private void FakeAnimateCrystalChnage(int addedValue)
        {
            if(Hidden) {
                m_FakeAnimateCrystal = addedValue;
                return;
            }

            ShowResAnimation(PriceType.Crystals);
            m_BtnCrystals.FakeSetAmount(addedValue, 1, true);
        }

        /// <summary>
        /// Turns each counter's anchored offset into a 0..1 screen fraction: with width 1000 and an
        /// anchored x of -100, x becomes (1000 - 100) / 1000 = 0.9.
        /// </summary>
        private void CalcResAnimPos()
        {
            m_CrystalAnimScrPos.x = (m_WinWidth  + m_BtnCrystals.m_RTransform.anchoredPosition.x) / m_WinWidth;
            m_CrystalAnimScrPos.y = (m_WinHeight + m_BtnCrystals.m_RTransform.anchoredPosition.y) / m_WinHeight;
            m_MagicAnimScrPos.x = (m_WinWidth  + m_BtnMagic.m_RTransform.anchoredPosition.x) / m_WinWidth;
            m_MagicAnimScrPos.y = (m_WinHeight + m_BtnMagic.m_RTransform.anchoredPosition.y) / m_WinHeight;
        }

        private void ShowResAnimation(PriceType ptype)
        {
            // For any type other than crystals or magic the position from the previous call is
            // reused.
            if      (ptype == PriceType.Crystals) m_TempPos = m_CrystalAnimScrPos;
            else if (ptype == PriceType.Magic)    m_TempPos = m_MagicAnimScrPos;

            GameObject obj = GUI3DWorld.CreateResourceAnimation(
				ptype,       
				m_TempPos, 
				m_ResAnimScale);

			// The spawned effect's local Y rotation is reset to 0 while X and Z are kept.
			if (obj != null)
			{
				Transform tempTrans = obj.transform;
				Vector3 tempVect = tempTrans.localEulerAngles;
				tempVect.y = 0;
				tempTrans.localEulerAngles = tempVect;
			}
        }

        /// <summary>
        /// Plays one magic animation per successful claim, and only while the window is active; the
        /// loop stops at the first magic reward even if there are several.
        /// </summary>
        private void QuestClaimReward(QuestBase quest, RequestStatus status)
        {
            if (!gameObject.activeSelf) { return; }
            if (status != RequestStatus.Success) { return; }

            List<DorsaLor.Quests.Info.QuestReward> rewards = quest.QuestInfo.Reward;
            for (int i = 0; i < rewards.Count; ++i)
            {
                if (rewards[i].GetRewardType() == DorsaLor.Quests.Info.RewardType.Magic)
                {
					ShowResAnimation(PriceType.Magic);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows or hides the build-button panel for the current selection and tutorial step. The
        /// selection is read before the Hidden check, and when Hidden the method returns without
        /// re-running the tutorial guide.
        /// </summary>
        private void SelBldChange()
        {
            BuildingBase bld = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
            if (Hidden) { return; }
            if (bld != null)
            {
                switch (GUIManager.m_Instance.m_Tut.TType)
                {
                    // In the Building tutorial the panel is shown only when the selected building
                    // is of the tutorial's type and at least one building of that type exists.
                    case GUITut.Tut.Building:
                        if (bld.m_BuildingType == m_Tutorial.m_BuildingType)
                        {
                            BuildingBase[] buildings = GUIManager.m_MyGameManager.m_BuildingManager.GetBuildings(m_Tutorial.m_BuildingType);
                            if (buildings.Length >= 1)
                            {
                                m_PnlBuildButtons.ShowBldButtons();     
                            }
                            else
                            {
                                m_PnlBuildButtons.HideBldButtons();
                            }
                        }
                        else
                        {
                            m_PnlBuildButtons.HideBldButtons();
                        }
                        break;
                    // Outside any tutorial a selected building always gets its panel; any other
                    // tutorial step hides it.
                    case GUITut.Tut.None:
                        m_PnlBuildButtons.ShowBldButtons();
                        break;
                    default:
                        m_PnlBuildButtons.HideBldButtons();
                        break;
                }
            }
            else 
            {
                // With nothing selected the panel is hidden and ForceShield is called on it.
                m_PnlBuildButtons.HideBldButtons();
                m_PnlBuildButtons.ForceShield();
            }
            GuideTutorial();
        }

        /// <summary>
        /// Reacts to a construction: the main house and hero altar refresh the magic amount and
        /// maximum without animation, the store counter is recounted, and during the Building
        /// tutorial the build buttons are hidden before the guide runs again.
        /// </summary>
        private void BuildingConstruct(BuildingBase building)
        {
            if(Hidden) return;
            
            if (building.m_BuildingType == BuildingType.MainHouse || building.m_BuildingType == BuildingType.HeroAltar)
            {
                ChangeMagicAmount(false);
            }

            GetBuildings();
            switch (GUIManager.m_Instance.m_Tut.TType)
            {
                case GUITut.Tut.Building:
                    m_PnlBuildButtons.HideBldButtons();
                    break;
            }
            GuideTutorial();
        }

        /// <summary>
        /// The shop, packs, tournament and mail handlers differ only in the window they open; each
        /// ignores the button passed in.
        /// </summary>
        private void OpenShop(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    HideAndOpen(WindowType.Shop);
				}
                
            });
        }
        
        private void OpenPacks(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    HideAndOpen(WindowType.DiscountPacks);
				}
                
            });
        }
        
        private void OpenTournament(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    HideAndOpen(WindowType.TournamentRegistration);
				}
                
            });
        }
        
        private void OpenMail(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    HideAndOpen(WindowType.Inbox);
				}
                
            });
        }

        /// <summary>
        /// Without a LandLord the counter shows 0 of 1. The fly-in effect plays only when animating
        /// and the amount grows: shown 100 and new 150 plays it, new 80 does not, though SetAmount
        /// still receives animate.
        /// </summary>
        private void ChangeMagicAmount(bool animate)
        {
            if(Hidden) return;
            int amount    =  GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Magic : 0;
            int maxAmount =  GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.MagicMax : 1;
            if (animate && m_BtnMagic.CurrAmount < amount)
            {
                ShowResAnimation(PriceType.Magic);
            }
            m_BtnMagic.SetAmount(amount,  maxAmount, animate);
        }

        /// <summary>
        /// Falls back to 0 crystals without a LandLord; crystals and unics are always shown with a
        /// maximum of 1.
        /// </summary>
        private void ChangeCrystalAmount(bool animate)
        {
            if(Hidden) return;
            int amount = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Crystals : 0;
            ChangeCrystalAmount(amount, animate);
        }
        
        private void ChangeCrystalAmount(int amount, bool animate)
        {
            if (Hidden) { return; }
            m_BtnCrystals.SetAmount(amount,  1, animate);
        }

        private void ChangeUnicsAmount(bool animate)
        {
            if (Hidden) { return; }
            int amount = GUIManager.m_MyGameManager.m_LandLord != null ? GUIManager.m_MyGameManager.m_LandLord.Unics : 0;
            ChangeUnicsAmount(amount, animate);
        }

        private void ChangeUnicsAmount(int amount, bool animate)
        {
            if (Hidden) { return; }
            m_BtnUnics.SetAmount(amount, 1, animate);
        }

        /// <summary>
        /// Escape leaves this window for the Explore window.
        /// </summary>
        public override void OnBtnEscape()
        {
            HideAndOpen(WindowType.Explore);
        }

          private void Switch()
        {
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    GUIManager.m_MyGameManager.SwitchToWalkingMode(true);       
				}
                
            });
        }

          /// <summary>
          /// Clears the building selection, when an input controller exists, before switching to
          /// the PreArena window together with its scene.
          /// </summary>
          private void Fight()
        {
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    if(InputControllerBuildings.m_Instance != null) InputControllerBuildings.m_Instance.SelectObject(null);
                    GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(false, WindowType.PreArena, true, false, true);
                }
            });
        }

        /// <summary>
        /// This handler alone passes false as a second argument to ButtonClick.
        /// </summary>
        private void BldStore()
        {
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    HideAndOpen(WindowType.BuildShop);
				}
                
            }, false);
        }

        private void Settings()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    HideAndOpen(WindowType.Settings);
                }
            });
        }

        private void Menu()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    HideAndOpen(WindowType.Menu);
				}
            });
        }

        private void QuestDetailsShow(bool show)
        {
            GuideTutorial();
        }
        
        private void QuestCheckDone()
        {
            GuideTutorial();
        }

        private void GetNewMail()
        {
            CheckMailButton();
        }

        /// <summary>
        /// The mail button is hidden with no LandLord, during the player's tutorial, or when there
        /// are no mails to show; when shown it is placed at once instead of waiting for the next
        /// frame.
        /// </summary>
        private void CheckMailButton()
        {
            if(Hidden) return;
            
            if (GUIManager.m_MyGameManager.m_LandLord == null)
            {
                m_BtnMail.Hide(true);
            } else if (GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.IsTutorial())
            {
                m_BtnMail.Hide(true);
            }
            else
            {
                var list = GUIManager.m_MyGameManager.m_LandLord.GetMyMail().GetMailsToShow();
                m_BtnMail.Hide(list==null||list.Count==0);
                UpdateMailBtnPosition();
            }
        }

        /// <summary>
        /// Runs the base guide and then sets up the current tutorial step. Steps that point at one
        /// control register all other main controls with the UI blocker and leave the target out:
        /// daily tasks for CollectTaskReward, CheckTask and RememberChest, the talent button for
        /// UpgradeSpell, and the fight button for GoToArena and Envade.
        /// </summary>
        protected override void GuideTutorial()
        {
            base.GuideTutorial();
            switch (m_Tutorial.TType)
            {
                // The World step hides the main buttons, puts the player's name into the text, and
                // starts a dialog chain World2, World3, WorldTutOver.
                case GUITut.Tut.World:
                    HideForWorld(true);
                    string tutStr = LocalizationManager.GetLocalization("tut_world_1");
                    tutStr = tutStr.Replace("[name]", GUIManager.m_MyGameManager.m_MyPlayer.GetName());
                    m_Tutorial.m_Focus.StartZeroFocus(true);
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Baron, tutStr, World2, this, false, true);
                    break;
                case GUITut.Tut.CollectTaskReward:
                    // Same blocked set as CheckTask; confirming the dialog stops focus and talk
                    // and points an arrow up at the daily tasks button.
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBldStore);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMagic);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCrystals);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnics);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBuilders);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMenu);
                    m_Tutorial.m_TutUIBlocker.AddElement(this , GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlBuildButtons);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnFight);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnTournament);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnStatistics);
                    m_Tutorial.m_Focus.StartZeroFocus(true);
                    string tutColBtn = LocalizationManager.GetLocalization("tut_collect");
                    UnityAction tutColBtnAction = () =>
                    {
                        m_Tutorial.m_Focus.Stop();
                        m_Tutorial.m_Talk.Stop();
                        m_Tutorial.m_Arrow.StartAnimation(this, m_BtnDailyTasks.m_RTransform, GUIArrow.AnimationType.Up);
                    };
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Fairy, tutColBtn, tutColBtnAction, this, false, true);
                    break;
                case GUITut.Tut.UpgradeSpell:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBldStore);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMagic);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCrystals);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnics);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBuilders);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMenu);
                    m_Tutorial.m_TutUIBlocker.AddElement(this , m_PnlBuildButtons);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnFight);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnDailyTasks);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnTournament);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnStatistics);
                    m_Tutorial.m_Focus.StartZeroFocus(true);
                    string tutSpell = LocalizationManager.GetLocalization("tut_up_spell");
                    UnityAction tutSpellAction = () =>
                    {
                        m_Tutorial.m_Focus.Stop();
                        m_Tutorial.m_Talk.Stop();
                        m_Tutorial.m_Arrow.StartAnimation(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning.m_RTransform, GUIArrow.AnimationType.Right);
                    };
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Fairy, tutSpell, tutSpellAction, this, false, true);
                    break;
                case GUITut.Tut.CheckTask:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBldStore);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMagic);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCrystals);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnics);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBuilders);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMenu);
                    m_Tutorial.m_TutUIBlocker.AddElement(this , GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_TutUIBlocker.AddElement(this , m_PnlBuildButtons);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnFight);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnTournament);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnStatistics);
                    m_Tutorial.m_Focus.StartZeroFocus(true);
                    string tutCheckTask = LocalizationManager.GetLocalization("tut_check_task_1");
                    UnityAction tutCheckTaskAction = () =>
                    {
                        m_Tutorial.m_Focus.Stop();
                        m_Tutorial.m_Talk.Stop();
                        m_Tutorial.m_Arrow.StartAnimation(this, m_BtnDailyTasks.m_RTransform, GUIArrow.AnimationType.Up);
                    };
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Fairy, tutCheckTask, tutCheckTaskAction, this, false, true);
                    break;
                // Dialog-only steps (LetsFight, BeforeBuild, BeforeEnvade, Goodluck) show a
                // character line over a zero focus, and on confirm stop both and call
                // m_TutCallback when it is set.
                case GUITut.Tut.LetsFight:
                    m_Tutorial.m_Focus.StartZeroFocus(true);
                    string tutLetsFight = LocalizationManager.GetLocalization("tut_house");
                    UnityAction tutLetsFightButton = () =>
                    {
                        m_Tutorial.m_Focus.Stop();
                        m_Tutorial.m_Talk.Stop();
                        if (m_Tutorial.m_TutCallback != null) { m_Tutorial.m_TutCallback(); }
                    };
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Gladiator, tutLetsFight, tutLetsFightButton, this, false, true);
                    break;
                case GUITut.Tut.GoToArena:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBldStore);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMagic);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCrystals);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnics);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBuilders);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMenu);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlBuildButtons);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnDailyTasks);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnTournament);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnStatistics);
                    // Unlike Envade, GoToArena also starts a focus on the fight button besides the
                    // arrow.
                    m_Tutorial.m_Arrow.StartAnimation(this, m_BtnFight.m_RTransform, GUIArrow.AnimationType.Down);
                    m_Tutorial.m_Focus.StartFocus(m_BtnFight.m_RTransform, this, true, false, true);
                    break;
                case GUITut.Tut.PointToQuest:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBldStore);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMagic);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCrystals);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnics);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBuilders);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMenu);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlBuildButtons);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnFight);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnDailyTasks);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnTournament);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnStatistics);

                    // The arrow points at the quest button for the tutorial's quest id only when
                    // the quest panel returns one; otherwise no arrow is started here.
                    QuestInfoButton questBtn = m_PnlQuests.GetFreedQuestFromArrow(m_Tutorial.m_QuestId);
                    if (questBtn != null)
                    {
                        m_Tutorial.m_Arrow.StartAnimation(this, questBtn.m_RTransform, GUIArrow.AnimationType.Left, true);
                    }
                    break;
                case GUITut.Tut.RememberChest:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBldStore);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMagic);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCrystals);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnics);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBuilders);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMenu);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlBuildButtons);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this , m_BtnFight);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnTournament);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnStatistics);
                    m_Tutorial.m_Arrow.StartAnimation(this, m_BtnDailyTasks.m_RTransform, GUIArrow.AnimationType.Up);
                    break;
                // The store button and build panel stay out of the blocked set so the player can
                // buy and act on the building.
                case GUITut.Tut.Building:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMagic);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCrystals);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnics);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBuilders);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMenu);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnFight);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnTournament);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnDailyTasks);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnStatistics);
                    BuildingBase[] tutBlds = GUIManager.m_MyGameManager.m_BuildingManager.GetBuildings(m_Tutorial.m_BuildingType);
                    // Arrow choice: no building of the tutorial type points at the store; with
                    // one, shown build buttons point at the speed button if there is one, else a
                    // building under construction gets the arrow on its transform, else the arrow
                    // stops.
                    if (tutBlds != null && tutBlds.Length >= 1)
                    {
                        m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBldStore);

                        if (m_PnlBuildButtons.isBldButtonsShown())
                        {
                                ComplexButton spdBtn = m_PnlBuildButtons.GetSpeedBtn();
                                if (spdBtn != null)
                                {
                                    m_Tutorial.m_Arrow.StartAnimation(this, spdBtn.m_RTransform, GUIArrow.AnimationType.Down, true);   
                                }
                                else
                                {
                                    m_Tutorial.m_Arrow.StopAnimation();
                                }
                        }
                        else if (tutBlds[0].m_UnderConstruction)
                        {
                            m_Tutorial.m_Arrow.StartAnimation(this, tutBlds[0].m_Transform, GUIArrow.AnimationType.Down, true);
                        }
                        else
                        {
                            m_Tutorial.m_Arrow.StopAnimation();
                        }
                    }
                    else
                    {
                        m_Tutorial.m_Arrow.StartAnimation(this, m_BtnBldStore.m_RTransform, GUIArrow.AnimationType.Down, true);
                    }
                    break;
                case GUITut.Tut.BeforeBuild:
                    m_Tutorial.m_Focus.StartZeroFocus(true);
                    string tutBeforeBuildStr = LocalizationManager.GetLocalization("tut_before_build");
                    UnityAction tutBeforeBuildAction = () =>
                    {
                        m_Tutorial.m_Focus.Stop();
                        m_Tutorial.m_Talk.Stop();
                        if (m_Tutorial.m_TutCallback != null) { m_Tutorial.m_TutCallback(); }
                    };
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Baron, tutBeforeBuildStr, tutBeforeBuildAction, this, false, true);
                    break;
                case GUITut.Tut.BeforeEnvade:
                    m_Tutorial.m_Focus.StartZeroFocus(true);
                    string tutBeforeEnvadeStr = LocalizationManager.GetLocalization("tut_before_envade");
                    UnityAction tutBeforeEnvadeAction = () =>
                    {
                        m_Tutorial.m_Focus.Stop();
                        m_Tutorial.m_Talk.Stop();
                        if (m_Tutorial.m_TutCallback != null) { m_Tutorial.m_TutCallback(); }
                    };
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Baron, tutBeforeEnvadeStr, tutBeforeEnvadeAction, this, false, true);
                    break;
                case GUITut.Tut.Envade:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlForumMessage.m_BtnForum);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBldStore);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMagic);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnCrystals);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnUnics);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBuilders);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnMenu);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, GUIManager.m_Instance.PnlTalents.m_BtnTalLearning);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_PnlBuildButtons);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSwitch);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnTournament);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnDailyTasks);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnStatistics);
                    m_Tutorial.m_Arrow.StartAnimation(this, m_BtnFight.m_RTransform, GUIArrow.AnimationType.Down, true);
                    break;
                case GUITut.Tut.Goodluck:
                    m_Tutorial.m_Focus.StartZeroFocus(true);
                    string tutGoodluckStr = LocalizationManager.GetLocalization("tut_goodluck");
                    UnityAction tutGoodluckAction = () =>
                    {
                        m_Tutorial.m_Focus.Stop();
                        m_Tutorial.m_Talk.Stop();
                        if (m_Tutorial.m_TutCallback != null) { m_Tutorial.m_TutCallback(); }
                    };
                    m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Fairy, tutGoodluckStr, tutGoodluckAction, this, false, true);
                    break;
            }
        }

        /// <summary>
        /// Second World dialog; confirming it moves on to World3.
        /// </summary>
        private void World2()
        {
            m_Tutorial.m_Talk.Change(PrefabPlanetCharacters.Baron, LocalizationManager.GetLocalization("tut_world_2"), 
                                     World3, this, false, true);
        }

        /// <summary>
        /// Last World dialog: focus and arrow go to the magic counter using the canvas parent
        /// scale, and confirming ends the World tutorial.
        /// </summary>
        private void World3()
        {
            m_Tutorial.m_Focus.StartFocus(m_BtnMagic.m_RTransform, GetCanParentScale(), true, true, true);
            m_Tutorial.m_Arrow.StartAnimation(GetCanParentScale(), m_BtnMagic.m_RTransform, GUIArrow.AnimationType.Right, true);
            m_Tutorial.m_Talk.Change(PrefabPlanetCharacters.Baron, LocalizationManager.GetLocalization("tut_world_3"), WorldTutOver, this, false, true);
        }

        /// <summary>
        /// Shows the buttons hidden for the World step again before handing control back through
        /// m_TutCallback.
        /// </summary>
        private void WorldTutOver()
        {
            HideForWorld(false);
            if (m_Tutorial.m_TutCallback != null) { m_Tutorial.m_TutCallback(); }
        }

        /// <summary>
        /// Hides or shows fight, switch, menu, store and daily tasks together.
        /// </summary>
        private void HideForWorld(bool hide)
        {
            m_BtnFight.Hide(hide);
            m_BtnSwitch.Hide(hide);
            m_BtnMenu.Hide(hide);
            m_BtnBldStore.Hide(hide);
            m_BtnDailyTasks.Hide(hide);
        }

        /// <summary>
        /// Before any close or hide, the build panel and mail button are hidden; CheckMailButton
        /// shows mail again when it runs.
        /// </summary>
        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();
            m_PnlBuildButtons.Hide(true);
            m_BtnMail.Hide(true);
        }

        /// <summary>
        /// Passing false shows again any buttons the World step hid, then the quest panel and both
        /// event buttons are hidden; CheckEventButtons decides their state on the next enable.
        /// </summary>
        protected override void OnBeforeSetInActive()
        {
            HideForWorld(false);
            m_PnlQuests.ForceHide();
            m_BtnDiscountPacks.Hide(true);
            m_BtnTournament.Hide(true);
        }

        /// <summary>
        /// Drops any crystal animation stored while Hidden, so it is not replayed on a later
        /// enable.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            m_FakeAnimateCrystal = -1;
        }
    }
}
