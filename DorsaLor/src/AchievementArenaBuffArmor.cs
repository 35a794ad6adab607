/*
 * Tracks how many armor buffs a player took in an arena. Each armor-buff event triggers a
 * completion check against that statistic, and PrepareToDestroy removes the handler again.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaBuffArmor : AchievementPlayerArenaProgress
{
    public AchievementArenaBuffArmor( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerArenaBuffArmorTaken += PlayerHasProgress;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();

        EventManager.m_PlayerArenaBuffArmorTaken -= PlayerHasProgress;
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaBuffArmorTaken(m_ArenaName) : 0;
    }
}
