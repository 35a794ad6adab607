/*
 * Tracks kills of flag carriers in an arena. Each such kill event runs a completion check against
 * the flag-kill statistic, and PrepareToDestroy detaches the handler again.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaFlagKilled : AchievementArenaFlagProgress
{
    public AchievementArenaFlagKilled( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerKilledFlagCarrier += PlayerHasFlagProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();
        EventManager.m_PlayerKilledFlagCarrier -= PlayerHasFlagProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaFlagKilled(m_ArenaName) : 0;
    }
}
