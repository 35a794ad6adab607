/*
 * Tracks flawless wins for the configured arena and hero type. It listens to the general arena-win
 * event, so every win triggers a check, but only the flawless count decides completion.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementArenaFlawlessWin : AchievementPlayerArenaProgress
{
    public AchievementArenaFlawlessWin( SimpleJSONExt.JSONClass json ) : base( json )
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
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetArenaFlawlessWins(m_ArenaName, m_HeroType) : 0;
    }
}
