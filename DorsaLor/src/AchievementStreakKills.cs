/*
 * Tracks kills made in streaks of a configured length. The "streak" value selects which streak
 * statistic is compared with the goal, and each streak event checks the scoring player.
 */
using DorsaLor.Info;

public class AchievementStreakKills : AchievementProgressBasePlayerInt
{
    int m_StreakKills;

    public AchievementStreakKills(SimpleJSONExt.JSONClass json) : base( json )
    {
        m_StreakKills = json["streak"].AsInt;
        EventManager.m_PlayerStreakPlayer += PlayerStreakCallback;
    }

    public override void PrepareToDestroy()
    {
        base.PrepareToDestroy();
        EventManager.m_PlayerStreakPlayer -= PlayerStreakCallback;
    }

    /// <summary>
    /// Ignores the victim and the amount; only the statistic decides completion.
    /// </summary>
    protected void PlayerStreakCallback(PlayerInfo player, PlayerInfo victim, int amount)
    {
        CheckForCompilation(player);
    }

    public override int GetProgress(PlayerInfo player)
    {
        return player.PlayerStatistics != null ? player.PlayerStatistics.GetTotalStreakKills(m_StreakKills) : 0;
    }
}
