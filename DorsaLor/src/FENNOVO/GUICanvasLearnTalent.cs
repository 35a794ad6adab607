/*
 * Shows one talent's spell in a dialog window, covering its current stats and what the next level
 * adds, and below that either the upgrade price, a speed-up button with a live countdown, or a
 * label saying why no upgrade is possible. SetData must run before the window is enabled, because
 * OnEnable reads the talent and hero type it stores. UpdateTalentInfo works out an InfoState from
 * the player's hero, scroll, research and building data. It redraws the layout only when that
 * state changes or a redraw is forced. Global events for resources, research start and end, and
 * construction refresh the window while it is visible, and UpdateObject ticks the countdown in the
 * SpeedUp state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Common;
using DorsaLor.Info;
using static CommonParameters;

namespace FENNOVO
{
    /// <summary>
    /// Builds on GUICanvasDialogBox through its hooks. Awake and Localize set up the window once,
    /// OnEnable draws it on each opening, UpdateObject runs every tick, and OnBeforeAnyCloseOrHide
    /// clears the drawn state.
    /// </summary>
    public class GUICanvasLearnTalent : GUICanvasDialogBox
    {
        public CommonButton m_BtnEscape;

        [Header("Spell")]
        public Text m_Header;
        public Image m_SpellBorder;
        public Image m_SpellIcon;
        public Text m_SpellRareness;
        public CharacteristicInfo m_Cooldown;
        public Text m_Description;
        public Text m_LblUpgrade;
        public GameObject m_GrCharacteristics;
        /// <summary>
        /// Slots for the stat changes of the next level. SetSpellData fills them in a fixed order
        /// with only the non-zero differences, and hides every slot it does not use.
        /// </summary>
        public CharacteristicInfo[] m_Characterisctics;

        [Header("Price")]
        public GameObject m_GrPrice;
        public Text m_LblPrice;
        /// <summary>
        /// Shows how many scrolls are owned against how many the next level needs, as set by
        /// CalcPrice.
        /// </summary>
        public ProgressInfo m_ScrollProgress;
        public Text m_Time;
        public ResourceInfo m_ResMagic;

        [Header("Learn")]
        public GameObject m_GrLabel;
        public Text m_Label;
        public TextButton m_BtnLearn;

        [Header("Speed up")]
        public GameObject m_GrSpeedUp;
        public Text m_LblSpeedUp;
        public CashButton m_BtnSpeedUp;

        public GameObject m_GrLblBuilding;
        public Text m_LblBuilding;

        /// <summary>
        /// The only part SizeParent resizes; the small and big layouts differ in vertical offset
        /// and height.
        /// </summary>
        public RectTransform m_RTrsWinParent;

        /// <summary>
        /// In both vectors, x is used as the anchored y position and y as the height. The small
        /// layout has y offset 0 and height 480; the big one has -20 and 720.
        /// </summary>
        private static Vector2 m_VSmallParent = new Vector2(0, 480);
        private static Vector2 m_VBigParent = new Vector2(-20, 720);

        /// <summary>
        /// Static strings filled by Localize and shared by every instance. The building label
        /// concatenates c_Lvl directly with a level number.
        /// </summary>
        private static string c_MaxLevel;
        private static string c_Unlock;
        private static string c_DontHaveTalent;
        private static string c_Lvl;
        private static string c_BuildAltar;

        /// <summary>
        /// None means nothing has been laid out yet. Because UpdateTalentInfo never produces None,
        /// the first call after opening always differs from m_IState and redraws.
        /// </summary>
        public enum InfoState
        {
            None,
            NotAvailable,
            Upgrade,
            Max,
            SpeedUp
        }

        /// <summary>
        /// The state of the layout that is currently drawn; UpdateTalentInfo compares it with the
        /// newly derived state to decide whether to redraw.
        /// </summary>
        private InfoState m_IState;
        private BuildingType m_HeroBldType;
        private HeroType m_HeroType;

        private TalentBase m_Talent;
        private TalentNewSpell m_TalSpell;

        // Speed up
        private long m_ResearchDone;
        /// <summary>
        /// m_CurrTime is m_ResearchDone minus the server time. m_PrevTime is the last value the
        /// speed-up price was computed for, and -1 forces a refresh.
        /// </summary>
        private int m_CurrTime;
        private int m_PrevTime;
        /// <summary>
        /// One static Price object whose m_Value is overwritten on each countdown change and then
        /// passed to the button again.
        /// </summary>
        private static Price m_SpeedUpPrice = new Price(PriceType.Crystals, 0);

        /// <summary>
        /// Scratch vector; RectTransform position and size are structs, so they are read, edited
        /// and assigned back.
        /// </summary>
        private static Vector2 m_VTemp;

        public override void ScaleChange()
        {
            base.ScaleChange();
        }

        /// <summary>
        /// Subscribes once to global events. Each handler checks Hidden or the state itself, so
        /// events that arrive while the window is hidden do nothing.
        /// </summary>
        protected override void Awake()
        {
            m_WType = WindowType.LearnTalent;
            base.Awake();

            GUIEventManager.m_OnTalentResearchStartClbck += TalentResearchStart;
            GUIEventManager.m_OnTalentResearchEndClbck += TalentResearchEnd;

            GUIEventManager.m_OnResourceChgClbck += ResourceChange;
            EventManager.m_ConstructionCallback += BuildingConstruct;

            // The buttons are initialised before their click callbacks are attached.
            m_BtnLearn.Init();
            m_BtnSpeedUp.Init();

            m_BtnLearn.m_OnBtnClickClbck += Learn;
            m_BtnSpeedUp.m_OnBtnClickClbck += SpeedUp;

            m_BtnEscape.onClick.AddListener(OnBtnExit);
        }

        /// <summary>
        /// c_BuildAltar holds a "[b_type]" placeholder that UpdateTalentInfo replaces with the
        /// localized building name.
        /// </summary>
        public override void Localize()
        {
            c_MaxLevel = LocalizationManager.GetLocalization("win_lvl_mx");
            c_Unlock = LocalizationManager.GetLocalization("win_ulock");
            c_DontHaveTalent = LocalizationManager.GetLocalization("w_lt_dht");
            c_Lvl = LocalizationManager.GetLocalization("win_lvl");
            c_BuildAltar = LocalizationManager.GetLocalization("w_pa_ba");

            m_LblPrice.text = LocalizationManager.GetLocalization("win_price");
            m_LblUpgrade.text = LocalizationManager.GetLocalization("w_lt_up");

            m_BtnLearn.SetText(LocalizationManager.GetLocalization("win_upg"));
            m_LblSpeedUp.text = LocalizationManager.GetLocalization("win_spdup");
        }

        /// <summary>
        /// Only stores the inputs; nothing is drawn until OnEnable. m_TalSpell is the talent cast
        /// to TalentNewSpell, and its spell type drives every spell lookup.
        /// </summary>
        public void SetData(HeroType ht, TalentBase talent)
        {
            m_HeroType = ht;
            m_Talent = talent;
            m_TalSpell = m_Talent as TalentNewSpell;
            m_HeroBldType = BuildingManager.GetBuildingType(m_HeroType);
        }

        /// <summary>
        /// Static parts such as the icon and rarity are drawn first, then the state-dependent
        /// layout. The tutorial runs last so its arrows and blockers target buttons already shown
        /// or hidden for this state.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            SetTalentInfo();
            UpdateTalentInfo();
            GuideTutorial();
        }

        private void SetTalentInfo()
        {
            m_SpellIcon.sprite = GUIPool.m_Instance.GetElemImage(m_Talent.TalentIco);
            SetTalentRareness();
        }

        /// <summary>
        /// Derives the state in three cases. With no hero, or with no scroll for this talent, the
        /// state is NotAvailable. If the level is below the cap it is SpeedUp when research is
        /// running and Upgrade otherwise; at the cap it is Max. It also gathers the spell data each
        /// state needs. force redraws even when the state has not changed.
        /// </summary>
        private void UpdateTalentInfo(bool force = false)
        {
            PlayerInfo land = GUIManager.m_MyGameManager.m_LandLord;
            DorsaLor.Info.LearningTalent learningTalent = land.GetLearningTalent(m_Talent.m_TalentIntId);

            InfoState state = InfoState.None;
            DorsaLor.Info.CharacterInfo heroInfo = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_HeroType);
            // Keeps the two NotAvailable reasons apart: a missing hero shows the unlock text, and
            // a missing scroll shows c_DontHaveTalent.
            bool noHero = heroInfo == null;

            ElementBase spellInfo = null;
            ElementBase spellInfoUpgrade = null;
            CommonParameters.UpgradeScrollInfo upgradeScrollInfo = null;
            DorsaLor.Info.Scroll publicScroll = null;
            if (heroInfo != null)
            {
                DorsaLor.Info.ScrollsInfo info = heroInfo.GetPublicInfo().GetScrollsInfo();
                publicScroll = info.GetScroll(m_Talent.m_TalentIntIdStr);

                BuildingsInfo.BuildingInfoCommon dbInfo = BuildingsInfo.GetInfoMaxLevel(m_HeroBldType);
                // The cap comes from the talent's rarity and the hero building's maximum level,
                // not its current one. Whether the current building is high enough is checked
                // later, in the Upgrade case.
                int maxTalentLevel = CommonParameters.GetScrollsInfo().GetBuildingTalentLevelsInfo().GetMaxTalentLevel(m_Talent.m_Rarity, dbInfo.m_Level);

                GamePlayer player = GUIManager.m_MyGameManager.m_ArenaManager.GetPlayer(heroInfo.GetCharacterId());

                if (publicScroll != null)
                {
                    int level = publicScroll.GetLevel();
                    // Prefers the spell on the hero's live arena player, and falls back to the UI
                    // data for the scroll's level.
                    spellInfo = player.GetSpellByType(m_TalSpell.m_SpellType);
                    if (spellInfo == null)
                        spellInfo = SpellManager.GetSpellInfoForUI(m_TalSpell.m_SpellType, level);

                    // For example, with a cap of 5, level 3 loads the level-4 upgrade data, while
                    // level 5 goes to Max with no upgrade preview.
                    if (level < maxTalentLevel)
                    {
                        upgradeScrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(m_Talent.m_Rarity, level);
                        spellInfoUpgrade = SpellManager.GetSpellInfoForUI(m_TalSpell.m_SpellType, upgradeScrollInfo.GetLevel());

                        // A finish time above zero marks research on this talent as running, so
                        // the speed-up countdown is shown in place of the upgrade price.
                        if (learningTalent != null && learningTalent.GetFinishTime() > 0L)
                        {
                            state = InfoState.SpeedUp;
                        }
                        else
                        {
                            state = InfoState.Upgrade;
                        }
                    }
                    else
                    {
                        spellInfoUpgrade = null;
                        state = InfoState.Max;
                    }
                }
                else
                {
                    // Without a scroll, spellInfo is null, so SetSpellData shows the level-1 spell
                    // alone as a preview.
                    upgradeScrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(m_Talent.m_Rarity, 1);
                    spellInfo = null;
                    spellInfoUpgrade = SpellManager.GetSpellInfoForUI(m_TalSpell.m_SpellType, 1);
                    state = InfoState.NotAvailable;
                }
            }
            else
            {
                upgradeScrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(m_Talent.m_Rarity, 1);
                spellInfo = null;
                spellInfoUpgrade = SpellManager.GetSpellInfoForUI(m_TalSpell.m_SpellType, 1);
                state = InfoState.NotAvailable;
            }

            // Redraws only on a state change or when forced. After the countdown expires, SetTime
            // calls this on every tick; while the research record still has a finish time, the
            // state stays SpeedUp and nothing is redrawn.
            if (state != m_IState || force)
            {
                m_IState = state;

                switch (m_IState)
                {
                    case InfoState.NotAvailable:
                        // A compact window with no stats or price, only the reason label. The
                        // Learn button stays visible and gets SwitchButton(true), the same value
                        // used in every blocked case.
                        SizeParent(true);
                        SetSpellData(spellInfo, spellInfoUpgrade, false);
                        m_GrCharacteristics.SetActive(false);
                        m_GrPrice.SetActive(false);
                        if (noHero)
                        {
                            m_GrLblBuilding.SetActive(true);
                            m_LblBuilding.text = c_Unlock + " " + LocalizationManager.GetHeroLocalization(m_HeroType);
                        }
                        else // no scroll
                        {
                            m_GrLblBuilding.SetActive(true);
                            m_LblBuilding.text = c_DontHaveTalent;
                        }
                        m_BtnLearn.Hide(false);
                        m_BtnLearn.SwitchButton(true);
                        m_GrSpeedUp.SetActive(false);
                        break;
                    case InfoState.Upgrade:
                        SizeParent(false);
                        // Passes the current scroll level so the header reads as the spell name
                        // plus c_Lvl and that level.
                        SetSpellData(spellInfo, spellInfoUpgrade, true, publicScroll.GetLevel());
                        m_GrCharacteristics.SetActive(true);
                        m_GrPrice.SetActive(true);
                        CalcPrice(publicScroll, upgradeScrollInfo);
                        int level = upgradeScrollInfo.GetLevel();
                        // Looks up the building level the next talent level requires.
                        // SwitchButton(false) is used only when the hero's building meets it.
                        int neededBuildingLevel = CommonParameters.GetScrollsInfo().GetBuildingTalentLevelsInfo().GetNeededBuildingLevel(m_Talent.m_Rarity, level);
                        m_BtnLearn.Hide(false);
                        if (land.BuildingManager.DoIHaveBuilding(m_HeroBldType, neededBuildingLevel))
                        {
                            m_BtnLearn.SwitchButton(false);
                            m_GrLblBuilding.SetActive(false);
                        }
                        else
                        {
                            m_BtnLearn.SwitchButton(true);
                            m_GrLblBuilding.SetActive(true);
                            m_LblBuilding.text = c_BuildAltar;
                            // Fills the placeholder with the building name, then appends a space,
                            // c_Lvl and the number. A required level of 3 gives the filled text, a
                            // space, c_Lvl and then 3.
                            m_LblBuilding.text = m_LblBuilding.text.Replace("[b_type]", LocalizationManager.GetBuildingLocalization(m_HeroBldType));
                            m_LblBuilding.text = m_LblBuilding.text + " " + c_Lvl + neededBuildingLevel;
                        }
                        m_GrSpeedUp.SetActive(false);
                        break;
                    case InfoState.SpeedUp:
                        SizeParent(false);
                        SetSpellData(spellInfo, spellInfoUpgrade, true, publicScroll.GetLevel());
                        m_GrCharacteristics.SetActive(true);
                        m_GrPrice.SetActive(false);
                        m_GrLblBuilding.SetActive(false);
                        m_BtnLearn.Hide(true);
                        m_GrSpeedUp.SetActive(true);
                        // Saves the finish time for SetTime. Setting m_PrevTime to -1 makes the
                        // first SetTime compute the price for any non-negative remaining time.
                        m_ResearchDone = learningTalent.GetFinishTime();
                        m_PrevTime = -1;
                        SetTime();
                        break;
                    case InfoState.Max:
                        // spellInfoUpgrade is null here, so SetSpellData shows only the current
                        // spell and the window shrinks to the small layout with the max-level
                        // label.
                        SizeParent(true);
                        SetSpellData(spellInfo, spellInfoUpgrade, false, publicScroll.GetLevel());
                        m_GrCharacteristics.SetActive(false);
                        m_GrPrice.SetActive(false);
                        m_GrLblBuilding.SetActive(true);
                        m_LblBuilding.text = c_MaxLevel;
                        m_BtnLearn.Hide(false);
                        m_BtnLearn.SwitchButton(true);
                        m_GrSpeedUp.SetActive(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Changes only the vertical anchored position and the height; the x values stay as they
        /// are.
        /// </summary>
        private void SizeParent(bool small)
        {
            if (small)
            {
                m_VTemp = m_RTrsWinParent.anchoredPosition;
                m_VTemp.y = m_VSmallParent.x;
                m_RTrsWinParent.anchoredPosition = m_VTemp;
                m_VTemp = m_RTrsWinParent.sizeDelta;
                m_VTemp.y = m_VSmallParent.y;
                m_RTrsWinParent.sizeDelta = m_VTemp;
            }
            else
            {
                m_VTemp = m_RTrsWinParent.anchoredPosition;
                m_VTemp.y = m_VBigParent.x;
                m_RTrsWinParent.anchoredPosition = m_VTemp;
                m_VTemp = m_RTrsWinParent.sizeDelta;
                m_VTemp.y = m_VBigParent.y;
                m_RTrsWinParent.sizeDelta = m_VTemp;
            }
        }

        /// <summary>
        /// When either spell is null, shows the one present with its name, cooldown and
        /// description. In this branch the level is added to the header only outside NotAvailable,
        /// and showCharacteristics is ignored. When both are present, shows curr and fills the stat
        /// slots with the up-minus-curr differences.
        /// </summary>
        private void SetSpellData(ElementBase curr, ElementBase up, bool showCharacteristics, int level = 0)
        {
            ElementBase oSpellInfo = null;
            if (curr == null || up == null)
            {
                oSpellInfo = (curr != null) ? curr : up;
            }

            // The states that reach this branch, NotAvailable and Max, also hide
            // m_GrCharacteristics, so the slots left untouched here are never seen.
            if (oSpellInfo != null)
            {
                if (m_IState == InfoState.NotAvailable)
                {
                    m_Header.text = LocalizationManager.GetSpellLocalization(oSpellInfo.m_SpellType);
                }
                else
                {
                    m_Header.text = LocalizationManager.GetSpellLocalization(oSpellInfo.m_SpellType);
                    if (level > 0)
                    {
                        m_Header.text += " - " + c_Lvl + level;
                    }
                }
                // A difference of 0 shows the cooldown with no change marker.
                m_Cooldown.SetInfo(CharacteristicInfo.ParamType.Cooldown, oSpellInfo.c_CooldownSpell, false, 0);

                string locDescription = LocalizationManager.GetSpellDescriptionLocalization(oSpellInfo.m_SpellType);
                m_Description.text = oSpellInfo.InsertParamsInLocalization(locDescription, GUIManager.m_MyGameManager.m_MyPlayer);
            }
            else
            {
                m_Header.text = LocalizationManager.GetSpellLocalization(curr.m_SpellType);
                if (level > 0)
                {
                    m_Header.text += " - " + c_Lvl + level;
                }
                m_Cooldown.SetInfo(CharacteristicInfo.ParamType.Cooldown, curr.c_CooldownSpell, false, 0);

                string locDescription = LocalizationManager.GetSpellDescriptionLocalization(curr.m_SpellType);
                m_Description.text = curr.InsertParamsInLocalization(locDescription, GUIManager.m_MyGameManager.m_MyPlayer);

                if (showCharacteristics)
                {
                    // Each stat is compared in a fixed order: pure damage, additional damage,
                    // cooldown, duration, hitpoints, resistance, stun, distance, count and radius.
                    // Only a non-zero rounded difference takes the next free slot, and none are
                    // placed once the slots run out. If only damage and radius change, slot 0 gets
                    // damage, slot 1 gets radius, and the rest are hidden.
                    int iSlot = 0;
                    // The difference is taken as next minus current, so a positive value means the
                    // upgrade raises the stat.
                    int iData = ElementBase.RoundFloatPercentage(up.GetPureDamage() - curr.GetPureDamage());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetDamageInfo(curr.m_DamageType, curr.GetPureDamage(), iData);
                        ++iSlot;
                    }

                    iData = ElementBase.RoundFloatPercentage(up.GetAdditionalDamage() - curr.GetAdditionalDamage());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetDamageInfo(curr.m_DamageType, curr.GetAdditionalDamage(), iData);
                        ++iSlot;
                    }

                    // The same next-minus-current order applies, so a shorter cooldown at the next
                    // level gives a negative difference.
                    iData = GetFloatForUI(curr.c_CooldownSpell, up.c_CooldownSpell);
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetInfo(CharacteristicInfo.ParamType.Cooldown, curr.c_CooldownSpell, false, iData);
                        ++iSlot;
                    }

                    iData = GetFloatForUI(curr.GetDurationForUI(), up.GetDurationForUI());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetInfo(CharacteristicInfo.ParamType.Duration, curr.GetDurationForUI(), false, iData);
                        ++iSlot;
                    }

                    iData = GetFloatForUI(curr.GetHitpointForUI(), up.GetHitpointForUI());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetInfo(CharacteristicInfo.ParamType.Hitpoints, curr.GetHitpointForUI(), false, iData);
                        ++iSlot;
                    }

                    iData = GetFloatForUI(curr.GetResistanceForUI(), up.GetResistanceForUI());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetInfo(CharacteristicInfo.ParamType.Resistance, curr.GetResistanceForUI(), false, iData);
                        ++iSlot;
                    }

                    iData = GetFloatForUI(curr.GetStunDamage(), up.GetStunDamage());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetInfo(CharacteristicInfo.ParamType.DamStun, curr.GetStunDamage(), false, iData);
                        ++iSlot;
                    }

                    iData = GetFloatForUI(curr.GetDistanceForUI(), up.GetDistanceForUI());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetInfo(CharacteristicInfo.ParamType.Distance, curr.GetDistanceForUI(), false, iData);
                        ++iSlot;
                    }

                    iData = GetFloatForUI(curr.GetCountForUI(), up.GetCountForUI());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetInfo(CharacteristicInfo.ParamType.Count, curr.GetCountForUI(), false, iData);
                        ++iSlot;
                    }

                    iData = GetFloatForUI(curr.GetRadiusForUI(), up.GetRadiusForUI());
                    if (iData != 0 && iSlot < m_Characterisctics.Length)
                    {
                        m_Characterisctics[iSlot].Hide(false);
                        m_Characterisctics[iSlot].SetInfo(CharacteristicInfo.ParamType.Radius, curr.GetRadiusForUI(), false, iData);
                        ++iSlot;
                    }

                    // Hides slots left over from a previous talent or state, so their old values
                    // are not shown.
                    for (int i = iSlot; i < m_Characterisctics.Length; ++i)
                    {
                        m_Characterisctics[i].Hide(true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns RoundFloatPercentage of next minus current. Stat checks that return 0 leave
        /// their slot free for the next stat.
        /// </summary>
        private static int GetFloatForUI(float curr, float next)
        {
            return ElementBase.RoundFloatPercentage(next - curr);
        }

        /// <summary>
        /// Only the first entry of the price list is shown, in the magic resource widget, along
        /// with the research time.
        /// </summary>
        private void CalcPrice(DorsaLor.Info.Scroll scroll, CommonParameters.UpgradeScrollInfo upScrollInfo)
        {
            m_ScrollProgress.SetProgress(scroll.GetCount(), upScrollInfo.GetScrolls());
            Price price = upScrollInfo.GetPrice();

            m_ResMagic.SetInfo(price.m_PriceList[0]);
            m_Time.text = LocalizationManager.GetTimeLocalization(upScrollInfo.GetTime());
        }

        /// <summary>
        /// Recomputes the speed-up price only when the remaining time changes, not on every tick.
        /// Once the remaining time is negative, it asks UpdateTalentInfo to derive the state again.
        /// </summary>
        private void SetTime()
        {
            m_CurrTime = (int)(m_ResearchDone - ServerTime.GetServerTime());

            if (m_CurrTime != m_PrevTime)
            {
                m_PrevTime = m_CurrTime;
                SetSpeedUpPrice();
            }

            if (m_CurrTime < 0)
            {
                UpdateTalentInfo();
            }
        }

        /// <summary>
        /// A negative remaining time gives a price of 0 crystals; otherwise the price comes from
        /// GetPriceForTime for the remaining time.
        /// </summary>
        private void SetSpeedUpPrice()
        {
            int iPrice = 0;
            if (m_PrevTime >= 0)
            {
                iPrice = CommonParameters.GetPriceForTime(m_PrevTime);
            }
            m_SpeedUpPrice.m_Value = iPrice;
            m_BtnSpeedUp.SetInfo(m_SpeedUpPrice);
        }

        /// <summary>
        /// The action runs only if GUIManager.ButtonClick reports allow as true. A research start
        /// then arrives through TalentResearchStart, which closes this window.
        /// </summary>
        private void Learn(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                    TryLearn();
            }, true);
        }

        private void TryLearn()
        {
            GUIManager.m_Instance.TryLearn(m_Talent);
        }

        private void SpeedUp(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                    TrySpeedUp();
            }, true);
        }

        private void TrySpeedUp()
        {
            GUIManager.m_Instance.TrySpeedUp(m_Talent);
        }

        /// <summary>
        /// Only magic changes matter, and only in the Upgrade state, where the price is shown. It
        /// looks up the scroll and next-level data again, with null checks, and refreshes just the
        /// price rows.
        /// </summary>
        private void ResourceChange(StorageType type, int currAmount, int maxAmount)
        {
            if (Hidden || type != StorageType.Magic)
                return;

            if (m_IState == InfoState.Upgrade)
            {
                DorsaLor.Info.CharacterInfo heroInfo = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_HeroType);
                if (heroInfo != null && m_Talent != null)
                {
                    DorsaLor.Info.ScrollsInfo info = heroInfo.GetPublicInfo().GetScrollsInfo();
                    if (info != null)
                    {
                        DorsaLor.Info.Scroll publicScroll = info.GetScroll(m_Talent.m_TalentIntIdStr);
                        if (publicScroll != null)
                        {
                            CommonParameters.UpgradeScrollInfo upgradeScrollInfo = null;
                            upgradeScrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(m_Talent.m_Rarity, publicScroll.GetLevel());
                            if (upgradeScrollInfo != null)
                            {
                                CalcPrice(publicScroll, upgradeScrollInfo);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any research start while the window is visible closes it and reopens the previous
        /// window. The status and the talent are not checked.
        /// </summary>
        private void TalentResearchStart(RequestStatus status)
        {
            if (!Hidden)
            {
                CloseAndOpenPrev(true);
            }
        }

        /// <summary>
        /// Redraws only for this window's talent, but reruns the tutorial for any talent, since its
        /// arrow depends on whether research is running.
        /// </summary>
        private void TalentResearchEnd(string charId, TalentBase talent)
        {
            if (!Hidden)
            {
                if (talent.m_TalentIntId == m_Talent.m_TalentIntId)
                {
                    UpdateTalentInfo();
                }
                GuideTutorial();
            }
        }

        /// <summary>
        /// Forced because a new building level can change the requirement label and Learn button in
        /// the Upgrade state without changing the state itself.
        /// </summary>
        private void BuildingConstruct(BuildingBase building)
        {
            if (Hidden)
                return;

            if (building.m_BuildingType != m_HeroBldType)
                return;

            UpdateTalentInfo(true);
        }

        /// <summary>
        /// The border and the rarity text use the same colour, looked up from the talent's rarity.
        /// </summary>
        private void SetTalentRareness()
        {
            m_SpellBorder.color = GUIColors.GetRarenessColor(m_Talent.m_Rarity, GUIColors.RarenessFor.SpellBorder);
            m_SpellRareness.text = LocalizationManager.GetScrollRarityLocalization(m_Talent.m_Rarity);
            m_SpellRareness.color = GUIColors.GetRarenessColor(m_Talent.m_Rarity, GUIColors.RarenessFor.SpellBorder);
        }

        /// <summary>
        /// The countdown advances only in the SpeedUp state.
        /// </summary>
        public override void UpdateObject(float time)
        {
            if (m_IState == InfoState.SpeedUp)
            {
                SetTime();
            }
        }

        /// <summary>
        /// For UpgradeSpell, reads the tutorial talent's level from the hero's scrolls, or from the
        /// landlord's scroll info if there is no hero. Below the target level, the arrow points to
        /// speed-up when research is running, otherwise to Learn, and the exit button is added to
        /// the blocker. At or above the target, the arrow points to exit.
        /// </summary>
        protected override void GuideTutorial()
        {
            base.GuideTutorial();

            switch (m_Tutorial.TType)
            {
                case GUITut.Tut.UpgradeSpell:
                    DorsaLor.Info.CharacterInfo HInfo = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_Tutorial.m_HeroType);
                    DorsaLor.Info.Scroll PublScroll = null;
                    int iCurrLevel = 0;
                    DorsaLor.Info.ScrollsInfo sInfo = null;
                    if (HInfo != null)
                    {
                        sInfo = HInfo.GetPublicInfo().GetScrollsInfo();
                    }
                    else
                    {
                        sInfo = GUIManager.m_MyGameManager.m_LandLord.GetScrollInfo(m_Tutorial.m_HeroType);
                    }

                    if (sInfo != null)
                    {
                        // The scroll lookup takes the talent id as a string, while
                        // GetLearningTalent below takes it as an integer.
                        PublScroll = sInfo.GetScroll(m_Tutorial.m_TalentId.ToString());
                        if (PublScroll != null)
                        {
                            iCurrLevel = PublScroll.GetLevel();
                        }
                    }

                    if (iCurrLevel < m_Tutorial.m_SpellLevel)
                    {
                        DorsaLor.Info.LearningTalent learningTalent = GUIManager.m_MyGameManager.m_LandLord.GetLearningTalent(m_Tutorial.m_TalentId);
                        if (learningTalent != null && learningTalent.GetFinishTime() > 0L)
                        {
                            m_Tutorial.m_Arrow.StartAnimation(this, m_BtnSpeedUp.m_RTransform, GUIArrow.AnimationType.Right, true);
                        }
                        else
                        {
                            m_Tutorial.m_Arrow.StartAnimation(this, m_BtnLearn.m_RTransform, GUIArrow.AnimationType.Right, true);
                        }
                        m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnEscape);
                    }
                    else
                    {
                        m_Tutorial.m_Arrow.StartAnimation(this, m_BtnEscape.m_RTransform, GUIArrow.AnimationType.Down, true);
                    }
                    break;
                // Adds both action buttons to the blocker and points the arrow at exit.
                case GUITut.Tut.CheckTask:
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnSpeedUp);
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnLearn);
                    m_Tutorial.m_Arrow.StartAnimation(this, m_BtnEscape.m_RTransform, GUIArrow.AnimationType.Down, true);
                    break;
            }
        }

        protected override void OnBtnExit()
        {
            CloseAndOpenPrev(true);
        }

        /// <summary>
        /// Resetting to None makes the next OnEnable redraw fully. Without it, reopening the window
        /// in the same state, perhaps for another talent set by SetData, would skip the layout.
        /// </summary>
        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();

            m_IState = InfoState.None;
        }
    }
}
