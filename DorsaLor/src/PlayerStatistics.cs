/*
 * Keeps a player's gameplay counters in one JSON tree and offers methods that add to it and query
 * it. InitStatistics must run first. It stores the tree and makes sure the "arena" and "global"
 * objects exist, and most other methods index these without a null check. Recording methods go
 * through a few private increment helpers. Each helper reads a counter's AsInt value and writes
 * back the sum, so a counter not yet present starts from zero. Arena events are counted both under
 * the current level's name from PlayerInfo and under "arena/global", and many events also get a
 * per-hero copy in a "heroclass" subtree keyed by StringBuffer's enum string.
 */
using System;

using SimpleJSONExt;

using DorsaLor.Info;

public class PlayerStatistics
{
    /// <summary>
    /// Expected value of global/tut_v. IsTutorial reports true whenever the stored number differs
    /// from this one, so raising it makes IsTutorial true for every tree written with the old
    /// number, until TutorialComplete or CompleteArenaTutorial stores the new value.
    /// </summary>
    private static int TUTORIAL_VERSION = 2;

    /// <summary>
    /// Root of the statistics tree; it is null until InitStatistics runs. "global" holds flat
    /// counters plus nested groups such as "tut", "streak", "inapps", "steal", "eventinapps" and
    /// "heroclass". "arena" holds one object per level name plus "global". "spells" and
    /// "planetattack" sit at the root beside them.
    /// </summary>
    public JSONClass m_Statistics;

    /// <summary>
    /// Source of LevelName, read at each call, so arena counters land under whichever level is
    /// current at the moment of the event.
    /// </summary>
    private readonly PlayerInfo m_PlayerInfo;

    public PlayerStatistics(PlayerInfo playerInfo)
    {
        m_PlayerInfo = playerInfo;
    }

    /// <summary>
    /// Adds one to global/tut/&lt;current level&gt;, the same flag that DoINeedArenaTutorial
    /// compares with 0, so any non-zero value there counts as done.
    /// </summary>
    public void AddArenaTutorialFlag()
    {
        IncParameter("tut", m_PlayerInfo.LevelName, 1);
    }

    /// <summary>
    /// Asks about one fixed arena name, whatever the current level is. It also returns true when
    /// ArenasInfo reports no tutorial on that scene, because DoINeedArenaTutorial then returns
    /// false.
    /// </summary>
    public bool IsArenaTutorialComplete()
    {
        return !DoINeedArenaTutorial("New_GoblinArena");
    }

    /// <summary>
    /// Sets the named arena's flag to exactly 1 and stores the current TUTORIAL_VERSION, so
    /// IsTutorial also turns false after this call.
    /// </summary>
    public void CompleteArenaTutorial(string name)
    {
        m_Statistics["global"]["tut"][name].AsInt = 1;
        m_Statistics["global"]["tut_v"].AsInt = TUTORIAL_VERSION;
    }

    /// <summary>
    /// A null name means the current level. The result is true only when ArenasInfo says that scene
    /// has a tutorial and the flag under global/tut/&lt;name&gt; reads 0; a flag never written
    /// reads 0 through AsInt.
    /// </summary>
    public bool DoINeedArenaTutorial(string name = null)
    {
        if (name == null)
        {
            name = m_PlayerInfo.LevelName;
        }

        if(ArenasInfo.IsThereATutorialOnScene(name))
            return (m_Statistics["global"]["tut"][name].AsInt == 0);
        else
            return false;
    }

    public void AddChangeName()
    {
        IncParameter("name", 1);
    }

    public void AddPayedChangeName()
    {
        IncParameter("paid_name_change", 1);
    }

    public void AddPromocodeRedeem()
    {
        IncParameter("code", 1);
    }

    /// <summary>
    /// Records one kill in ten counters: the total and the per-enemy-type count, each in global
    /// and, through IncArenaParameter, in both the current level and arena/global. The four path
    /// calls then add per-own-hero copies under global/heroclass and arena/global/heroclass.
    /// </summary>
    public void AddPVPKill(HeroType myHeroType, HeroType enemyHeroType)
    {
        var enemyHeroTypeStr = StringBuffer.GetStringFromEnum(enemyHeroType);
        var myHeroTypeStr = StringBuffer.GetStringFromEnum(myHeroType);

        // Built once and reused as a key at every level. For an enemy string "X" the key is
        // "pvp_kills_X", and the GetTotalPVPKills overloads build the same name to read it back.
        var killNameByEnemyType = "pvp_kills_" + enemyHeroTypeStr;

        IncParameter("pvp_kills", 1);
        IncArenaParameter("pvp_kills", 1);

        IncParameter(killNameByEnemyType, 1);
        IncArenaParameter(killNameByEnemyType, 1);

        // Per-hero kill counts go only to global and arena/global, never to the current level's
        // object.
        IncParameter(new string[] { "global", "heroclass", myHeroTypeStr, "pvp_kills" });
        IncParameter(new string[] { "arena", "global", "heroclass", myHeroTypeStr, "pvp_kills" });

        IncParameter(new string[] { "global", "heroclass", myHeroTypeStr, killNameByEnemyType });
        IncParameter(new string[] { "arena", "global", "heroclass", myHeroTypeStr, killNameByEnemyType });
    }

    /// <summary>
    /// Mirrors the kill counting without the split by enemy type: global, current level,
    /// arena/global, and two per-hero copies, six counters in all.
    /// </summary>
    public void AddPVPSupport(HeroType myHeroType)
    {
        var myHeroTypeStr = StringBuffer.GetStringFromEnum(myHeroType);
        IncParameter("pvp_sup", 1);
        IncArenaParameter("pvp_sup", 1);

        IncParameter(new string[] { "global", "heroclass", myHeroTypeStr, "pvp_sup" });
        IncParameter(new string[] { "arena", "global", "heroclass", myHeroTypeStr, "pvp_sup" });
    }

