/*
 * Relays gameplay events to two audiences: most On* methods first call the matching static
 * EventManager method, then invoke this instance's delegate field if anything has subscribed.
 * Subscribers attach with += to the public Action fields, and the null checks let an event fire
 * with no subscribers. Two methods, OnResearchFinish and OnAddInfectedPlagueZone, skip the
 * EventManager call and reach only local subscribers. Some delegates receive their arguments in a
 * different order, or fewer of them, than the method that raises them.
 */
using System.Collections.Generic;
using System;
using DorsaLor.Info;

public class LocalEventManager
{
    /// <summary>
    /// Receives (player, target, amount), whereas OnPlayerMadeDamage takes the amount before the
    /// target; the heal delegate below follows the same order.
    /// </summary>
    public Action<GamePlayer, BaseObject, int> m_GamePlayerMadeDamage;
    public Action<GamePlayer, BaseObject, int> m_GamePlayerMadeHeal;

    public Action<PlayerInfo> m_PlayerInit;
    /// <summary>
    /// Receives the killer, the victim and the list passed in as supList, unchanged.
    /// </summary>
    public Action<GamePlayer, GamePlayer, List<GamePlayer>> m_GamePlayerKilledGamePlayer;
    public Action<GamePlayer> m_PlayerDied;
    public Action<GamePlayer> m_HeroResearchFinish;
    /// <summary>
    /// Receives the spell first and the damaged player second; the damage amount is not passed on.
    /// </summary>
    public Action<ElementBase, GamePlayer> m_SomeoneDamagedPlayer;
    public Action<BuildingBase> m_ConstructionCallback;
    public Action<HexGridSphereWithSkirts.PointInfoSkirt> m_OnAddInProgressPlagueZone;
    public Action<HexGridSphereWithSkirts.PointInfoSkirt> m_OnAddInfectedPlagueZone;

    /// <summary>
    /// Receives the killer, the victim and the streak count from OnPlayerStreakKilledPlayer.
    /// </summary>
    public Action<GamePlayer, GamePlayer, int> m_PlayerStreakPlayerGP;

    /// <summary>
    /// The flag delegates pair the acting player's info with the flag; only m_ReturnedTheFlag
    /// carries no player.
    /// </summary>
    public Action<PlayerInfo, ArenaFlag> m_PlayerCapturedTheFlag;
    public Action<PlayerInfo, ArenaFlag> m_PlayerKilledFlagCarrier;
    public Action<PlayerInfo, ArenaFlag> m_PlayerReturnedTheFlag;
    public Action<ArenaFlag> m_ReturnedTheFlag;
    public Action<PlayerInfo, ArenaFlag> m_PlayerTookTheFlag;
    public Action<PlayerInfo, ArenaFlag> m_PlayerDropTheFlag;

    /// <summary>
    /// The global EventManager call runs before local subscribers are invoked, and the amount and
    /// target swap places when the delegate is called.
    /// </summary>
    public void OnPlayerMadeDamage(GamePlayer player, int damage, BaseObject target)
    {
        EventManager.OnPlayerMadeDamage(player, damage, target);

        if (m_GamePlayerMadeDamage != null)
        {
            m_GamePlayerMadeDamage(player, target, damage);
        }
    }

    public void OnPlayerMadeHeal(GamePlayer player, int heal, BaseObject target)
    {
        EventManager.OnPlayerMadeHeal(player, heal, target);

        if (m_GamePlayerMadeHeal != null)
        {
            m_GamePlayerMadeHeal(player, target, heal);
        }
    }

    public void OnPlayerInit(PlayerInfo player)
    {
        EventManager.OnPlayerInit(player);

        if (m_PlayerInit != null)
        {
            m_PlayerInit(player);
        }
    }

    public void OnPlayerKilledPlayer(GamePlayer killer, GamePlayer victim, List<GamePlayer> supList)
    {
        EventManager.OnPlayerKilledPlayer(killer, victim, supList);

        if (m_GamePlayerKilledGamePlayer != null)
        {
            m_GamePlayerKilledGamePlayer(killer, victim, supList);
        }
    }

