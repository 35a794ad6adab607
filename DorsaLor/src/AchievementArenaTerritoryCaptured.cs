/*
 * Tracks territories a player captured in an arena. Each capture event runs a completion check
 * that compares the captured-territory statistic with the goal, and PrepareToDestroy detaches the
 * handler.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaTerritoryCaptured : AchievementArenaTerritoryProgress
{
    public AchievementArenaTerritoryCaptured( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerCapturedTheTerritory += PlayerHasTerritoryProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();
        EventManager.m_PlayerCapturedTheTerritory -= PlayerHasTerritoryProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaTerritoryCaptured(m_ArenaName) : 0;
    }
}