    /// <summary>
    /// The streak length becomes a string key, so a streak of 3 adds one to global/streak/"3".
    /// GetTotalStreakKills builds the same key.
    /// </summary>
    public void AddStreakKill(int streak)
    {
        IncParameter("streak", streak.ToString(), 1);
    }

    /// <summary>
    /// Every mob kill adds to global/mob_kills. PlanetAttack games also add to
    /// global/planet/mob_kills, so the planet count never exceeds the total that these two calls
    /// keep.
    /// </summary>
    public void AddMobKill(GameManager.GameType gType)
    {
        IncParameter("mob_kills", 1);
        if (gType == GameManager.GameType.PlanetAttack)
        {
            IncParameter("planet", "mob_kills", 1);
        }
    }

    /// <summary>
    /// Counts the death in global and in both arena counters, whatever the game mode.
    /// </summary>
    public void AddDeath()
    {
        IncParameter("deaths", 1);
        IncArenaParameter("deaths", 1);
    }

    /// <summary>
    /// Writes the damage totals without a hero split. In the arena a player target goes to pm_dmg,
    /// a building to pm_dmg_b and anything else to pm_dmg_m, each for the current level and
    /// arena/global. Outside the arena only buildings are split off (em_dmg_b), so damage to
    /// players there lands in em_dmg.
    /// </summary>
    private void AddMadeDamage(int damage, BaseObject target)
    {
        if (target.m_MyGameManager.IsArena())
        {
            if (target is GamePlayer)
            {
                IncArenaParameter("pm_dmg", damage);
            }
            else
            {
                IncArenaParameter((target is BuildingBase) ? "pm_dmg_b" : "pm_dmg_m", damage);
            }
        }
        else
        {
            IncParameter((target is BuildingBase) ? "em_dmg_b" : "em_dmg", damage);
        }
    }

    /// <summary>
    /// Writes the per-hero copy with the same key choice as the private overload, then calls that
    /// overload for the totals. Example: 50 damage to a building in the arena as hero h adds 50 to
    /// arena/global/heroclass/h/pm_dmg_b, arena/&lt;level&gt;/pm_dmg_b and arena/global/pm_dmg_b.
    /// </summary>
    public void AddMadeDamage(int damage, BaseObject target, HeroType herotype)
    {
        if (target.m_MyGameManager.IsArena())
        {
            IncParameter(new string[] { "arena", "global", "heroclass", StringBuffer.GetStringFromEnum(herotype), (target is GamePlayer) ? "pm_dmg" : ((target is BuildingBase) ? "pm_dmg_b" : "pm_dmg_m") }, damage);
        }
        else
        {
            IncParameter(new string[] { "global", "heroclass", StringBuffer.GetStringFromEnum(herotype), (target is BuildingBase) ? "em_dmg_b" : "em_dmg" }, damage);
        }
        AddMadeDamage(damage, target);
    }

    /// <summary>
    /// Splits only on player or other target and always writes to global, whatever the game mode.
    /// </summary>
    public void AddReceivedDamage(int damage, BaseObject target)
    {
        if (target is GamePlayer)
        {
            IncParameter("pr_dmg", damage);
        }
        else
        {
            IncParameter("er_dmg", damage);
        }
    }

    /// <summary>
    /// Uses the damage key scheme, except that outside the arena players get their own em_heal_p
    /// key. There is no per-hero copy, unlike damage.
    /// </summary>
    public void AddMadeHeal(int heal, BaseObject target)
    {
        if (target.m_MyGameManager.IsArena())
        {
            if (target is GamePlayer)
            {
                IncArenaParameter("pm_heal", heal);
            }
            else
            {
                IncArenaParameter((target is BuildingBase) ? "pm_heal_b" : "pm_heal_m", heal);
            }
        }
        else
        {
            if (target is GamePlayer)
            {
                IncParameter("em_heal_p", heal);
            }
            else
            {
                IncParameter((target is BuildingBase) ? "em_heal_b" : "em_heal_m", heal);
            }
        }
    }

    public void AddReceivedHeal(int heal, BaseObject target)
    {
        if (target is GamePlayer)
        {
            IncParameter("pr_heal", heal);
        }
        else
        {
            IncParameter("er_heal", heal);
        }
    }

    /// <summary>
    /// Overwrites the value instead of adding to it, and does nothing if the tree has not been set.
    /// </summary>
    public void SetWinRateStatus(int value)
    {
        if (m_Statistics == null)
            return;
        m_Statistics["global"]["w_rate_status"].AsInt = value;
    }

    public void AddSpentMagic(int amount)
    {
        IncParameter("s_magic", amount);
    }

    public void AddCollectedMagic(int amount)
    {
        IncParameter("c_magic", amount);
    }

    /// <summary>
    /// Removes every occurrence of a fixed package-style prefix so that inapps keys stay short. An
    /// id without the prefix passes through unchanged.
    /// </summary>
    private string GiveShortInAppId(string id)
    {
        return id.Replace("com.obbevik.dorsalor.", string.Empty);
    }

    /// <summary>
    /// Counts one purchase under global/inapps/&lt;short id&gt; and adds the crystals to
    /// global/Crystals/bought.
    /// </summary>
    public void AddInAppPurchase(string id, int crystals)
    {
        string shortId = GiveShortInAppId(id);

        IncParameter("inapps", shortId, 1);
        IncParameter("Crystals", "bought", crystals);
    }

    /// <summary>
    /// Passes 0 crystals, so a bundle raises the purchase count but not the crystal total. It then
    /// counts the bundle under global/eventinapps/&lt;event&gt;/&lt;bundle name&gt;, the path that
    /// HasRedeemedStarterPackDLC and AlreadyBoughtOnEvent read.
    /// </summary>
    public void AddInAppBundlePurchase(string id, ShopParameters.ShopBundle bundle)
    {
        AddInAppPurchase(id, 0);
        IncParameter(new string[] { "global", "eventinapps", bundle.GetEventName(), bundle.GetName() });
    }