    public void OnPlayerDied(GamePlayer player)
    {
        EventManager.OnPlayerDied(player);

        if (m_PlayerDied != null)
        {
            m_PlayerDied(player);
        }
    }

    /// <summary>
    /// Only local subscribers are told, and they get just the player; talent is not passed along.
    /// </summary>
    public void OnResearchFinish(GamePlayer player, TalentBase talent)
    {
        if (m_HeroResearchFinish != null)
        {
            m_HeroResearchFinish(player);
        }
    }

    /// <summary>
    /// EventManager gets the damage amount, while local subscribers get only the spell and the
    /// player.
    /// </summary>
    public void OnPlayerReceivedDamage(GamePlayer player, int damage, ElementBase spell)
    {
        EventManager.OnPlayerReceivedDamage(player, damage, spell);
        if (m_SomeoneDamagedPlayer != null)
        {
            m_SomeoneDamagedPlayer(spell, player);
        }
    }

    public void OnPlayerConstructedBuilding(BuildingBase building)
    {
        EventManager.OnPlayerConstructedBuilding(building);

        if (m_ConstructionCallback != null)
        {
            m_ConstructionCallback(building);
        }
    }

    public void OnAddInProgressPlagueZone(HexGridSphereWithSkirts.PointInfoSkirt sk)
    {
        EventManager.OnAddInProgressPlagueZone(sk);

        if (m_OnAddInProgressPlagueZone != null)
        {
            m_OnAddInProgressPlagueZone(sk);
        }
    }

    /// <summary>
    /// Unlike OnAddInProgressPlagueZone, this makes no EventManager call and notifies local
    /// subscribers only.
    /// </summary>
    public void OnAddInfectedPlagueZone(HexGridSphereWithSkirts.PointInfoSkirt sk)
    {
        if (m_OnAddInfectedPlagueZone != null)
        {
            m_OnAddInfectedPlagueZone(sk);
        }
    }

    public void OnPlayerStreakKilledPlayer(GamePlayer killer, GamePlayer victim, int streak)
    {
        EventManager.OnPlayerStreakKilledPlayer(killer, victim, streak);

        if (m_PlayerStreakPlayerGP != null)
        {
            m_PlayerStreakPlayerGP(killer, victim, streak);
        }
    }

    public void OnArenaFlagWasCaptured(PlayerInfo player, ArenaFlag flag)
    {
        EventManager.OnArenaFlagWasCaptured(player, flag);

        if (m_PlayerCapturedTheFlag != null)
        {
            m_PlayerCapturedTheFlag(player, flag);
        }
    }

    public void OnArenaFlagCarrierWasKilled(PlayerInfo player, ArenaFlag flag)
    {
        EventManager.OnArenaFlagCarrierWasKilled(player, flag);

        if (m_PlayerKilledFlagCarrier != null)
        {
            m_PlayerKilledFlagCarrier(player, flag);
        }
    }

    public void OnArenaFlagWasReturned(PlayerInfo player, ArenaFlag flag)
    {
        EventManager.OnArenaFlagWasReturned(player, flag);

        if (m_PlayerReturnedTheFlag != null)
        {
            m_PlayerReturnedTheFlag(player, flag);
        }
    }

    /// <summary>
    /// Overload for a flag return with no player; it feeds m_ReturnedTheFlag rather than
    /// m_PlayerReturnedTheFlag.
    /// </summary>
    public void OnArenaFlagWasReturned(ArenaFlag flag)
    {
        EventManager.OnArenaFlagWasReturned(flag);

        if (m_ReturnedTheFlag != null)
        {
            m_ReturnedTheFlag(flag);
        }
    }

    public void OnArenaFlagWasTaken(PlayerInfo player, ArenaFlag flag)
    {
        EventManager.OnArenaFlagWasTaken(player, flag);

        if (m_PlayerTookTheFlag != null)
        {
            m_PlayerTookTheFlag(player, flag);
        }
    }

    public void OnArenaFlagFlagWasDropped(PlayerInfo player, ArenaFlag flag)
    {
        EventManager.OnArenaFlagFlagWasDropped(player, flag);

        if (m_PlayerDropTheFlag != null)
        {
            m_PlayerDropTheFlag(player, flag);
        }
    }   
}
