/*
 * Builds, per shown hero, a grid of active talents split into rows, and answers lookups, upgrade
 * counts and sorting against it. The constructor fills m_Grids for each hero type that PlayerInfo
 * shows in the GUI, keyed by the hero's enum string. GetUpgradeTalentsCount walks a hero's grid
 * against that hero's scrolls, building levels and resources. SortRows stores a ScrollsInfo in the
 * shared m_ScrollsInfo field before sorting, because CompareTalents reads it and cannot take it as
 * an argument.
 */
using System;
using System.Collections.Generic;
using UpgradeScrollInfo = CommonParameters.UpgradeScrollInfo;
using UnityEngine;
using DorsaLor.Info;

namespace FENNOVO
{
  public class TalentGridNew
  {
    Dictionary<string, List<List<TalentBase>>> m_Grids;
    /// <summary>
    /// Talent rows are 1-based in data, so row 1 goes to grid index 0; c_IgnoredSlot is never
    /// assigned and so stays 0, which skips active talents in row 0.
    /// </summary>
    static int c_DisplaceSlot = 1;
    static int c_IgnoredSlot;

    ScrollsInfo m_ScrollsInfo;

    public TalentGridNew()
    {
      m_Grids = new Dictionary<string, List<List<TalentBase>>>();
      HeroType ht;

      for (int i = 0; i < (int)HeroType.All; i++) {
        ht = (HeroType)i;
        if (!PlayerInfo.isCharacterShowInGUI(ht))
          continue;
        InitHeroTalents(ht);
      }
    }

    void InitHeroTalents(HeroType ht)
    {
      string key = StringBuffer.GetStringFromEnum(ht);
      List<List<TalentBase>> tStructure = new List<List<TalentBase>>();
      // Every row list exists up front, so indexing by tRow cannot fail for rows within the
      // configured count.
      for (int i = 0; i < TalentsManager.GetTalentRowsCount(); i++)
        tStructure.Add(new List<TalentBase>());

      List<TalentBase> talents = TalentsManager.GetAllHeroTalents(ht);
      int tRow = 0;
      for (int t = 0; t < talents.Count; t++) {
        if (talents[t].m_TalentType == TalentType.Active) {
          if (talents[t].m_Row == c_IgnoredSlot)
            continue;
          // The clamp keeps a negative displaced row at index 0.
          tRow = Mathf.Max(talents[t].m_Row - c_DisplaceSlot, 0);
          tStructure[tRow].Add(talents[t]);
        }
      }
      // Dictionary.Add throws if the same key is added twice, so each hero type must map to a
      // distinct string.
      m_Grids.Add(key, tStructure);
    }

    public List<List<TalentBase>> GetHeroRows(HeroType ht)
    {
      string rowKey = StringBuffer.GetStringFromEnum(ht);
      if (!string.IsNullOrEmpty(rowKey) && m_Grids.ContainsKey(rowKey))
        return m_Grids[rowKey];
      return null;
    }

    /// <summary>
    /// Returns the grid row index holding a talent with the same m_TalentIntId, or -1 when the
    /// talent is null, the hero has no grid or no row matches.
    /// </summary>
    public int GetRowForTalent(HeroType ht, TalentBase talent)
    {
      if (talent == null)
        return -1;
      
      string key = StringBuffer.GetStringFromEnum(ht);
      if (string.IsNullOrEmpty(key) || !m_Grids.ContainsKey(key))
        return -1;
      
      List<List<TalentBase>> tList = m_Grids[key];
      int talInd = -1;
      for (int i = 0; i < tList.Count; i++) {
        talInd = tList[i].FindIndex(tal => tal.m_TalentIntId.Equals(talent.m_TalentIntId));
        if (talInd >= 0)
          return i;
      }
      return -1;
    }

