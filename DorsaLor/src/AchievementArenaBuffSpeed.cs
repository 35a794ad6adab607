/*
 * Tracks how many speed buffs a player took in an arena. Each speed-buff event triggers a
 * completion check against that statistic, and PrepareToDestroy removes the handler again.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaBuffSpeed : AchievementPlayerArenaProgress
{
    public AchievementArenaBuffSpeed( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerArenaBuffSpeedTaken += PlayerHasProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();

        EventManager.m_PlayerArenaBuffSpeedTaken -= PlayerHasProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaBuffSpeedTaken(m_ArenaName) : 0;
    }
}