    /// <summary>
    /// Checks each level with ContainsKey, so a missing branch returns false instead of being
    /// indexed. It becomes true once the bundle's count is positive, which one call to
    /// OnReedemedStarterPack or AddInAppBundlePurchase for that bundle achieves.
    /// </summary>
    public bool HasRedeemedStarterPackDLC()
    {
        ShopParameters.ShopBundle bundle = ShopParameters.GetStarterPackBundle();
        if (bundle == null)
        {
            // With no starter bundle defined, the method logs an error and reports the pack as not
            // redeemed.
            UnityEngine.Debug.LogError("HasStarterPackDLC: no bundle");
            return false;
        }

        if (!m_Statistics.ContainsKey("global"))
        {
            return false;
        }

        if (!m_Statistics["global"].AsObject.ContainsKey("eventinapps"))
        {
            return false;
        }

        var eventInApps = m_Statistics["global"]["eventinapps"].AsObject;
        if (!eventInApps.ContainsKey(bundle.GetEventName()))
        {
            return false;
        }

        if (!eventInApps[bundle.GetEventName()].AsObject.ContainsKey(bundle.GetName()))
        {
            return false;
        }

        return eventInApps[bundle.GetEventName()][bundle.GetName()].AsInt > 0;
    }

    public void OnReedemedStarterPack(ShopParameters.ShopBundle bundle)
    {
        // Uses the same path as AddInAppBundlePurchase, but adds nothing to the inapps count or
        // the crystal total.
        IncParameter(new[] { "global", "eventinapps", bundle.GetEventName(), bundle.GetName() }, 1, true);
    }

