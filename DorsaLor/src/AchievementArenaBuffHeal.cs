/*
 * Tracks how many heal buffs a player took in an arena. Each heal-buff event triggers a completion
 * check against that statistic, and PrepareToDestroy removes the handler again.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaBuffHeal : AchievementPlayerArenaProgress
{
    public AchievementArenaBuffHeal( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerArenaBuffHealTaken += PlayerHasProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();

        EventManager.m_PlayerArenaBuffHealTaken -= PlayerHasProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaBuffHealTaken(m_ArenaName) : 0;
    }
}
