/*
 * Records gameplay outcomes into each player's PlayerStatistics and relays them to static Action
 * listeners, all through static On… methods that other code calls directly. Each handler first
 * updates the counters, guarded either by CanUpdateStatistics or by a plain null check on
 * PlayerStatistics, and then invokes its matching field if anything is subscribed. Some handlers
 * only update counters and some only relay. Kill and streak events are raised twice, once with
 * PlayerInfo arguments and then with GamePlayer arguments, so both kinds of listener see the same
 * event. Callers must pass non-null players, because every handler reads the player before any
 * check.
 */
using System.Collections.Generic;
using System;
using DorsaLor.Info;
using DorsaLor.League;

/// <summary>
/// Global event hub. It updates the player's PlayerStatistics first and then raises the static
/// listeners, so listeners already see the new counts. The fields are static, so subscriptions
/// outlive any single match.
/// </summary>
public class EventManager
{
    public delegate void EventWithNoParameters();

    /// <summary>
    /// Damage and heal listeners get only the player and the amount. The target and hero type go to
    /// statistics only.
    /// </summary>
    public static Action<PlayerInfo, int> m_PlayerMadeDamage;
    public static Action<PlayerInfo, int> m_PlayerMadeHeal;

    /// <summary>
    /// Paired with m_PlayerKilledPlayerGP below. OnPlayerKilledPlayer raises this PlayerInfo
    /// version first, and its supporter list can differ from the GamePlayer version's.
    /// </summary>
    public static Action<PlayerInfo, PlayerInfo, List<PlayerInfo>> m_PlayerKilledPlayer;
    public static Action<GamePlayer, GamePlayer, List<GamePlayer>> m_PlayerKilledPlayerGP;

    public static Action<PlayerInfo> m_PlayerArenaWin;
    /// <summary>
    /// Raised by OnPlayerStreakKilledPlayer together with m_PlayerStreakPlayerGP.
    /// m_PlayerKillingSpree has the same signature but is raised only by OnPlayerKillingSpree,
    /// which touches no statistics.
    /// </summary>
    public static Action<PlayerInfo, PlayerInfo, int> m_PlayerStreakPlayer;
    public static Action<GamePlayer, GamePlayer, int> m_PlayerStreakPlayerGP;
    public static Action<GamePlayer, GamePlayer, int> m_PlayerKillingSpree;
    public static Action<GamePlayer, GamePlayer> m_PlayerMadeAce;
    /// <summary>
    /// Both plague zone events are keyed by a grid point and are only relayed; nothing here records
    /// them.
    /// </summary>
    public static Action<HexGridSphereWithSkirts.PointInfoSkirt> m_OnAddInProgressPlagueZone;
    public static Action<HexGridSphereWithSkirts.PointInfoSkirt> m_OnAddInfectedPlagueZone;

    public static Action<PlayerInfo, TerritoryFlag> m_PlayerCapturedTheTerritory;
    public static Action<PlayerInfo, PlayerInfo> m_PlayerKilledPlayerDuringCapturingTerritory;

    public static Action<PlayerInfo, ArenaFlag> m_PlayerCapturedTheFlag;
    public static Action<PlayerInfo, ArenaFlag> m_PlayerKilledFlagCarrier;
    public static Action<PlayerInfo, ArenaFlag> m_PlayerReturnedTheFlag;
    /// <summary>
    /// Raised only by the one-argument OnArenaFlagWasReturned overload. The two-argument overload
    /// raises m_PlayerReturnedTheFlag instead, so a listener that wants every return must subscribe
    /// to both.
    /// </summary>
    public static Action<ArenaFlag> m_ReturnedTheFlag;
    public static Action<PlayerInfo, ArenaFlag> m_PlayerTookTheFlag;
    public static Action<PlayerInfo, ArenaFlag> m_PlayerDropTheFlag;

    public static Action<PlayerInfo> m_PlayerArenaBuffHealTaken;
    public static Action<PlayerInfo> m_PlayerArenaBuffArmorTaken;
    public static Action<PlayerInfo> m_PlayerArenaBuffDamageTaken;
    public static Action<PlayerInfo> m_PlayerArenaBuffSpeedTaken;


