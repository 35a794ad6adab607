/*
 * Fills a building window with that building's stats and runs its upgrade button, in one of two
 * modes: an info view of its current values, or an upgrade view that compares the current level
 * with the next one. When the window is enabled it takes the building selected in the building
 * manager and listens for its under-construction changes. It then fills the text and up to three
 * stat bars, and in upgrade mode a scroll list of what the next level unlocks. List items come
 * from prefab buffers and are tracked in m_ToBufferList so OnDisable can hand them back. The
 * upgrade button checks the upgrade again at click time before spending resources or offering
 * crystals instead.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

using DorsaLor.Shop.Events;

namespace FENNOVO
{
public class GUICanvasBuilding : GUICanvasWindow
{
    /// <summary>
    /// Chooses how SetBuildingText and SetInfo fill the window: Info shows the current level (or
    /// the build in progress), and Upgrade compares the current level with the next one and shows
    /// the upgrade controls.
    /// </summary>
    public enum BuildingMode
    {
        Info,
        Upgrade,
    }

    public Text m_Header;

    public Text m_BuildingName;
    public Text m_BuildingDesc;

    /// <summary>
    /// Stat bars, used by index: bar 0 holds hit points or production rate, bar 1 holds capacity,
    /// magic or damage, and bar 2 is only ever hidden. TurnOffBars and SetInfo index up to 2
    /// without checks, so at least three bars must be assigned.
    /// </summary>
    public BuildingBarInfo[] m_BuildingBarsInfo;

    /// <summary>
    /// Upgrade button: Awake wires its click to Upgrade, and SetInfo fills it with the upgrade
    /// price and switches it on or off.
    /// </summary>
    public CashButton m_BtnUpgradeBtnScr;
    public Text m_LblTime;
    public Text m_Time;
    /// <summary>
    /// Panel shown instead of the build-time row when the building cannot be upgraded;
    /// m_BgNoUpgradeTxt on it carries the reason.
    /// </summary>
    public GameObject m_BgNoUpgrade;
    public Text m_BgNoUpgradeTxt;
    public RectTransform m_BuildingBarsInfoRect;

    public Text m_UnlockText;
    /// <summary>
    /// The scroll list is shown only in upgrade mode, and only for building types whose next level
    /// unlocks something (main house, hero houses, arena portal); its items go under
    /// m_ScrollListContentRect.
    /// </summary>
    public RectTransform m_ScrollListRect;
    public RectTransform m_ScrollListContentRect;

    /// <summary>
    /// Set from outside through SetWindowMode, or forced to Upgrade when a build finishes; OnEnable
    /// does not reset it, so the window opens in whatever mode was last set.
    /// </summary>
    private BuildingMode m_BuildingMode;

    /// <summary>
    /// Every list item taken from a prefab buffer while filling the window is recorded here, so
    /// OnDisable can return each one and the next opening starts with an empty list.
    /// </summary>
    private List<GameObject> m_ToBufferList = new List<GameObject>();

    /// <summary>
    /// The window type is assigned before the base initialization runs, so anything base.Awake does
    /// with m_WType already sees Building. The upgrade button is then initialized and its click
    /// routed to Upgrade. Each stat bar is initialized once here; after that, SetInfo only resets
    /// and refills the bars.
    /// </summary>
    protected override void Awake()
    {
        m_WType = WindowType.Building;

        base.Awake();

        m_BtnUpgradeBtnScr.Init();
        m_BtnUpgradeBtnScr.m_OnBtnClickClbck += Upgrade;

        if (m_BuildingBarsInfo != null)
        {
            for (int i = 0; i < m_BuildingBarsInfo.Length; i++)
            {
                m_BuildingBarsInfo[i].InitBar();
            }
        }
    }

    /// <summary>
    /// Only the build-time label is localized here; every other text is localized again each time
    /// UpdateContent fills the window.
    /// </summary>
    public override void Localize()
    {
        m_LblTime.text = LocalizationManager.GetLocalization("win_bld_tm");
    }

    /// <summary>
    /// The window always shows whatever the building manager has selected at the moment it is
    /// enabled. The listener added here must be matched by the removal in OnDisable. That is why
    /// OnDisable can dereference m_CurrBuilding without a check: a selection that is not a
    /// BuildingBase would make the cast null and fail on the next line.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        m_CurrBuilding = GUIManager.m_MyGameManager.m_BuildingManager.m_SelectedBuilding as BuildingBase;
        m_CurrBuilding.AddUnderConstructChangeListener(UnderConstructionChange);
        UpdateContent();

        // The camera is turned toward the selected building after the content is filled.
        GameManager.GetGameManager().RotateCameraToSelectedBuilding();
    }

    /// <summary>
    /// Only stores the mode; nothing is redrawn here. The mode takes effect when UpdateContent next
    /// runs, which happens on OnEnable or when the construction state changes.
    /// </summary>
    public void SetWindowMode(BuildingMode mode)
    {
        m_BuildingMode = mode;
    }

    /// <summary>
    /// Called by the building when its under-construction flag changes. If a build has just
    /// started, the window closes back to the previous one and the building is selected again. If a
    /// build has just finished, the window moves to Upgrade mode and is filled again for the new
    /// level.
    /// </summary>
    private void UnderConstructionChange(BuildingBase building)
    {
        if (isCurrBuildingUnderConstruction())
        {
            CloseAndOpenPrev(true);
            GUIManager.m_MyGameManager.m_BuildingManager.SelectBuilding(m_CurrBuilding);
        }
        else
        {
            m_BuildingMode = BuildingMode.Upgrade;
            UpdateContent();
        }
    }

    /// <summary>
    /// The order matters: bars 1 and 2 are hidden first, so that SetInfo's switch can unhide only
    /// the bars the current building type uses.
    /// </summary>
    private void UpdateContent()
    {
        TurnOffBars();
        SetBuildingText();
        SetInfo();
    }

    private bool isInfoMode()
    {
        return m_BuildingMode == BuildingMode.Info;
    }

    /// <summary>
    /// Returns false when no building is held, so the checks below treat a missing building as a
    /// finished one.
    /// </summary>
    private bool isCurrBuildingUnderConstruction()
    {
        return m_CurrBuilding != null && m_CurrBuilding.m_UnderConstruction;
    }

    /// <summary>
    /// Bar 0 is not touched here; SetInfo unhides it and hides it again only for traps.
    /// </summary>
    private void TurnOffBars()
    {
        m_BuildingBarsInfo[1].Hide(true);
        m_BuildingBarsInfo[2].Hide(true);
    }

    /// <summary>
    /// Both modes build the header as the localized building name, a space and the current level.
    /// In info mode the name field and all upgrade controls are hidden.
    /// </summary>
    private void SetBuildingText()
    {
        m_BuildingName.text = LocalizationManager.GetBuildingLocalization(m_CurrBuilding.m_BuildingType);
        m_BuildingDesc.text = LocalizationManager.GetBuildingDescriptionLocalization(m_CurrBuilding.m_BuildingType);

        if (isInfoMode())
        {
            m_Header.text = StringBuffer.GetConcatString(LocalizationManager.GetBuildingLocalization(m_CurrBuilding.m_BuildingType), " ", m_CurrBuilding.m_Level.ToString());
            ShowUpgradeObject(false);
        }
        else
        {
            m_Header.text = StringBuffer.GetConcatString(LocalizationManager.GetBuildingLocalization(m_CurrBuilding.m_BuildingType), " ", m_CurrBuilding.m_Level.ToString());
            // In upgrade mode the name field becomes a localized header, the localized level word
            // and the next level; for a building at level 3 it ends in " 4".
            m_BuildingName.text = LocalizationManager.GetLocalization("win_bld_hdr");
            m_BuildingName.text = m_BuildingName.text + " " + LocalizationManager.GetLocalization("win_lvl") + " " + (m_CurrBuilding.m_Level + 1).ToString();
            ShowUpgradeObject(true);
        }
    }

    /// <summary>
    /// The three overloads forward to the bar's SetParams. The string-ratio form fills a single
    /// value label. The other two take the bar start fraction, the bar end fraction, a base value
    /// and a second value; every caller passes that second value as the difference from the base,
    /// not as a total.
    /// </summary>
    private void SetBarInfo(int index, float before, float after, string ratio, BuildingBarInfo.BarType type)
    {
        m_BuildingBarsInfo[index].SetParams(before, after, ratio, type);
    }

    private void SetBarInfo(int index, float before, float after, int beforeVal, int afterVal, BuildingBarInfo.BarType type)
    {
        m_BuildingBarsInfo[index].SetParams(before, after, beforeVal.ToString(), afterVal.ToString(), type);
    }

    private void SetBarInfo(int index, float before, float after, string beforeVal, string afterVal, BuildingBarInfo.BarType type)
    {
        m_BuildingBarsInfo[index].SetParams(before, after, beforeVal, afterVal, type);
    }

    /// <summary>
    /// Mines and trap buildings do not show a hit-point bar in info mode; every other building
    /// does, and so does the case where no building is held.
    /// </summary>
    private bool BuildingNeedsHP()
    {
        bool needHP = 
            !(m_CurrBuilding != null && 
            (m_CurrBuilding is BuildingMine || m_CurrBuilding is TrapBuilding));

        return needHP;
    }

    /// <summary>
    /// Adds one arena toggle for each real arena whose required building level equals the given
    /// portal level; arenas with any other required level are skipped.
    /// </summary>
    private void ShowArenas(int portalLvl)
    {
        List<ArenasInfo.ArenaInfo> arenaList = ArenasInfo.GetArenaList();
        for (int i = 0; i < arenaList.Count; i++)
        {
            if (!arenaList[i].m_IsRealArena)
            {
                continue;
            }
            if (arenaList[i].m_RequiredBuildingLevel != portalLvl)
            {
                continue;
            }

            // The toggle comes from a prefab buffer. It is parented without keeping its world
            // position, its scale is forced back to one, and it is recorded so OnDisable can
            // return it.
            ArenaStatToggle nextArenaToggle = PrefabBufferAdvanced.GetInstantiatedPrefab<ArenaStatToggle>(PrfUIUnsortBuffered.TglArenaBuild, null, null, false);
            nextArenaToggle.transform.SetParent(m_ScrollListContentRect, false);
            nextArenaToggle.transform.localScale = Vector3.one;
            m_ToBufferList.Add(nextArenaToggle.gameObject);

            nextArenaToggle.GiveData(new object[] { arenaList[i].m_Name });
        }

        // The unlock caption is set even when no arena matched; the caller shows the scroll list
        // either way.
        m_UnlockText.text = LocalizationManager.GetLocalization("win_bld_unlock_arenas");
    }

    /// <summary>
    /// Lists the buildings that first become available at the given main-house level and returns
    /// how many were added; the caller shows the scroll list only when that count is above zero.
    /// Within this method, lvl is lowered by one at the start. The requirements table is then read
    /// for lvl-1, and a building is kept when its required level equals lvl+1, which is the
    /// argument as passed. For an upgrade to level 5: lvl becomes 4, requirements for 3 are read,
    /// buildings requiring 5 are kept, and the buttons are set up with 4 and 3.
    /// </summary>
    private int ShowBuildings(int lvl)
    {
        lvl--;

        BuildingManager bldManager = GUIManager.m_MyGameManager.m_BuildingManager;

        // With no shop list loaded, nothing is added and the result is 0.
        if (BuildingsInfo.m_ShopListBuildings == null)
        {
            return 0;
        }

        List<BuildingsInfo.BuildingInfoCommon> tmpListBuildings = new List<BuildingsInfo.BuildingInfoCommon>();
        // The loop walks backward and inserts at the front, so tmpListBuildings keeps the shop
        // order. Portals, the training library and hero houses are listed only while the player
        // owns none of that type, because GetBuilding returns null for them. All other types are
        // always taken.
        for (int i = BuildingsInfo.m_ShopListBuildings.Count - 1; i >= 0; i--)
        {
            if (BuildingsInfo.m_ShopListBuildings[i].m_Type == BuildingType.ArenaPortal ||
                BuildingsInfo.m_ShopListBuildings[i].m_Type == BuildingType.CreaturesPortal ||
                BuildingsInfo.m_ShopListBuildings[i].m_Type == BuildingType.LibraryOfTraining ||
                BuildingManager.IsHeroHouse(BuildingsInfo.m_ShopListBuildings[i].m_Type))
            {
                BuildingBase arenaPortalCheckBld = bldManager.GetBuilding(BuildingsInfo.m_ShopListBuildings[i].m_Type);

                if (arenaPortalCheckBld == null)
                {
                    tmpListBuildings.Insert(0, BuildingsInfo.m_ShopListBuildings[i]);
                }
            }
            else
            {
                tmpListBuildings.Insert(0, BuildingsInfo.m_ShopListBuildings[i]);
            }
        }

        BuildingsInfo.BuildingsRequirements reqs = BuildingsInfo.GetBuildingsRequirements(lvl-1);
        int maxAmmountLast = 0;
        for (int i = tmpListBuildings.Count - 1; i >= 0; i--)
        {
            // The maximum count allowed for this type in the requirements table is passed to
            // GetRequiredMainHouseLvlToBuild. That returns the main-house level tied to that
            // count, which decides whether this type counts as unlocked at the target level.
            maxAmmountLast = reqs.m_AmmountOfBuildingsAvailable[(int)tmpListBuildings[i].m_Type].m_MaxAmmount;

            int lvlReqToBuildNow = BuildingsInfo.GetRequiredMainHouseLvlToBuild(tmpListBuildings[i].m_Type, maxAmmountLast);

            // The loop walks backward, so removing the current entry does not shift the indices
            // still to be visited. Entries tied to an event are also dropped when the event is
            // unknown or not active.
            if (lvlReqToBuildNow != lvl + 1)
            {
                tmpListBuildings.Remove(tmpListBuildings[i]);
            }
            else if (tmpListBuildings[i].HasEvent())
            {
                DorsaLor.Shop.Events.EventInfo eventInfo = EventsManager.GetEvent(tmpListBuildings[i].m_EventName);
                if (eventInfo == null || !eventInfo.IsActive())
                {
                    tmpListBuildings.Remove(tmpListBuildings[i]);
                }
            }
        }

        for (int i = 0; i < tmpListBuildings.Count; i++)
        {
            // Each button comes from a prefab buffer and is recorded for return in OnDisable. Its
            // own header is hidden, and its count circles are given the two levels around the
            // lowered lvl value.
            BuildingButtonBase nextButton = PrefabBufferAdvanced.GetInstantiatedPrefab<BuildingButtonBase>(PrfUIUnsortBuffered.BuildingTypeInBuild, null, null, false);
            nextButton.transform.SetParent(m_ScrollListContentRect, false);
            nextButton.transform.localScale = Vector3.one;
            m_ToBufferList.Add(nextButton.gameObject);

            nextButton.GiveData(new object[]{tmpListBuildings[i]} );
            nextButton.SetupLevel(lvl);
            nextButton.m_Header.ShowElement(false);

            BuildingsCountCircleInfo circles = nextButton.GetComponent<BuildingsCountCircleInfo>();
            circles.UpdateInfo(tmpListBuildings[i].m_Type, lvl - 1, lvl);
        }

        m_UnlockText.text = LocalizationManager.GetLocalization("win_bld_unlock_buildings");
        
        return tmpListBuildings.Count;
    }

    /// <summary>
    /// Lists the heroes that a hero-house upgrade makes available and returns their count. A hero
    /// is kept only if both hold: the altar level it needs equals lvl, and its house type equals
    /// bldType.
    /// </summary>
    private int ShowHeroes(int lvl, BuildingType bldType)
    {
        List<HeroType> tmpHeroList = GUIManager.m_Instance.GetSortedHeroesToShow();

        // Heroes are filtered in place on the list GetSortedHeroesToShow returns, walking backward
        // so that removals do not skip entries; the survivors keep the sorted order.
        for (int i = tmpHeroList.Count - 1; i >= 0; i--)
        {
            int altarLvlNeeded = BuildingManager.GetAltarLvlToCreateHero(tmpHeroList[i]);
            BuildingType heroBldType = BuildingManager.GetBuildingType(tmpHeroList[i]);
            if (lvl != altarLvlNeeded || heroBldType != bldType)
            {
                tmpHeroList.Remove(tmpHeroList[i]);
            }
        }

        for (int i = 0; i < tmpHeroList.Count; i++)
        {
            // Each toggle comes from the prefab manager and is cleared of earlier buffer state. It
            // is given the current character, the hero, an empty string and 0, and then made
            // non-interactable, so the list only displays heroes and does not select one.
            GameObject nextGO = PrefabManager.GetInstantiatedPrefab(PrfUIUnsortBuffered.TglCharHeroHouseInfo);
            CharToggle nextToggle = nextGO.GetComponent<CharToggle>();
            nextToggle.ClearForBuffer();
            nextToggle.m_RTransform.SetParent(m_ScrollListContentRect, false);
            nextToggle.GiveData(new object[] { GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter(), tmpHeroList[i], string.Empty, 0 });
            m_ToBufferList.Add(nextGO);

            nextToggle.interactable = false;
        }

        m_UnlockText.text = LocalizationManager.GetLocalization("win_bld_unlock_heroes");
        return tmpHeroList.Count;
    }

    /// <summary>
    /// Fills the stat bars for the current building and mode, and in upgrade mode also the upgrade
    /// controls. Every bar is reset first, so nothing from an earlier fill remains. Each bar
    /// fraction is a value divided by the same value at the building's maximum level, so a bar
    /// reads as progress toward max level. For example, 400 hit points now and 1000 at max level
    /// give 0.4.
    /// </summary>
    private void SetInfo()
    {
        for (int i = 0; i < m_BuildingBarsInfo.Length; i++)
        {
            m_BuildingBarsInfo[i].ResetParams();
        }
        m_BuildingBarsInfo[0].Hide(false);

        // The plain hit-point bar is used only in info mode, for a finished building that has hit
        // points. A single HitPoints label is shown over a full bar.
        if (isInfoMode() && !isCurrBuildingUnderConstruction() && BuildingNeedsHP())
        {
            SetBarInfo(0, 1f, 1f, m_CurrBuilding.HitPoints.ToString(), BuildingBarInfo.BarType.Hitpoints);
        }

        BuildingsInfo.BuildingInfoCommon currBuildingInfoCommon = null;
        BuildingsInfo.BuildingInfoCommon upgradeBuildingInfoCommon = null;
        BuildingsInfo.BuildingInfoCommon maxLevelBuildingInfoCommon = null;

        // Three snapshots are taken: current level, next level and maximum level. Each branch
        // below casts them to the data type that matches the building type, and the divisions in
        // that branch rely on those casts succeeding.
        currBuildingInfoCommon = BuildingsInfo.GetInfoForLevel(m_CurrBuilding.m_BuildingType, m_CurrBuilding.m_Level);
        upgradeBuildingInfoCommon = BuildingsInfo.GetUpgradeInfo(m_CurrBuilding);
        maxLevelBuildingInfoCommon = BuildingsInfo.GetInfoMaxLevel(m_CurrBuilding.m_BuildingType);

        // The unlock list starts hidden; only the upgrade branches for the main house, hero houses
        // and arena portal turn it back on.
        m_ScrollListRect.ShowElement(false); 

        // Each branch fills its own subset of these fractions. The names do not always match the
        // bar they end up in: for example the trap branch puts damage fractions in before/after,
        // and the hero-house branch holds the lower level in afterHP.
        float before = 0f, 
            after = 0f,
            beforeHP = 0f, 
            afterHP = 0f, 
            beforeCap = 0f,
            afterCap = 0f,
            beforePrd = 0f,
            afterPrd = 0f;

        switch (m_CurrBuilding.m_BuildingType)
        {
            // The main house uses bar 0 for hit points and bar 1 for capacity or magic.
            case BuildingType.MainHouse:
                m_BuildingBarsInfo[1].Hide(false);

                BuildingsInfo.BuildingInfoStorage bldCurrentInfoStorageMainHouse = currBuildingInfoCommon as BuildingsInfo.BuildingInfoStorage;
                BuildingsInfo.BuildingInfoStorage bldMaxInfoStorageMainHouse = maxLevelBuildingInfoCommon as BuildingsInfo.BuildingInfoStorage;

                if (isInfoMode())
                {
                    if (!isCurrBuildingUnderConstruction())
                    {
                        // When the magic maximum is 0, both the fraction and the shown amount stay
                        // 0, so there is no division by zero and the label reads "0/0". With 250
                        // of 1000 magic the fraction is 0.25 and the label "250/1000".
                        int magic = 0;
                        int magicMax = GUIManager.m_MyGameManager.m_LandLord.MagicMax;
                        if (magicMax == 0)
                        {
                            beforeHP = 0f;
                        }
                        else
                        {
                            magic = GUIManager.m_MyGameManager.m_LandLord.Magic;
                            beforeHP = (float)magic / (float)magicMax;
                        }

                        SetBarInfo(1, beforeHP, 0f, magic.ToString() + "/" + magicMax.ToString(), BuildingBarInfo.BarType.CapacityMagic);
                    }
                    else
                    {
                        // While a level is being built, the bars compare the level below with the
                        // level under construction. A null downgrade means the first level is
                        // being built, so the bars start at 0 and the second value is the full
                        // current amount.
                        BuildingsInfo.BuildingInfoStorage downgradeInfoStorageMainHouse = 
                            BuildingsInfo.GetDowngradeInfo(m_CurrBuilding) as BuildingsInfo.BuildingInfoStorage;

                        afterHP = (float)bldCurrentInfoStorageMainHouse.m_HitPoints / (float)bldMaxInfoStorageMainHouse.m_HitPoints;
                        afterCap = (float)bldCurrentInfoStorageMainHouse.m_Capacity / (float)bldMaxInfoStorageMainHouse.m_Capacity;

                        int hpBefore = 0, hpAfter = 0, capBefore = 0, capAfter = 0;
                        if (downgradeInfoStorageMainHouse == null)
                        {
                            beforeHP = 0f;
                            beforeCap = 0f;

                            hpAfter = bldCurrentInfoStorageMainHouse.m_HitPoints;
                            capAfter = bldCurrentInfoStorageMainHouse.m_Capacity;
                        }
                        else
                        {
                            beforeHP = (float)downgradeInfoStorageMainHouse.m_HitPoints / (float)bldMaxInfoStorageMainHouse.m_HitPoints;
                            beforeCap = (float)downgradeInfoStorageMainHouse.m_Capacity / (float)bldMaxInfoStorageMainHouse.m_Capacity;

                            hpBefore = downgradeInfoStorageMainHouse.m_HitPoints;
                            // Second values are differences: 600 hit points below and 900 now are
                            // shown as 600 and 300.
                            hpAfter = bldCurrentInfoStorageMainHouse.m_HitPoints - downgradeInfoStorageMainHouse.m_HitPoints;
                            capBefore = downgradeInfoStorageMainHouse.m_Capacity;
                            capAfter = bldCurrentInfoStorageMainHouse.m_Capacity - downgradeInfoStorageMainHouse.m_Capacity;
                        }

                        SetBarInfo(0, beforeHP, afterHP, hpBefore, hpAfter, BuildingBarInfo.BarType.Hitpoints);
                        SetBarInfo(1, beforeCap, afterCap, capBefore, capAfter, BuildingBarInfo.BarType.CapacityMagic);
                    }
                }
                else
                {
                    // Upgrade mode compares the current level with the next one; the second value
                    // is the increase. The list then shows the buildings that the next main-house
                    // level unlocks.
                    BuildingsInfo.BuildingInfoStorage nextBldInfoStorageMainHouse = upgradeBuildingInfoCommon as BuildingsInfo.BuildingInfoStorage;
                    before = (float)bldCurrentInfoStorageMainHouse.m_HitPoints/(float)bldMaxInfoStorageMainHouse.m_HitPoints;
                    after = (float)nextBldInfoStorageMainHouse.m_HitPoints/(float)bldMaxInfoStorageMainHouse.m_HitPoints;

                    SetBarInfo(0, before, after, bldCurrentInfoStorageMainHouse.m_HitPoints, nextBldInfoStorageMainHouse.m_HitPoints - bldCurrentInfoStorageMainHouse.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);

                    beforeCap = (float)bldCurrentInfoStorageMainHouse.m_Capacity/(float)bldMaxInfoStorageMainHouse.m_Capacity;
                    afterCap = (float)nextBldInfoStorageMainHouse.m_Capacity/(float)bldMaxInfoStorageMainHouse.m_Capacity;

                    SetBarInfo(1, beforeCap, afterCap, bldCurrentInfoStorageMainHouse.m_Capacity, 
                        nextBldInfoStorageMainHouse.m_Capacity - bldCurrentInfoStorageMainHouse.m_Capacity, BuildingBarInfo.BarType.CapacityMagic);

                    m_ScrollListRect.ShowElement(ShowBuildings(upgradeBuildingInfoCommon.m_Level) > 0);
                }
                break;
            // Traps hide bar 0 and show damage on bar 1. The hit-point fractions worked out while
            // building are not passed to any bar.
            case BuildingType.Trap_Spikes:
            case BuildingType.Trap_Bomb:
            case BuildingType.Trap_Trampoline:
            case BuildingType.Trap_Trap:
                m_BuildingBarsInfo[0].Hide(true);

                BuildingsInfo.BuildingInfoTrapBase bldCurrentInfoTrapBase = currBuildingInfoCommon as BuildingsInfo.BuildingInfoTrapBase;
                BuildingsInfo.BuildingInfoTrapBase bldMaxInfoTrapBase = maxLevelBuildingInfoCommon as BuildingsInfo.BuildingInfoTrapBase;

                m_BuildingBarsInfo[1].Hide(false);
                
                if (isInfoMode())
                {
                    if (!isCurrBuildingUnderConstruction())
                    {
                        // Info-mode damage fraction, for example 30 damage now and 120 at max
                        // level gives 0.25, shown with the label "30".
                        before = (float)bldCurrentInfoTrapBase.m_Damage / (float)bldMaxInfoTrapBase.m_Damage;

                        SetBarInfo(1, before, 0f, bldCurrentInfoTrapBase.m_Damage.ToString(), BuildingBarInfo.BarType.Damage);
                    }
                    else
                    {
                        BuildingsInfo.BuildingInfoTrapBase downgradeInfoTrapBase =
                            BuildingsInfo.GetDowngradeInfo(m_CurrBuilding) as BuildingsInfo.BuildingInfoTrapBase;

                        afterHP = (float)bldCurrentInfoTrapBase.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;
                        afterPrd = (float)bldCurrentInfoTrapBase.m_Damage / (float)bldMaxInfoTrapBase.m_Damage;

                        if (downgradeInfoTrapBase == null)
                        {
                            beforeHP = 0f;
                            beforePrd = 0f;

                            SetBarInfo(1, beforePrd, afterPrd, 0, bldCurrentInfoTrapBase.m_Damage, BuildingBarInfo.BarType.Damage);
                        }
                        else
                        {
                            beforeHP = (float)downgradeInfoTrapBase.m_HitPoints / (float)bldMaxInfoTrapBase.m_HitPoints;
                            beforePrd = (float)downgradeInfoTrapBase.m_Damage / (float)bldMaxInfoTrapBase.m_Damage;

                            SetBarInfo(1, beforePrd, afterPrd, downgradeInfoTrapBase.m_Damage, bldCurrentInfoTrapBase.m_Damage - downgradeInfoTrapBase.m_Damage, BuildingBarInfo.BarType.Damage);
                        }
                    }
                }
                else if (currBuildingInfoCommon != null)
                {
                    // When the next-level data is missing or is not trap data, no comparison is
                    // drawn and bar 1 keeps its reset values.
                    BuildingsInfo.BuildingInfoTrapBase nextBldInfoTrapBase =
                        upgradeBuildingInfoCommon as BuildingsInfo.BuildingInfoTrapBase;

                    if (nextBldInfoTrapBase != null)
                    {
                        before = (float)bldCurrentInfoTrapBase.m_Damage / (float)bldMaxInfoTrapBase.m_Damage;
                        after = (float)nextBldInfoTrapBase.m_Damage / (float)bldMaxInfoTrapBase.m_Damage;

                        int deltaVal = nextBldInfoTrapBase.m_Damage - bldCurrentInfoTrapBase.m_Damage;
                        SetBarInfo(1, before, after, bldCurrentInfoTrapBase.m_Damage, deltaVal, BuildingBarInfo.BarType.Damage);
                    }
                }

                break;
            // Towers show hit points on bar 0 and damage on bar 1. While building they compare the
            // level below with the current level; in upgrade mode they compare the current level
            // with the next one.
            case BuildingType.Tower:
            case BuildingType.Mortair:
            case BuildingType.FrostTower:
                BuildingsInfo.BuildingInfoTowerBase bldCurrentInfoTowerBase = currBuildingInfoCommon as BuildingsInfo.BuildingInfoTowerBase;
                BuildingsInfo.BuildingInfoTowerBase bldMaxInfoTowerBase = maxLevelBuildingInfoCommon as BuildingsInfo.BuildingInfoTowerBase;
                m_BuildingBarsInfo[1].Hide(false);

                if (isInfoMode())
                {
                    if (!isCurrBuildingUnderConstruction())
                    {
                        before = (float)bldCurrentInfoTowerBase.m_Damage / (float)bldMaxInfoTowerBase.m_Damage;

                        SetBarInfo(1, before, 0f, bldCurrentInfoTowerBase.m_Damage.ToString(), BuildingBarInfo.BarType.Damage);
                    }
                    else
                    {
                        BuildingsInfo.BuildingInfoTowerBase downgradeInfoTowerBase =
                            BuildingsInfo.GetDowngradeInfo(m_CurrBuilding) as BuildingsInfo.BuildingInfoTowerBase;

                        afterHP = (float)bldCurrentInfoTowerBase.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;
                        afterPrd = (float)bldCurrentInfoTowerBase.m_Damage / (float)bldMaxInfoTowerBase.m_Damage;

                        if (downgradeInfoTowerBase == null)
                        {
                            beforeHP = 0f;
                            beforePrd = 0f;

                            // First level under construction: both bars start from 0, and the
                            // second values are the full current hit points and damage.
                            SetBarInfo(0, beforeHP, afterHP, 0, bldCurrentInfoTowerBase.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);
                            SetBarInfo(1, beforePrd, afterPrd, 0, bldCurrentInfoTowerBase.m_Damage, BuildingBarInfo.BarType.Damage);
                        }
                        else
                        {
                            beforeHP = (float)downgradeInfoTowerBase.m_HitPoints / (float)bldMaxInfoTowerBase.m_HitPoints;
                            beforePrd = (float)downgradeInfoTowerBase.m_Damage / (float)bldMaxInfoTowerBase.m_Damage;

                            int hpVal = bldCurrentInfoTowerBase.m_HitPoints - downgradeInfoTowerBase.m_HitPoints;
                            int prVal = bldCurrentInfoTowerBase.m_Damage - downgradeInfoTowerBase.m_Damage;
                            SetBarInfo(0, beforeHP, afterHP, downgradeInfoTowerBase.m_HitPoints, hpVal, BuildingBarInfo.BarType.Hitpoints);
                            SetBarInfo(1, beforePrd, afterPrd, downgradeInfoTowerBase.m_Damage, prVal, BuildingBarInfo.BarType.Damage);
                        }
                    }
                }
                else
                {
                    // Upgrade-mode bars are drawn only when both the current and the next level
                    // data exist.
                    if (currBuildingInfoCommon != null && upgradeBuildingInfoCommon != null)
                    {
                        beforeHP = (float)currBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;
                        afterHP = (float)upgradeBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                        SetBarInfo(0, beforeHP, afterHP, currBuildingInfoCommon.m_HitPoints, 
                            upgradeBuildingInfoCommon.m_HitPoints - currBuildingInfoCommon.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);

                        BuildingsInfo.BuildingInfoTowerBase nextBldInfoTowerBase = upgradeBuildingInfoCommon as BuildingsInfo.BuildingInfoTowerBase;
                        if (upgradeBuildingInfoCommon != null)
                        {
                            before = (float)bldCurrentInfoTowerBase.m_Damage / (float)bldMaxInfoTowerBase.m_Damage;
                            after = (float)nextBldInfoTowerBase.m_Damage / (float)bldMaxInfoTowerBase.m_Damage;

                            SetBarInfo(1, before, after, bldCurrentInfoTowerBase.m_Damage,
                                nextBldInfoTowerBase.m_Damage - bldCurrentInfoTowerBase.m_Damage, BuildingBarInfo.BarType.Damage);
                        }
                    }
                }

                break;

            // Hero houses show only a hit-point bar. In info mode that bar is filled only while a
            // build is in progress; a finished house shows only the bar reset at the start.
            case BuildingType.AntimageHouse:
            case BuildingType.FireHouse:
            case BuildingType.WaterHouse:
            case BuildingType.EarthHouse:
            case BuildingType.AirHouse:
                if (isInfoMode())
                {
                    if (isCurrBuildingUnderConstruction())
                    {
                        BuildingsInfo.BuildingInfoCommon downgradeInfoHeroHouse =
                            BuildingsInfo.GetDowngradeInfo(m_CurrBuilding);

                        beforeHP = (float)currBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                        if (downgradeInfoHeroHouse == null)
                        {
                            afterHP = 0f;

                            // Here the lower level's fraction, held in afterHP, is passed as the
                            // bar start and the current level's fraction as the bar end.
                            SetBarInfo(0, afterHP, beforeHP, 0, currBuildingInfoCommon.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);
                        }
                        else
                        {
                            afterHP = (float)downgradeInfoHeroHouse.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                            SetBarInfo(0, afterHP, beforeHP, downgradeInfoHeroHouse.m_HitPoints, currBuildingInfoCommon.m_HitPoints - downgradeInfoHeroHouse.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);
                        }
                    }
                }
                else
                {
                    if (currBuildingInfoCommon != null && upgradeBuildingInfoCommon != null)
                    {
                        beforeHP = (float)currBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;
                        afterHP = (float)upgradeBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                        m_BuildingBarsInfo[0].SetParams(beforeHP, afterHP, currBuildingInfoCommon.m_HitPoints.ToString(),
                            (upgradeBuildingInfoCommon.m_HitPoints - currBuildingInfoCommon.m_HitPoints).ToString(), BuildingBarInfo.BarType.Hitpoints);

                        // The list shows the heroes that the next house level makes available; it
                        // stays hidden when none match.
                        m_ScrollListRect.ShowElement(ShowHeroes(upgradeBuildingInfoCommon.m_Level, m_CurrBuilding.m_BuildingType) > 0);
                    }
                }
                break;
            // Filled the same way as the hero houses. In upgrade mode, though, the list is shown
            // without checking how many arenas ShowArenas adds.
            case BuildingType.ArenaPortal:
                if (isInfoMode())
                {
                    if (isCurrBuildingUnderConstruction())
                    {
                        BuildingsInfo.BuildingInfoCommon downgradeInfoHeroHouse =
                            BuildingsInfo.GetDowngradeInfo(m_CurrBuilding);

                        beforeHP = (float)currBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                        if (downgradeInfoHeroHouse == null)
                        {
                            afterHP = 0f;

                            SetBarInfo(0, afterHP, beforeHP, 0, currBuildingInfoCommon.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);
                        }
                        else
                        {
                            afterHP = (float)downgradeInfoHeroHouse.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                            SetBarInfo(0, afterHP, beforeHP, downgradeInfoHeroHouse.m_HitPoints, currBuildingInfoCommon.m_HitPoints - downgradeInfoHeroHouse.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);
                        }
                    }
                }
                else
                {
                    if (currBuildingInfoCommon != null && upgradeBuildingInfoCommon != null)
                    {
                        beforeHP = (float)currBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;
                        afterHP = (float)upgradeBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                        m_BuildingBarsInfo[0].SetParams(beforeHP, afterHP, currBuildingInfoCommon.m_HitPoints.ToString(),
                            (upgradeBuildingInfoCommon.m_HitPoints - currBuildingInfoCommon.m_HitPoints).ToString(), BuildingBarInfo.BarType.Hitpoints);

                        m_ScrollListRect.ShowElement(true);

                        ShowArenas(upgradeBuildingInfoCommon.m_Level);
                    }
                }
                break;
            // Production buildings read live values (rate, bonus rate, stored amount, capacity)
            // from the building itself, and level data from the info tables.
            case BuildingType.MagicCore:
            case BuildingType.MagicMine:
                BuildingsInfo.BuildingInfoMine bldCurrInfoMine = currBuildingInfoCommon as BuildingsInfo.BuildingInfoMine;
                BuildingsInfo.BuildingInfoMine bldMaxInfoMine = maxLevelBuildingInfoCommon as BuildingsInfo.BuildingInfoMine;
                BuildingProduction bldCurrProduction = m_CurrBuilding as BuildingProduction;

                m_BuildingBarsInfo[1].Hide(false);

                if (isInfoMode())
                {
                    if (!isCurrBuildingUnderConstruction())
                    {
                        // The info-mode rate includes the bonus rate both in the bar fraction and
                        // in the label. The label is followed by "/" and a localized unit suffix.
                        before = (bldCurrProduction.m_ProductionRate + bldCurrProduction.GetBonusProductionRate()) / bldMaxInfoMine.m_ProductionRate;

                        SetBarInfo(0, before, 0f, (bldCurrProduction.m_ProductionRate + bldCurrProduction.GetBonusProductionRate()).ToString()
                            + "/" + LocalizationManager.GetLocalization("win_hrs"), BuildingBarInfo.BarType.ProductionRate);

                        int maxStorage = 0;
                        float maxStorageFloat = 0f;
                        // The stored amount is truncated to a whole number before it is shown. A
                        // storage capacity of 0 gives a fraction of 0 instead of a division by
                        // zero; 50 stored of 200 gives 0.25 and the label "50/200".
                        maxStorage = (int)bldCurrProduction.m_StorageResources;
                        if (bldCurrProduction.m_StorageCapacity == 0)
                        {
                            maxStorageFloat = 0f;
                        }
                        else
                        {
                            maxStorageFloat = (float)maxStorage / (float)bldCurrProduction.m_StorageCapacity;
                        }

                        SetBarInfo(1, maxStorageFloat, 0f, maxStorage.ToString() + "/" + bldCurrProduction.m_StorageCapacity.ToString(), BuildingBarInfo.BarType.CapacityMagic);
                    }
                    else
                    {
                        BuildingsInfo.BuildingInfoMine downgradeInfoMine =
                            BuildingsInfo.GetDowngradeInfo(m_CurrBuilding) as BuildingsInfo.BuildingInfoMine;
                        
                        // While building, rates and capacities come from the level tables and not
                        // from the live building. Both bars start at 0 when the first level is
                        // being built.
                        after = bldCurrInfoMine.m_ProductionRate / bldMaxInfoMine.m_ProductionRate;
                        afterCap = (float)bldCurrInfoMine.m_Capacity / (float)bldMaxInfoMine.m_Capacity;

                        if (downgradeInfoMine == null)
                        {
                            before = 0f;
                            beforeCap = 0f;

                            SetBarInfo(0, before, after, 0, bldCurrInfoMine.GetProductionForGUI(), BuildingBarInfo.BarType.ProductionRate);
                            SetBarInfo(1, beforeCap, afterCap, 0, bldCurrInfoMine.GetProductionForGUI(), BuildingBarInfo.BarType.CapacityMagic);
                        }
                        else
                        {
                            before = downgradeInfoMine.m_ProductionRate / bldMaxInfoMine.m_ProductionRate;
                            beforeCap = (float)downgradeInfoMine.m_Capacity / (float)bldMaxInfoMine.m_Capacity;

                            SetBarInfo(0, before, after, downgradeInfoMine.GetProductionForGUI(), bldCurrInfoMine.GetProductionForGUI() - downgradeInfoMine.GetProductionForGUI(), BuildingBarInfo.BarType.ProductionRate);
                            SetBarInfo(1, beforeCap, afterCap, downgradeInfoMine.m_Capacity, bldCurrInfoMine.m_Capacity - downgradeInfoMine.m_Capacity, BuildingBarInfo.BarType.CapacityMagic);
                        }
                    }
                }
                else
                {
                    // The upgrade comparison uses the live base production rate without the bonus,
                    // unlike info mode. The second label is the rate increase followed by the same
                    // unit suffix.
                    BuildingsInfo.BuildingInfoMine nextBldInfoMine =
                        upgradeBuildingInfoCommon as BuildingsInfo.BuildingInfoMine;

                    before = bldCurrProduction.m_ProductionRate / bldMaxInfoMine.m_ProductionRate;
                    after = nextBldInfoMine.m_ProductionRate / bldMaxInfoMine.m_ProductionRate;

                    SetBarInfo(0, before, after, bldCurrProduction.m_ProductionRate.ToString()
                        + "/" + LocalizationManager.GetLocalization("win_hrs"), nextBldInfoMine.m_ProductionRate - bldCurrProduction.m_ProductionRate + "/" + LocalizationManager.GetLocalization("win_hrs"), 
                        BuildingBarInfo.BarType.ProductionRate);

                    // The capacity bar starts from the building's live storage capacity and ends
                    // at the next level's table capacity. The second value is the difference
                    // between the two.
                    beforeCap = (float)bldCurrProduction.m_StorageCapacity / (float)bldMaxInfoMine.m_Capacity;
                    afterCap = (float)nextBldInfoMine.m_Capacity / (float)bldMaxInfoMine.m_Capacity;

                    SetBarInfo(1, beforeCap, afterCap, bldCurrProduction.m_StorageCapacity, 
                        nextBldInfoMine.m_Capacity - bldCurrProduction.m_StorageCapacity, BuildingBarInfo.BarType.CapacityMagic);
                }
                break;
            // PvP buildings follow the production-building layout. They use a different unit
            // suffix, and their info-mode storage bar is of the crystal capacity type.
            case BuildingType.PVP_Gold:
            case BuildingType.PVP_Platinum:
            case BuildingType.PVP_Champion:
                BuildingsInfo.BuildingInfoMine bldCurrInfoSpecial = currBuildingInfoCommon as BuildingsInfo.BuildingInfoMine;
                BuildingsInfo.BuildingInfoMine bldMaxInfoSpecial = maxLevelBuildingInfoCommon as BuildingsInfo.BuildingInfoMine;
                BuildingProduction bldCurrProductionSpecial = m_CurrBuilding as BuildingProduction;

                m_BuildingBarsInfo[1].Hide(false);

                if (isInfoMode())
                {
                    if (!isCurrBuildingUnderConstruction())
                    {
                        // The info-mode bar fraction is additionally divided by 3600, while the
                        // label adds the bonus to GetProductionForGUI of the current level data.
                        before = (bldCurrProductionSpecial.m_ProductionRate + bldCurrProductionSpecial.GetBonusProductionRate()) / bldMaxInfoSpecial.m_ProductionRate / 3600f;

                        SetBarInfo(0, before, 0f, (bldCurrInfoSpecial.GetProductionForGUI() + bldCurrProductionSpecial.GetBonusProductionRate()).ToString()
                            + "/" + LocalizationManager.GetLocalization("win_days"), BuildingBarInfo.BarType.ProductionRate);

                        int maxStorage = 0;
                        float maxStorageFloat = 0f;
                        maxStorage = (int)bldCurrProductionSpecial.m_StorageResources;
                        if (bldCurrProductionSpecial.m_StorageCapacity == 0)
                        {
                            maxStorageFloat = 0f;
                        }
                        else
                        {
                            maxStorageFloat = (float)maxStorage / (float)bldCurrProductionSpecial.m_StorageCapacity;
                        }

                        SetBarInfo(1, maxStorageFloat, 0f, maxStorage.ToString() + "/" + bldCurrProductionSpecial.m_StorageCapacity.ToString(), BuildingBarInfo.BarType.CapacityCrystals);
                    }
                    else
                    {
                        BuildingsInfo.BuildingInfoMine downgradeInfoMine =
                            BuildingsInfo.GetDowngradeInfo(m_CurrBuilding) as BuildingsInfo.BuildingInfoMine;
                        
                        after = bldCurrInfoSpecial.m_ProductionRate / bldMaxInfoSpecial.m_ProductionRate;
                        afterCap = (float)bldCurrInfoSpecial.m_Capacity / (float)bldMaxInfoSpecial.m_Capacity;

                        if (downgradeInfoMine == null)
                        {
                            before = 0f;
                            beforeCap = 0f;

                            SetBarInfo(0, before, after, 0, bldCurrInfoSpecial.GetProductionForGUI(), BuildingBarInfo.BarType.ProductionRate);
                            SetBarInfo(1, beforeCap, afterCap, 0, bldCurrInfoSpecial.GetProductionForGUI(), BuildingBarInfo.BarType.CapacityCrystals);
                        }
                        else
                        {
                            before = downgradeInfoMine.m_ProductionRate / bldMaxInfoSpecial.m_ProductionRate;
                            beforeCap = (float)downgradeInfoMine.m_Capacity / (float)bldMaxInfoSpecial.m_Capacity;

                            SetBarInfo(0, before, after, downgradeInfoMine.GetProductionForGUI(), bldCurrInfoSpecial.GetProductionForGUI() - downgradeInfoMine.GetProductionForGUI(), BuildingBarInfo.BarType.ProductionRate);
                            SetBarInfo(1, beforeCap, afterCap, downgradeInfoMine.m_Capacity, bldCurrInfoSpecial.m_Capacity - downgradeInfoMine.m_Capacity, BuildingBarInfo.BarType.CapacityCrystals);
                        }
                    }
                }
                else
                {
                    BuildingsInfo.BuildingInfoMine nextBldInfoMine =
                        upgradeBuildingInfoCommon as BuildingsInfo.BuildingInfoMine;

                    before = bldCurrProductionSpecial.m_ProductionRate / bldMaxInfoSpecial.m_ProductionRate;
                    after = nextBldInfoMine.m_ProductionRate / bldMaxInfoSpecial.m_ProductionRate;

                    SetBarInfo(0, before, after, bldCurrProductionSpecial.m_ProductionRate.ToString()
                        + "/" + LocalizationManager.GetLocalization("win_days"), nextBldInfoMine.m_ProductionRate - bldCurrProductionSpecial.m_ProductionRate + "/" + LocalizationManager.GetLocalization("win_days"), 
                        BuildingBarInfo.BarType.ProductionRate);

                    beforeCap = (float)bldCurrProductionSpecial.m_StorageCapacity / (float)bldMaxInfoSpecial.m_Capacity;
                    afterCap = (float)nextBldInfoMine.m_Capacity / (float)bldMaxInfoSpecial.m_Capacity;

                    SetBarInfo(1, beforeCap, afterCap, bldCurrProductionSpecial.m_StorageCapacity, 
                        nextBldInfoMine.m_Capacity - bldCurrProductionSpecial.m_StorageCapacity, BuildingBarInfo.BarType.CapacityMagic);
                }
                break;
            // All other building types get only the hit-point bar. It is filled while building and
            // in upgrade mode, and follows the same rules as the hero houses.
            default:
                if (isInfoMode())
                {
                    if (isCurrBuildingUnderConstruction())
                    {
                        BuildingsInfo.BuildingInfoCommon downgradeInfoXBuilding =
                            BuildingsInfo.GetDowngradeInfo(m_CurrBuilding);

                        beforeHP = (float)currBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                        if (downgradeInfoXBuilding == null)
                        {
                            afterHP = 0f;

                            SetBarInfo(0, afterHP, beforeHP, 0, currBuildingInfoCommon.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);
                        }
                        else
                        {
                            afterHP = (float)downgradeInfoXBuilding.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                            SetBarInfo(0, afterHP, beforeHP, downgradeInfoXBuilding.m_HitPoints, currBuildingInfoCommon.m_HitPoints - downgradeInfoXBuilding.m_HitPoints, BuildingBarInfo.BarType.Hitpoints);
                        }
                    }
                }
                else
                {
                    if (currBuildingInfoCommon != null && upgradeBuildingInfoCommon != null)
                    {
                        beforeHP = (float)currBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;
                        afterHP = (float)upgradeBuildingInfoCommon.m_HitPoints / (float)maxLevelBuildingInfoCommon.m_HitPoints;

                        m_BuildingBarsInfo[0].SetParams(beforeHP, afterHP, currBuildingInfoCommon.m_HitPoints.ToString(),
                            (upgradeBuildingInfoCommon.m_HitPoints - currBuildingInfoCommon.m_HitPoints).ToString(), BuildingBarInfo.BarType.Hitpoints);
                    }
                }
                break;
        }

        // The upgrade controls are refreshed only in upgrade mode; in info mode they were already
        // hidden by SetBuildingText.
        if (!isInfoMode())
        {
            // CanUpgrade is asked again on every fill, so the panel reflects the building's
            // current state at the moment the window opens or the build finishes.
            InstanceErrors currError = m_CurrBuilding.CanUpgrade();

            if (currError != InstanceErrors.NO_ERROR)
            {
                // When an upgrade is not possible, the button is switched off and the no-upgrade
                // panel replaces the build time. The price is still placed on the button below.
                SwitchUpgrade(false);

                switch (currError)
                {
                    case InstanceErrors.MineIsNotCaptured:
                        m_BgNoUpgradeTxt.text = LocalizationManager.GetErrorLocalization(currError);
                        break;
                    case InstanceErrors.MaxLevelOfBuildingReached:
                    case InstanceErrors.MaxAmmountOfBuildingsReached:
                        // For limit errors the message names the level that is needed. A building
                        // at level 0 asks for its build requirement and any other level asks for
                        // its upgrade requirement. A needed level of 0 falls back to the plain
                        // error text. Hero houses name the hero altar level and every other type
                        // names the main-house level. Error values not listed here leave the
                        // previous text unchanged.
                        int reqMainHouseLvl;
                        if (m_CurrBuilding.m_Level != 0)
                        {
                            reqMainHouseLvl = m_CurrBuilding.GetRequiredMainHouseLvlToUpgrade();
                        }
                        else
                        {
                            reqMainHouseLvl = m_CurrBuilding.GetRequiredMainHouseLvlToBuild();
                        }

                        if (reqMainHouseLvl == 0)
                        {
                            m_BgNoUpgradeTxt.text = LocalizationManager.GetErrorLocalization(currError);
                        }
                        else if (BuildingManager.IsHeroHouse(m_CurrBuilding.m_BuildingType))
                        {
                            m_BgNoUpgradeTxt.text = LocalizationManager.GetBuildingUpgLocalization(BuildingType.HeroAltar, reqMainHouseLvl, false);
                        }
                        else
                        {
                            m_BgNoUpgradeTxt.text = LocalizationManager.GetBuildingUpgLocalization(BuildingType.MainHouse, reqMainHouseLvl, false);
                        }
                        break;
                }

                // Line breaks in the localized message are replaced by spaces, so it stays on one
                // line in the panel.
                m_BgNoUpgradeTxt.text = m_BgNoUpgradeTxt.text.Replace(System.Environment.NewLine," ");
                m_BtnUpgradeBtnScr.SetInfo(upgradeBuildingInfoCommon.m_Price);
            }
            else
            {
                // Upgrade possible: the button and the build-time row are shown, and the time and
                // price come from the next-level data.
                SwitchUpgrade();

                m_Time.text = " " + LocalizationManager.GetTimeLocalization(upgradeBuildingInfoCommon.m_BuildTime);
                m_BtnUpgradeBtnScr.SetInfo(upgradeBuildingInfoCommon.m_Price);
            }
        }
    }

    /// <summary>
    /// Shows or hides the upgrade button, the no-upgrade panel, the build-time row (through the
    /// time label's parent) and the building name field together. SwitchUpgrade then picks between
    /// the panel and the time row.
    /// </summary>
    private void ShowUpgradeObject(bool show = true)
    {
        m_BgNoUpgrade.SetActive(show);
        m_BtnUpgradeBtnScr.gameObject.SetActive(show);
        m_Time.transform.parent.gameObject.SetActive(show);
        m_BuildingName.gameObject.SetActive(show);
    }

    private void SwitchUpgrade(bool canUpgrade = true)
    {
        // The button is passed the reverse of canUpgrade. The no-upgrade panel and the time row
        // are mutually exclusive, so only one of them is visible at a time.
        m_BtnUpgradeBtnScr.SwitchButton(!canUpgrade, false);
        m_BgNoUpgrade.SetActive(!canUpgrade);
        m_Time.transform.parent.gameObject.SetActive(canUpgrade);
    }

    /// <summary>
    /// The click goes through GUIManager.ButtonClick, and the callback acts only when allow is
    /// true. The window's state may have changed since it was filled, so CanUpgrade and the upgrade
    /// data are checked again. If resources are short, the crystal window is opened for this
    /// upgrade instead. If the upgrade data is null, nothing happens.
    /// </summary>
    private void Upgrade(ComplexButton cbtn)
    {
        GUIManager.m_Instance.ButtonClick((bool allow) => 
        {
            if (allow)
            {
                InstanceErrors possError = m_CurrBuilding.CanUpgrade();
                if (possError == InstanceErrors.NO_ERROR)
                {
                    BuildingsInfo.BuildingInfoCommon bldUpgradeInfo = BuildingsInfo.GetUpgradeInfo(m_CurrBuilding);
                    if (bldUpgradeInfo != null)
                    {
                        if (GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(bldUpgradeInfo.m_Price))
                        {
                            // Any error returned by the upgrade itself is shown as a normal
                            // message. A successful upgrade is left to the building's own events,
                            // such as the under-construction change that closes this window.
                            possError = m_CurrBuilding.UpgradeBuilding();

                            if (possError != InstanceErrors.NO_ERROR)
                            {
                                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(possError), GUICanvasMessage.Kind.Normal);
                            }
                        }
                        else
                        {
                            GUIManager.m_Instance.OpenUseCrystalsForBuilding(m_CurrBuilding, GUICanvasUseCrystals.UseType.Upgrade);
                        }
                    }
                }
                else
                {
                    GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(possError), GUICanvasMessage.Kind.Normal);
                }
            }
        }, false);
    }

    /// <summary>
    /// Closing the window by either route also calls StopOutBack on the buildings input controller,
    /// after the base close.
    /// </summary>
    public override void CloseAndOpenPrev(bool animate)
    {
        base.CloseAndOpenPrev(animate);

        InputControllerBuildings.m_Instance.StopOutBack();
    }

    protected override void OnBtnExit()
    {
        CloseAndOpenPrev(true);
    }

    /// <summary>
    /// The listener must be removed before m_CurrBuilding is cleared, so that a later construction
    /// change cannot reach a closed window. Each pooled list item is then handed back to
    /// PrefabsBuffer, and the tracking list is emptied for the next opening.
    /// </summary>
    protected override void OnDisable()
    {
        m_CurrBuilding.RemoveUnderConstructChangeListener(UnderConstructionChange);
        m_CurrBuilding = null;

        foreach (GameObject go in m_ToBufferList)
        {
            PrefabsBuffer.LetPrefabGo(go, null, false);
        }
        m_ToBufferList.Clear();
    }
}
}
