/*
 * Tracks flags a player returned in an arena, and each return event runs a completion check.
 * Unlike the sibling classes, GetProgress also treats a null player as zero progress.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaFlagReturned : AchievementArenaFlagProgress
{
    public AchievementArenaFlagReturned( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerReturnedTheFlag += PlayerHasFlagProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();
        EventManager.m_PlayerReturnedTheFlag -= PlayerHasFlagProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player != null && player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaFlagReturned(m_ArenaName) : 0;
    }
}