    /// <summary>
    /// True if any bundle recorded under the event has a positive count. Only the eventinapps key
    /// is checked, so "global" must already exist, which InitStatistics ensures.
    /// </summary>
    public bool AlreadyBoughtOnEvent(string eventName)
    {
        if (!m_Statistics["global"].AsObject.ContainsKey("eventinapps"))
        {
            return false;
        }

        JSONClass eventInApps = m_Statistics["global"]["eventinapps"].AsObject;
        var eventsDictionary = eventInApps.GetDictionary();

        // Compares each event key in turn instead of indexing by name; an event with no matching
        // key returns false.
        foreach (var ev in eventsDictionary)
        {
            if (ev.Key.Equals(eventName))
            {
                var inappsEvent = ev.Value.AsObject.GetDictionary();

                foreach (var inapp in inappsEvent)
                {
                    if (inapp.Value.AsInt > 0)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// This static pair updates global/&lt;key&gt; in a tree the caller passes in, not in
    /// m_Statistics. The keys match the instance AddPlanetDefenseWin and AddPlanetDefenseLose, so
    /// both feed the same counter names.
    /// </summary>
    public static void AddPlanetDefenseWin(JSONClass statJson)
    {
        IncParameterInJson(statJson, "Def_win", 1);
    }

    public static void AddPlanetDefenseLose(JSONClass statJson)
    {
        IncParameterInJson(statJson, "Def_lose", 1);
    }

    /// <summary>
    /// PA_win is always incremented, but PA_win100 only when perc100 is set, so PA_win100 never
    /// exceeds PA_win through these calls.
    /// </summary>
    private void AddPlanetAttackWin(bool perc100)
    {
        IncParameter("PA_win", 1);
        if (perc100)
        {
            IncParameter("PA_win100", 1);
        }
    }

    /// <summary>
    /// The per-hero count goes under the top-level planetattack/heroclass/&lt;hero&gt; branch, not
    /// under global; the global counters follow.
    /// </summary>
    public void AddPlanetAttackWin(HeroType herotype, bool perc100)
    {
        IncParameter(new string[] { "planetattack", "heroclass", StringBuffer.GetStringFromEnum(herotype), "PA_win" }, 1);
        AddPlanetAttackWin(perc100);
    }

    private void AddPlanetAttackLose()
    {
        IncParameter("PA_lose", 1);
    }

    public void AddPlanetAttackLose(HeroType herotype)
    {
        IncParameter(new string[] { "planetattack", "heroclass", StringBuffer.GetStringFromEnum(herotype), "PA_lose" }, 1);
        AddPlanetAttackLose();
    }

    public void AddPlanetDefenseWin()
    {
        IncParameter("Def_win", 1);
    }

    public void AddPlanetDefenseLose()
    {
        IncParameter("Def_lose", 1);
    }

    /// <summary>
    /// Adds to the global per-price-type total that GetStolenMagic reads for Magic.
    /// </summary>
    private void AddPlanetPlanetAttackSteal(PriceType type, int amount)
    {
        IncParameter("steal", type.ToString(), amount);
    }

    /// <summary>
    /// Writes the per-hero amount under global/heroclass/&lt;hero&gt;/steal/&lt;price type
    /// name&gt;, then the same global total as the private overload.
    /// </summary>
    public void AddPlanetPlanetAttackSteal(PriceType type, int amount, HeroType herotype)
    {
        IncParameter(new string[] { "global", "heroclass", StringBuffer.GetStringFromEnum(herotype), "steal", type.ToString() }, amount);
        IncParameter("steal", type.ToString(), amount);
    }

    /// <summary>
    /// Keyed by BuildingType.ToString(), the same key GetDestroyedBuildings reads.
    /// </summary>
    public void AddBuildingDestruction(BuildingBase building)
    {
        IncParameter("destruction", building.m_BuildingType.ToString(), 1);
    }

    /// <summary>
    /// These private result helpers write only the totals, each for the current level and
    /// arena/global.
    /// </summary>
    private void AddArenaWin()
    {
        IncArenaParameter("win", 1);
    }

    private void AddArenaFlawlessWin()
    {
        IncArenaParameter("f_win", 1);
    }

    private void AddArenaFlawlessDeathlessWin()
    {
        IncArenaParameter("fd_win", 1);
    }

    private void AddArenaDeathlessWin()
    {
        IncArenaParameter("d_win", 1);
    }

    private void AddArenaLose()
    {
        IncArenaParameter("lose", 1);
    }

    /// <summary>
    /// Counts the loss per hero for the current level and for arena/global, then the totals through
    /// the private AddArenaLose.
    /// </summary>
    public void AddArenaLose(HeroType herotype)
    {
        IncParameter(new string[] { "arena", m_PlayerInfo.LevelName, "heroclass", StringBuffer.GetStringFromEnum(herotype), "lose" }, 1);
        IncParameter(new string[] { "arena", "global", "heroclass", StringBuffer.GetStringFromEnum(herotype), "lose" }, 1);
        AddArenaLose();
    }

    /// <summary>
    /// With deaths == 0 this makes eight increments: win and d_win, each per hero for the level,
    /// per hero for arena/global, and in the two totals. Any other deaths value makes only the four
    /// win increments.
    /// </summary>
    public void AddArenaWin(HeroType herotype, int deaths)
    {
        IncParameter(new string[] { "arena", m_PlayerInfo.LevelName, "heroclass", StringBuffer.GetStringFromEnum(herotype), "win" }, 1);
        IncParameter(new string[] { "arena", "global", "heroclass", StringBuffer.GetStringFromEnum(herotype), "win" }, 1);
        if (deaths == 0)
        {
            IncParameter(new string[] { "arena", m_PlayerInfo.LevelName, "heroclass", StringBuffer.GetStringFromEnum(herotype), "d_win" }, 1);
            IncParameter(new string[] { "arena", "global", "heroclass", StringBuffer.GetStringFromEnum(herotype), "d_win" }, 1);
        }
        AddArenaWin();
        if (deaths == 0)
        {
            AddArenaDeathlessWin();
        }
    }

    /// <summary>
    /// Increments only f_win. The win counters are not touched here, and the same holds for the
    /// fd_win method below.
    /// </summary>
    public void AddArenaFlawlessWin(HeroType herotype)
    {
        IncParameter(new string[] { "arena", m_PlayerInfo.LevelName, "heroclass", StringBuffer.GetStringFromEnum(herotype), "f_win" }, 1);
        IncParameter(new string[] { "arena", "global", "heroclass", StringBuffer.GetStringFromEnum(herotype), "f_win" }, 1);
        AddArenaFlawlessWin();
    }

    public void AddArenaFlawlessDeathlessWin(HeroType herotype)
    {
        IncParameter(new string[] { "arena", m_PlayerInfo.LevelName, "heroclass", StringBuffer.GetStringFromEnum(herotype), "fd_win" }, 1);
        IncParameter(new string[] { "arena", "global", "heroclass", StringBuffer.GetStringFromEnum(herotype), "fd_win" }, 1);
        AddArenaFlawlessDeathlessWin();
    }

    /// <summary>
    /// Escapes, draws, buffs, flags and territory are counted only in the current level and
    /// arena/global, with no per-hero split.
    /// </summary>
    public void AddArenaEscape()
    {
        IncArenaParameter("escape", 1);
    }

    public void AddArenaDraw()
    {
        IncArenaParameter("draw", 1);
    }

    public void AddArenaBuffHeal()
    {
        IncArenaParameter("buff_h", 1);
    }

    public void AddArenaBuffArmor()
    {
        IncArenaParameter("buff_a", 1);
    }

    public void AddArenaBuffDamage()
    {
        IncArenaParameter("buff_d", 1);
    }

    public void AddArenaBuffSpeed()
    {
        IncArenaParameter("buff_s", 1);
    }

    public void AddArenaCaptureTheFlag()
    {
        IncArenaParameter("flag_c", 1);
    }

    public void AddArenaKillFlagCarrier()
    {
        IncArenaParameter("flag_k", 1);
    }

    public void AddArenaReturnTheFlag()
    {
        IncArenaParameter("flag_r", 1);
    }

    public void AddArenaTakeTheFlag()
    {
        IncArenaParameter("flag_t", 1);
    }

    public void AddArenaCaptureTheTerritory()
    {
        IncArenaParameter("terr_c", 1);
    }

    public void AddPVPKillDuringCapturingTerritory()
    {
        IncArenaParameter("terr_k", 1);
    }
    public void AddArenaDiedWithFlag()
    {
        IncArenaParameter("flag_d", 1);
    }

    public void AddDestroyedObstacle()
    {
        IncParameter("obstacles", 1);
    }

    /// <summary>
    /// Counts spell use under the root-level "spells" object, keyed by the spell type name, outside
    /// global. InitStatistics does not create this object.
    /// </summary>
    public void AddSpellUse(ElementBase spell)
    {
        var name = spell.m_SpellType.ToString();
        var newValue = m_Statistics["spells"][name].AsInt + 1;
        m_Statistics["spells"][name].AsInt = newValue;
    }

    /// <summary>
    /// Same read-add-write as the instance IncParameter, but on the tree passed in.
    /// </summary>
    private static void IncParameterInJson(JSONClass statJson, string name, int value = 1)
    {
        var newValue = statJson["global"][name].AsInt + value;
        statJson["global"][name].AsInt = newValue;
    }

    /// <summary>
    /// Adds one to global/chests/amountgotten, and does nothing if the tree has not been set.
    /// </summary>
    public void IncChestsGotten(string playerId)
    {
        if (m_Statistics == null)
            return;
        var newValue = m_Statistics["global"]["chests"]["amountgotten"].AsInt + 1;
        m_Statistics["global"]["chests"]["amountgotten"].AsInt = newValue;
    }

    public int GetChestsGotten()
    {
        return m_Statistics["global"]["chests"]["amountgotten"].AsInt;
    }

    /// <summary>
    /// Core increment: global/&lt;name&gt; += value. For example, deaths 4 plus value 1 stores 5.
    /// There is no null check, so InitStatistics must have run.
    /// </summary>
    private void IncParameter(string name, int value = 1, bool force = false)
    {
        var newValue = m_Statistics["global"][name].AsInt + value;
        m_Statistics["global"][name].AsInt = newValue;
    }

    /// <summary>
    /// Takes a path from the root, not from global. Every element but the last is walked as an
    /// object key, and the last is the counter. Paths shorter than 2 are ignored. Example:
    /// {"global","heroclass","h","pvp_sup"} walks global, heroclass, h, then adds value to
    /// h/pvp_sup.
    /// </summary>
    private void IncParameter(string[] path, int value = 1, bool force = false)
    {
        if (path.Length < 2)
        {
            return;
        }

        JSONClass obj = m_Statistics;

        if (path.Length > 1)
        {
            for (int i = 0; i < path.Length - 1; ++i)
            {
                obj = obj[path[i]].AsObject;
            }
        }

        var newValue = obj[path[path.Length - 1]].AsInt + value;
        obj[path[path.Length - 1]].AsInt = newValue;
    }

    /// <summary>
    /// Two-level increment: global/&lt;name&gt;/&lt;secondName&gt; += value. It logs an error and
    /// returns if the tree has not been set.
    /// </summary>
    private void IncParameter(string name, string secondName, int value = 1)
    {
        if (m_Statistics == null)
        {
            UnityEngine.Debug.LogError("m_Statistics == null");
            return;
        }

        var newValue = m_Statistics["global"][name][secondName].AsInt + value;
        m_Statistics["global"][name][secondName].AsInt = newValue;
    }

    /// <summary>
    /// Adds value twice. For level "L" and name "deaths" with value 1, arena/L/deaths and
    /// arena/global/deaths each rise by 1. A level named "global" would put both increments into
    /// the same counter.
    /// </summary>
    private void IncArenaParameter(string name, int value = 1)
    {
        var curArena = m_PlayerInfo.LevelName;
        var newValue = m_Statistics["arena"][curArena][name].AsInt + value;
        m_Statistics["arena"][curArena][name].AsInt = newValue;

        newValue = m_Statistics["arena"]["global"][name].AsInt + value;
        m_Statistics["arena"]["global"][name].AsInt = newValue;
    }

    /// <summary>
    /// Keeps a reference to the caller's object, so later increments are visible through json as
    /// well. Existing "arena" and "global" objects are kept; only missing ones are added as empty
    /// objects.
    /// </summary>
    public void InitStatistics(JSONClass json)
    {
        m_Statistics = json;

        if (!m_Statistics.ContainsKey("arena"))
        {
            m_Statistics.Add("arena", new JSONClass());
        }

        if (!m_Statistics.ContainsKey("global"))
        {
            m_Statistics.Add("global", new JSONClass());
        }
    }

    /// <summary>
    /// Reads the key that AddStreakKill writes, so a streak never recorded returns 0.
    /// </summary>
    public int GetTotalStreakKills(int streak)
    {
        return m_Statistics["global"]["streak"][streak.ToString()].AsInt;
    }

    /// <summary>
    /// A null name gives the overall global total; any other name reads that level's arena counter.
    /// </summary>
    public int GetTotalPVPKills(string arenaName = null)
    {
        if (arenaName == null)
        {
            return m_Statistics["global"]["pvp_kills"].AsInt;
        }

        return m_Statistics["arena"][arenaName]["pvp_kills"].AsInt;
    }

    /// <summary>
    /// HeroType.Count means "any" for both hero arguments. Arena null with hero Count gives the
    /// global kill total, or the per-enemy total when an enemy is set. Otherwise a null arena
    /// becomes "global", and the path is arena/&lt;arena&gt;/&lt;key&gt; or
    /// arena/&lt;arena&gt;/heroclass/&lt;hero&gt;/&lt;key&gt;, with key pvp_kills or
    /// pvp_kills_&lt;enemy&gt;.
    /// </summary>
    public int GetTotalPVPKills(string arenaName, HeroType heroType, HeroType enemyType)
    {
        if (arenaName == null && heroType == HeroType.Count && enemyType == HeroType.Count)
        {
            return GetIntByPath("global", "pvp_kills");
        }

        if (arenaName == null && heroType == HeroType.Count && enemyType != HeroType.Count)
        {
            string enemyKillName = "pvp_kills_" + StringBuffer.GetStringFromEnum(enemyType);
            return GetIntByPath("global", enemyKillName);
        }

        if (arenaName == null)
        {
            arenaName = "global";
        }

        if (heroType == HeroType.Count && enemyType == HeroType.Count)
        {
            return GetIntByPath("arena", arenaName, "pvp_kills");
        }

        var heroTypeStr = StringBuffer.GetStringFromEnum(heroType);
        var killName = "pvp_kills";

        if (enemyType != HeroType.Count)
        {
            var enemyTypeStr = StringBuffer.GetStringFromEnum(enemyType);
            killName = "pvp_kills_" + enemyTypeStr;
        }

        if (heroType == HeroType.Count)
        {
            return GetIntByPath("arena", arenaName, killName);
        }

        return GetIntByPath("arena", arenaName, "heroclass", heroTypeStr, killName);
    }

    private string Debug_GetGullPath(string[] path)
    {
        string ret = string.Empty;
        foreach (var item in path)
        {
            ret += '/' + item;
        }

        return ret;
    }

    /// <summary>
    /// Reads through GetStatisticsByPath, so any missing step on the path returns 0.
    /// </summary>
    private int GetIntByPath(params string[] path)
    {
        var node = GetStatisticsByPath(path);
        if (node != null)
            return node.AsInt;
        return 0;
    }

    /// <summary>
    /// Finds the own-hero entry under arena/global/heroclass and reads its per-enemy kill count.
    /// The loop stops at the first match, so the result is that single value, or 0 if the hero has
    /// no entry.
    /// </summary>
    public int GetTotalPVPKills(HeroType myType, HeroType enemyType) {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global") ||
            !m_Statistics["arena"]["global"].AsObject.ContainsKey("heroclass")) {
            return 0;
        }

        int ret = 0;
        var myTypeStr = StringBuffer.GetStringFromEnum(myType);
        var killNameByEnemyType = "pvp_kills_" + StringBuffer.GetStringFromEnum(enemyType);

        foreach(var kvp in m_Statistics["arena"]["global"]["heroclass"].AsObject.GetDictionary()) {
            if(myTypeStr.Equals(kvp.Key)) {
                ret += kvp.Value[killNameByEnemyType].AsInt;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Same lookup as above, but reads the hero's pvp_kills total across all enemy types.
    /// </summary>
    public int GetTotalPVPKillsByHero(HeroType myType) {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global") ||
            !m_Statistics["arena"]["global"].AsObject.ContainsKey("heroclass")) {
            return 0;
        }

        int ret = 0;
        var myTypeStr = StringBuffer.GetStringFromEnum(myType);

        foreach (var kvp in m_Statistics["arena"]["global"]["heroclass"].AsObject.GetDictionary()) {
            if (myTypeStr.Equals(kvp.Key)) {
                ret += kvp.Value["pvp_kills"].AsInt;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Reads the per-enemy kill total kept in global, across all own heroes and modes.
    /// </summary>
    public int GetTotalPVPKills(HeroType enemyType)
    {
        return m_Statistics["global"]["pvp_kills_" + StringBuffer.GetStringFromEnum(enemyType)].AsInt;
    }

    /// <summary>
    /// Sums the three arena/global damage keys and the three heal keys.
    /// </summary>
    public int GetTotalDamageAndHealOnArena()
    {
        return GetAllDamageDealtPVP() + GetAllHealDealtPVP();
    }

    public int GetCollectedMagic()
    {
        return m_Statistics["global"]["c_magic"].AsInt;
    }

    public int GetStolenMagic()
    {
        return m_Statistics["global"]["steal"][PriceType.Magic.ToString()].AsInt;
    }

    /// <summary>
    /// Finds the hero entry under global/heroclass and reads steal/Magic. It returns 0 if the hero
    /// or its steal object is absent.
    /// </summary>
    public int GetStolenMagic(HeroType type) {
        if (!m_Statistics.ContainsKey("global") ||
            !m_Statistics["global"].AsObject.ContainsKey("heroclass")) {
            return 0;
        }

        int stolenMagic = 0;
        var heroTypeStr = StringBuffer.GetStringFromEnum(type);
        foreach(var kvp in m_Statistics["global"]["heroclass"].AsObject.GetDictionary()) {
            if(heroTypeStr.Equals(kvp.Key)) {
                var statObject = kvp.Value.AsObject;
                stolenMagic += statObject.ContainsKey("steal") ? statObject["steal"][PriceType.Magic.ToString()].AsInt : 0;
                break;
            }
        }

        return stolenMagic;
    }

    public int GetTotalMobKills()
    {
        return m_Statistics["global"]["mob_kills"].AsInt;
    }

    public int GetPlanetAttackMobKills()
    {
        return m_Statistics["global"]["planet"]["mob_kills"].AsInt;
    }

    public int GetPlanetAttackWin()
    {
        return m_Statistics["global"]["PA_win"].AsInt;
    }

    /// <summary>
    /// Reads the top-level planetattack branch, keyed here by type.ToString().
    /// </summary>
    public int GetPlanetAttackWin(HeroType type)
    {
        return m_Statistics["planetattack"]["heroclass"][type.ToString()]["PA_win"].AsInt;
    }

    public int GetPlanetAttackWin100()
    {
        return m_Statistics["global"]["PA_win100"].AsInt;
    }

    public int GetPlanetDefenceWin()
    {
        return m_Statistics["global"]["Def_win"].AsInt;
    }

    /// <summary>
    /// A null or empty arena name means arena/global. HeroType.Count picks the level total instead
    /// of a hero entry, and missing branches give 0.
    /// </summary>
    private int GetArenaIntStat(string key, string arenaName, HeroType heroType) {
        if(string.IsNullOrEmpty(arenaName)) {
            arenaName = "global";
        }

        if(heroType == HeroType.Count) {
            return GetIntByPath("arena", arenaName, key);
        } else {
            return GetIntByPath("arena", arenaName, "heroclass", StringBuffer.GetStringFromEnum(heroType), key);
        }
    }

    public int GetArenaWins(string arenaName, HeroType heroType) {
        return GetArenaIntStat("win", arenaName, heroType);
    }

    public int GetArenaFlawlessWins(string arenaName, HeroType heroType) {
        return GetArenaIntStat("f_win", arenaName, heroType);
    }

    /// <summary>
    /// A null name reads arena/global. The arena and global keys are not checked first, unlike the
    /// per-hero overload below.
    /// </summary>
    public int GetArenaWins(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["win"].AsInt;
    }

    /// <summary>
    /// Reads the hero's win count from arena/global/heroclass, or 0 if the hero or any branch on
    /// the way is absent. The three per-hero methods below follow the same pattern for f_win,
    /// fd_win and d_win.
    /// </summary>
    public int GetArenaWins(HeroType type)
    {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global") ||
            !m_Statistics["arena"]["global"].AsObject.ContainsKey("heroclass")) {
            return 0;
        }

        int ret = 0;
        var typeKey = StringBuffer.GetStringFromEnum(type);
        foreach (var i in m_Statistics["arena"]["global"]["heroclass"].AsObject.GetDictionary())
        {
            if (typeKey.Equals(i.Key))
            {
                ret += i.Value["win"].AsInt;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// The flawless, deathless and flawless-deathless totals all read arena/global and return 0 if
    /// that branch is missing.
    /// </summary>
    public int GetArenaFlawlessWins()
    {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global"))
        {
            return 0;
        }
        return m_Statistics["arena"]["global"]["f_win"].AsInt;
    }

    public int GetArenaDeathlessWins()
    {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global"))
        {
            return 0;
        }
        return m_Statistics["arena"]["global"]["d_win"].AsInt;
    }

    public int GetArenaFlawlessWins(HeroType type)
    {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global") ||
            !m_Statistics["arena"]["global"].AsObject.ContainsKey("heroclass"))
        {
            return 0;
        }

        int ret = 0;
        var typeKey = StringBuffer.GetStringFromEnum(type);
        foreach (var i in m_Statistics["arena"]["global"]["heroclass"].AsObject.GetDictionary())
        {
            if (typeKey.Equals(i.Key))
            {
                ret += i.Value["f_win"].AsInt;
                break;
            }
        }

        return ret;
    }

    public int GetArenaFlawlessDeathlessWins(HeroType type)
    {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global") ||
            !m_Statistics["arena"]["global"].AsObject.ContainsKey("heroclass"))
        {
            return 0;
        }

        int ret = 0;
        var typeKey = StringBuffer.GetStringFromEnum(type);
        foreach (var i in m_Statistics["arena"]["global"]["heroclass"].AsObject.GetDictionary())
        {
            if (typeKey.Equals(i.Key))
            {
                ret += i.Value["fd_win"].AsInt;
                break;
            }
        }

        return ret;
    }

    public int GetArenaFlawlessDeathlessWins()
    {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global"))
        {
            return 0;
        }
        return m_Statistics["arena"]["global"]["fd_win"].AsInt;
    }

    public int GetArenaDeathlessWins(HeroType type)
    {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global") ||
            !m_Statistics["arena"]["global"].AsObject.ContainsKey("heroclass"))
        {
            return 0;
        }

        int ret = 0;
        var typeKey = StringBuffer.GetStringFromEnum(type);
        foreach (var i in m_Statistics["arena"]["global"]["heroclass"].AsObject.GetDictionary())
        {
            if (typeKey.Equals(i.Key))
            {
                ret += i.Value["d_win"].AsInt;
                break;
            }
        }

        return ret;
    }

    public int GetArenaLoses(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["lose"].AsInt;
    }

    public int GetArenaEscapes(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["escape"].AsInt;
    }

    public int GetArenaDraws(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["draw"].AsInt;
    }

    /// <summary>
    /// Counts win + lose + escape + draw. For example, 3 wins, 2 losses, 1 escape and 0 draws gives
    /// 6, while GetTotalFinishedArenaGames, which leaves out escapes, gives 5.
    /// </summary>
    public int GetTotalArenaGames(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        JSONClass arena = m_Statistics["arena"][name].AsObject;
        return arena["win"].AsInt + arena["lose"].AsInt + arena["escape"].AsInt + arena["draw"].AsInt;
    }

    public int GetTotalFinishedArenaGames(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        JSONClass arena = m_Statistics["arena"][name].AsObject;
        return arena["win"].AsInt + arena["lose"].AsInt + arena["draw"].AsInt;
    }

    public int GetArenaBuffHealTaken(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["buff_h"].AsInt;
    }

    public int GetArenaBuffArmorTaken(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["buff_a"].AsInt;
    }

    public int GetArenaBuffDamageTaken(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["buff_d"].AsInt;
    }

    public int GetArenaBuffSpeedTaken(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["buff_s"].AsInt;
    }

    public int GetArenaFlagCaptured(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["flag_c"].AsInt;
    }

    /// <summary>
    /// True when global or tut_v is absent, or when tut_v differs from TUTORIAL_VERSION. For
    /// example, a stored 1 against version 2 reports true.
    /// </summary>
    public bool IsTutorial()
    {
        return !m_Statistics.ContainsKey("global") ||
            !m_Statistics["global"].AsObject.ContainsKey("tut_v") ||
            (m_Statistics["global"]["tut_v"].AsInt != TUTORIAL_VERSION);
    }

    /// <summary>
    /// Stores only the version and leaves the per-arena flags under global/tut unchanged.
    /// </summary>
    public void TutorialComplete()
    {
        m_Statistics["global"]["tut_v"].AsInt = TUTORIAL_VERSION;
    }


    public int GetArenaFlagKilled(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["flag_k"].AsInt;
    }

    public int GetArenaFlagReturned(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["flag_r"].AsInt;
    }

    public int GetArenaTerritoryCaptured(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["terr_c"].AsInt;
    }

    public int GetArenaPVPKillsDuringCapturingTerritory(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }
        return m_Statistics["arena"][name]["terr_k"].AsInt;
    }

    public int GetDestroyedBuildings(BuildingType type)
    {
        return m_Statistics["global"]["destruction"][type.ToString()].AsInt;
    }

    /// <summary>
    /// Sums the destruction counts of three building types: Tower, FrostTower and Mortair.
    /// </summary>
    public int GetDestroyedDefenceBuildings()
    {
        return (
            GetDestroyedBuildings(BuildingType.Tower) +
            GetDestroyedBuildings(BuildingType.FrostTower) +
            GetDestroyedBuildings(BuildingType.Mortair)
        );
    }

    /// <summary>
    /// Checks the key first and returns 0 when it is absent.
    /// </summary>
    public int GetTransfersCount()
    {
        return m_Statistics["global"].AsObject.ContainsKey("transfers") ? m_Statistics["global"]["transfers"].AsInt : 0;
    }

    public int GetNameChangesCount()
    {
        return m_Statistics["global"]["name"].AsInt;
    }

    public int GetPaidNameChangesCount()
    {
        return m_Statistics["global"]["paid_name_change"].AsInt;
    }

    public int GetPromocodeRedeemCount()
    {
        return m_Statistics["global"]["code"].AsInt;
    }

    public int GetWinRateStatus()
    {
        return m_Statistics["global"]["w_rate_status"].AsInt;
    }

    /// <summary>
    /// The flags choose which parts are summed; both false returns 0. The PVP part comes from
    /// arena/&lt;name&gt; (global when null), and the PVE part from the global totals.
    /// </summary>
    public int GetAllDamageDealt(bool pvp, bool pve, string name = null)
    {
        int ret = 0;
        if (pvp)
        {
            ret += GetAllDamageDealtPVP(name);
        }
        if (pve)
        {
            ret += GetAllDamageDealtPVE(name);
        }

        return ret;
    }

    /// <summary>
    /// The per-hero version adds arena/global heroclass damage for PVP and global heroclass damage
    /// for PVE.
    /// </summary>
    public int GetAllDamageDealt(bool pvp, bool pve, HeroType type)
    {
        int ret = 0;
        if (pvp)
        {
            ret += GetAllDamageDealtPVP(type);
        }
        if (pve)
        {
            ret += GetAllDamageDealtPVE(type);
        }

        return ret;
    }

    /// <summary>
    /// An unknown arena name gives 0, and each of the three pm_dmg keys is added only if present.
    /// </summary>
    public int GetAllDamageDealtPVP(string name = null) {

        if(name == null) {
            name = "global";
        }

        var arenaObject = m_Statistics["arena"].AsObject;
        if(arenaObject.ContainsKey(name)) {
            var dataByArena = arenaObject[name].AsObject;
            return
                (dataByArena.ContainsKey("pm_dmg") ? dataByArena["pm_dmg"].AsInt : 0) +
                (dataByArena.ContainsKey("pm_dmg_m") ? dataByArena["pm_dmg_m"].AsInt : 0) +
                (dataByArena.ContainsKey("pm_dmg_b") ? dataByArena["pm_dmg_b"].AsInt : 0);
        }

        return 0;
    }

    /// <summary>
    /// Sums the hero's pm_dmg, pm_dmg_m and pm_dmg_b under arena/global/heroclass, counting any
    /// missing key as 0.
    /// </summary>
    public int GetAllDamageDealtPVP(HeroType heroType)
    {
        if (!m_Statistics.ContainsKey("arena") ||
            !m_Statistics["arena"].AsObject.ContainsKey("global") ||
            !m_Statistics["arena"]["global"].AsObject.ContainsKey("heroclass"))
        {
            return 0;
        }

        int damage = 0;
        string heroTyprKey = StringBuffer.GetStringFromEnum(heroType);
        foreach (var heroes in m_Statistics["arena"]["global"]["heroclass"].AsObject.GetDictionary())
        {
            if (heroTyprKey.Equals(heroes.Key))
            {
                JSONClass heroStats = heroes.Value.AsObject;
                damage += (heroStats.ContainsKey("pm_dmg") ? heroStats["pm_dmg"].AsInt : 0) +
                    (heroStats.ContainsKey("pm_dmg_m") ? heroStats["pm_dmg_m"].AsInt : 0) +
                    (heroStats.ContainsKey("pm_dmg_b") ? heroStats["pm_dmg_b"].AsInt : 0);
                break;
            }
        }

        return damage;
    }

    /// <summary>
    /// Sums the hero's em_dmg_b and em_dmg under global/heroclass, so outside the arena damage to
    /// players is included along with everything else.
    /// </summary>
    public int GetAllDamageDealtPVE(HeroType heroType)
    {
        if (!m_Statistics.ContainsKey("global") ||
            !m_Statistics["global"].AsObject.ContainsKey("heroclass"))
        {
            return 0;
        }

        int damage = 0;
        string heroTyprKey = StringBuffer.GetStringFromEnum(heroType);
        foreach(var heroes in m_Statistics["global"]["heroclass"].AsObject.GetDictionary()) {
            if(heroTyprKey.Equals(heroes.Key)) {
                JSONClass heroStats = heroes.Value.AsObject;
                damage += (heroStats.ContainsKey("em_dmg_b") ? heroStats["em_dmg_b"].AsInt : 0) +
                    (heroStats.ContainsKey("em_dmg") ? heroStats["em_dmg"].AsInt : 0);
                break;
            }
        }

        return damage;
    }

    /// <summary>
    /// Same pattern as the PVP damage sum, over the three pm_heal keys.
    /// </summary>
    public int GetAllHealDealtPVP(string name = null)
    {
        if (name == null)
        {
            name = "global";
        }

        var arenaObject = m_Statistics["arena"].AsObject;
        if (arenaObject.ContainsKey(name))
        {
            var dataByArena = arenaObject[name].AsObject;
            return
                (dataByArena.ContainsKey("pm_heal") ? dataByArena["pm_heal"].AsInt : 0) +
                (dataByArena.ContainsKey("pm_heal_m") ? dataByArena["pm_heal_m"].AsInt : 0) +
                (dataByArena.ContainsKey("pm_heal_b") ? dataByArena["pm_heal_b"].AsInt : 0);
        }

        return 0;
    }

    /// <summary>
    /// Adds the global em_dmg_b and em_dmg totals.
    /// </summary>
    public int GetAllDamageDealtPVE(string name = null)
    {
        return m_Statistics["global"]["em_dmg_b"].AsInt +
            m_Statistics["global"]["em_dmg"].AsInt;
    }

    /// <summary>
    /// Sums every in-app counter under global/inapps, whatever its id.
    /// </summary>
    public int GetAllInAppPurchasesCount()
    {
        int ret = 0;
        JSONClass data = m_Statistics["global"]["inapps"].AsObject;
        foreach (var t in data.GetDictionary())
        {
            ret += t.Value.AsInt;
        }

        return ret;
    }

    /// <summary>
    /// Strips the same prefix as AddInAppPurchase, then sums every key that starts with the result.
    /// For example, an id shortened to "pack" would match both "pack" and "pack_big".
    /// </summary>
    public int GetAllInappPurchasesCount(string originalId)
    {
        string id = GiveShortInAppId(originalId);
        int ret = 0;
        var data = m_Statistics["global"]["inapps"].AsObject;
        foreach(var kp in data.GetDictionary()) {
            if(kp.Key.StartsWith(id)) {
                ret += kp.Value.AsInt;
            }
        }
        return ret;
    }

    /// <summary>
    /// Walks the path from the root with ContainsKey at each step and returns null at the first
    /// missing key or non-object node. An empty path returns the root itself.
    /// </summary>
    private JSONNode GetStatisticsByPath(params string[] path)
    {
        JSONNode current = m_Statistics;

        for (int i = 0; i < path.Length; ++i)
        {
            JSONClass currentObj = current.AsObject;
            string key = path[i];
            if (currentObj != null && currentObj.ContainsKey(key))
            {
                current = currentObj[key];
            }
            else
            {
                return null;
            }
        }

        return current;
    }
}
