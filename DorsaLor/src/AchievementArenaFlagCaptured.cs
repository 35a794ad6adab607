/*
 * Tracks flags a player captured in an arena. Each capture event runs a completion check that
 * compares the captured-flag statistic with the goal, and PrepareToDestroy detaches the handler.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaFlagCaptured : AchievementArenaFlagProgress
{
    public AchievementArenaFlagCaptured( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerCapturedTheFlag += PlayerHasFlagProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();
        EventManager.m_PlayerCapturedTheFlag -= PlayerHasFlagProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaFlagCaptured(m_ArenaName) : 0;
    }
}