    /// <param name="findAny">stop searching, if at least 1 available upgrade for a talent is found</param>
    /// <param name="checkPriceAndBuilding">if true then also checks enought resources</param>
    public void GetUpgradeTalentsCount(HeroType ht, out int count, bool findAny, bool checkPriceAndBuilding)
    {
      // Counts active talents that can be upgraded now. A talent needs a scroll below the max
      // level allowed for its rarity at the building's top level, must not be under study, and
      // must hold at least the scrolls needed for the next level.
      count = 0;

      DorsaLor.Info.CharacterInfo character = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(ht);
      if (character == null) {
        return;
      }

      string key = StringBuffer.GetStringFromEnum(ht);
      if (string.IsNullOrEmpty(key) || !m_Grids.ContainsKey(key)) {
        return;
      }
      
      List<List<TalentBase>> lgrid = m_Grids[key];

      BuildingType bt = BuildingManager.GetBuildingType(ht);
      BuildingsInfo.BuildingInfoCommon infoMax = BuildingsInfo.GetInfoMaxLevel(bt);
      BuildingBase bld = GUIManager.m_MyGameManager.m_BuildingManager.GetBuilding(bt);
      // A missing building counts as working level 0, so with checkPriceAndBuilding no talent
      // needing a built level passes.
      int bldWrkLvl = bld != null ? bld.GetWorkingLevel() : 0;

      UpgradeScrollInfo scrollInfo = null;
      Scroll scroll = null;
      ScrollsInfo heroScrolls = character.GetPublicInfo().GetScrollsInfo();
      scroll = null;

      int maxLvl = 0;
      int reqBldLvl = 0;
      LearningTalent learningTalent = null;
      count = 0;

      for (int r = 0; r < lgrid.Count; r++) {
        for (int t = 0; t < lgrid[r].Count; t++) {
          scroll = heroScrolls.GetScroll(lgrid[r][t].m_TalentIntIdStr);
          if (scroll != null) {
            maxLvl = CommonParameters.GetScrollsInfo().GetBuildingTalentLevelsInfo().GetMaxTalentLevel(lgrid[r][t].m_Rarity, infoMax.m_Level);

            learningTalent = GUIManager.m_MyGameManager.m_LandLord.GetLearningTalent(lgrid[r][t].m_TalentIntId);
            if (scroll.GetLevel() < maxLvl && learningTalent == null) {
              scrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(lgrid[r][t].m_Rarity, scroll.GetLevel());
              if (scroll.GetCount() >= scrollInfo.GetScrolls()) {
                if (checkPriceAndBuilding) {
                  reqBldLvl = CommonParameters.GetScrollsInfo().GetBuildingTalentLevelsInfo().GetNeededBuildingLevel(lgrid[r][t].m_Rarity, scrollInfo.GetLevel());
                  // When checkPriceAndBuilding is set, the working building level must also reach
                  // the level the next scroll level needs, and the player must afford its price.
                  if ((bldWrkLvl >= reqBldLvl) && GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(scrollInfo.GetPrice())){
                    count++;
                  }
                }
                else {
                  count++;
                }
              }
            }
          }
          // The check runs after each talent, so findAny stops at the first upgradable talent and
          // returns count 1.
          if (findAny && count > 0)
            return;
        }
      }
    }

    public void SortAllHeroRows()
    {
      HeroType ht;
      for (int i = 0; i < (int)HeroType.All; i++) {
        ht = (HeroType)i;
        if (!PlayerInfo.isCharacterShowInGUI(ht))
          continue;
        SortRows(ht);
      }
    }

    /// <summary>
    /// Prefers the owned character's scrolls and falls back to the LandLord's scroll info for
    /// unowned heroes; this must happen before Sort, since CompareTalents reads m_ScrollsInfo.
    /// </summary>
    public void SortRows(HeroType ht)
    {
      DorsaLor.Info.CharacterInfo character = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(ht);
      if (character != null)
        m_ScrollsInfo = character.GetPublicInfo().GetScrollsInfo();
      else
        m_ScrollsInfo = GUIManager.m_MyGameManager.m_LandLord.GetScrollInfo(ht);
      
      List<List<TalentBase>> rows = GetHeroRows(ht);
      List<TalentBase> row = null;
      for (int i = 0; i < rows.Count; i++) {
        row = rows[i];
        row.Sort(CompareTalents);
      }
    }


    /// <summary>
    /// Null talents sort last. When scroll info exists, talents with a scroll come before those
    /// without. Ties break by m_Priority ascending, then m_TalentIntId. For example, a talent with
    /// a scroll returns -1 against one without, so it sorts first whatever their priorities.
    /// </summary>
    int CompareTalents(TalentBase t1, TalentBase t2)
    {
      if (t1 == null) {
        if (t2 == null)
          return 0;
        return 1;
      }
      if (t2 == null)
        return -1;

      if (m_ScrollsInfo == null) {
        int p1 = t1.m_Priority;
        int p2 = t2.m_Priority;
        int compr = p1.CompareTo(p2);
        if (compr == 0)
          return t1.m_TalentIntId.CompareTo(t2.m_TalentIntId);
        return compr;
      }

      Scroll scroll1 = m_ScrollsInfo.GetScroll(t1.m_TalentIntIdStr);
      Scroll scroll2 = m_ScrollsInfo.GetScroll(t2.m_TalentIntIdStr);
      if (scroll1 == null) {
        if (scroll2 == null) {
          int p1 = t1.m_Priority;
          int p2 = t2.m_Priority;
          int compr = p1.CompareTo(p2);
          if (compr == 0)
            return t1.m_TalentIntId.CompareTo(t2.m_TalentIntId);
          return compr;
        }
        return 1;
      }
      if (scroll2 == null)
        return -1;

      int pri1 = t1.m_Priority;
      int pri2 = t2.m_Priority;
      int comp = pri1.CompareTo(pri2);
      if (comp == 0)
        return t1.m_TalentIntId.CompareTo(t2.m_TalentIntId);
      return comp;
    }
  }

}
