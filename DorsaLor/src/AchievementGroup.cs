/*
 * Base node of the achievement tree, built from one JSON entry. The constructor reads rewards,
 * display flags and hero grouping, and registers any child ids with AchievementManager so they
 * drop out of the root list. Star counts and expandability look children up through
 * AchievementManager, so they rely on the manager holding those entries. A plain group is never
 * complete; leaf subclasses override IsItGroup and IsAchievementComplete.
 */
using UnityEngine;
using System.Collections.Generic;
using DorsaLor.Info;

public class AchievementGroup
{
    /// <summary>
    /// Set by AchievementManager from the entry's JSON key after construction, so constructors
    /// still see 0.
    /// </summary>
    public int m_AchId = 0;
    public short m_Scores;
    private bool m_ShowOnlyIfComplete;
    public short m_Crystals;
    bool m_SteamAchievement;

    public Group m_Group = Group.Common;
    public HeroType m_HeroType = HeroType.Count;

    public short m_IconId = 0;
    public bool m_Hidden = false;

    public List<int> m_Children;

    /// <summary>
    /// Assigned by AchievementManager after construction; while a constructor runs it is still
    /// None.
    /// </summary>
    public AchType m_AType = AchType.None;

    public enum AchType
    {
        None = 0,
        HeroLevel = 1,
        BuildingLevel = 2,
        PVPKills = 3,
        PVPDmgHeal = 4,
        CollectGold = 5,
        CollectMagic = 6,
        Attack = 7,
        Attack100 = 8,
        AttackKillMobs = 9,
        KillMobs = 10,
        Defend = 11,
        StealGold = 12,
        StealMagic = 13,

        ArenaWin = 14,
        ArenaBuffHeal = 15,
        ArenaBuffArmor = 16,
        ArenaBuffDamage = 17,
        ArenaBuffSpeed =18,
        ArenaFlagCapture = 19,
        ArenaFlagKilled = 20,
        ArenaFlagReturned = 21,
        ArenaTerritoryCapture = 22,
        PVPKillCaptureTerritory = 23,

        DestroyBuilding = 24,
        DestroyDefence = 25,
        HireMobs = 26,

        LeagueReached = 27,
        HeroesUnlocked = 28,
        ChestsBought = 29,
        NameChanged = 30,
        PromocodeRedeemed = 31,
        QuestCompleted = 32,
        StreakKill = 33,
        SeasonLeague = 34,
    }

    public enum Group
    {
        Common = 0,
        Hero = 1,
    }

    public AchievementGroup(SimpleJSONExt.JSONClass json)
    {
        m_SteamAchievement = json.ContainsKey("steam_ach") && json["steam_ach"].AsInt == 1;
        // Scores and crystals are cast to short, so JSON values outside the short range wrap.
        m_Scores = (short)json["s"].AsInt;
        m_Crystals = (short)json["Crystals"].AsInt;
        m_ShowOnlyIfComplete = json.ContainsKey("showOnlyIfComplete") && (json["showOnlyIfComplete"].AsInt == 1);

        if (json.ContainsKey("herotype"))
        {
            HeroType ht = EnumHelper.ParseEnum<HeroType>((string)json["herotype"]);
            // A herotype that parses to HeroType.Count makes the entry common; any other value
            // makes it a hero achievement.
            m_Group = ht == HeroType.Count ? Group.Common : Group.Hero;
        }
        else
        {
            m_Group = Group.Common;
        }

        if (json.ContainsKey("ai"))
        {
            m_IconId = (short)json["ai"].AsInt;
        }

        if (json.ContainsKey("hidden"))
        {
            m_Hidden = json["hidden"].AsBool;
        }

        // AddChildren writes to the manager's loading tables, so an entry with children can only
        // be built inside PrepareAchievements.
        if(json.ContainsKey("childs"))
        {
            m_Children = new List<int>();

            var arr = json["childs"].AsArray;

            if(arr != null)
            {
                for (int i = 0; i < arr.Count; i++)
                {
                    m_Children.Add(arr[i].AsInt);
                }

                AchievementManager.AddChildren(m_Children);
            }
        }
    }

    public virtual void PrepareToDestroy()
    {
        
    }

    public virtual bool IsItGroup()
    {
        return true;
    }

    /// <summary>
    /// Counts this node plus the stars of all descendants; a group with two leaf children gives 1 +
    /// 1 + 1 = 3. Child ids the manager doesn't know are skipped.
    /// </summary>
    public int GetStarsCount()
    {
        int val = 1;
        if(m_Children != null)
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                AchievementGroup g = AchievementManager.GetAchieveByID(m_Children[i]);
                if ( g == null )
                {
                    continue;
                }
                val += g.GetStarsCount();
            }
        }
        return val;
    }

    /// <summary>
    /// Returns the text unchanged; subclasses call through this to replace their own placeholders.
    /// </summary>
    public virtual string InsertParametersInLocalization(string loc)
    {
        
        return loc;
    }

    public virtual string GetTitleLocalizationKey()
    {
        return m_AchId.ToString();
    }

    public virtual string GetDescriptionLocalizationKey()
    {
        // Uses the enum name, such as ArenaWin, so all achievements of one type share a
        // description key.
        return m_AType.ToString();
    }

    public bool ShowOnlyIfComplete()
    {
        return m_ShowOnlyIfComplete;
    }

    /// <summary>
    /// True only if some known child is itself a group; leaf children, whose IsItGroup returns
    /// false, don't make a node expandable.
    /// </summary>
    public bool Expandable()
    {
        if(m_Children != null)
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                AchievementGroup g = AchievementManager.GetAchieveByID(m_Children[i]);
                if (g == null)
                {
                    continue;
                }
                if(g.IsItGroup())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public virtual bool IsAchievementComplete(PlayerInfo info, GamePlayer gamePlayer) { return false; }

    public bool IsSteamAchievement()
    {
        return m_SteamAchievement;
    }
}
