/*
 * Tracks arena wins for the configured arena and hero type. Each win event runs a completion check
 * against the win statistic, and PrepareToDestroy detaches the handler.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaWin : AchievementPlayerArenaProgress
{
    public AchievementArenaWin( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerArenaWin += PlayerHasProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();

        EventManager.m_PlayerArenaWin -= PlayerHasProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaWins(m_ArenaName, m_HeroType) : 0;
    }
}