    /// <summary>
    /// Listeners get the mob but not the game type, which goes to statistics only.
    /// </summary>
    public static Action<PlayerInfo, GameMobBase> m_PlayerKilledMob;
    
    public static Action<PlayerInfo, BuildingBase> m_PlayerDestroyedBuilding;

    public static Action<GamePlayer> m_PlayerDied;
    public static Action<PlayerInfo> m_PlayerInit;

    /// <summary>
    /// Collected magic has a listener. Spent magic, recorded by OnSpendMagic, has none.
    /// </summary>
    public static Action<PlayerInfo, int> m_CollectMagic;
    public static Action<PlayerInfo> m_PlayerAttackWin;
    /// <summary>
    /// Raised by OnPlanetAttackSteal only for PriceType.Magic steals.
    /// </summary>
    public static Action<PlayerInfo, int> m_StealMagic;
    public static Action<GamePlayer, ElementBase> m_PlayerUsedSpell;
    public static Action<PlayerInfo> m_PlayerGotChest;

    public static Action<BuildingBase> m_ConstructionCallback;
    public static Action<GamePlayer, GamePlayer> m_AnnounceFirstBlood;

    /// <summary>
    /// Relayed by OnPlayerReachedLeague without any statistics update.
    /// </summary>
    public static Action<PlayerInfo, League> m_LeagueReached;

    public static Action<PlayerInfo> m_CharacterCreated;
    public static Action<PlayerInfo> m_PlayerChangedName;

    public static Action<PlayerInfo> m_PlayerRedeemedPromocode;

    /// <summary>
    /// Carries the quest id unchanged from OnQuestCompleted.
    /// </summary>
    public static Action<PlayerInfo, int> m_QuestCompleted;
    
    /// <summary>
    /// Statistics count only away from the player's own planet and only when statistics exist. The
    /// arena, flag, buff, magic and planet-attack handlers check just for null statistics, so they
    /// also count on the player's own planet.
    /// </summary>
    public static bool CanUpdateStatistics(PlayerInfo player)
    {
        // IsOnMyPlanet is called first, so a null player throws here rather than returning false.
        // Because of short-circuiting, statistics are not looked at on the own planet. Example: a
        // player on their own planet with statistics gives false, and the same player elsewhere
        // gives true.
        return !player.IsOnMyPlanet() && player.PlayerStatistics != null;
    }

    /// <summary>
    /// The target and the GamePlayer's hero type reach statistics only. The listener is raised even
    /// when the statistics update was skipped.
    /// </summary>
    public static void OnPlayerMadeDamage(GamePlayer player, int damage, BaseObject target)
    {
        PlayerInfo mPlayer = player.GetPlayerInfo();
        if (CanUpdateStatistics(mPlayer))
        {
            mPlayer.PlayerStatistics.AddMadeDamage(damage, target, player.m_HeroType);
        }

        // The null check lets the call run when nobody has subscribed. Invoking a null Action
        // would throw.
        if (m_PlayerMadeDamage != null)
        {
            m_PlayerMadeDamage(mPlayer, damage);
        }
    }

    public static void OnPlayerMadeHeal(GamePlayer player, int heal, BaseObject target)
    {
        PlayerInfo mPlayer = player.GetPlayerInfo();
        if (CanUpdateStatistics(mPlayer))
        {
            mPlayer.PlayerStatistics.AddMadeHeal(heal, target);
        }

        if (m_PlayerMadeHeal != null)
        {
            m_PlayerMadeHeal(mPlayer, heal);
        }
    }

    /// <summary>
    /// Takes a PlayerInfo directly. Received heal only updates statistics and has no listener.
    /// </summary>
    public static void OnPlayerReceivedHeal(PlayerInfo player, int heal, BaseObject target)
    {
        if (CanUpdateStatistics(player))
        {
            player.PlayerStatistics.AddReceivedHeal(heal, target);
        }
    }

