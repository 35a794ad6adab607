/*
 * Tracks kills made while capturing territory in an arena. Each such kill checks the killer's
 * statistic against the goal, and PrepareToDestroy detaches the handler.
 */
using UnityEngine;
using DorsaLor.Info;

public class AchievementPvpKillsDuringCapturingTerritory : AchievementPlayerArenaProgress
{
    public AchievementPvpKillsDuringCapturingTerritory( SimpleJSONExt.JSONClass json ) : base( json )
    {
        EventManager.m_PlayerKilledPlayerDuringCapturingTerritory += PlayerKilledPlayer;
    }

    public override int GetProgress(PlayerInfo player)
    {
        if( player.PlayerStatistics != null )
        {
            return player.PlayerStatistics.GetArenaPVPKillsDuringCapturingTerritory(m_ArenaName);
        }

        return 0;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();

        EventManager.m_PlayerKilledPlayerDuringCapturingTerritory -= PlayerKilledPlayer;
    }

    private void PlayerKilledPlayer(PlayerInfo killer, PlayerInfo victim)
    {
        // Only the killer is checked, never the victim.
        CheckForCompilation(killer);
    }
}
