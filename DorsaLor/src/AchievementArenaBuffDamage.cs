/*
 * Tracks how many damage buffs a player took in an arena. Each damage-buff event runs a completion
 * check that compares this statistic with the goal, and PrepareToDestroy removes the handler.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaBuffDamage : AchievementPlayerArenaProgress
{
    public AchievementArenaBuffDamage( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerArenaBuffDamageTaken += PlayerHasProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();

        EventManager.m_PlayerArenaBuffDamageTaken -= PlayerHasProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaBuffDamageTaken(m_ArenaName) : 0;
    }
}
