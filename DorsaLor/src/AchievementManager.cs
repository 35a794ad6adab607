/*
 * Loads every achievement from a JSON table into static lookups and answers queries on them.
 * PrepareAchievements must run before any other method, since every lookup reads its dictionaries.
 * During loading a type-specific class builds each entry and subscribes it to game events. Entries
 * with children move those child ids out of the root set, and whatever remains becomes
 * m_InitialAchievements. Calling it again first detaches all old instances from their events.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONExt;

public class AchievementManager
{
    /// <summary>
    /// Every loaded achievement, keyed by its numeric id.
    /// </summary>
    static Dictionary<int, AchievementGroup> m_AllAchievements;
    /// <summary>
    /// Achievements grouped by the integer value of their AchType; a type with no entries has no
    /// key.
    /// </summary>
    static Dictionary<int, List<AchievementGroup>> m_AchievementsByType;

    /// <summary>
    /// Ids that are no entry's child, the roots of the tree.
    /// </summary>
    public static List<int> m_InitialAchievements;

    /// <summary>
    /// Loading-only tables of child ids and of ids not yet known to be children; both are null
    /// outside PrepareAchievements.
    /// </summary>
    static Dictionary<int, int> m_AchInChilds;
    static Dictionary<int, int> m_AchNotInChilds;

    /// <summary>
    /// Unknown ids give 0 instead of an error.
    /// </summary>
    public static short GetAchScores( int achId )
    {
        if ( m_AllAchievements.ContainsKey( achId ) )
        {
            return m_AllAchievements[achId].m_Scores;
        }
        return 0;
    }

    public static short GetAchCrystals( int achId )
    {
        if ( m_AllAchievements.ContainsKey( achId ) )
        {
            return m_AllAchievements[achId].m_Crystals;
        }
        return 0;
    }

    public static AchievementGroup GetAchieveByID( int id )
    {
        if (!m_AllAchievements.ContainsKey(id))
        {
            return null;
        }

        return m_AllAchievements[id];
    }

    public static short GetAchIconId( int achId )
    {
        if ( m_AllAchievements.ContainsKey( achId ) )
        {
            return m_AllAchievements[achId].m_IconId;
        }
        return 0;
    }

    /// <summary>
    /// Returns null, not an empty list, when no achievement of the type was loaded.
    /// </summary>
    public static List<AchievementGroup> GetAchievements(AchievementGroup.AchType type)
    {
        return m_AchievementsByType.ContainsKey( (int)type ) ? m_AchievementsByType[(int)type] : null;
    }

    public static bool IsSteamAchievement(int achId)
    {
        if (!m_AllAchievements.ContainsKey(achId))
            return false;

        return m_AllAchievements[achId].IsSteamAchievement();
    }

    /// <summary>
    /// NoError when complete, NotFinished when not, NoSuchAchievement for an unknown id. The player
    /// must not be null, because its info is read first.
    /// </summary>
    public static InstanceErrors IsAchievementComplete(int achId, GamePlayer player)
    {
        var info = player.GetPlayerInfo();
        if (m_AllAchievements.ContainsKey(achId))
        {
            return m_AllAchievements[achId].IsAchievementComplete(info, player) ? InstanceErrors.NoError : InstanceErrors.NotFinished;
        }

        return InstanceErrors.NoSuchAchievement;
    }

    /// <summary>
    /// Called from AchievementGroup's constructor during loading. Removing each child from the
    /// not-in-children set covers children loaded before their parent. Dictionary.Add throws if the
    /// same child id is registered twice.
    /// </summary>
    internal static void AddChildren(List<int> children)
    {
        for (int i = 0; i < children.Count; i++)  //удаляем из достижения-предка детей
        {
            m_AchInChilds.Add(children[i], children[i]);

            if (m_AchNotInChilds.ContainsKey(children[i]))
            {
                m_AchNotInChilds.Remove(children[i]);
            }
        }
    }

    /// <summary>
    /// Walks up to the top ancestor by restarting from any typed parent that lists the id. If 5 is
    /// a child of 3 and 3 a child of 1, then 5 resolves to 3, then to 1, and 1 comes back because
    /// nothing lists it. Parents whose AType is None are ignored, and the links must not form a
    /// cycle, or the recursion never ends.
    /// </summary>
    public static int GetParentAchievementGroup( int id )
    {
        foreach(var achGroup in m_AllAchievements)
        {
            if(achGroup.Value.m_Children != null && achGroup.Value.m_AType != AchievementGroup.AchType.None)
            {
                foreach(var child in achGroup.Value.m_Children)
                {
                    if(child == id)
                    {
                        return GetParentAchievementGroup( achGroup.Key );
                    }
                }
            }
        }
        return id;
    }

    public static void PrepareAchievements(JSONClass achJson)
    {
        // Old instances are detached from their events before clearing; otherwise they stay
        // subscribed and keep running completion checks.
        if(m_AllAchievements != null)
        {
            foreach(var a in m_AllAchievements)
            {
                a.Value.PrepareToDestroy();
            }        

            m_AllAchievements.Clear();
        }

        // New objects replace the old ones, so lists handed out earlier by GetAchievements or
        // m_InitialAchievements keep their old contents.
        m_AllAchievements = new Dictionary<int, AchievementGroup>();
        m_AchievementsByType = new Dictionary<int, List<AchievementGroup>>();
        m_InitialAchievements = new List<int>();

        // Both tables must exist before any entry is constructed, because constructors with
        // children write to them.
        m_AchInChilds = new Dictionary<int, int>();
        m_AchNotInChilds = new Dictionary<int, int>();

        foreach ( var item in achJson.GetDictionary() )
        {
            // Entries whose params is not an object are skipped; missing params read as an empty object.
            JSONClass achParams = item.Value["params"].AsObject;

            if (achParams == null)
            {
                continue;
            }

            if (achParams.ContainsKey("enable"))
            {
                if (achParams["enable"].AsInt == 0)  //отключать достижения, которые не наделать в таблице
                {
                    continue;
                }
            }

            // The type comes from the trimmed atype text, so surrounding spaces in the table don't
            // matter.
            AchievementGroup.AchType achType = EnumHelper.ParseEnum<AchievementGroup.AchType>(achParams["atype"].Value.Trim());
            int achTypeId = (int)achType;

            AchievementGroup ach = null;

            switch (achType)
            {
                // HeroLevel builds no object, so such entries reach the error log below and are
                // not loaded.
                case AchievementGroup.AchType.HeroLevel:
                    break;

                case AchievementGroup.AchType.BuildingLevel:
                    ach = new AchievementBuildingLevel(achParams);
                    break;

                case AchievementGroup.AchType.PVPKills:
                    ach = new AchievementPvpKills(achParams);
                    break;

                case AchievementGroup.AchType.PVPDmgHeal:
                    ach = new AchievementPvpDamageOrHeal(achParams);
                    break;

                case AchievementGroup.AchType.CollectMagic:
                    ach = new AchievementCollectMagic(achParams);
                    break;

                case AchievementGroup.AchType.StealMagic:
                    ach = new AchievementStealMagic(achParams);
                    break;

                case AchievementGroup.AchType.Attack:
                    ach = new AchievementAttackWin(achParams);
                    break;

                case AchievementGroup.AchType.Attack100:
                    ach = new AchievementAttackWin100(achParams);
                    break;

                case AchievementGroup.AchType.Defend:
                    ach = new AchievementDefenceWin(achParams);
                    break;

                case AchievementGroup.AchType.KillMobs:
                    ach = new AchievementKillMobs(achParams);
                    break;

                case AchievementGroup.AchType.AttackKillMobs:
                    ach = new AchievementKillMobsPlanetAttack(achParams);
                    break;

                case AchievementGroup.AchType.ArenaWin:
                    ach = new AchievementArenaWin(achParams);
                    break;

                case AchievementGroup.AchType.ArenaBuffHeal:
                    ach = new AchievementArenaBuffHeal(achParams);
                    break;

                case AchievementGroup.AchType.ArenaBuffArmor:
                    ach = new AchievementArenaBuffArmor(achParams);
                    break;

                case AchievementGroup.AchType.ArenaBuffDamage:
                    ach = new AchievementArenaBuffDamage(achParams);
                    break;

                case AchievementGroup.AchType.ArenaBuffSpeed:
                    ach = new AchievementArenaBuffSpeed(achParams);
                    break;

                case AchievementGroup.AchType.ArenaFlagCapture:
                    ach = new AchievementArenaFlagCaptured(achParams);
                    break;

                case AchievementGroup.AchType.ArenaFlagKilled:
                    ach = new AchievementArenaFlagKilled(achParams);
                    break;

                case AchievementGroup.AchType.ArenaFlagReturned:
                    ach = new AchievementArenaFlagReturned(achParams);
                    break;

                case AchievementGroup.AchType.StreakKill:
                    ach = new AchievementStreakKills(achParams);
                    break;

                case AchievementGroup.AchType.ArenaTerritoryCapture:
                    ach = new AchievementArenaTerritoryCaptured(achParams);
                    break;

                case AchievementGroup.AchType.PVPKillCaptureTerritory:
                    ach = new AchievementPvpKillsDuringCapturingTerritory(achParams);
                    break;

                case AchievementGroup.AchType.DestroyBuilding:
                    ach = new AchievementPlayerDestroyedBuilding(achParams);
                    break;

                case AchievementGroup.AchType.DestroyDefence:
                    ach = new AchievementPlayerDestroyedDefenceBuilding(achParams);
                    break;

                case AchievementGroup.AchType.HireMobs:
                    ach = new AchievementHireMobs(achParams);
                    break;

                case AchievementGroup.AchType.LeagueReached:
                    ach = new LeagueReachedAchievement(achParams);
                    break;

                case AchievementGroup.AchType.HeroesUnlocked:
                    ach = new UnlockHeroesAchievement(achParams);
                    break;

                case AchievementGroup.AchType.ChestsBought:
                    ach = new GetChestAchievement(achParams);
                    break;

                case AchievementGroup.AchType.NameChanged:
                    ach = new ChangeNameForMoneyAchievement(achParams);
                    break;

                case AchievementGroup.AchType.PromocodeRedeemed:
                    ach = new RedeemPromocodeAchievement(achParams);
                    break;

                case AchievementGroup.AchType.QuestCompleted:
                    ach = new QuestCompleteAchievement(achParams);
                    break;

                case AchievementGroup.AchType.SeasonLeague:
                    ach = new LeagueReachedSeasonAchievement(achParams);
                    break;

                // Types with no dedicated class (None, CollectGold, StealGold) become plain groups
                // that are never complete.
                default:
                    ach = new AchievementGroup(achParams);
                    break;
            }

            if (ach != null)
            {
                // The id is the entry's JSON key; Int32.Parse throws if the key isn't a number.
                ach.m_AchId = System.Int32.Parse(item.Key);
                m_AllAchievements.Add(ach.m_AchId, ach);

                if ( !m_AchievementsByType.ContainsKey( achTypeId ) )
                {
                    m_AchievementsByType.Add(achTypeId, new List<AchievementGroup>());
                }

                m_AchievementsByType[achTypeId].Add(ach);

                // AType is set only after construction, so constructors and their event
                // subscriptions can't rely on it.
                ach.m_AType = achType;

                // An entry is a root candidate unless an earlier-loaded parent already claimed it;
                // a parent loaded later removes it again in AddChildren.
                if(!m_AchInChilds.ContainsKey(ach.m_AchId))
                {
                    m_AchNotInChilds.Add(ach.m_AchId, ach.m_AchId);
                }
            }
            else
            {
                Debug.LogError("Null achievement = " + achParams.ToString());
            }
        }

        // After all entries load, whatever is left in the not-in-children set is a root, whatever
        // the loading order.
        foreach (var child in m_AchNotInChilds)
        {
            m_InitialAchievements.Add(child.Key);
        }

        // With the tables dropped, AddChildren, and so any group constructor with children, fails
        // after loading.
        m_AchInChilds = null;
        m_AchNotInChilds = null;
    }

}