    public static void OnPlayerKilledPlayer(GamePlayer killer, GamePlayer victim, List<GamePlayer> supList)
    {
        PlayerInfo mKiller = killer.GetPlayerInfo();
        // Stays null unless the killer's statistics can be updated. In that case
        // m_PlayerKilledPlayer listeners receive a null supporter list even when supList has
        // entries.
        List<PlayerInfo> supListInfos = null;
        if (CanUpdateStatistics(mKiller))
        {
            // The kill is recorded with both the killer's and the victim's hero types.
            mKiller.PlayerStatistics.AddPVPKill(killer.m_HeroType, victim.m_HeroType);
            // Supporters are credited only inside the killer's check. A supporter on a valid match
            // gets nothing when the killer's own statistics are excluded.
            if (supList != null)
            {
                // A non-null but empty supList produces an empty list here, not null. Only a
                // skipped killer or a null supList leaves supListInfos null.
                supListInfos = new List<PlayerInfo>();
                for (int i = 0; i < supList.Count; i++)
                {
                    // Each supporter entry must be non-null, since GetPlayerInfo is called on it.
                    PlayerInfo sup = supList[i].GetPlayerInfo();
                    // Every supporter is added to the list, even those whose own statistics are
                    // not updated.
                    supListInfos.Add(sup);
                    if (CanUpdateStatistics(sup))
                    {
                        sup.PlayerStatistics.AddPVPSupport(supList[i].m_HeroType);
                    }
                }
            }
        }

        if (m_PlayerKilledPlayer != null)
        {
            // The victim's PlayerInfo is fetched only when a listener exists.
            m_PlayerKilledPlayer(mKiller, victim.GetPlayerInfo(), supListInfos);
        }

        // The GamePlayer-level listeners always get the original supList, which may be null.
        if (m_PlayerKilledPlayerGP != null)
        {
            m_PlayerKilledPlayerGP(killer, victim, supList);
        }
    }

    public static void OnAddInProgressPlagueZone(HexGridSphereWithSkirts.PointInfoSkirt key)
    {
        if (m_OnAddInProgressPlagueZone != null)
        {
            m_OnAddInProgressPlagueZone(key);
        }
    }

    public static void OnAddInfectedPlagueZone(HexGridSphereWithSkirts.PointInfoSkirt key)
    {
        if (m_OnAddInfectedPlagueZone != null)
        {
            m_OnAddInfectedPlagueZone(key);
        }
    }

    /// <summary>
    /// deaths defaults to 1, so the deathless flawless win is recorded only when the caller passes
    /// 0 explicitly. Example: flawless true with no deaths argument records the win and the
    /// flawless win, but not the deathless one.
    /// </summary>
    public static void OnArenaWin(PlayerInfo player, HeroType heroType, bool flawless, int deaths = 1)
    {
        if (player.PlayerStatistics != null)
        {
            // deaths is recorded with every win, whether or not the win is flawless.
            player.PlayerStatistics.AddArenaWin(heroType, deaths);

            if (flawless)
            {
                player.PlayerStatistics.AddArenaFlawlessWin(heroType);

                // The deathless counter needs both flawless and deaths equal to 0. Example:
                // flawless false with deaths 0 records only AddArenaWin with 0.
                if (deaths == 0)
                {
                    player.PlayerStatistics.AddArenaFlawlessDeathlessWin(heroType);
                }
            }
        }
        // The listener is raised even when statistics are null. It gets the player but not the
        // hero type, the flawless flag or the death count.
        if (m_PlayerArenaWin != null)
        {
            m_PlayerArenaWin(player);
        }
    }

    /// <summary>
    /// Lose, escape and draw only update statistics and notify no listeners.
    /// </summary>
    public static void OnArenaLose(PlayerInfo player, HeroType heroType)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaLose(heroType);
        }
    }

    public static void OnArenaEscape(PlayerInfo player)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaEscape();
        }
    }

    public static void OnArenaDraw(PlayerInfo player)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaDraw();
        }
    }

    public static void OnPlayerStreakKilledPlayer(GamePlayer killer, GamePlayer victim, int streak)
    {
        PlayerInfo mKiller = killer.GetPlayerInfo();
        if (CanUpdateStatistics(mKiller))
        {
            // Only the streak length is recorded. The victim is passed to listeners only.
            mKiller.PlayerStatistics.AddStreakKill(streak);
        }

        // The PlayerInfo listener runs before the GamePlayer one, matching the order in
        // OnPlayerKilledPlayer.
        if (m_PlayerStreakPlayer != null)
        {
            m_PlayerStreakPlayer(mKiller, victim.GetPlayerInfo(), streak);
        }

        if (m_PlayerStreakPlayerGP != null)
        {
            m_PlayerStreakPlayerGP(killer, victim, streak);
        }
    }

    /// <summary>
    /// The killing spree, ace and first blood events carry no statistics. They only relay to
    /// listeners.
    /// </summary>
    public static void OnPlayerKillingSpree(GamePlayer killer, GamePlayer victim, int streak)
    {
        if (m_PlayerKillingSpree != null)
        {
            m_PlayerKillingSpree(killer, victim, streak);
        }
    }

    public static void OnPlayerMadeAce(GamePlayer killer, GamePlayer victim)
    {
        if (m_PlayerMadeAce != null)
        {
            m_PlayerMadeAce(killer, victim);
        }
    }

    //***************************
    public static void OnArenaTerritoryWasCaptured(PlayerInfo player, TerritoryFlag flag)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaCaptureTheTerritory();
        }
        if (m_PlayerCapturedTheTerritory != null)
        {
            m_PlayerCapturedTheTerritory(player, flag);
        }
    }

    public static void OnPlayerKilledPlayerDuringCapturingTerritory(PlayerInfo killer, PlayerInfo victim)
    {
        // Unlike the other arena handlers, this one goes through CanUpdateStatistics, so these
        // kills are not counted on the player's own planet.
        if (CanUpdateStatistics(killer))
        {
            killer.PlayerStatistics.AddPVPKillDuringCapturingTerritory();
        }
        if (m_PlayerKilledPlayerDuringCapturingTerritory != null)
        {
            m_PlayerKilledPlayerDuringCapturingTerritory(killer, victim);
        }
    }

    public static void OnArenaFlagWasCaptured(PlayerInfo player, ArenaFlag flag)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaCaptureTheFlag();
        }

        if (m_PlayerCapturedTheFlag != null)
        {
            m_PlayerCapturedTheFlag(player, flag);
        }
    }

    public static void OnArenaFlagCarrierWasKilled(PlayerInfo player, ArenaFlag flag)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaKillFlagCarrier();
        }

        if (m_PlayerKilledFlagCarrier != null)
        {
            m_PlayerKilledFlagCarrier(player, flag);
        }
    }

    public static void OnArenaFlagWasReturned(PlayerInfo player, ArenaFlag flag)
    {
        // Unlike the other flag handlers, player may be null here, for a return without a player.
        // Listeners can then receive a null PlayerInfo.
        if (player != null && player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaReturnTheFlag();
        }

        if (m_PlayerReturnedTheFlag != null)
        {
            m_PlayerReturnedTheFlag(player, flag);
        }
    }

    /// <summary>
    /// Used for a return with no player at all. It touches no statistics.
    /// </summary>
    public static void OnArenaFlagWasReturned(ArenaFlag flag)
    {
        if (m_ReturnedTheFlag != null)
        {
            m_ReturnedTheFlag(flag);
        }
    }

    public static void OnArenaFlagWasTaken(PlayerInfo player, ArenaFlag flag)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaTakeTheFlag();
        }

        if (m_PlayerTookTheFlag != null)
        {
            m_PlayerTookTheFlag(player, flag);
        }
    }

    /// <summary>
    /// A drop increments the died-with-flag counter, then m_PlayerDropTheFlag is raised.
    /// </summary>
    public static void OnArenaFlagFlagWasDropped(PlayerInfo player, ArenaFlag flag)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaDiedWithFlag();
        }

        if (m_PlayerDropTheFlag != null)
        {
            m_PlayerDropTheFlag(player, flag);
        }
    }

    /// <summary>
    /// The four buff handlers share one shape: increment their own counter when statistics exist,
    /// then raise their own listener.
    /// </summary>
    public static void OnArenaBuffHealTaken(PlayerInfo player)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaBuffHeal();
        }

        if (m_PlayerArenaBuffHealTaken != null)
        {
            m_PlayerArenaBuffHealTaken(player);
        }
    }

    public static void OnArenaBuffArmorTaken(PlayerInfo player)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaBuffArmor();
        }

        if (m_PlayerArenaBuffArmorTaken != null)
        {
            m_PlayerArenaBuffArmorTaken(player);
        }
    }

    public static void OnArenaBuffDamageTaken(PlayerInfo player)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaBuffDamage();
        }

        if (m_PlayerArenaBuffDamageTaken != null)
        {
            m_PlayerArenaBuffDamageTaken(player);
        }
    }

    public static void OnArenaBuffSpeedTaken(PlayerInfo player)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddArenaBuffSpeed();
        }

        if (m_PlayerArenaBuffSpeedTaken != null)
        {
            m_PlayerArenaBuffSpeedTaken(player);
        }
    }

    public static void OnPlayerKilledMob(PlayerInfo player, GameMobBase mob, GameManager.GameType gType)
    {
        if (CanUpdateStatistics(player))
        {
            // Only the game type is recorded; the mob object itself goes only to listeners.
            player.PlayerStatistics.AddMobKill(gType);
        }

        if (m_PlayerKilledMob != null)
        {
            m_PlayerKilledMob(player, mob);
        }
    }

    public static void OnPlayerDestroyedBuilding(PlayerInfo player, BuildingBase building)
    {
        if (CanUpdateStatistics(player))
        {
            // The building object is handed to statistics and to listeners alike.
            player.PlayerStatistics.AddBuildingDestruction(building);
        }

        if (m_PlayerDestroyedBuilding != null)
        {
            m_PlayerDestroyedBuilding(player, building);
        }
    }

    public static void OnPlayerDied(GamePlayer player)
    {
        PlayerInfo mPlayer = player.GetPlayerInfo();
        if (CanUpdateStatistics(mPlayer))
        {
            // The death is counted for the dying player. Listeners receive the GamePlayer, not its
            // PlayerInfo.
            mPlayer.PlayerStatistics.AddDeath();
        }

        if (m_PlayerDied != null)
        {
            m_PlayerDied(player);
        }
    }

    /// <summary>
    /// Relay only. No statistics are touched when a player is initialised.
    /// </summary>
    public static void OnPlayerInit(PlayerInfo player)
    {
        if (m_PlayerInit != null)
        {
            m_PlayerInit(player);
        }
    }

    /// <summary>
    /// Damage is attributed to spell.m_Parent, so spell must not be null. No global listener is
    /// raised for received damage.
    /// </summary>
    public static void OnPlayerReceivedDamage(GamePlayer player, int damage, ElementBase spell)
    {
        PlayerInfo mPlayer = player.GetPlayerInfo();
        if (CanUpdateStatistics(mPlayer))
        {
            // spell.m_Parent is read only inside this check. A null spell therefore throws only
            // when statistics can be updated.
            mPlayer.PlayerStatistics.AddReceivedDamage(damage, spell.m_Parent);
        }
    }

    /// <summary>
    /// Spending has no listener and no planet check, so it is counted wherever the player is.
    /// </summary>
    public static void OnSpendMagic(PlayerInfo player, int amount)
    {
        // A zero amount is not recorded. Other amounts, including negative ones, are passed
        // through.
        if (player.PlayerStatistics != null && amount != 0)
        {
            player.PlayerStatistics.AddSpentMagic(amount);
        }
    }

    public static void OnCollectMagic(PlayerInfo player, int amount)
    {
        if (player.PlayerStatistics != null)
        {
            // Unlike spending, a zero amount is recorded here too, and listeners are notified with
            // it.
            player.PlayerStatistics.AddCollectedMagic(amount);
        }

        if (m_CollectMagic != null)
        {
            m_CollectMagic(player, amount);
        }
    }

    public static void OnPlanetAttackWin(PlayerInfo player, HeroType heroType, bool perc100)
    {
        if (player.PlayerStatistics != null)
        {
            // The full-capture flag perc100 goes to statistics only. Listeners receive just the
            // player.
            player.PlayerStatistics.AddPlanetAttackWin(heroType, perc100);
        }

        if (m_PlayerAttackWin != null)
        {
            m_PlayerAttackWin(player);
        }
    }

    /// <summary>
    /// A planet attack loss only updates statistics and has no listener.
    /// </summary>
    public static void OnPlanetAttackLose(PlayerInfo player, HeroType heroType)
    {
        if (player.PlayerStatistics != null)
        {
            player.PlayerStatistics.AddPlanetAttackLose(heroType);
        }
    }

    public static void OnPlanetAttackSteal(PlayerInfo player, HeroType heroType, PriceType type, int amount)
    {
        if (player.PlayerStatistics != null)
        {
            // The statistics call takes its arguments in a different order from this method: price
            // type, amount, then hero type.
            player.PlayerStatistics.AddPlanetPlanetAttackSteal(type, amount, heroType);
        }

        // Steals of any price type are counted. Only magic steals reach m_StealMagic listeners,
        // and they get the same amount that was recorded.
        if (type == PriceType.Magic)
        {
            if (m_StealMagic != null)
            {
                m_StealMagic(player, amount);
            }
        }
    }

    public static void OnSpellWasUsed(GamePlayer player, ElementBase spell, bool changeStatistics)
    {
        // Callers decide whether this use counts toward statistics. Listeners are notified either
        // way.
        if (changeStatistics)
        {
            // GetPlayerInfo is called only when statistics are requested. The check is a plain
            // null test, so spell use counts even on the player's own planet.
            PlayerInfo mPlayer = player.GetPlayerInfo();
            if (mPlayer.PlayerStatistics != null)
            {
                mPlayer.PlayerStatistics.AddSpellUse(spell);
            }
        }

        if (m_PlayerUsedSpell != null)
        {
            m_PlayerUsedSpell(player, spell);
        }
    }

    public static void OnChestGotten(PlayerInfo player)
    {
        if (player.PlayerStatistics != null)
        {
            // This is the only counter that is given the player's own id.
            player.PlayerStatistics.IncChestsGotten(player.PlayerId);
        }

        if (m_PlayerGotChest != null)
        {
            m_PlayerGotChest(player);
        }
    }

    /// <summary>
    /// Relay only. The builder is not passed along, and construction is not recorded in statistics.
    /// </summary>
    public static void OnPlayerConstructedBuilding(BuildingBase building)
    {
        if (m_ConstructionCallback != null)
        {
            m_ConstructionCallback(building);
        }
    }

    /// <summary>
    /// Relay only, announced separately from the kill events.
    /// </summary>
    public static void OnPlayerMadeFirstBlood(GamePlayer killer, GamePlayer victim)
    {
        if (m_AnnounceFirstBlood != null)
        {
            m_AnnounceFirstBlood(killer, victim);
        }
    }

    /// <summary>
    /// League changes are not recorded here. Listeners alone handle them.
    /// </summary>
    public static void OnPlayerReachedLeague(PlayerInfo player, League league)
    {
        if (m_LeagueReached != null)
        {
            m_LeagueReached(player, league);
        }
    }

    public static void OnCharacterCreated(PlayerInfo player)
    {
        if (m_CharacterCreated != null)
        {
            m_CharacterCreated(player);
        }
    }
    
    public static void OnPlayerChangedName(PlayerInfo player)
    {
        if (m_PlayerChangedName != null)
        {
            m_PlayerChangedName(player);
        }
    }

    public static void OnPlayerRedeemedPromocode(PlayerInfo player)
    {
        if (m_PlayerRedeemedPromocode != null)
        {
            m_PlayerRedeemedPromocode(player);
        }
    }

    /// <summary>
    /// Relay only. Completing a quest updates no statistics in this class.
    /// </summary>
    public static void OnQuestCompleted(PlayerInfo player, int questId)
    {
        if (m_QuestCompleted != null)
        {
            m_QuestCompleted(player, questId);
        }
    }
    
}
